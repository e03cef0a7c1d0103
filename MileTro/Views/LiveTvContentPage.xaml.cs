/*
 * Hosts a live TV player page. The constructors create the service objects, set a daily
 * broadcast-off window, size the video and drawer areas, and then pass a chosen channel and the
 * channel list to OnLoadingContent. A channel that comes from search is first fetched by
 * permalink, then merged by LoadLiveTv into a freshly loaded, reordered channel list.
 * GetMobileBannerStatus sets the banner flag that checkIfSubscribed later reads to decide whether
 * the ads view shows. Most other members are change-notifying properties read through
 * BindingContext = this, plus state fields for preroll and midroll ads, playback and the
 * description toggle.
 */
using CarouselView.FormsPlugin.Abstractions;
using FFImageLoading.Forms;
using FormsControls.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.InAppBilling;
using Plugin.LatestVersion;
using Syncfusion.SfNavigationDrawer.XForms;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using MileTro.Services;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveTvContentPage : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Each constructor creates these three service objects anew.
        /// </summary>
        DRM drm;
        AuthServices authServices;
        BEAM beam;
        double width, height;
        private bool noAds;
        private LiveTvPage.LiveNowObject channel;
        private bool userisLoggedIn;

        /// <summary>
        /// These hold today's 00:30 and 05:30 and are set once in each constructor from the date.
        /// The window therefore stays fixed at construction and does not move to a later day while
        /// the page stays open.
        /// </summary>
        private DateTime unbroadcastStartTime;
        private DateTime unbroadcastEndTime;

        private bool showResumeLaterPrompt = true;
        private bool sessionOnGoing;
        private bool isNewSource;
        private bool isNotReadyUpdated;
        private bool isPauseUpdated;
        private bool showingInterstitialAd;
        public bool isNotPremium { get; set; }

        /// <summary>
        /// Starts true, so banner ads count as enabled unless GetMobileBannerStatus reads a status
        /// other than 1.
        /// </summary>
        private bool mobileBannerAdsEnabled = true;

        public string TrackingID { get; set; }
        public bool videoViewIsActive { get; set; }

        string original_source = "", ads_permalink = "";

        Models.Report report_data = new Models.Report();

        public bool isPortrait { get; set; }
        public bool isUpdated { get; set; }

        bool ads_shown = true;
        public string tempTitleHolder { get; set; }
        TimeSpan midRoll, startTime, new_time;
        public bool isUserPaused { get; set; }

        public string MovieId { get; set; }
        public string StreamId { get; set; }
        public ViewLiveTv.LiveNowObject chosenContent { get; set; }
        public string ImageUrl { get; set; }
        public string ChannelStatus { get; set; }
        public string ColorStatus { get; set; }
        public ICommand TapImageCommand { get; set; }

        Stopwatch midRollWatch = new Stopwatch();
        bool midRollStarted;


        public static bool ShowNavBar
        {
            get; set;
        }

        public bool IsNavVisible
        {
            get { return (bool)GetValue(IsNavVisibleProperty); }
            set { SetValue(IsNavVisibleProperty, value); }
        }

        public FormattedString NavTitle
        {
            get { return (FormattedString)GetValue(NavTitleProperty); }
            set { SetValue(NavTitleProperty, value); }
        }

        /// <summary>
        /// Each read builds a new two-span title, a white "TRAILERS" followed by an empty red span.
        /// Assigned values are not stored.
        /// </summary>
        public static FormattedString FormatedNavTitle
        {
            get
            {
                return new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = "TRAILERS", TextColor = Color.White },
                        new Span { Text = "", TextColor = Color.Red }
                    }
                };
            }
            set
            {
            }
        }

        /// <summary>
        /// Set once in each constructor to slide in from the bottom at medium duration.
        /// </summary>
        public IPageAnimation PageAnimation { get; }

        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        public string ads_source { get; set; }
        public string ads_redirection_url { get; set; }

        ObservableCollection<Models.TestAds> ads_details = new ObservableCollection<Models.TestAds>();


        ObservableCollection<Models.TestAds> PrerollAds = new ObservableCollection<Models.TestAds>();
        ObservableCollection<Models.TestAds> MidrollAds = new ObservableCollection<Models.TestAds>();

        public bool NoPreroll { get;set; }


        bool show_ads_button;


        private int PrerollIndex { get; set; }
        private int MidrollIndex { get; set; }

       
        private string chosenVideoUrl;

        /// <summary>
        /// Raising the change event lets bindings on this page, which is its own BindingContext,
        /// pick up the new URL.
        /// </summary>
        public string ChosenVideoUrl
        {

            get { return chosenVideoUrl; }
            set
            {

                chosenVideoUrl = value;
                OnPropertyChanged(nameof(ChosenVideoUrl));
            }
        }


        public string ContentPermalink { get; set; }

        public bool PrerollIsPlaying { get; set; }
        public bool MidrollIsPlaying { get; set; }
        public bool AllPrerollsArePlayed { get; set; }

        bool LocalAdIsPlaying { get; set; }
        bool BrowserIsOpened { get; set; }
        bool BannerAdIsClicked { get; set; }
        bool AdLinkIsClicked { get; set; }

        public bool videoPlayerIsActive { get; set; }
        public bool videoPlayerForAdsIsActive { get; set; }

        private bool GoogleAdIsPlaying { get; set; }

        private TimeSpan CurrentPositionofAds { get; set; }

        public string SharedContentPermalink { get; set; }
        public string SharedContentTrackingID { get; set; }
        public string SharedContentChannelName { get; set; }

        private bool resumePlay;

        /// <summary>
        /// Uses the same notification pattern as ChosenVideoUrl.
        /// </summary>
        public bool ResumePlay
        {
            get { return resumePlay; }
            set
            {
                resumePlay = value;
                OnPropertyChanged(nameof(ResumePlay));
            }
        }

        bool closing;
        bool recordAccumalation;
        int secs;
        public bool SearchIsOpened { get; set; }
        public ICommand SeeMoreCommand { get; set; }
        public ICommand CloseGridViewCommand { get; set; }

        private bool toSubscription;

        ObservableCollection<ViewLiveTv.LiveNowObject> liveChannels = new ObservableCollection<ViewLiveTv.LiveNowObject>();
        ObservableCollection<ViewLiveTv.LiveNowObject> liveChannelsFromSearch = new ObservableCollection<ViewLiveTv.LiveNowObject>();
        /// <summary>
        /// One schedule collection for each weekday, Monday through Sunday.
        /// </summary>
        ObservableCollection<ScheduleObject> monSchedList = new ObservableCollection<ScheduleObject>();
        ObservableCollection<ScheduleObject> tueSchedList = new ObservableCollection<ScheduleObject>();
        ObservableCollection<ScheduleObject> wedSchedList = new ObservableCollection<ScheduleObject>();
        ObservableCollection<ScheduleObject> thuSchedList = new ObservableCollection<ScheduleObject>();
        ObservableCollection<ScheduleObject> friSchedList = new ObservableCollection<ScheduleObject>();
        ObservableCollection<ScheduleObject> satSchedList = new ObservableCollection<ScheduleObject>();
        ObservableCollection<ScheduleObject> sunSchedList = new ObservableCollection<ScheduleObject>();

        bool overlayBlackScreen;

        bool _seeMoreIsClicked = false;
        string _moreOrLessText;
        bool _showMoreOrLessButton;
        string _descriptionText;

        /// <summary>
        /// SeeMoreIsClicked and the three properties after it raise a change notification on every
        /// set, even when the value is unchanged.
        /// </summary>
        public bool SeeMoreIsClicked
        {
            set
            {
                _seeMoreIsClicked = value;
                OnPropertyChanged(nameof(SeeMoreIsClicked));
            }
            get
            {
                return _seeMoreIsClicked;
            }
        }

        public string MoreOrLessText
        {
            set
            {
                _moreOrLessText = value;
                OnPropertyChanged(nameof(MoreOrLessText));
            }
            get
            {
                return _moreOrLessText;
            }
        }

        public bool ShowMoreOrLessButton
        {
            set
            {
                _showMoreOrLessButton = value;
                OnPropertyChanged(nameof(ShowMoreOrLessButton));
            }
            get
            {
                return _showMoreOrLessButton;
            }
        }

        public string DescriptionText
        {
            set
            {
                _descriptionText = value;
                OnPropertyChanged(nameof(DescriptionText));
            }
            get
            {
                return _descriptionText;
            }
        }

        /// <summary>
        /// The lightest constructor. It binds ChannelListView to the page's own empty liveChannels
        /// collection and passes that same collection on. It does not size the video containers or
        /// the drawer.
        /// </summary>
        public LiveTvContentPage(ViewLiveTv.LiveNowObject chosenContent)
        {
            drm = new DRM();
            authServices = new AuthServices();
            beam = new BEAM();
            unbroadcastStartTime = new DateTime(today.Year, today.Month, today.Day, 0, 30, 0);
            unbroadcastEndTime = new DateTime(today.Year, today.Month, today.Day, 5, 30, 0);
            PageAnimation = new SlidePageAnimation
            {
                Duration = AnimationDuration.Medium,
                Subtype = AnimationSubtype.FromBottom
            };
            // InitializeComponent must run before SetItemTemplates and the lines below, because
            // they use named views that it creates.
            InitializeComponent();
            SetItemTemplates();
            SeeMoreCommand = new Command(SeeMoreClicked);
            ChannelListView.ItemsSource = liveChannels;
            liveChannelsItems = liveChannels;
            // The constructor does not await OnLoadingContent, so it finishes before any loading
            // that call starts has completed.
            OnLoadingContent(chosenContent, liveChannelsItems);
            BindingContext = this;
        }
        /// <summary>
        /// Used when the caller already holds a channel list. liveChannelsItems ends up referencing
        /// that same collection object, so changes made through either reference are shared.
        /// </summary>
        public LiveTvContentPage(ViewLiveTv.LiveNowObject chosenContent, ObservableCollection<ViewLiveTv.LiveNowObject> liveChannels)
        {
            drm = new DRM();
            authServices = new AuthServices();
            beam = new BEAM();
            unbroadcastStartTime = new DateTime(today.Year, today.Month, today.Day, 0, 30, 0);
            unbroadcastEndTime = new DateTime(today.Year, today.Month, today.Day, 5, 30, 0);
            PageAnimation = new SlidePageAnimation
            {
                Duration = AnimationDuration.Medium,
                Subtype = AnimationSubtype.FromBottom
            };
            InitializeComponent();
            SetItemTemplates();
            SeeMoreCommand = new Command(SeeMoreClicked);
            videoViewIsActive = true;
            // Video height is the page width divided by 1.78. A 360-wide main page gives about
            // 202.
            videoContainter.HeightRequest = (Application.Current.MainPage.Width / 1.78);
            VideoContainerForAds.HeightRequest = (Application.Current.MainPage.Width / 1.78);
            liveChannelsItems = new ObservableCollection<ViewLiveTv.LiveNowObject>();
            liveChannelsItems = liveChannels;
            OnLoadingContent(chosenContent, liveChannelsItems);
            // The drawer gets the height left below the video, minus a further 56 units. On a 360
            // by 640 page that is 640 − 202.2 − 56 ≈ 381.8.
            navigationDrawer.DrawerHeight = (float)(Application.Current.MainPage.Height - (Application.Current.MainPage.Width / 1.78) - 56);
            isPortrait = true;
            BindingContext = this;
        }

        ObservableCollection<ViewLiveTv.LiveNowObject> liveChannelsItems;

        /// <summary>
        /// Used for a search result. LoadLiveTv is async void, so this constructor returns before
        /// the channel details and list arrive and are loaded.
        /// </summary>
        public LiveTvContentPage(LiveNowObjectFromSearch liveNowObjectFromSearch)
        {
            drm = new DRM();
            authServices = new AuthServices();
            beam = new BEAM();
            unbroadcastStartTime = new DateTime(today.Year, today.Month, today.Day, 0, 30, 0);
            unbroadcastEndTime = new DateTime(today.Year, today.Month, today.Day, 5, 30, 0);
            PageAnimation = new SlidePageAnimation
            {
                Duration = AnimationDuration.Medium,
                Subtype = AnimationSubtype.FromBottom
            };
            InitializeComponent();
            SetItemTemplates();
            SeeMoreCommand = new Command(SeeMoreClicked);
            videoViewIsActive = true;
            videoContainter.HeightRequest = (Application.Current.MainPage.Width / 1.78);
            VideoContainerForAds.HeightRequest = (Application.Current.MainPage.Width / 1.78);
            navigationDrawer.DrawerHeight = (float)(Application.Current.MainPage.Height - (Application.Current.MainPage.Width / 1.78) - 56);
            LoadLiveTv(liveNowObjectFromSearch);
            isPortrait = true;
            BindingContext = this;
        }

        /// <summary>
        /// Queries the banner flag endpoint with the current time as the i value, so the query
        /// string differs on each call.
        /// </summary>
        public async Task GetMobileBannerStatus()
        {
            try
            {

                DateTime d = DateTime.Now;
                var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/cms/get-emba?i=" + d));

                if (response.IsSuccessStatusCode)
                {
                    var video_urls = await response.Content.ReadAsStringAsync();
                    // Only the first element's emba_status is read. An empty array or an
                    // unparsable body throws into the empty catch, which leaves the flag
                    // unchanged.
                    var obj = JsonConvert.DeserializeObject<ObservableCollection<Models.EnableMobileBanner>>(video_urls)[0].emba_status;

                    // An empty status leaves the flag as it was, "1" enables banners and any other
                    // integer disables them. Non-numeric text makes int.Parse throw into the
                    // catch, which also leaves the flag unchanged.
                    if (obj != "")
                    {
                        if (int.Parse(obj) == 1)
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
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Reads the stored user JSON for its Email and asks the subscription endpoint. Only an
        /// is_subscribed value of "1" hides the ads view and sets noAds.
        /// </summary>
        private async Task checkIfSubscribed()
        {
            JContainer token = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));

            var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/check_user_subscriptionV2?email=" + token["Email"]));
            if (response.IsSuccessStatusCode)
            {
                JObject results = JObject.Parse(await response.Content.ReadAsStringAsync());
                if ((results["is_subscribed"]).ToString() == "1")
                {
                    ads.IsVisible = false;
                    noAds = true;
                }
                else
                {
                    // For non-subscribers and failed responses alike, ad visibility follows
                    // mobileBannerAdsEnabled. GetMobileBannerStatus therefore has to finish first
                    // for its answer to count here.
                    if (mobileBannerAdsEnabled)
                    {
                        ads.IsVisible = true;
                    }
                    else
                    {
                        ads.IsVisible = false;
                    }
                    noAds = false;
                }
            }
            else
            {
                if (mobileBannerAdsEnabled)
                {
                    ads.IsVisible = true;
                }
                else
                {
                    ads.IsVisible = false;
                }
                noAds = false;
            }
        }

        /// <summary>
        /// As an async void method it returns no Task that a caller could await. A null result from
        /// either lookup ends the method without loading anything.
        /// </summary>
        public async void LoadLiveTv(LiveNowObjectFromSearch liveNowObjectFromSearch)
        {
            ObservableCollection<ViewLiveTv.LiveNowObject> allchannels;

            ViewLiveTv.LiveNowObject searchedChannel = await GetLiveVideoDetails(liveNowObjectFromSearch.Permalink);
            if (searchedChannel == null)
                return;
            ViewLiveTv.LiveNowObject newChosen = searchedChannel;

            allchannels = await GetLiveTvContentList();
            if (allchannels == null)
                return;
            // Drops every entry that shares the chosen channel's name, so the channel cannot
            // appear twice once it is added back.
            foreach (var existing in allchannels.Where(i => i.LiveChannelName == newChosen.LiveChannelName).ToList())
                allchannels.Remove(existing);
            // Trace: with [A, B, C] and B chosen, removal leaves [A, C]. Shuffle may give [C, A],
            // adding B gives [C, A, B], and the reversed copy [B, A, C] puts the chosen channel
            // first while the rest stay shuffled.
            allchannels.Shuffle();
            allchannels.Add(newChosen);
            allchannels = new ObservableCollection<ViewLiveTv.LiveNowObject>(allchannels.Reverse());

            // The page stores the new collection before loading, so liveChannelsItems and the list
            // passed to OnLoadingContent are the same object.
            liveChannelsItems = allchannels;
            await OnLoadingContent(newChosen, allchannels);
        }
    }
}
