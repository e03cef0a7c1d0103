/*
 * Opens a grid page of the island-living video list and waits for it to report a chosen video
 * through a "VODDetail" message. When that message arrives, the handler stops the main and ad
 * players, resets the ad state and hands the chosen item to PlayVODTabletView2. The handler
 * removes itself after one message. HidePlayerButtons fades the on-screen controls after a short
 * wait, but only while the main player is playing.
 */
using MileTro.Models;
using MileTro.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace MileTro.Views.TabletView
{
    public partial class PlayVODTabletView : ContentPage, FormsControls.Base.IAnimationPage
    {
        async void IslandLivingGridButtonClicked()
        {
            var VODTitle = "ISLAND LIVING";
            await ((NavigableElement)Application.Current.MainPage).Navigation.PushAsync(new VODTabletGridView(VODIslandLivingObjects, true, VODTitle, chosenVideoPermalink));
            // Removing any earlier handler before subscribing keeps repeated clicks from stacking
            // handlers that would each reload the player.
            MessagingCenter.Unsubscribe<VODTabletGridView, VODTabletGridView.VODDetail>(this, "VODDetail");
            MessagingCenter.Subscribe<VODTabletGridView, VODTabletGridView.VODDetail>(this, "VODDetail", async (sender, values) =>
            {
                videoPlayer.Stop();
                videoPlayerForAds.Stop();
                show_ads_button = false;
                skip_button.IsVisible = false;
                ad_redirection_link.Text = "";
                ad_link_label.IsVisible = false;
                // Both players are stopped, pointed at the bundled black clip and cleared of ad
                // flags. After a 500 ms pause, the ad row is collapsed on the main thread and both
                // sources are set to an empty URI before the new video loads.
                videoPlayer.Source = FormsVideoLibrary.VideoSource.FromResource("black_video.mp4");
                videoPlayerForAds.Source = FormsVideoLibrary.VideoSource.FromResource("black_video.mp4");
                LocalAdIsPlaying = false;
                PrerollIsPlaying = false;
                MidrollIsPlaying = false;
                await Task.Delay(500);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    VideoForAdsRowHeight.Height = 0;
                    videoPlayerForAds.HeightRequest = 0;
                    VideoContainerForAds.IsVisible = false;
                });
                videoPlayer.Stop();
                videoPlayerForAds.Stop();
                videoPlayer.Source = FormsVideoLibrary.VideoSource.FromUri("");
                videoPlayerForAds.Source = FormsVideoLibrary.VideoSource.FromUri("");
                await PlayVODTabletView2(values.Permalink, values.CPPermalink, values.ImageUrl, values.ContentPartnerName);
                // The handler unsubscribes itself so that only one video switch happens per grid
                // visit.
                MessagingCenter.Unsubscribe<VODTabletGridView, VODTabletGridView.VODDetail>(this, "VODDetail");
            });
        }

        async Task HidePlayerButtons()
        {
            // The status is checked once, at call time. If the player is not yet Playing, the
            // buttons stay visible. The four FadeTo calls are not awaited, so they run together
            // over 1000 ms after the 2000 ms wait.
            if (videoPlayer.Status == FormsVideoLibrary.VideoStatus.Playing)
            {
                await Task.Delay(2000);
                videoPlayButton.FadeTo(0, 1000);
                videoPlayButton2.FadeTo(0, 1000);
                videoControlButton.FadeTo(0, 1000);
                videoFullscreenButton.FadeTo(0, 1000);
            }

        }
    }
}
