using System;
using System.Linq;
using System.Threading.Tasks;
using MileTro.Models;
using MileTro.Views.Account;
using FormsControls.Base;
using FormsVideoLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
#if ORIGINAL_DUPLICATE // the class carries this attribute once, in its main piece
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class PlayVODTabletView : ContentPage, IAnimationPage
    {

        public async Task resetVideoUrl(Boolean news = false, Boolean ad = false)
        {
            popupLayout.Dismiss();
            videoPlayer.Stop();
            videoPlayerForAds.Stop();
            show_ads_button = false;
            skip_button.IsVisible = false;
            ad_redirection_link.Text = "";
            ad_link_label.IsVisible = false;
            videoPlayer.Source = VideoSource.FromResource("black_video.mp4");
            videoPlayerForAds.Source = VideoSource.FromResource("black_video.mp4");
            LocalAdIsPlaying = false;
            PrerollIsPlaying = false;
            MidrollIsPlaying = false;
            await Task.Delay(500);

            Device.BeginInvokeOnMainThread(() =>
            {
                VideoForAdsRowHeight.Height = 0;
                videoPlayerForAds.HeightRequest = 0;
                VideoContainerForAds.IsVisible = false;
            });

            videoPlayer.Stop();
            videoPlayerForAds.Stop();

            VODLatestRow.SelectedItem = VODLatest.Where<NewVideoOnDemandObject>(p => p.Permalink == this.Permalink).FirstOrDefault();
            VODMostWatchedRow.SelectedItem = VODMostWatched.Where<NewVideoOnDemandObject>(p => p.Permalink == this.Permalink).FirstOrDefault();
            VODRecommendedRow.SelectedItem = VODRecommended.Where<NewVideoOnDemandObject>(p => p.Permalink == this.Permalink).FirstOrDefault();
            VODPilipinasHDRow.SelectedItem = VODPilipinasHDObjects.Where<NewVideoOnDemandObject>(p => p.Permalink == this.Permalink).FirstOrDefault();
            VODIslandLivingRow.SelectedItem = VODIslandLivingObjects.Where<NewVideoOnDemandObject>(p => p.Permalink == this.Permalink).FirstOrDefault();



            popupLayout.Dismiss();
            String UserInfo_ = Preferences.Get("UserData", "Empty");
            JContainer UserInfo = (JContainer)JsonConvert.DeserializeObject(UserInfo_);

            if (ThisIsPpv)
            {
                if (((JToken)UserInfo)["IsSubscribed"].ToString().Equals("0"))
                {
                    if (await checkIfContentIsBought(((JToken)UserInfo)["Email"].ToString(), ThisIsMuviID))
                    {
                        if (await drm.checkDrmStatus())
                        {
                            drm.openGenericPrompt(true, false);
                        }
                        else
                        {
                            await GetContentDetails(Permalink);
                            isUpdated = false;
                            UpdateViewLogs();
                        }
                    }
                    else
                    {
                        openPremPrompt(((JToken)UserInfo)["Email"].ToString(), ((JToken)UserInfo)["Name"].ToString(), "Alacarte", ThisIsMuviID, VideoTitle);
                    }
                }
                else
                {
                    if (await drm.checkDrmStatus())
                    {
                        drm.openGenericPrompt(true, false);
                    }
                    else
                    {
                        await GetContentDetails(Permalink);
                        isUpdated = false;
                        UpdateViewLogs();
                    }
                }
            }
            else
            {
                if (await drm.checkDrmStatus())
                {
                    drm.openGenericPrompt(true, false);
                }
                else
                {
                    await GetContentDetails(Permalink);
                    isUpdated = false;
                    UpdateViewLogs();
                }
            }

        }

        private async void LoadDetails(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                videoPlayer.Pause();
                page.BackgroundColor = Color.FromHex("#212121");
                IsBusy.IsRunning = true;
                IsBusy.IsVisible = true;
                Content.IsEnabled = false;

                if (authServices.CheckIfUserLoggedIn())
                {
                    await authServices.CheckIfUserSubscribed();

                    if (await drm.checkDrmStatus())
                    {
                        IsBusy.IsRunning = false;
                        IsBusy.IsVisible = false;
                        Content.IsEnabled = true;
                        page.BackgroundColor = Color.FromHex("#102541");

                        drm.openGenericPrompt(false, false);
                    }
                    else
                    {
                        videoPlayer.Pause();


                        var demoPage = new PlayLiveTvTabletView(new UnivLiveTvModel()
                        {
                            ImageUrl = (e.ItemData as LiveNowObject).ImageUrl,
                            VideoUrl = (e.ItemData as LiveNowObject).VideoUrl,
                            LiveChannelName = (e.ItemData as LiveNowObject).LiveChannelName,
                            Permalink = (e.ItemData as LiveNowObject).Permalink,
                            Description = (e.ItemData as LiveNowObject).Description,
                            ChannelStatus = "WATCHING NOW",
                            ColorStatus = "#ff4040",
                            OutlineColor = Color.FromHex("#ff4040")

                        }.Permalink);

                        await Application.Current.MainPage.Navigation.PushAsync(demoPage);

                        IsBusy.IsRunning = false;
                        IsBusy.IsVisible = false;
                        Content.IsEnabled = true;
                        page.BackgroundColor = Color.FromHex("#102541");
                    }
                }
                else
                {
                    IsBusy.IsRunning = false;
                    IsBusy.IsVisible = false;
                    Content.IsEnabled = true;

                    await Application.Current.MainPage.Navigation.PushAsync(new Login());
                }


                recordAccumalation = false;
                if (userIsSubscribed == false)
                {
                    int vidSeconds = secs + beam.getAccumulatedSecs();
                    if (beam.saveData(beam.SECOND(), vidSeconds, "none"))
                    {
                        secs = 0;
                    }
                }

            }
            else
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
            }
        }

    }
}
