/*
 * The ad players of PlayVODTabletView, run as VODVideoPage runs them: a preroll, midroll or
 * postroll of the Muvi ad server plays in videoPlayerForAds (skippable after 5 s when the ad says
 * so, with its "Visit" link); a Google ad shows the interstitial. Each ad is reported (view, skip,
 * click, finish) through SaveReports; after the last preroll the video itself starts.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FormsVideoLibrary;
using MileTro.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MileTro.Views.TabletView
{
    public partial class PlayVODTabletView
    {
        /// <summary>
        /// PrerollIsPlaying tells EndAd to chain the next preroll. The index is advanced before the
        /// ad runs, so EndAd can compare it with the count: with three prerolls, indexes 0, 1 and 2
        /// play and the next check, 3 &lt; 3, fails.
        /// </summary>
        public async Task RunPrerollAds()
        {
            PrerollIsPlaying = true;
            await RunAd(PrerollAds[PrerollIndex++]);
        }

        /// <summary>
        /// The caller picks the midroll by index; the flag makes EndAd resume the paused main video
        /// rather than chain another ad.
        /// </summary>
        public async Task RunMidrollAds(int index)
        {
            MidrollIsPlaying = true;
            await RunAd(MidrollAds[index]);
        }

        public async Task RunPostrollAds()
        {
            PostrollIsPlaying = true;
            // as on the phone: once every postroll has played, the end of the video runs none again
            if (PostrollIndex < PostrollAds.Count())
                await RunAd(PostrollAds[PostrollIndex++]);
        }

        /// <summary>
        /// Copies the ad's fields into the shared report_data, so every later SaveReports for this
        /// ad (view, finish, skip, click) names the same ad; the email is read from the stored
        /// UserData JSON.
        /// </summary>
        async Task RunAd(TestAds ad)
        {
            report_data.ad_table_id = ad.ad_table_id;
            report_data.ad_type = ad.ad_type;
            report_data.skippable = ad.skippable;
            report_data.permalink = ad.permalink;
            report_data.ad_server_type = ad.ad_server_type;
            report_data.content_name = ad.content_name;
            report_data.provider_name = ad.provider_name;
            report_data.email = (JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty")) as JContainer)?["Email"]?.ToString();
            await Task.Delay(100);
            // Only a Muvi ad with a resolved media URL plays in the in-page ad player; a Muvi ad
            // with an empty source goes to the else branch and ends at once without a report.
            if (ad.ad_server_type == "Muvi" && !string.IsNullOrEmpty(ad.ad_source))
            {
                LocalAdIsPlaying = true;
                ads.IsEnabled = false;
                videoPlayer.Pause();
                // The ad row is opened at the main player's current height so the ad covers the
                // same area; EndAd collapses it back to zero.
                VideoForAdsRowHeight.Height = GridLength.Auto;
                videoPlayerForAds.HeightRequest = videoPlayer.Height;
                VideoContainerForAds.IsVisible = true;
                videoPlayerForAds.Source = VideoSource.FromUri(ad.ad_source);
                // Added for each ad and removed in EndAd, so each ad that ends through EndAd
                // leaves no handler behind.
                videoPlayerForAds.UpdateStatus += VideoAdUpdateStatus;
                videoPlayerForAds.Play();
                // skippable is the string "1" when the ad may be skipped; VideoAdUpdateStatus
                // reads this flag to show the skip button.
                show_ads_button = ad.skippable == "1";
                videoPlayButton.IsVisible = videoControlButton.IsVisible = false;
                ad_link_label.IsVisible = true;
                if (!string.IsNullOrEmpty(ad.ad_url_link))
                {
                    ad_redirection_link.Text = " Visit: " + ad.ad_url_link;
                    ads_redirection_url = ad.ad_url_link;
                }
                report_data.action = "view";
                SaveReports(report_data, ad.ad_type);
            }
            else
            {
                if (ad.ad_server_type == "Google")
                {
                    showingInterstitialAd = true;
                    DependencyService.Get<IAdInterstitial>()?.ShowAd();
                }
                // A Google ad is reported as viewed once the interstitial is requested; any other
                // ad that cannot play here ends unreported, but the preroll, midroll or postroll
                // chain still moves on.
                await EndAd(ad.ad_server_type == "Google" ? "view" : null);
            }
        }

        /// <summary>
        /// Runs on each status update of the ad player while a local ad plays. The skip button
        /// appears at 5 s on a skippable ad, and when under 1 s remains the ad counts as finished,
        /// e.g. a 30 s ad ends at about 29 s.
        /// </summary>
        async void VideoAdUpdateStatus(object sender, EventArgs e)
        {
            if (!LocalAdIsPlaying || videoPlayerForAds.Status != VideoStatus.Playing)
                return;
            skip_button.IsVisible = show_ads_button && videoPlayerForAds.Position >= TimeSpan.FromSeconds(5);
            if (videoPlayerForAds.TimeToEnd < TimeSpan.FromSeconds(1))
                await EndAd("finish");
        }

        // the ad is over (played out, skipped, or not playable here): report it, then go on
        async Task EndAd(string action)
        {
            // Unsubscribing and clearing LocalAdIsPlaying keep later status ticks from ending the
            // same ad a second time.
            videoPlayerForAds.UpdateStatus -= VideoAdUpdateStatus;
            LocalAdIsPlaying = showingInterstitialAd = show_ads_button = false;
            skip_button.IsVisible = ad_link_label.IsVisible = false;
            ad_redirection_link.Text = "";
            videoPlayerForAds.Stop();
            VideoForAdsRowHeight.Height = 0;
            videoPlayerForAds.HeightRequest = 0;
            VideoContainerForAds.IsVisible = false;
            videoPlayButton.IsVisible = videoControlButton.IsVisible = true;
            ads.IsEnabled = true;
            // action is null for ads that could not play, so nothing is reported for them.
            if (action != null)
            {
                report_data.action = action;
                SaveReports(report_data, report_data.ad_type);
            }
            // The flag set by the Run method decides what follows: a preroll starts the next one,
            // or after the last loads original_source into the main player and enables it.
            if (PrerollIsPlaying)
            {
                PrerollIsPlaying = false;
                if (PrerollIndex < PrerollAds.Count())
                {
                    await RunPrerollAds();
                    return;
                }
                AllPrerollsArePlayed = true;
                videoContainter.IsEnabled = true;
                videoPlayer.Source = VideoSource.FromUri(original_source);
                videoPlayer.Play();
            }
            else if (MidrollIsPlaying)
            {
                MidrollIsPlaying = false;
                videoPlayer.Play();
            }
            else if (PostrollIsPlaying)
            {
                // Postrolls chain the same way until PostrollIndex reaches the count.
                PostrollIsPlaying = false;
                if (PostrollIndex < PostrollAds.Count())
                    await RunPostrollAds();
            }
        }

        async void OnSkipButtonClicked(object sender, EventArgs args)
        {
            await EndAd("skip");
        }

        /// <summary>
        /// Both positions are saved before the browser opens; the click is reported only after
        /// OpenAsync returns.
        /// </summary>
        async void test_link(object sender, EventArgs e)
        {
            BrowserIsOpened = true;
            videoPlayerForAds.Pause();
            CurrentPosition = videoPlayer.Position;
            CurrentPositionofAds = videoPlayerForAds.Position;
            await Browser.OpenAsync(ads_redirection_url, BrowserLaunchMode.SystemPreferred);
            report_data.action = "click";
            SaveReports(report_data, report_data.ad_type);
            AdLinkIsClicked = true;
        }

        /// <summary>
        /// Pauses whichever player is active and saves its position, the main one in
        /// CurrentPosition and the ad one in CurrentPositionofAds.
        /// </summary>
        void Ads_AdsClicked(object sender, EventArgs e)
        {
            BannerAdIsClicked = true;
            if (videoPlayerIsActive)
            {
                CurrentPosition = videoPlayer.Position;
                videoPlayer.Pause();
            }
            else if (videoPlayerForAds.Status == VideoStatus.Playing)
            {
                CurrentPositionofAds = videoPlayerForAds.Position;
                videoPlayerForAds.Pause();
            }
        }
    }
}
