using System;
using System.IO.IsolatedStorage;

using System.Security.Cryptography;

using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

using System.Collections.Generic;
using Xamarin.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Newtonsoft.Json.Serialization;

using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Auth;
using Xamarin.Essentials;
using CarouselView.FormsPlugin.Abstractions;
using Plugin.InAppBilling;
using MileTro.Views;
using Plugin.Connectivity;


namespace MileTro.Views.TabletView
{
    public partial class VODListTabletView : ContentPage
    {
        public class VideoOnDemandObject
        {
            public string ImageUrl { get; set; }
            public string Permalink { get; set; }
            public string VideoTitle { get; set; }
            public DateTime DateUpload { get; set; }
            public int ViewCount { get; set; }
            public Color BorderColor { get; set; }
            public string MuviID { get; set; }
            public bool IsPpv { get; set; }
            public string Genre { get; set; }
        }

        async void ContentPartnersVideoGridView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
          

            if (CrossConnectivity.Current.IsConnected)
            {
                var tt = Application.Current.MainPage.Navigation.NavigationStack;
                if (authServices.CheckIfUserLoggedIn())
                {
                    page.BackgroundColor = Color.FromHex("#212121"); // dark background for vod
                    IsBusy.IsVisible = true;
                    IsBusy.IsRunning = true;
                    scrollContent.IsEnabled = false;

                    var data = Preferences.Get("UserData", "Empty");

                    JObject JsonResult2 = (JObject)JsonConvert.DeserializeObject(data);


                    if ((e.ItemData as VideoOnDemandObject).IsPpv == true)
                    {
                        if (JsonResult2["IsSubscribed"].ToString().Equals("0"))
                        {
                            if (await checkIfContentIsBought(JsonResult2["Email"].ToString(), (e.ItemData as VideoOnDemandObject).MuviID))
                            {
                                if (await drm.checkDrmStatus())
                                {
                                    IsBusy.IsVisible = false;
                                    IsBusy.IsRunning = false;
                                    scrollContent.IsEnabled = true;
                                    page.BackgroundColor = Color.FromHex("#102541");
                                    drm.openGenericPrompt(false, false);
                                }
                                else if (tt.Count > 0 ? tt.Last().GetType() == typeof(PlayVODTabletView) : false)
                                {
                                    IsBusy.IsVisible = false;
                                    IsBusy.IsRunning = false;
                                    scrollContent.IsEnabled = true;
                                    page.BackgroundColor = Color.FromHex("#102541");
                                }
                                else
                                {
                                    if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                        Application.Current.Properties.Remove("VODGAVideoTitle");

                                    Application.Current.Properties.Add("VODGAVideoTitle", (e.ItemData as VideoOnDemandObject).VideoTitle);
                                    await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView((e.ItemData as VideoOnDemandObject).Permalink, videoOnDemandObject.Permalink, videoOnDemandObject.ImageUrl, videoOnDemandObject.ContentPartnerName));
                                    IsBusy.IsVisible = false;
                                    IsBusy.IsRunning = false;
                                    scrollContent.IsEnabled = true;
                                    page.BackgroundColor = Color.FromHex("#102541");
                                }
                            }
                            else
                            {
                                IsBusy.IsVisible = false;
                                IsBusy.IsRunning = false;
                                scrollContent.IsEnabled = true;
                                openPremPrompt(JsonResult2["Email"].ToString(), JsonResult2["Name"].ToString(), "Alacarte", (e.ItemData as VideoOnDemandObject).MuviID, (e.ItemData as VideoOnDemandObject).VideoTitle);
                            }
                        }
                        else
                        {
                            if (await drm.checkDrmStatus())
                            {
                                IsBusy.IsVisible = false;
                                IsBusy.IsRunning = false;
                                scrollContent.IsEnabled = true;
                                page.BackgroundColor = Color.FromHex("#102541");
                                drm.openGenericPrompt(false, false);
                            }
                            else if (tt.Count > 0 ? tt.Last().GetType() == typeof(PlayVODTabletView) : false)
                            {
                                IsBusy.IsVisible = false;
                                IsBusy.IsRunning = false;
                                scrollContent.IsEnabled = true;
                                page.BackgroundColor = Color.FromHex("#102541");
                            }
                            else
                            {
                                if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                    Application.Current.Properties.Remove("VODGAVideoTitle");

                                Application.Current.Properties.Add("VODGAVideoTitle", (e.ItemData as VideoOnDemandObject).VideoTitle);
                                await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView((e.ItemData as VideoOnDemandObject).Permalink, videoOnDemandObject.Permalink, videoOnDemandObject.ImageUrl, videoOnDemandObject.ContentPartnerName));
                                IsBusy.IsVisible = false;
                                IsBusy.IsRunning = false;
                                scrollContent.IsEnabled = true;
                                page.BackgroundColor = Color.FromHex("#102541");
                            }
                        }
                    }
                    else
                    {
                        if (await drm.checkDrmStatus())
                        {
                            IsBusy.IsVisible = false;
                            IsBusy.IsRunning = false;
                            scrollContent.IsEnabled = true;
                            page.BackgroundColor = Color.FromHex("#102541");
                            drm.openGenericPrompt(false, false);
                        }
                        else if (tt.Count > 0 ? tt.Last().GetType() == typeof(PlayVODTabletView) : false)
                        {
                            IsBusy.IsVisible = false;
                            IsBusy.IsRunning = false;
                            page.BackgroundColor = Color.FromHex("#102541");
                            scrollContent.IsEnabled = true;
                        }
                        else
                        {
                            if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                Application.Current.Properties.Remove("VODGAVideoTitle");

                            Application.Current.Properties.Add("VODGAVideoTitle", (e.ItemData as VideoOnDemandObject).VideoTitle);
                            await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView((e.ItemData as VideoOnDemandObject).Permalink, videoOnDemandObject.Permalink, videoOnDemandObject.ImageUrl, videoOnDemandObject.ContentPartnerName));
                            IsBusy.IsVisible = false;
                            IsBusy.IsRunning = false;
                            page.BackgroundColor = Color.FromHex("#102541");
                            scrollContent.IsEnabled = true;
                        }
                    }
                    JsonResult2 = null;
                }
                else
                {
                    if (Enumerable.Count(tt) != 0 ? Enumerable.Last(tt).GetType() != typeof(MileTro.Views.Tablet.LogInSignUp) : true)
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new MileTro.Views.Tablet.LogInSignUp(0), true);
                    }
                }
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
            }
            

        }

        public class VideoOnDemandListObject
        {
            public string ImageUrl { get; set; }
            public string ContentPartnerName { get; set; }
            public string Permalink { get; set; }
            public string GATrackingId { get; set; }
        }
