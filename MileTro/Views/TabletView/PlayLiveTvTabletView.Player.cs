/*
 * The tablet live player, written after the phone player (LiveTvContentPage) and the sibling tablet
 * players: channel details and weekly schedule, preroll and midroll ads (Google interstitial or a
 * VAST media file) with skip, link and reports, the off-air window, DRM session polling for
 * subscribers, the free-watch limit (120 s, then the subscribe prompt), view logs, and the channel,
 * VOD and trailer rows. Lists are cached in Application.Properties as ViewLiveTv.CacheObject
 * envelopes, the format the other readers of the same keys expect.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using FormsControls.Base;
using FormsVideoLibrary;
using MileTro.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xamarin.Forms;
using static MileTro.Views.TabletView.LiveTvTabletView;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace MileTro.Views.TabletView
{
    public partial class PlayLiveTvTabletView : ContentPage, IAnimationPage
    {
        // The share / watch now popup (CreatePopupContent).
        Label shareLabel = new Label(), watchLabel = new Label();
        /// <summary>
        /// Subscribed in GeneratePopupLayout: tapGestureRecognizer runs
        /// shareLabel_TapGestureRecognizer_Tapped and watchNowPopup_Tapped runs Card_Front, so both
        /// act on the item that SetPopupItem stored last.
        /// </summary>
        TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer(), watchNowPopup_Tapped = new TapGestureRecognizer();
        /// <summary>
        /// Set while OnAppearing's one-second watch timer runs, so returning to the page does not
        /// start a second counter; the timer clears it itself when it stops after the page closes.
        /// </summary>
        bool watchTimerOn;

        /// <summary>
        /// Login is judged only by the presence of the "UserData" preference; the same test
        /// switches between the login/signup grid and the search bar, and GetContentDetails uses
        /// the result to decide whether to check the subscription at all.
        /// </summary>
        bool CheckIfUserLoggedIn()
        {
            bool loggedIn = Preferences.ContainsKey("UserData");
            LoginSignupGrid.IsVisible = !loggedIn;
            Searcher.IsVisible = loggedIn;
            return loggedIn;
        }

        string UserEmail()
        {
            // Reads the Email field of the stored UserData JSON; with no login it returns an empty
            // string, which is what the ad reports then carry.
            return Preferences.ContainsKey("UserData") ? ((JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty")))["Email"].ToString() : "";
        }

        async void BackCommand(object sender, EventArgs e) => await Navigation.PopAsync();
        async void OpenSearchCommand(object sender, EventArgs e) => await Navigation.PushAsync(new Tablet.Search(SearchValue.Text));
        async void Login_Pressed(object sender, EventArgs e) => await Navigation.PushAsync(new Tablet.LogInSignUp(0));
        async void Signup_Pressed(object sender, EventArgs e) => await Navigation.PushAsync(new Tablet.LogInSignUp(1));

        /// <summary>
        /// The response body under key when it is a CacheObject envelope at most two hours old;
        /// otherwise fetched from path and stored as a new envelope.
        /// </summary>
        async Task<(string Content, bool Fetched)> CachedOrFetched(string key, string path)
        {
            // Any failure while reading the envelope (bad JSON, missing or unparsable Timestamp)
            // falls through to a fresh fetch. The age test accepts up to two hours: stored at
            // 10:00, a read at 11:59 is 1.98 h and is served from the cache, while a read at 12:01
            // refetches.
            if (Application.Current.Properties.TryGetValue(key, out object stored))
            {
                try
                {
                    var cache = JsonConvert.DeserializeObject<ViewLiveTv.CacheObject>(stored.ToString());
                    if ((DateTime.Now - DateTime.Parse(cache.Timestamp)).TotalHours <= 2)
                    {
                        return (cache.Content, false);
                    }
                }
                catch (Exception)
                {
                }
            }
            // GetStringAsync throws on a failed request, so the old entry is not overwritten and
            // the exception reaches the caller's own catch.
            string content = await App.hTTPClient.GetStringAsync(App.apiLink + path);
            // The timestamp is written with DateTime.Now.ToString() and read back with
            // DateTime.Parse, both in the current culture, which is the pairing the age test above
            // depends on.
            Application.Current.Properties[key] = JsonConvert.SerializeObject(new ViewLiveTv.CacheObject { Content = content, Timestamp = DateTime.Now.ToString() });
            // Fetched is true only here; GetTrailersContentListAsync uses it to refresh every
            // per-trailer URL whenever the list itself was refetched.
            return (content, true);
        }

        /// <summary>
        /// Loads the channel, its schedule and banner state, then plays it after its prerolls (none
        /// for subscribers), unless it is off the air (00:30-05:30).
        /// </summary>
        public async Task GetContentDetails(string permalink)
        {
            try
            {
                // On a failed response the method returns before touching any field, so the
                // channel, ads and player state from the previous channel stay as they were.
                var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-details?permalink=" + permalink));
                if (!response.IsSuccessStatusCode)
                {
                    return;
                }
                JObject details = JObject.Parse(await response.Content.ReadAsStringAsync());
                liveTvContentDetails = new LiveNowObject
                {
                    ImageUrl = details["data"]["allposters"]["thumb"].ToString(),
                    VideoUrl = details["data"]["feed_url"].ToString(),
                    LiveChannelName = details["data"]["name"].ToString(),
                    Permalink = details["data"]["permalink"].ToString(),
                    Description = details["data"]["story"].ToString(),
                    ChannelStatus = "WATCHING NOW",
                    ColorStatus = "#ff4040",
                    OutlineColor = Color.FromHex("#ff4040")
                };
                // MovieId and StreamId are the identifiers UVL later posts in the view log and
                // watch history.
                MovieId = details["data"]["id"].ToString();
                StreamId = details["data"]["movie_stream_id"].ToString();
                // ContentPermalink names the channel for analytics, and ads_permalink selects the
                // ad settings that GetAds requests.
                ContentPermalink = ads_permalink = liveTvContentDetails.Permalink;
                // original_source is what PlayChannel plays and what OnAppearing checks before
                // resuming after the page returns.
                original_source = ChosenVideoUrl = liveTvContentDetails.VideoUrl;
                channelBanner.Source = liveTvContentDetails.ImageUrl;
                ChannelName.Text = liveTvContentDetails.LiveChannelName;
                // The story field is parsed as JSON holding a "desc" entry; when it is not JSON
                // the parse throws and LoadSchedule in the same try is skipped as well, leaving
                // the schedule unchanged.
                try
                {
                    ChannelDescription.Text = JObject.Parse(liveTvContentDetails.Description)["desc"]?.ToString();
                    await LoadSchedule();
                }
                catch (Exception)
                {
                }

                // Both flags are reset before the subscription check so the values from an earlier
                // channel or user do not carry over; with no login they stay false, and ads and
                // the free-watch limit apply.
                noAds = false;
                userIsSubscribed = false;
                if (CheckIfUserLoggedIn())
                {
                    await checkIfSubscribed();
                }
                // For viewers who get ads, either the banner ad or the channel image fills the
                // same slot, depending on mobileBannerAdsEnabled.
                if (!noAds)
                {
                    ads.IsVisible = mobileBannerAdsEnabled;
                    channelBanner.IsVisible = !mobileBannerAdsEnabled;
                }

                // Inside the off-air window the player stops and the prompt opens; returning here
                // skips attaching the status handler, the ads and the view-log timer.
                if (DateTime.Now >= unbroadcastStartTime && DateTime.Now <= unbroadcastEndTime)
                {
                    videoPlayer.Stop();
                    notBroadcastingPrompt.IsVisible = true;
                    return;
                }

                videoViewIsActive = true;
                // Removing before adding keeps exactly one VideoUpdateStatus subscription, however
                // many times the user switches channels.
                videoPlayer.UpdateStatus -= VideoUpdateStatus;
                videoPlayer.UpdateStatus += VideoUpdateStatus;
                // Clearing the ad-sequence flags and resetting the stopwatch makes midroll timing
                // start from zero for the new channel.
                PrerollIsPlaying = MidrollIsPlaying = AllPrerollsArePlayed = NoPreroll = false;
                midRollWatch.Reset();
                if (!noAds)
                {
                    await GetAds();
                }
                // With no prerolls (or no ads at all) the channel plays at once; otherwise
                // PlayChannel runs later, from AdFinished after the last preroll.
                if (!noAds && PrerollAds.Count > 0)
                {
                    await RunPrerollAds();
                }
                else
                {
                    NoPreroll = true;
                    PlayChannel();
                }

                // isUpdated goes back to false so the ten-second view-log timer posts once more
                // for this channel.
                isUpdated = false;
                UpdateViewLogs();
                try
                {
                    // Page tracking failures are swallowed so they cannot stop playback that has
                    // already started.
                    DependencyService.Get<App.IGAService>().Track_App_Page("/channel/" + ContentPermalink, "SKYLINE | CHANNEL > " + liveTvContentDetails.LiveChannelName);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Hides the ad row, shows the main player with its controls, plays original_source and
        /// restarts the stopwatch that times the next midroll.
        /// </summary>
        void PlayChannel()
        {
            VideoContainerForAds.IsVisible = false;
            VideoForAdsRowHeight.Height = 0;
            videoContainter.IsVisible = videoContainter.IsEnabled = true;
            videoControlButton.IsVisible = true;
            ads.IsEnabled = true;
            videoPlayer.Source = VideoSource.FromUri(original_source);
            videoPlayer.Play();
            midRollWatch.Start();
        }

        /// <summary>
        /// The ad settings of this channel; a Muvi ad gets its media file and click-through link from
        /// its VAST tag.
        /// </summary>
        async Task GetAds()
        {
            try
            {
                // A failed request or a null result both give an empty list, so the filters below
                // still work and the channel plays without ads.
                ads_details = JsonConvert.DeserializeObject<ObservableCollection<TestAds>>(await App.hTTPClient.GetStringAsync(App.apiLink + "/cms/get-app-ads-settings-details?permalink=" + ads_permalink)) ?? new ObservableCollection<TestAds>();
            }
            catch (Exception)
            {
                ads_details = new ObservableCollection<TestAds>();
            }
            // Only Muvi ads are resolved here: the first MediaFile and ClickThrough under
            // Ad/InLine/Creatives/Creative/Linear of the VAST tag. Any missing element throws, and
            // the empty ad_source makes RunAd skip that ad.
            foreach (var ad in ads_details.Where(a => a.ad_server_type == "Muvi"))
            {
                try
                {
                    XElement linear = XDocument.Parse(await App.hTTPClient.GetStringAsync(ad.ad_tag_url)).Root.Element("Ad").Element("InLine").Element("Creatives").Element("Creative").Element("Linear");
                    ad.ad_source = linear.Element("MediaFiles").Element("MediaFile").Value.Trim();
                    ad.ad_url_link = linear.Element("VideoClicks").Element("ClickThrough").Value.Trim();
                }
                catch (Exception)
                {
                    ad.ad_source = "";
                }
            }
            // Ads whose ad_type is neither "preroll" nor "midroll" end up in neither list and
            // never play.
            PrerollAds = new ObservableCollection<TestAds>(ads_details.Where(a => a.ad_type == "preroll"));
            MidrollAds = new ObservableCollection<TestAds>(ads_details.Where(a => a.ad_type == "midroll"));
            // Both indices start at zero because each run method uses its index, then advances it.
            PrerollIndex = MidrollIndex = 0;
        }

        /// <summary>
        /// The post-increment leaves PrerollIndex equal to the number of prerolls started, which
        /// AdFinished compares with the count. With two prerolls, the first call plays ad 0 and
        /// sets the index to 1; since 1 &lt; 2 the next plays ad 1 and sets it to 2; then 2 &lt; 2
        /// fails and the channel starts. The caller must ensure the list is not empty.
        /// </summary>
        async Task RunPrerollAds()
        {
            PrerollIsPlaying = true;
            await RunAd(PrerollAds[PrerollIndex++]);
        }

        /// <summary>
        /// MidrollIndex has already been wrapped to zero by VideoUpdateStatus when it reached the
        /// end of the list, so midrolls cycle through the list.
        /// </summary>
        async Task RunMidrollAds()
        {
            MidrollIsPlaying = true;
            await RunAd(MidrollAds[MidrollIndex++]);
        }

        async Task RunAd(TestAds ad)
        {
            // report_data is shared: the view, finish, skip and click handlers all post this
            // object with a different action, so it always describes the ad started last.
            report_data = new Report { ad_table_id = ad.ad_table_id, ad_type = ad.ad_type, skippable = ad.skippable, permalink = ad.permalink, ad_server_type = ad.ad_server_type, content_name = ad.content_name, provider_name = ad.provider_name, email = UserEmail(), source = "APP" };
            // The stopwatch and the channel both pause, so time spent on the ad does not count
            // toward the next midroll.
            midRollWatch.Stop();
            videoPlayer.Pause();
            var interstitial = DependencyService.Get<IAdInterstitial>();
            // A Google ad only shows the platform interstitial; its end is detected later in
            // VideoUpdateStatus through mustAutoPlay, which then calls AdFinished.
            if (ad.ad_server_type == "Google" && interstitial != null)
            {
                showingInterstitialAd = GoogleAdIsPlaying = true;
                interstitial.ShowAd();
                return;
            }
            // Any other server type, a Google ad with no interstitial service, or a Muvi ad whose
            // VAST could not be read is treated as already finished, so the sequence continues
            // without a gap.
            if (ad.ad_server_type != "Muvi" || string.IsNullOrEmpty(ad.ad_source))
            {
                AdFinished();
                return;
            }
            LocalAdIsPlaying = true;
            // Only skippable == "1" allows the skip button, and VideoAdUpdateStatus shows it only
            // from the fifth second of the ad.
            show_ads_button = ad.skippable == "1";
            ads_source = ad.ad_source;
            ads_redirection_url = ad.ad_url_link;
            ads.IsEnabled = false;
            videoControlButton.IsVisible = false;
            // The ad row takes its natural height and the ad player matches the main player's
            // current height, so the ad appears in the same space.
            VideoForAdsRowHeight.Height = GridLength.Auto;
            videoPlayerForAds.HeightRequest = videoContainter.Height;
            VideoContainerForAds.IsVisible = true;
            ad_redirection_link.Text = string.IsNullOrEmpty(ad.ad_url_link) ? "" : " Visit: " + ad.ad_url_link;
            ad_link_label.IsVisible = !string.IsNullOrEmpty(ad.ad_url_link);
            // The same remove-then-add pattern as for the main player keeps one ad status handler.
            videoPlayerForAds.UpdateStatus -= VideoAdUpdateStatus;
            videoPlayerForAds.UpdateStatus += VideoAdUpdateStatus;
            videoPlayerForAds.Source = VideoSource.FromUri(ad.ad_source);
            videoPlayerForAds.Play();
            // The "view" report goes out as soon as the ad starts playing, before it is known
            // whether it will finish, be skipped or be clicked.
            report_data.action = "view";
            SaveReports(report_data);
        }

        /// <summary>
        /// An ad ended (played out, skipped, or the interstitial closed): the next preroll, the
        /// channel after the last preroll, or the channel again after a midroll.
        /// </summary>
        async void AdFinished()
        {
            // Clears every ad flag and the ad UI first, so the status handler cannot report this
            // ad finishing a second time.
            LocalAdIsPlaying = show_ads_button = false;
            skip_button.IsVisible = ad_link_label.IsVisible = false;
            ad_redirection_link.Text = "";
            videoPlayerForAds.Stop();
            VideoContainerForAds.IsVisible = false;
            VideoForAdsRowHeight.Height = 0;
            videoControlButton.IsVisible = true;
            ads.IsEnabled = true;
            // The branch follows PrerollIsPlaying: more prerolls left plays the next one; the last
            // one finished starts the channel through PlayChannel; anything else (a midroll, or an
            // ad started outside the preroll sequence) resumes the paused channel.
            if (PrerollIsPlaying && PrerollIndex < PrerollAds.Count)
            {
                await RunPrerollAds();
            }
            else if (PrerollIsPlaying)
            {
                PrerollIsPlaying = false;
                AllPrerollsArePlayed = true;
                PlayChannel();
            }
            else
            {
                // The stopwatch was reset just before the midroll began, so it now counts the full
                // interval to the next midroll from zero.
                MidrollIsPlaying = false;
                videoPlayer.Play();
                midRollWatch.Start();
            }
        }

        void VideoAdUpdateStatus(object sender, EventArgs e)
        {
            // Status updates matter only while a local VAST ad is actually playing on a visible
            // page.
            if (!videoViewIsActive || !LocalAdIsPlaying || videoPlayerForAds.Status != VideoStatus.Playing)
            {
                return;
            }
            // These flags tell Ads_AdsClicked and OnAppearing which player to pause and resume.
            videoPlayerIsActive = false;
            videoPlayerForAdsIsActive = true;
            skip_button.IsVisible = show_ads_button && videoPlayerForAds.Position >= TimeSpan.FromSeconds(5);
            // Requiring a non-zero Duration keeps an ad that has not loaded yet from counting as
            // ended; under one second left counts as played out and sends the "finish" report.
            if (videoPlayerForAds.Duration > TimeSpan.Zero && videoPlayerForAds.TimeToEnd < TimeSpan.FromSeconds(1))
            {
                report_data.action = "finish";
                SaveReports(report_data);
                AdFinished();
            }
        }

        /// <summary>
        /// Runs on every status update of the channel player, and it is also where the end of a
        /// Google interstitial is noticed.
        /// </summary>
        async void VideoUpdateStatus(object sender, EventArgs e)
        {
            if (!videoViewIsActive)
            {
                return;
            }
            var interstitial = DependencyService.Get<IAdInterstitial>();
            // When the interstitial service reports mustAutoPlay, setMustAutoPlay is called on it,
            // the interstitial flags are cleared and AdFinished continues the sequence as for a
            // played-out ad.
            if (showingInterstitialAd && interstitial != null && interstitial.mustAutoPlay())
            {
                interstitial.setMustAutoPlay();
                showingInterstitialAd = GoogleAdIsPlaying = false;
                AdFinished();
                return;
            }
            if (videoPlayer.Status == VideoStatus.Playing)
            {
                videoPlayerIsActive = true;
                videoPlayerForAdsIsActive = false;
                // Marks channel playback so the one-second timer counts free-watch seconds until
                // the next pause.
                recordAccumalation = true;
                if (!noAds)
                {
                    if (!midRollWatch.IsRunning)
                    {
                        midRollWatch.Start();
                    }
                    // Midrolls are checked only while no ad sequence is running. The current
                    // midroll's ad_time gives the seconds of channel play before it: with "300" it
                    // runs after five minutes of playback. A non-numeric ad_time parses to 0, so
                    // the ad runs on the next Playing update.
                    if (MidrollAds.Count > 0 && !MidrollIsPlaying && !PrerollIsPlaying)
                    {
                        if (MidrollIndex >= MidrollAds.Count)
                        {
                            MidrollIndex = 0;
                        }
                        int.TryParse(MidrollAds[MidrollIndex].ad_time, out int adTime);
                        if (midRollWatch.Elapsed >= TimeSpan.FromSeconds(adTime))
                        {
                            midRollWatch.Reset();
                            await RunMidrollAds();
                        }
                    }
                }
                else if (!sessionOnGoing)
                {
                    sessionOnGoing = true;
                    if (await drm.checkDrmStatuS())
                    {
                        videoPlayer.Stop();
                        drm.openGenericPrompt(true, false);
                    }
                    drm.startSessionPolling();
                }
            }
            else if (videoPlayer.Status == VideoStatus.Paused)
            {
                // A pause stops the midroll stopwatch and, for subscribers, the session timer via
                // Change(-1, -1), so the next Playing update opens a new session.
                midRollWatch.Stop();
                if (sessionOnGoing)
                {
                    drm.s?.Change(-1, -1);
                    sessionOnGoing = false;
                }
                // recordAccumalation makes the saving happen once per pause rather than on every
                // Paused update.
                if (recordAccumalation)
                {
                    recordAccumalation = false;
                    SaveWatchedSecs();
                }
            }
        }

        /// <summary>
        /// Adds the seconds watched since the last save to BEAM's free-watch store (non-subscribers).
        /// </summary>
        void SaveWatchedSecs()
        {
            // Only non-subscribers are counted. The new total is the stored total plus the unsaved
            // seconds, and secs resets only when the save succeeds, so a failed save keeps those
            // seconds for the next attempt. Example: stored 100 and secs 15 save 115, then secs
            // becomes 0.
            if (!noAds && beam.saveData(beam.SECOND(), secs + beam.getAccumulatedSecs(), "none"))
            {
                secs = 0;
            }
        }

        public void accumulateWatchTimeForSubs()
        {
            // Called every second by the watch timer. With 110 seconds stored and 10 unsaved, the
            // sum reaches 120, so the channel pauses and the subscribe prompt shows; clearing
            // App.subsNowMustOpen keeps the prompt from reopening every second.
            if (App.subsNowMustOpen && !noAds && beam.getAccumulatedSecs() + secs >= 120)
            {
                videoPlayer.Pause();
                midRollWatch.Stop();
                popupLoadingView.IsVisible = true;
                SaveWatchedSecs();
                App.subsNowMustOpen = false;
            }
        }

        async void OnSkipButtonClicked(object sender, EventArgs e)
        {
            // The skip is reported before AdFinished moves on to the next preroll or back to the
            // channel.
            report_data.action = "skip";
            SaveReports(report_data);
            AdFinished();
        }

        async void test_link(object sender, EventArgs e)
        {
            try
            {
                // BrowserIsOpened keeps OnDisappearing from tearing down the player, and the saved
                // position lets OnAppearing resume the ad where it stopped.
                BrowserIsOpened = true;
                videoPlayerForAds.Pause();
                CurrentPositionofAds = videoPlayerForAds.Position;
                await Browser.OpenAsync(ads_redirection_url, BrowserLaunchMode.SystemPreferred);
                // The "click" report is sent only after OpenAsync returns; if it throws, no click
                // is reported.
                report_data.action = "click";
                SaveReports(report_data);
                AdLinkIsClicked = true;
            }
            catch (Exception)
            {
            }
        }

        void Ads_AdsClicked(object sender, EventArgs e)
        {
            // The flag makes OnDisappearing keep the state and OnAppearing resume whichever player
            // was paused here.
            BannerAdIsClicked = true;
            if (videoPlayerIsActive)
            {
                videoPlayer.Pause();
            }
            else if (videoPlayerForAdsIsActive)
            {
                CurrentPositionofAds = videoPlayerForAds.Position;
                videoPlayerForAds.Pause();
            }
        }

        public async void SaveReports(Report report)
        {
            try
            {
                // Fire-and-forget: the report is posted as serialized JSON in a StringContent, and
                // any failure is ignored so reporting never interrupts playback.
                await App.hTTPClient.PostAsync(new Uri(App.apiLink + "/cms/add-report"), new StringContent(JsonConvert.SerializeObject(report)));
            }
            catch (Exception)
            {
            }
        }

        void UpdateViewLogs()
        {
            // Checks every ten seconds; the timer stops once a view log has been accepted or the
            // page is no longer active.
            Device.StartTimer(TimeSpan.FromSeconds(10), () =>
            {
                if (!videoViewIsActive || isUpdated)
                {
                    return false;
                }
                UVL();
                return true;
            });
        }

        async void UVL()
        {
            // Nothing is logged until the channel is actually playing, so off-air or ad-only time
            // never produces a view log.
            if (isUpdated || videoPlayer.Status != VideoStatus.Playing)
            {
                return;
            }
            try
            {
                var logs = await App.hTTPClient.PostAsync(App.apiLink + "/content/update-view-logs", new StringContent(JsonConvert.SerializeObject(new { contentId = MovieId, streamId = StreamId, currentPosition = videoPlayer.Position, totalDuration = videoPlayer.Duration, videoViewStatus = "complete" })));
                // Only a successful view-log post sets isUpdated, which stops the timer; a failed
                // one is retried on the next tick.
                isUpdated = logs.IsSuccessStatusCode;
                if (Preferences.ContainsKey("UserData"))
                {
                    // Watch history is recorded only for logged-in users, with the access date as
                    // yyyy-MM-dd.
                    await App.hTTPClient.PostAsync(App.apiLink + "/content/update-watch-history", new StringContent(JsonConvert.SerializeObject(new { contentId = MovieId, dateaccessed = DateTime.Now.ToString("yyyy-MM-dd"), consumerEmail = UserEmail() })));
                }
            }
            catch (Exception)
            {
            }
        }

        void OnPlayPauseButtonClicked(object sender, EventArgs e)
        {
            // The button acts only in the Playing and Paused states; during loading or when
            // stopped it does nothing.
            if (videoPlayer.Status == VideoStatus.Playing)
            {
                isUserPaused = true;
                videoPlayer.Pause();
            }
            else if (videoPlayer.Status == VideoStatus.Paused)
            {
                isUserPaused = false;
                videoPlayer.Play();
            }
        }

        async void videoPlayerFocus(object sender, EventArgs e)
        {
            // The control shows at full opacity, then fades out over one second after two seconds.
            videoControlButton.Opacity = 1;
            await Task.Delay(2000);
            videoControlButton.FadeTo(0, 1000);
        }

        void ChangeScreenOrientation(object sender, EventArgs e)
        {
            isFullscreen = !isFullscreen;
            Navibar.IsVisible = !isFullscreen;
            // In fullscreen the navigation bar hides and the player takes the page height less 60;
            // otherwise it goes back to a fixed 420.
            videoContainter.HeightRequest = isFullscreen ? Height - 60 : 420;
        }

        async void ChannelListView1_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var channel = e.ItemData as LiveNowObject;
            if (channel == null)
            {
                return;
            }
            // Ads and playback of the old channel end before anything else, and its unsaved watch
            // seconds are saved, so the free-watch total carries across channels.
            videoPlayer.Stop();
            videoPlayerForAds.Stop();
            LocalAdIsPlaying = PrerollIsPlaying = MidrollIsPlaying = false;
            skip_button.IsVisible = ad_link_label.IsVisible = false;
            VideoContainerForAds.IsVisible = false;
            recordAccumalation = false;
            SaveWatchedSecs();
            // When the DRM check reports true, the prompt opens and the old channel stays stopped
            // instead of loading the new one.
            if (await drm.checkDrmStatuS())
            {
                drm.openGenericPrompt(true, false);
                return;
            }
            IsBusy.IsVisible = IsBusy.IsRunning = true;
            await GetContentDetails(channel.Permalink);
            IsBusy.IsVisible = IsBusy.IsRunning = false;
        }

        void CloseNotBroadcastingPrompt(object sender, EventArgs e)
        {
            // Closing the off-air prompt also leaves the page, since there is nothing to play.
            notBroadcastingPrompt.IsVisible = false;
            Navigation.PopAsync();
        }

        async void TrailerList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var trailer = e.ItemData as TrailersObject;
            if (trailer == null || string.IsNullOrEmpty(trailer.VideoUrl))
            {
                return;
            }
            // The full-video counter is reset before the connectivity and DRM checks, so it is
            // reset even when the trailer does not open.
            beam.resetData(beam.FULLVID());
            if (!CrossConnectivity.Current.IsConnected)
            {
                await Navigation.PushModalAsync(new NoConnectionPage());
                return;
            }
            // The DRM check applies only to logged-in users; guests go straight to the trailer
            // page.
            if (authServices.CheckIfUserLoggedInT() && await drm.checkDrmStatus())
            {
                drm.openGenericPrompt(false, false);
                return;
            }
            // The row's trailer is copied into the trailer page's own TrailersObject type, field
            // by field.
            await Navigation.PushAsync(new PlayTrailersTabletView(new TrailersTabletView.TrailersObject
            {
                ImageUrl = trailer.ImageUrl,
                VideoName = trailer.VideoName,
                VideoDuration = trailer.VideoDuration,
                Permalink = trailer.Permalink,
                VideoUrl = trailer.VideoUrl,
                FullVideoPermalink = trailer.FullVideoPermalink,
                Genre = trailer.Genre
            }), true);
        }

        /// <summary>
        /// The VOD item that the popup's share / watch now (and a tile tap) act on.
        /// </summary>
        void SetPopupItem(NewVideoOnDemandObject vod)
        {
            // The fields set here are the ones the popup's share and watch-now handlers read, so
            // this must run before the popup or Card_Front.
            PopupPermalink = vod.Permalink;
            PopupVideoTitle = vod.VideoTitle;
            ImageUrl = vod.ImageUrl;
            CPPermalink = vod.Genre;
            // Genre holds the content partner permalink: "Cp-pilipinas-hd" gives ContentPartner
            // "pilipinas-hd" and ContentPartnerName "PILIPINAS HD".
            ContentPartner = CPPermalink.Replace("Cp-", "");
            ContentPartnerName = ContentPartner.Replace("-", " ").ToUpper();
            ThisIsPpv = vod.IsPpv;
            ThisIsMuviID = vod.MuviID;
        }

        void ContentPartnersVideoShare_Tapped(object sender, EventArgs e)
        {
            // The tapped view's first gesture recognizer carries the VOD item as its
            // CommandParameter; a view built any other way makes the casts throw.
            SetPopupItem((NewVideoOnDemandObject)((TapGestureRecognizer)((View)sender).GestureRecognizers[0]).CommandParameter);
            popupLayout.Show();
        }

        void VODRow_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            SetPopupItem((NewVideoOnDemandObject)e.ItemData);
            // A tile tap skips the popup and goes straight to Card_Front, passing the list as
            // sender.
            Card_Front(sender, EventArgs.Empty);
        }

        private void GeneratePopupLayout()
        {
            popupLayout.PopupView.ShowCloseButton = false;
            popupLayout.PopupView.ShowHeader = false;
            popupLayout.PopupView.ShowFooter = false;
            popupLayout.PopupView.HeightRequest = 150;
            popupLayout.PopupView.WidthRequest = 200;
            popupLayout.PopupView.BackgroundColor = Color.Transparent;
            // The content view is built once, and the template returns that same instance each
            // time the popup opens.
            View content = CreatePopupContent();
            popupLayout.PopupView.ContentTemplate = new DataTemplate(() => content);
            // Every call adds another handler, so the recognizers respond more than once if this
            // runs more than once.
            tapGestureRecognizer.Tapped += shareLabel_TapGestureRecognizer_Tapped;
            watchNowPopup_Tapped.Tapped += Card_Front;
        }

        private async Task<bool> checkIfContentIsBought(string email, string muviID)
        {
            // Any success status counts as bought; the body is not read.
            HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/check/alacarte?email=" + email + "&muviID=" + muviID));
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The premium prompt of a PPV title the user has not bought: its "Alacarte" price and the
        /// purchase the buy button opens.
        /// </summary>
        public async void openPremPrompt(string email, string name, string subsName, string muviID, string muviName)
        {
            premiumPrompt.IsVisible = true;
            premPromptLoader.IsVisible = premPromptLoader.IsRunning = true;
            btnPremium.IsVisible = false;
            // The list is cleared first so that alacarte[0], which btnPremium_Clicked reads, is
            // always this title.
            alacarte.Clear();
            alacarte.Add(new AlacarteDataStruct { Email = email, Name = name, SubsName = subsName, MuviID = muviID, MuviName = muviName });
            try
            {
                var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/get/subscription-details"));
                if (response.IsSuccessStatusCode)
                {
                    foreach (var plan in (JContainer)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync()))
                    {
                        if (plan["name"].ToString() == "Alacarte")
                        {
                            AlacartePrice = plan["price"].ToString();
                            btnPremium.Text = "BUY NOW! PHP " + Math.Floor(Convert.ToDouble(AlacartePrice)).ToString();
                        }
                    }
                }
                // If the request or parsing throws, the loader keeps spinning and the buy button
                // stays hidden.
                premPromptLoader.IsVisible = premPromptLoader.IsRunning = false;
                btnPremium.IsVisible = true;
            }
            catch (Exception)
            {
            }
        }

        async void btnPremium_Clicked(object sender, EventArgs e)
        {
            premiumPrompt.IsVisible = false;
            AlacarteDataStruct item = alacarte[0];
            // The payment path is the five stored values in the order email, name, subscription
            // name, ID, title.
            await Navigation.PushAsync(new PaymentWebView(App.beamlink + "/alacarte-payment/" + item.Email + "/" + item.Name + "/" + item.SubsName + "/" + item.MuviID + "/" + item.MuviName));
        }

        void OnTapClose(object sender, EventArgs e)
        {
            premiumPrompt.IsVisible = false;
        }

        async void btnSubNow_Clicked(object sender, EventArgs e)
        {
            // toSubscription keeps OnDisappearing from stopping the player while the subscription
            // page covers this one.
            videoPlayer.Pause();
            popupLoadingView.IsVisible = false;
            toSubscription = true;
            await Navigation.PushModalAsync(new Subscription(false));
            App.mustOpen = false;
        }

        void btnNotNow_Clicked(object sender, EventArgs e)
        {
            // Declining resumes both the midroll stopwatch and the channel that
            // accumulateWatchTimeForSubs paused.
            popupLoadingView.IsVisible = false;
            midRollWatch.Start();
            videoPlayer.Play();
        }

        public async Task GetLiveTvBannerAsync(string permalink)
        {
            try
            {
                liveChannels.Clear();
                // The list comes from the two-hour cache shared with other views under
                // "liveTvBannerCache"; every entry is marked as a grey "LIVE CHANNEL".
                foreach (JToken channel in JObject.Parse((await CachedOrFetched("liveTvBannerCache", "/content/get-content-list?permalink=tv")).Content)["data"])
                {
                    liveChannels.Add(new LiveNowObject
                    {
                        ImageUrl = channel["allposters"]["thumb"].ToString(),
                        VideoUrl = channel["feed_url"].ToString(),
                        LiveChannelName = channel["name"].ToString(),
                        Permalink = channel["permalink"].ToString(),
                        Description = channel["story"].ToString(),
                        ChannelStatus = "LIVE CHANNEL",
                        ColorStatus = "#b4b4b4",
                        OutlineColor = Color.Transparent
                    });
                }
                ChannelListView1.ItemsSource = liveChannels;
                // The channel with the given permalink is selected in the list; when none matches,
                // no item is selected.
                ChannelListView1.SelectedItem = liveChannels.FirstOrDefault(c => c.Permalink == permalink);
            }
            catch (Exception)
            {
            }
        }

        public async Task GetVODVideoList()
        {
            try
            {
                VODContentCollection.Clear();
                foreach (JToken item in JObject.Parse((await CachedOrFetched("VODCache", "/content/get-content-list?permalink=movie")).Content)["data"])
                {
                    // Items with no genre, or whose first genre is "Content-partner", are left
                    // out.
                    if (item["genre"].Count() == 0 || item["genre"][0].ToString() == "Content-partner")
                    {
                        continue;
                    }
                    VODContentCollection.Add(new NewVideoOnDemandObject
                    {
                        ImageUrl = item["allposters"]["thumb"].ToString(),
                        Permalink = item["permalink"].ToString(),
                        VideoTitle = item["name"].ToString(),
                        BorderColor = Color.Transparent,
                        IsPpv = item["is_ppv"].ToString() != "0",
                        MuviID = item["movie_id"].ToString(),
                        Genre = item["genre"][0].ToString()
                    });
                }
                // Each row keeps the items whose first genre contains that partner slug, in
                // shuffled order; items matching neither slug are loaded but not shown.
                VODPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(vod => vod.Genre.Contains("Cp-pilipinas-hd")));
                VODIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(vod => vod.Genre.Contains("Cp-island-living")));
                VODPilipinasHDObjects.Shuffle();
                VODIslandLivingObjects.Shuffle();
                VODPilipinasHDRow.ItemsSource = VODPilipinasHDObjects;
                VODIslandLivingRow.ItemsSource = VODIslandLivingObjects;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The trailer list; each trailer's playable URL is kept under "trailerListCache1", "2", ...
        /// as LiveTvTabletView keeps them, and fetched again when the list itself was.
        /// </summary>
        public async Task GetTrailersContentListAsync()
        {
            try
            {
                // ContentPartnersTrailer is cleared only after the list is obtained, so a failed
                // fetch leaves the earlier rows in place.
                var list = await CachedOrFetched("trailerListCache", "/content/get-trailer-list?permalink=trailer");
                ContentPartnersTrailer.Clear();
                int counter = 1;
                foreach (JToken child in JObject.Parse(list.Content)["data"])
                {
                    string key = "trailerListCache" + counter;
                    // A fresh list refetches every trailer URL; a cached list fetches only the
                    // keys that are missing.
                    if (list.Fetched || !Application.Current.Properties.ContainsKey(key))
                    {
                        var feed = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-video-details?content_uniq_id=" + child["muvi_uniq_id"] + "&stream_uniq_id=" + child["movie_stream_uniq_id"]));
                        if (!feed.IsSuccessStatusCode)
                        {
                            // A failed detail fetch drops that key and still advances the counter,
                            // so keys stay tied to list positions. If the third trailer fails,
                            // "trailerListCache3" is removed, that trailer is skipped, and the
                            // fourth still uses "trailerListCache4".
                            Application.Current.Properties.Remove("trailerListCache" + counter++);
                            continue;
                        }
                        Application.Current.Properties[key] = JObject.Parse(await feed.Content.ReadAsStringAsync())["videoUrl"].ToString();
                    }
                    counter++;
                    ContentPartnersTrailer.Add(new TrailersObject
                    {
                        ImageUrl = child["allposters"]["thumb"].ToString(),
                        VideoName = child["name"].ToString(),
                        VideoUrl = Application.Current.Properties[key].ToString(),
                        VideoDuration = child["video_duration"].ToString(),
                        Permalink = child["permalink"].ToString(),
                        FullVideoPermalink = child["custom_meta_data"]["full_video_permalink"].ToString(),
                        Genre = child["genre"].Count() > 0 ? child["genre"][0].ToString() : ""
                    });
                }
                TrailerList.ItemsSource = ContentPartnersTrailer;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Resumes whatever OnDisappearing left alone, starts the free-watch counter once, and on
        /// iOS starts the screen-recording overlay check.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            CheckIfUserLoggedIn();
            App.currentOpenView = "PlayLiveTvTabletView";
            toSubscription = false;
            videoViewIsActive = true;
            // Returning from a banner or ad link resumes the local ad at its saved position if it
            // was the active player, otherwise the channel.
            if (BannerAdIsClicked || BrowserIsOpened)
            {
                if (videoPlayerForAdsIsActive && LocalAdIsPlaying)
                {
                    videoPlayerForAds.Position = CurrentPositionofAds;
                    videoPlayerForAds.Play();
                }
                else
                {
                    videoPlayer.Play();
                }
                BannerAdIsClicked = BrowserIsOpened = false;
            }
            else if (closing && !string.IsNullOrEmpty(original_source) && !notBroadcastingPrompt.IsVisible)
            {
                videoPlayer.UpdateStatus += VideoUpdateStatus;
                videoPlayer.Play();
            }
            closing = false;
            if (!watchTimerOn)
            {
                watchTimerOn = true;
                // Every second, adds one to secs while a non-subscriber is watching and checks the
                // 120-second limit; once the page has closed it saves the remaining seconds and
                // stops.
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    if (closing)
                    {
                        recordAccumalation = false;
                        SaveWatchedSecs();
                        watchTimerOn = false;
                        return false;
                    }
                    if (recordAccumalation && !noAds)
                    {
                        secs++;
                        accumulateWatchTimeForSubs();
                    }
                    return true;
                });
            }
            if (Device.RuntimePlatform == Device.iOS)
            {
                overlayBlackScreen = true;
                // While the page is shown, the overlay covers the player whenever it is playing
                // and the screen-recording service reports recording; OnDisappearing ends this
                // timer by clearing overlayBlackScreen.
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    overLay.IsVisible = videoPlayer.Status == VideoStatus.Playing && DependencyService.Get<ScreenRecord>()?.IsRecording() == true;
                    return overlayBlackScreen;
                });
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            overlayBlackScreen = false;
            // Leaving for an interstitial, the subscription page, the browser or a banner ad keeps
            // all playback state, so OnAppearing can resume where it stopped.
            if (showingInterstitialAd || toSubscription || BrowserIsOpened || BannerAdIsClicked)
            {
                return;
            }
            // closing makes the watch timer save and stop, and the DRM session and polling end
            // here.
            closing = true;
            videoPlayer.Stop();
            videoPlayerForAds.Stop();
            videoViewIsActive = false;
            drm.stop = true;
            drm.s?.Change(-1, -1);
            sessionOnGoing = false;
            // Both status handlers are detached; OnAppearing reattaches only the channel's, and
            // RunAd reattaches the ad player's when the next ad starts.
            videoPlayer.UpdateStatus -= VideoUpdateStatus;
            videoPlayerForAds.UpdateStatus -= VideoAdUpdateStatus;
        }
    }
}
