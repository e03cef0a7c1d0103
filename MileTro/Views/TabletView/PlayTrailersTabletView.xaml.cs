/*
 * Plays one trailer and fills its page with details and related content. The constructors build
 * the item templates, check the login, prepare the popup and set the banner image, then start
 * LoadAsync. LoadAsync runs its steps one after another, and the flags written by early steps
 * (mobileBannerAdsEnabled, noAds, userIsSubscribed) are read by later ones. Player status events
 * drive the rest: entering Playing starts a drm session check, and Paused saves accumulated
 * seconds or shows the end-of-trailer prompt. The videoViewIsActive flag ends both the five-second
 * UpdateViewLogs timer and the status subscription.
 */
using MileTro.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using FFImageLoading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfRating.XForms;
using MileTro.Services;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Plugin.InAppBilling;
using Syncfusion.ListView.XForms;
using System.Threading;
using Syncfusion.XForms.PopupLayout;
using Color = Xamarin.Forms.Color;
using Grid = Xamarin.Forms.Grid;
using FormsVideoLibrary;
using FormsControls.Base;

namespace MileTro.Views.TabletView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayTrailersTabletView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// drm is checked and polled when playback starts. beam receives the accumulated seconds
        /// when a logged-in, unsubscribed user pauses.
        /// </summary>
        DRM drm = new DRM();
        BEAM beam = new BEAM();
        public string ImageUrl { get; set; }
        public string TrailerVideoName { get; set; }
        public string MovieId { get; set; }
        public string StreamId { get; set; }
        public bool isUpdated { get; set; }
        public string FullVideoPermalink { get; set; }
        public string Permalink { get; set; }
        /// <summary>
        /// Holds the resolution string of the stream that actually plays. It starts at "240" in
        /// GetContentDetails and is sent to analytics.
        /// </summary>
        public string video_resolution { get; set; }
        bool noAds = false;
        SfPopupLayout popupLayout = new SfPopupLayout();
        AuthServices authServices = new AuthServices();
        public bool isPortrait { get; set; } = true;
        /// <summary>
        /// Starts true, so if the status request fails or returns an empty status, the ad layout is
        /// chosen.
        /// </summary>
        bool mobileBannerAdsEnabled = true;
        public bool isUserPaused { get; set; } = false;
        ObservableCollection<LiveNowObject> liveChannels = new ObservableCollection<LiveNowObject>();
        ObservableCollection<TrailersObject> ContentPartnersTrailer = new ObservableCollection<TrailersObject>();
        ObservableCollection<VideoOnDemandObject> ContentPartnersVOD = new ObservableCollection<VideoOnDemandObject>();
        ObservableCollection<TrailersContentPage.VideoProfile> VideoProfiling = new ObservableCollection<TrailersContentPage.VideoProfile>();
        bool showingInterstitialAd = false;
        /// <summary>
        /// Lets the drm check and polling start only once per stretch of playback. It is cleared on
        /// pause so that the next play starts them again.
        /// </summary>
        bool sessionOnGoing = false;
        TimeSpan postRoll = new TimeSpan();
        bool postRollShown = false;
        /// <summary>
        /// Stops the end-of-trailer prompt from reappearing on repeated Paused events. It is reset
        /// when playback resumes or a new source is loaded.
        /// </summary>
        bool fullVidPromptShown = false;
        bool goingToLogIn = false;
        bool executingShare = false;
        bool isFullscreen = false;
        /// <summary>
        /// When this is not zero and the platform is iOS, setPosition runs each time playback
        /// reaches Playing.
        /// </summary>
        TimeSpan POSITION = new TimeSpan();

        public bool isOpen = false;
        bool toLoggedInPage = false;
        bool closing = false;
        bool overlayBlackScreen = false;
        bool recordAccumalation = false;
        /// <summary>
        /// Added to beam's accumulated seconds on pause, and reset to zero only when saveData
        /// reports success.
        /// </summary>
        int secs = 0;
        bool toSubscription = false;

        public PlayTrailersTabletView(TrailersTabletView.TrailersObject detail)
        {
            // Must run first, because channelBanner and the other named elements used below are
            // created here.
            InitializeComponent();
            SetItemTemplates();

            CheckIfUserLoggedIn();
            GeneratePopupLayout();

            channelBanner.Source = detail.ImageUrl;

            // Not awaited: the constructor goes on once LoadAsync reaches its first await. The
            // assignments below can therefore finish before the content loads.
            LoadAsync(detail.Permalink);
            FullVideoPermalink = detail.FullVideoPermalink;
            Permalink = detail.Permalink;
            isUpdated = false;

            UpdateViewLogs();

        }

        /// <summary>
        /// This overload never sets FullVideoPermalink, so hasFullVideo is false and the end prompt
        /// uses its "without full video" color.
        /// </summary>
        public PlayTrailersTabletView(string permalink, string imgUrl)
        {
            InitializeComponent();
            SetItemTemplates();

            CheckIfUserLoggedIn();
            GeneratePopupLayout();

            channelBanner.Source = imgUrl;

            LoadAsync(permalink);
            Permalink = permalink;
            isUpdated = false;

            UpdateViewLogs();

        }

        /// <summary>
        /// The slide-from-right animation, short in duration, that the animation page base uses.
        /// The new modifier hides any inherited member of the same name.
        /// </summary>
        public new FormsControls.Base.IPageAnimation PageAnimation { get; } = new SlidePageAnimation
        {
            Duration = AnimationDuration.Short,
            Subtype = AnimationSubtype.FromRight
        };

        /// <summary>
        /// Both hooks are empty and exist only to satisfy IAnimationPage.
        /// </summary>
        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        List<AlacarteDataStruct> adsList = new List<AlacarteDataStruct>();
        ObservableCollection<NewVideoOnDemandObject> vodContentCollection = new ObservableCollection<NewVideoOnDemandObject>();
        ObservableCollection<NewVideoOnDemandObject> vodPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>();
        ObservableCollection<NewVideoOnDemandObject> vodIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>();
        VODTabletView.VideoOnDemandObject videoOnDemandObject;
        string PopupPermalink = "";
        string PopupVideoTitle = "";
        bool ThisIsPpv = false;
        string ThisIsMuviID;
        List<AlacarteDataStruct> alacarte = new List<AlacarteDataStruct>();
        string SubsPlan;
        string AlacartePrice;

        public bool userIsSubscribed { get; set; }

        /// <summary>
        /// Reads the banner-ad switch from the server into mobileBannerAdsEnabled. Any exception is
        /// swallowed and leaves the flag unchanged.
        /// </summary>
        public async Task GetMobileBannerStatus()
        {
            try
            {
                DateTime dt = DateTime.Now;
                // The current time in the query makes each request URL different.
                HttpResponseMessage httpResponse = await App.hTTPClient.GetAsync(new Uri(App.apiLink
                    + "/cms/get-emba?" + "i=" + dt.ToString()));
                if (httpResponse.IsSuccessStatusCode)
                {
                    string result = await httpResponse.Content.ReadAsStringAsync();

                    var tb = JsonConvert.DeserializeObject<ObservableCollection<EnableMobileBanner>>(result);

                    // Only the first element is read. An empty array throws, and the catch
                    // swallows it.
                    string embaStat = tb[0].emba_status;

                    // An empty status keeps the previous value. "1" enables banner ads and any
                    // other number disables them.
                    if (embaStat != "")
                    {
                        if (int.Parse(embaStat) == 1)
                        {
                            mobileBannerAdsEnabled = true;
                        }
                        else
                        {
                            mobileBannerAdsEnabled = false;
                        }
                    }
                    Console.WriteLine(mobileBannerAdsEnabled.ToString() + " : mobileBannerAdsEnabled");
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Expects the "UserData" preference to hold JSON with an Email field. The caller checks
        /// that the key exists before calling.
        /// </summary>
        private async Task checkIfSubscribed()
        {
            JContainer userDataJsonParsed = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
            var httpResponse = await App.hTTPClient.GetAsync(new Uri(App.apiLink
                           + "/auth/check_user_subscriptionV2?" + "email=" + userDataJsonParsed["Email"].ToString()));
            if (httpResponse.IsSuccessStatusCode)
            {
                string result = await httpResponse.Content.ReadAsStringAsync();
                var userSubscribedResultParsed = JObject.Parse(result);
                // The flag is compared as a string, so only the exact text "1" counts as
                // subscribed.
                if (userSubscribedResultParsed["is_subscribed"].ToString() == "1")
                {
                    ads.IsVisible = false;
                    noAds = true;
                    userIsSubscribed = true;
                }
                else
                {
                    if (mobileBannerAdsEnabled)
                    {
                        channelBanner.IsVisible = false;
                        ads.IsVisible = true;
                    }
                    else
                    {
                        channelBanner.IsVisible = true;
                        ads.IsVisible = false;
                    }
                    noAds = false;
                    userIsSubscribed = false;
                }
            }
            else
            {
                // A failed request is treated exactly like an unsubscribed user.
                if (mobileBannerAdsEnabled)
                {
                    channelBanner.IsVisible = false;
                    ads.IsVisible = true;
                }
                else
                {
                    channelBanner.IsVisible = true;
                    ads.IsVisible = false;
                }
                noAds = false;
                userIsSubscribed = false;
            }
        }

        /// <summary>
        /// Each step waits for the one before it, so the content details, and with them the ad
        /// layout, are settled before the lists load.
        /// </summary>
        private async Task LoadAsync(string permalink)
        {
            // get details
            await GetContentDetails(permalink);
            await GetTrailersContentListAsync(permalink);
            await GetLiveTvBannerAsync();
            await GetVODVideoList();
        }

        private bool hasFullVideo()
        {
            if (!string.IsNullOrEmpty(FullVideoPermalink))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Chooses the ad layout, then makes two requests. The first gets the content details; the
        /// second uses the IDs from that response to get the video details that set up the player,
        /// the quality list, the text fields and analytics.
        /// </summary>
        public async Task GetContentDetails(string Permalink)
        {
            // Runs first so that mobileBannerAdsEnabled is current when the layout branches below
            // read it.
            await GetMobileBannerStatus();
            try
            {
                if (Preferences.ContainsKey("UserData"))
                {
                    await checkIfSubscribed();
                }
                else
                {
                    // Visitors with no stored user data get the same layout choice as unsubscribed
                    // users.
                    if (mobileBannerAdsEnabled)
                    {
                        channelBanner.IsVisible = false;
                        ads.IsVisible = true;
                    }
                    else
                    {
                        ads.IsVisible = false;
                        channelBanner.IsVisible = true;
                    }
                    noAds = false;
                }

                var httpResponse = await App.hTTPClient.GetAsync(new Uri(App.apiLink
                        + "/content/get-content-details?" + "permalink="
                         + Permalink + "&contentType=trailer"));
                if (httpResponse.IsSuccessStatusCode)
                {
                    string result = await httpResponse.Content.ReadAsStringAsync();
                    var contentDetailResultParsed = JObject.Parse(result);
                    JContainer cdRes = (JContainer)JsonConvert.DeserializeObject(result);



                    // muvi_uniq_id and movie_stream_uniq_id from the first response key this
                    // request.
                    var httpResponseGVD = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-video-details?" + "content_uniq_id=" + contentDetailResultParsed["data"]["muvi_uniq_id"].ToString() + "&stream_uniq_id=" + contentDetailResultParsed["data"]["movie_stream_uniq_id"].ToString()));
                    if (httpResponseGVD.IsSuccessStatusCode)
                    {
                        string gvdresult = await httpResponseGVD.Content.ReadAsStringAsync();
                        var contentGVDetailResultParsed = JObject.Parse(gvdresult);
                        JContainer gvrdr = (JContainer)JsonConvert.DeserializeObject(gvdresult);
                        video_resolution = "240";
                        // A new collection is built on every call, so quality entries from an
                        // earlier load do not carry over.
                        VideoProfiling = new ObservableCollection<TrailersContentPage.VideoProfile>();

                        foreach (var item in gvrdr["videoDetails"])
                        {
                            string label = item["resolution"].ToString();

                            // "BEST" is relabeled one step above the second entry. For example, if
                            // entry 1 is "720", BEST shows as "1080". With a single entry, or an
                            // unlisted second value, the label stays "BEST".
                            if (item["resolution"].ToString() == "BEST" && ((JArray)gvrdr["videoDetails"]).Count > 1)
                            {
                                if (gvrdr["videoDetails"][1]["resolution"].ToString() == "720")
                                {
                                    label = "1080";
                                }
                                else if (gvrdr["videoDetails"][1]["resolution"].ToString() == "480")
                                {
                                    label = "720";
                                }
                                else if (gvrdr["videoDetails"][1]["resolution"].ToString() == "360")
                                {
                                    label = "480";
                                }
                                else if (gvrdr["videoDetails"][1]["resolution"].ToString() == "240")
                                {
                                    label = "360";
                                }
                                else if (gvrdr["videoDetails"][1]["resolution"].ToString() == "144")
                                {
                                    label = "240";
                                }
                            }

                            VideoProfiling.Add(new TrailersContentPage.VideoProfile() { VideoLabel = label, VideoUrl = item["url"].ToString() });

                            // The entry whose URL equals videoUrl sets the reported resolution. If
                            // none matches, "240" stays.
                            if (contentGVDetailResultParsed["videoUrl"].ToString() == item["url"].ToString())
                            {
                                video_resolution = item["resolution"].ToString();
                            }
                        }

                        TrailerVideoName = cdRes["data"]["name"].ToString();
                        MovieId = cdRes["data"]["id"].ToString();
                        StreamId = cdRes["data"]["movie_stream_id"].ToString();
                        videoPlayer.Source = VideoSource.FromUri(contentGVDetailResultParsed["videoUrl"].ToString());
                        fullVidPromptShown = false;

                        var formattedString = new FormattedString();

                        SelectedVideoDuration.Text = contentDetailResultParsed["data"]["video_duration"].ToString();
                        SelectedVideoGenre.Text = contentDetailResultParsed["data"]["custom_meta_data"]["episode_genre"].ToString();
                        SelectedVideoCast.Text = contentDetailResultParsed["data"]["custom_meta_data"]["cast1"].ToString();
                        SelectedVideoDirector.Text = contentDetailResultParsed["data"]["custom_meta_data"]["director1"].ToString();
                        // An empty story shows "No description available" instead.
                        _LiveChannelName.Text = (contentDetailResultParsed["data"]["story"]).ToString() == "" ? "No description available" : contentDetailResultParsed["data"]["story"].ToString();

                        // Awaited, so the bandwidth event is sent before the two analytics events
                        // below.
                        await GetUserBandwidth();

                        // For analytics
                        try
                        {
                            // The analytics user is "Visitor" unless user data is stored, and then
                            // it is the email. The tracking ID falls back to the video name when
                            // the app property is missing.
                            string userGAid = "Visitor";
                            string gaTrackingID = TrailerVideoName;

                            if (Preferences.ContainsKey("UserData"))
                            {
                                JContainer userDataJsonParsed = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
                                userGAid = userDataJsonParsed["Email"].ToString();
                            }

                            if (Application.Current.Properties.ContainsKey("GATrackingID"))
                            {
                                gaTrackingID = Application.Current.Properties["GATrackingID"].ToString();
                            }
                            DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Video Resolution", cdRes["data"]["name"].ToString(), video_resolution, gaTrackingID);
                            DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Play Trailer", cdRes["data"]["name"].ToString(), userGAid, gaTrackingID);
                        }
                        catch (Exception ex)
                        {
                        }
                    }

                    // Set ui content to page
                    BindingContext = this;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the try, including a missing JSON key, ends in this alert.
                // Fields already assigned keep their values.
                await DisplayAlert("Error", "Unable to load the video details. Please try again.", "OK");
            }
            finally
            {
                // Runs after success and failure alike, so the player is shown and the handler
                // attached either way. Each call adds one more subscription.
                videoPlayer.UpdateStatus += OnStatusChanged;
                videoPlayer.IsVisible = true;
                // This keeps a roughly 16:9 frame: a width of 1280 gives a height of about 719.
                UpperGrid.HeightRequest = videoContainter.Width / 1.78;
            }
        }

        /// <summary>
        /// Defaults to true. Once false, the UpdateViewLogs timer stops at its next tick, and the
        /// next status event unsubscribes this handler.
        /// </summary>
        public bool videoViewIsActive
        {
            get;
            set;
        } = true;

        /// <summary>
        /// async void, so the awaits inside run after the event raiser has returned. Only the
        /// Playing and Paused statuses are acted on.
        /// </summary>
        public async void OnStatusChanged(object sender, EventArgs args)
        {
            if (videoViewIsActive)
            {
                VideoPlayer Instance = (VideoPlayer)sender;

                var status = Instance.Status;
                if (Instance.Status == VideoStatus.Playing)
                {
                    fullVidPromptShown = false;
                    recordAccumalation = true;
                    drm.stop = false;
                    // Applies only when a position is stored and the platform is iOS.
                    if (POSITION != new TimeSpan() && Xamarin.Forms.Device.RuntimePlatform == "iOS")
                    {
                        setPosition();
                    }

                    if (Preferences.ContainsKey("UserData") && !sessionOnGoing)
                    {
                        sessionOnGoing = true;
                        // When the check returns true, playback stops and the prompt opens.
                        // Polling still starts afterwards.
                        if (await drm.checkDrmStatuS())
                        {
                            videoPlayer.Stop();
                            drm.openGenericPrompt(true, false);
                        }
                        drm.startSessionPolling();
                    }
                }

                if (Instance.Status == VideoStatus.Paused)
                {
                    // Saves seconds only after a play has set recordAccumalation, and only for a
                    // user who is logged in but not subscribed. Clearing the flag stops repeat
                    // saves until the next play.
                    if (recordAccumalation && authServices.CheckIfUserLoggedInT() && !userIsSubscribed && Instance.Status == VideoStatus.Paused)
                    {
                        recordAccumalation = false;
                        // For example, if secs is 0 and beam reports 45, then 45 is saved.
                        int secstot = secs + beam.getAccumulatedSecs();
                        if (beam.saveData(beam.SECOND(), secstot, "none"))
                        {
                            secs = 0;
                        }
                    }

                    // The end-of-trailer prompt is only for users who are not logged in, and shows
                    // once until the flag is reset.
                    if (!fullVidPromptShown && !authServices.CheckIfUserLoggedInT())
                    {
                        TimeSpan time1 = videoPlayer.Position;
                        TimeSpan time1_ = new TimeSpan(time1.Ticks);

                        TimeSpan time2 = videoPlayer.Duration;
                        TimeSpan time2_ = new TimeSpan(time2.Ticks);

                        // The prompt counts as the end when paused within one second of the
                        // duration. With a 90-second trailer, a pause at 89.2 s qualifies and a
                        // pause at 88 s does not.
                        if (time1_ >= time2_.Subtract(new TimeSpan(0, 0, 1)))
                        {
                            if (hasFullVideo())
                            { // WITH FULLVIDEO 
                                btnOk.BackgroundColor = Color.FromHex("#175BAD");
                            }
                            else
                            {
                                //WITHOUT FULLVIDEO
                                btnOk.BackgroundColor = Color.FromHex("#757575");
                            }

                            fullVideoView.IsVisible = true;
                            IsBusy.IsVisible = true;
                            IsBusy.IsRunning = true;
                            // Disabling the page content blocks other input while the prompt and
                            // busy indicator are up.
                            Content.IsEnabled = false;
                            fullVidPromptShown = true;
                        }
                    }

                    try
                    {
                        // sessionOnGoing is cleared only if this call does not throw. Otherwise
                        // the next play skips the drm check.
                        drm.s.Change(-1, Timeout.Infinite);

                        sessionOnGoing = false;
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            else
            {
                // Once the view is inactive, the first status event detaches the handler, so later
                // events no longer reach it.
                videoPlayer.UpdateStatus -= OnStatusChanged;
            }
        }

        /// <summary>
        /// Gets a test image URL from the server and times its download. A failed request skips the
        /// measurement without any error.
        /// </summary>
        public async Task GetUserBandwidth()
        {
            HttpResponseMessage getIDLres = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-image-download"));
            if (getIDLres.IsSuccessStatusCode)
            {
                string IDLresu = await getIDLres.Content.ReadAsStringAsync();
                JObject idlData = JObject.Parse(IDLresu);
                JContainer IDLRdata = (JContainer)JsonConvert.DeserializeObject(IDLresu);
                await CheckConnectionSpeed(IDLRdata["image_url"].ToString());
            }
        }

        /// <summary>
        /// Times a full download of the test image with its own HttpClient. Any failure, including
        /// a missing GATrackingID property, is swallowed and no event is sent.
        /// </summary>
        public async Task CheckConnectionSpeed(string URL)
        {
            try
            {
                using (var client = new HttpClient(new HttpClientHandler()))
                {
                    var startTime = System.DateTime.Now;
                    var result = await client.GetByteArrayAsync(URL);
                    var endTime = System.DateTime.Now;
                    var totalBytes = result.Length;
                    // Kilobits per second: 500,000 bytes in 2 seconds gives 500000 × 8 / 2 / 1024
                    // ≈ 1953.1.
                    var kbs = (totalBytes * 8 / (endTime - startTime).TotalSeconds / 1024);
                    var mbs = (kbs / 1024);
                    // Custom analytics 
                    string gaTrackingID = Application.Current.Properties["GATrackingID"].ToString();
                    // Only the kilobit figure is sent, with the video name as the event's third
                    // value.
                    DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Bandwidth", kbs.ToString(), TrailerVideoName, gaTrackingID);
                    // End custom analytics
                }
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Returns as soon as the timer is scheduled. From then on, the callback runs every five
        /// seconds and calls UVL.
        /// </summary>
        public async void UpdateViewLogs()
        {
            Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {

                if (!videoViewIsActive)
                {
                    // Returning false stops the timer for good. Setting videoViewIsActive back to
                    // true does not restart it.
                    return false;
                }
                else
                {
                    UVL();
                    return true;
                }


            });
        }
    }
}
