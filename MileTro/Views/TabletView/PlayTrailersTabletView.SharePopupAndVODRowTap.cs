using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Syncfusion.ListView.XForms;
using FormsControls.Base;
using Newtonsoft.Json;
using MileTro.Services;
using MileTro.Models;
using MileTro.Views.Tablet;
using Syncfusion.SfRating.XForms;
using Newtonsoft.Json.Linq;
using Syncfusion.XForms.PopupLayout;

namespace MileTro.Views.TabletView
{
#if ORIGINAL_DUPLICATE // the attribute stands once, in PlayTrailersTabletView.xaml.cs
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class PlayTrailersTabletView : ContentPage, IAnimationPage
    {
        #region Share Button
        async void Share_Button_Clicked(object sender, EventArgs e)
        {
            if (true)
            {
                fullVideoView.IsVisible = false;
                this.executingShare = true;
                await Share.RequestAsync(new ShareTextRequest
                {
                    PresentationSourceBounds = new System.Drawing.Rectangle((int)Application.Current.MainPage.Width / 2 - 200, (int)Application.Current.MainPage.Height / 2, 0, 0),
                    Text = "You should check out our Mobile App in Google Playstore and Appstore!",
                    Uri = App.beamlink + "/trailer/" + this.Permalink,
                    Title = "MileTro"
                });

                // GA
                var email = "Visitor";

                if (Preferences.ContainsKey("UserData"))
                {
                    var userData = JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
                    email = ((JContainer)userData)["Email"].ToString();
                }

                DependencyService.Get<App.IGAService>().Track_App_Event("Share", this.TrailerVideoName, email);
            }

            IsBusy.IsVisible = false;
            IsBusy.IsRunning = false;
            Content.IsEnabled = true;
        }
        #endregion
        #region Array Page
        async void ItemList_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                IReadOnlyList<Page> navStack = Application.Current.MainPage.Navigation.NavigationStack;
                if (authServices.CheckIfUserLoggedIn())
                {
                    IsBusy.IsVisible = true;
                    IsBusy.IsRunning = true;
                    page.IsEnabled = false;
                    if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
                    {
                        Application.Current.Properties.Remove("VODGATrackingID");
                    }

                    Application.Current.Properties.Add("VODGATrackingID", ((NewVideoOnDemandObject)e.ItemData).VODGATrackingID);
                    string userStr = Preferences.Get("UserData", "Empty");
                    JContainer userInfo = (JContainer)JsonConvert.DeserializeObject(userStr);

                    if (((NewVideoOnDemandObject)e.ItemData).IsPpv)
                    {
                        if (!((JToken)userInfo)["IsSubscribed"].ToString().Equals("0"))
                        {

                            //Subscribed. Check DRM.
                            if (await drm.checkDrmStatus())
                            {
                                IsBusy.IsVisible = false;
                                IsBusy.IsRunning = false;
                                page.IsEnabled = true;

                                //Generic Prompt
                                drm.openGenericPrompt(false, false);
                            }
                            else
                            {
                                if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || (Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(PlayVODTabletView)))
                                {

                                    if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                    {
                                        Application.Current.Properties.Remove("VODGAVideoTitle");
                                    }

                                    Application.Current.Properties.Add("VODGAVideoTitle", ((NewVideoOnDemandObject)e.ItemData).VideoTitle);
                                    string filteredGenre = ((NewVideoOnDemandObject)e.ItemData).Genre.Replace("Cp-", "").Replace("-", " ").ToUpper();
                                    await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(((NewVideoOnDemandObject)e.ItemData).Permalink, ((NewVideoOnDemandObject)e.ItemData).Genre, ((NewVideoOnDemandObject)e.ItemData).ImageUrl, filteredGenre));
                                }
                                IsBusy.IsVisible = false;
                                IsBusy.IsRunning = false;
                                page.IsEnabled = true;
                            }
                        }
                        else
                        {
                            //Check if the Content being clicked has already been bought using the Email and MuviUniqueID from the JSON.
                            if (await checkIfContentIsBought(((JToken)userInfo)["Email"].ToString(), ((NewVideoOnDemandObject)e.ItemData).MuviID))
                            {
                                //Check DRM
                                if (await drm.checkDrmStatus())
                                {
                                    IsBusy.IsVisible = false;
                                    IsBusy.IsRunning = false;
                                    page.IsEnabled = true;

                                    //Generic Prompt
                                    drm.openGenericPrompt(false, false);
                                }
                                else
                                {
                                    if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || (Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(PlayVODTabletView)))
                                    {

                                        if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                        {
                                            Application.Current.Properties.Remove("VODGAVideoTitle");
                                        }

                                        Application.Current.Properties.Add("VODGAVideoTitle", ((NewVideoOnDemandObject)e.ItemData).VideoTitle);
                                        string filteredGenre = ((NewVideoOnDemandObject)e.ItemData).Genre.Replace("Cp-", "").Replace("-", " ").ToUpper();
                                        await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(((NewVideoOnDemandObject)e.ItemData).Permalink, ((NewVideoOnDemandObject)e.ItemData).Genre, ((NewVideoOnDemandObject)e.ItemData).ImageUrl, filteredGenre));
                                        IsBusy.IsVisible = false;
                                        IsBusy.IsRunning = false;
                                        page.IsEnabled = true;
                                    }
                                }
                            }
                            else
                            {
                                IsBusy.IsVisible = false;
                                IsBusy.IsRunning = false;
                                page.IsEnabled = true;
                                openPremPrompt(((JToken)userInfo)["Email"].ToString(), ((JToken)userInfo)["Name"].ToString(), "Alacarte", ((NewVideoOnDemandObject)e.ItemData).MuviID, ((NewVideoOnDemandObject)e.ItemData).VideoTitle);
                            }
                        }
                    }
                    else
                    {
                        //Free Content. Now Check DRM.
                        if (await drm.checkDrmStatus())
                        {
                            IsBusy.IsVisible = false;
                            IsBusy.IsRunning = false;
                            page.IsEnabled = true;

                            //Generic Prompt
                            drm.openGenericPrompt(false, false);
                        }
                        else
                        {
                            if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || (Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(PlayVODTabletView)))
                            {

                                if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                {
                                    Application.Current.Properties.Remove("VODGAVideoTitle");
                                }

                                Application.Current.Properties.Add("VODGAVideoTitle", ((NewVideoOnDemandObject)e.ItemData).VideoTitle);
                                string filteredGenre = ((NewVideoOnDemandObject)e.ItemData).Genre.Replace("Cp-", "").Replace("-", " ").ToUpper();
                                await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(((NewVideoOnDemandObject)e.ItemData).Permalink, ((NewVideoOnDemandObject)e.ItemData).Genre, ((NewVideoOnDemandObject)e.ItemData).ImageUrl, filteredGenre));
                            }
                            IsBusy.IsVisible = false;
                            IsBusy.IsRunning = false;
                            page.IsEnabled = true;
                        }
                    }
                }
                else
                {
                    if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || (Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(LogInSignUp)))
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new LogInSignUp(0), true);
                    }
                }
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
            }
        }
        #endregion
        #region Popup
        public View openSocializingTools()
        {
            StackLayout buttonStack = new StackLayout();
            Frame socializingFrame = new Frame
            {
                CornerRadius = 25,
                BorderColor = Color.Yellow,
                BackgroundColor = new Color(0, 0, 0, 0.65)
            };
            buttonStack.HorizontalOptions = LayoutOptions.FillAndExpand;
            buttonStack.VerticalOptions = LayoutOptions.FillAndExpand;

            #region Buttons
            shareLabel.Text = "Share";
            shareLabel.TextColor = Color.White;
            shareLabel.FontSize = 18;
            shareLabel.HorizontalTextAlignment = TextAlignment.End;
            shareLabel.FontFamily = Application.Current.Resources["NormalFont"].ToString();
            shareLabel.GestureRecognizers.Add(tapGestureRecognizer);
            
            watchLabel.Text = "Watch Now";
            watchLabel.TextColor = Color.White;
            watchLabel.FontSize = 18;
            watchLabel.HorizontalTextAlignment = TextAlignment.End;
            watchLabel.FontFamily = Application.Current.Resources["NormalFont"].ToString();
            watchLabel.GestureRecognizers.Add(watchNowPopup_Tapped);
            #endregion

            buttonStack.Children.Add(shareLabel);
            buttonStack.Children.Add(watchLabel);

            socializingFrame.Content = buttonStack;

            Frame socializingCoverFrame = new Frame
            {
                Padding = new Thickness(5),
                Content = socializingFrame,
                BackgroundColor = Color.Transparent
            };
            return socializingCoverFrame;
        }

        async void OnShare_Tapped(object ss, EventArgs ee)
        {
            popupLayout.Dismiss();

            IsBusy.IsVisible = true;
            IsBusy.IsRunning = true;
            page.IsEnabled = false;
            IReadOnlyList<Page> navStack = Application.Current.MainPage.Navigation.NavigationStack;
            if (authServices.CheckIfUserLoggedIn())
            {
                Label shareLabel = (Label)ss;

                await Share.RequestAsync(new ShareTextRequest
                {
                    PresentationSourceBounds = new System.Drawing.Rectangle((int)Application.Current.MainPage.Width / 2 - 200,
                        (int)Application.Current.MainPage.Height / 2, 0, 0),
                    
                    Text = "You should check out our Mobile App in Google Playstore and Appstore!",
                    Uri = App.beamlink + "/vod/" + ContentPartner + "/" + PopupPermalink,
                    Title = "MileTro"
                });

                string userStr = Preferences.Get("UserData", "Empty");
                JContainer userInfo = (JContainer)JsonConvert.DeserializeObject(userStr);

                // GA
                DependencyService.Get<App.IGAService>().Track_App_Event("Share", this.PopupVideoTitle, ((JToken)userInfo)["Email"].ToString());
            }
            else
            {
                if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || (Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(LogInSignUp)))
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new LogInSignUp(0), true);
                }
            }

            IsBusy.IsVisible = false;
            IsBusy.IsRunning = false;
            page.IsEnabled = true;
        }
        #endregion
    }
}
