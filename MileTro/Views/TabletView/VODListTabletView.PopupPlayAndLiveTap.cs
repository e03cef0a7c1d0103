using System;
using System.Collections.Generic;
using System.Linq;
using MileTro.Models;
using MileTro.Services;
using MileTro.ViewModels;
using MileTro.Views.Account;
using MileTro.Views.Tablet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
#if ORIGINAL_DUPLICATE // the class carries this attribute once, in its main piece
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class VODListTabletView : ContentPage
    {
        private async void PlayPopupVideo()
        {
            popupLayout.Dismiss();

            if (!CrossConnectivity.Current.IsConnected)
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
                return;
            }

            IReadOnlyList<Page> navigationStack = Application.Current.MainPage.Navigation.NavigationStack;

            if (!authServices.CheckIfUserLoggedIn())
            {
                if (navigationStack.Count() == 0 || navigationStack.Last().GetType() != typeof(MileTro.Views.Tablet.LogInSignUp))
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new MileTro.Views.Tablet.LogInSignUp(0), true);
                }
                return;
            }

            page.BackgroundColor = Color.FromHex("#212121");
            IsBusy.IsVisible = true;
            IsBusy.IsRunning = true;
            scrollContent.IsEnabled = false;

            string userData = Preferences.Get("UserData", "Empty");
            JContainer user = (JContainer)JsonConvert.DeserializeObject(userData);

            if (ThisIsPpv)
            {
                if (user["IsSubscribed"].ToString().Equals("0"))
                {
                    if (await checkIfContentIsBought(user["Email"].ToString(), ThisIsMuviID))
                    {
                        if (await drm.checkDrmStatus())
                        {
                            IsBusy.IsVisible = false;
                            IsBusy.IsRunning = false;
                            scrollContent.IsEnabled = true;
                            page.BackgroundColor = Color.FromHex("#102541");
                            drm.openGenericPrompt(false, false);
                        }
                        else if (navigationStack.Count() == 0 || navigationStack.Last().GetType() != typeof(PlayVODTabletView))
                        {
                            if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                            {
                                Application.Current.Properties.Remove("VODGAVideoTitle");
                            }

                            Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);

                            await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(PopupPermalink, videoOnDemandObject.Permalink, videoOnDemandObject.ImageUrl, videoOnDemandObject.ContentPartnerName));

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
                        openPremPrompt(user["Email"].ToString(), user["Name"].ToString(), "Alacarte", ThisIsMuviID, PopupVideoTitle);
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
                    else
                    {
                        if (navigationStack.Count() == 0 || navigationStack.Last().GetType() != typeof(PlayVODTabletView))
                        {
                            if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                            {
                                Application.Current.Properties.Remove("VODGAVideoTitle");
                            }

                            Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);

                            await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(PopupPermalink, videoOnDemandObject.Permalink, videoOnDemandObject.ImageUrl, videoOnDemandObject.ContentPartnerName));
                        }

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
                else
                {
                    if (navigationStack.Count() == 0 || navigationStack.Last().GetType() != typeof(PlayVODTabletView))
                    {
                        if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                        {
                            Application.Current.Properties.Remove("VODGAVideoTitle");
                        }

                        Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);

                        await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(PopupPermalink, videoOnDemandObject.Permalink, videoOnDemandObject.ImageUrl, videoOnDemandObject.ContentPartnerName));
                    }

                    IsBusy.IsVisible = false;
                    IsBusy.IsRunning = false;
                    page.BackgroundColor = Color.FromHex("#102541");
                    scrollContent.IsEnabled = true;
                }
            }
        }

        private async void LiveNowList_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                if (authServices.CheckIfUserLoggedIn())
                {
                    IsBusy.IsVisible = true;
                    IsBusy.IsRunning = true;
                    scrollContent.IsEnabled = false;

                    await authServices.CheckIfUserSubscribed();

                    if (await drm.checkDrmStatus())
                    {
                        IsBusy.IsVisible = false;
                        IsBusy.IsRunning = false;
                        scrollContent.IsEnabled = true;
                        drm.openGenericPrompt(false, false);
                    }
                    else
                    {
                        PlayLiveTvTabletView item = new PlayLiveTvTabletView(new UnivLiveTvModel
                        {
                            ImageUrl = (e.ItemData as LiveTvTabletView.LiveNowObject).ImageUrl,
                            VideoUrl = (e.ItemData as LiveTvTabletView.LiveNowObject).VideoUrl,
                            LiveChannelName = (e.ItemData as LiveTvTabletView.LiveNowObject).LiveChannelName,
                            Permalink = (e.ItemData as LiveTvTabletView.LiveNowObject).Permalink,
                            Description = (e.ItemData as LiveTvTabletView.LiveNowObject).Description,
                            ChannelStatus = "WATCHING NOW",
                            ColorStatus = "#ff4040",
                            OutlineColor = (System.Drawing.Color)Color.FromHex("#ff4040")
                        }.Permalink);

                        await Application.Current.MainPage.Navigation.PushAsync(item);

                        IsBusy.IsVisible = false;
                        IsBusy.IsRunning = false;
                        scrollContent.IsEnabled = true;
                    }
                }
                else
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new MileTro.Views.Account.Login());
                }
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
            }
        }
    }
}