#if ORIGINAL_DUPLICATE // one class for this: MileTro.Models.AlacarteDataStruct
        public class alacarteDataStruct
        {
            public string Email { get; set; }
            public string Name { get; set; }
            public string SubsName { get; set; }
            public string MuviID { get; set; }
            public string MuviName { get; set; }
        }
#endif
        
        private async void ShareTapped(object sender, EventArgs e)
        {
            popupLayout.Dismiss();
            IsBusy.IsVisible = true;
            IsBusy.IsRunning = true;
            scrollContent.IsEnabled = false;

            var tt = Application.Current.MainPage.Navigation.NavigationStack;

            if (CheckIfUserLoggedIn())
            {
                var Navi_ShareLabel = (Label)sender;
                await Share.RequestAsync(new ShareTextRequest()
                {
                    PresentationSourceBounds = new System.Drawing.Rectangle((int)Application.Current.MainPage.Width / 2 - 200, (int)Application.Current.MainPage.Height / 2, 0, 0),
                    Text = "You should check out our Mobile App in Google Playstore and Appstore!",
                    Uri = App.beamlink + @"/vod/" + videoOnDemandObject.Permalink.Replace("cp-", string.Empty) + @"/" + PopupPermalink,
                    Title = "MileTro"
                });
                var dataParse = JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty")) as JContainer;
                DependencyService.Get<App.IGAService>().Track_App_Event("Share", PopupVideoTitle, dataParse["Email"].ToString());
            }
            else
            {
                if (Enumerable.Count(tt) != 0 ? Enumerable.Last(tt).GetType() != typeof(MileTro.Views.Tablet.LogInSignUp) : true)
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new MileTro.Views.Tablet.LogInSignUp(0), true);
                }
            }

            IsBusy.IsVisible = false;
            IsBusy.IsRunning = false;
            scrollContent.IsEnabled = true;

        }

        Frame addFrameToGrid()
        {
            var stackShare = new StackLayout();
            Frame popluhFrame = new Frame()
            {
                CornerRadius = 25,
                BorderColor = Color.Yellow,
                BackgroundColor = new Color(0, 0, 0, 0.65)
            };

            stackShare.HorizontalOptions = LayoutOptions.FillAndExpand;
            stackShare.VerticalOptions = LayoutOptions.FillAndExpand;

            Label watchLabel = new Label();
            Label shareLabel = new Label();

            shareLabel.Text = "Share";
            shareLabel.TextColor = Color.White;
            shareLabel.FontSize = 18;
            shareLabel.HorizontalTextAlignment = TextAlignment.End;
            shareLabel.FontFamily = Application.Current.Resources["NormalFont"].ToString();
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, ee) =>
            {
                ShareTapped(s, ee);
            };
            shareLabel.GestureRecognizers.Add(tapGestureRecognizer);



            watchLabel.Text = "Watch Now";
            watchLabel.TextColor = Color.White;
            watchLabel.FontSize = 18;
            watchLabel.HorizontalTextAlignment = TextAlignment.End;
            watchLabel.FontFamily = Application.Current.Resources["NormalFont"].ToString();
            var watchTapGestureRecognizer = new TapGestureRecognizer();
            watchTapGestureRecognizer.Tapped += async (s, ee) =>
            {
                popupLayout.Dismiss();
                IsBusy.IsVisible = true;
                IsBusy.IsRunning = true;
                scrollContent.IsEnabled = false;

                var tt = Navigation.NavigationStack;

                if (await drm.checkDrmStatus())
                {
                    IsBusy.IsVisible = false;
                    IsBusy.IsRunning = false;
                    scrollContent.IsEnabled = true;
                    page.BackgroundColor = Color.FromHex("#102541");
                    drm.openGenericPrompt(false, false);
                }
                else
                {
                    if (CheckIfUserLoggedIn())
                    {
                        var Navi_WatchLabel = (Label)s;

                        if (Enumerable.Count(tt) != 0 ? Enumerable.Last(tt).GetType() != typeof(PlayVODTabletView) : true)
                        {
                            if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                Application.Current.Properties.Remove("VODGAVideoTitle");
                            Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);

                            await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(PopupPermalink, videoOnDemandObject.Permalink, videoOnDemandObject.ImageUrl, videoOnDemandObject.ContentPartnerName));
                        }
                    }
                    else
                    {
                        if (Enumerable.Count(tt) != 0 ? Enumerable.Last(tt).GetType() != typeof(MileTro.Views.Tablet.LogInSignUp) : false)
                        {
                            await Application.Current.MainPage.Navigation.PushAsync(new MileTro.Views.Tablet.LogInSignUp(0), true);
                        }
                    }
                    IsBusy.IsVisible = false;
                    IsBusy.IsRunning = false;
                    scrollContent.IsEnabled = true;
                }
            };
            watchLabel.GestureRecognizers.Add(watchTapGestureRecognizer);

            stackShare.Children.Add(shareLabel);
            stackShare.Children.Add(watchLabel);

            popluhFrame.Content = stackShare;

            Frame overlapFrame = new Frame();
            overlapFrame.Padding = new Thickness(5);
            overlapFrame.Content = popluhFrame;
            overlapFrame.BackgroundColor = Color.Transparent;
            return overlapFrame;
        }
    }
}
