/*
 * Loads and shows a live TV channel page for tablets, with banner or ad areas that depend on the
 * viewer's subscription. The constructor starts all loading in sequence without waiting: the
 * banner-ads flag request, the login check, the channel details and LoadAsync. LoadAsync then
 * fetches the banner, the VOD list and the trailer list one after another, and only then clears
 * the busy indicator. GetMobileBannerStatus sets mobileBannerAdsEnabled, and checkIfSubscribed
 * reads it to choose between the ads view and channelBanner. Until the banner response arrives,
 * checkIfSubscribed sees the field's initial value of true.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FormsVideoLibrary;
using Newtonsoft.Json;
using MileTro.Services;
using Xamarin.Essentials;
using Newtonsoft.Json.Linq;
using static Syncfusion.ListView.XForms.SfListView;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.PopupLayout;
using FFImageLoading.Forms;
using FFImageLoading;
using FormsControls.Base;
using Plugin.InAppBilling;
using MileTro.Models;
using CarouselView.FormsPlugin.Abstractions;
using Syncfusion.SfNavigationDrawer.XForms;
using MarcTron.Plugin;
using MarcTron.Plugin.Controls;
using static MileTro.Views.TabletView.LiveTvTabletView;
using static MileTro.Views.LiveTvContentPage;

namespace MileTro.Views.TabletView
{
    public partial class PlayLiveTvTabletView : ContentPage, IAnimationPage
    {
        DRM drm = new DRM();
        BEAM beam = new BEAM();
        AuthServices authServices = new AuthServices();
        LiveNowObject liveTvContentDetails = new LiveNowObject();

        /// <summary>
        /// Set to true by checkIfSubscribed when the subscription check reports "1", and back to
        /// false when the check request fails.
        /// </summary>
        bool noAds = false;
        bool sessionOnGoing = false;
        bool isNewSource = false;
        bool isNotReadyUpdated = false;
        bool isPauseUpdated = false;
        public bool videoViewIsActive { get; set; }
        bool showingInterstitialAd = false;
        TimeSpan midRoll = TimeSpan.Zero;
        private System.TimeSpan startTime = new TimeSpan();
        private System.TimeSpan new_time = new TimeSpan();
        public string MovieId { get; set; }
        public string StreamId { get; set; }
        Stopwatch midRollWatch = new Stopwatch();
        bool midRollStarted = false;
        public bool isUpdated { get; set; }
        public bool isPortrait { get; set; }
        bool isFullscreen = false;
        bool userisLoggedIn = false;
        public bool isOpen = false;
        public bool isUserPaused { get; set; }
        /// <summary>
        /// Uses the static today field, so the window runs from 00:30 to 05:30 on the date when the
        /// class was first initialized, not the date when this page was created.
        /// </summary>
        DateTime unbroadcastStartTime = new DateTime(today.Year, today.Month, today.Day, 0, 30, 0);
        DateTime unbroadcastEndTime = new DateTime(today.Year, today.Month, today.Day, 5, 30, 0);
        bool showResumeLaterPrompt = true;
        bool closing = false;
        bool recordAccumalation = false;
        private bool overlayBlackScreen = false;
        /// <summary>
        /// Static, so DateTime.Now is read once per app process and shared by every instance of
        /// this page.
        /// </summary>
        private static DateTime today = DateTime.Now;
        private int secs;
        private bool toSubscription = false;

        #region for_ads


        private string _ChosenVideoUrl;
        /// <summary>
        /// Raises PropertyChanged on every set, even when the same URL is assigned again, so bound
        /// views refresh each time.
        /// </summary>
        public string ChosenVideoUrl
        {
            get
            {
                return _ChosenVideoUrl;
            }
            set
            {
                _ChosenVideoUrl = value;
                OnPropertyChanged("ChosenVideoUrl");
            }
        }

        public string ContentPermalink { get; set; }

        public string ImageUrl { get; set; }

        public string CPPermalink { get; set; }

        public string ContentPartner { get; set; }

        public string ContentPartnerName { get; set; }

        public string ads_source { get; set; }

        public string ads_redirection_url { get; set; }

        public bool NoPreroll { get; set; }

        public bool PrerollIsPlaying { get; set; }

        public bool MidrollIsPlaying { get; set; }

        public bool AllPrerollsArePlayed { get; set; }

        private TimeSpan CurrentPositionofAds { get; set; }

        private bool BannerAdIsClicked { get; set; }

        public bool videoPlayerIsActive { get; set; }

        public bool videoPlayerForAdsIsActive { get; set; }

        string original_source = "", ads_permalink = "";

        Report report_data = new Report();

        private bool GoogleAdIsPlaying { get; set; }

        public bool SearchIsOpened { get; set; }


        bool ads_shown = true;

        private bool show_ads_button = false;

        /// <summary>
        /// Positions in the PrerollAds and MidrollAds collections; both start at the first ad.
        /// </summary>
        int PrerollIndex = 0, MidrollIndex = 0;

        bool BrowserIsOpened = false, AdLinkIsClicked = false;

        bool LocalAdIsPlaying = false;
        #endregion

        ObservableCollection<LiveNowObject> liveChannels = new ObservableCollection<LiveNowObject>();
        ObservableCollection<TrailersObject> ContentPartnersTrailer = new ObservableCollection<TrailersObject>();
        ObservableCollection<VideoOnDemandObject> ContentPartnersVOD = new ObservableCollection<VideoOnDemandObject>();
        ObservableCollection<CarouselObject> carouselItems = new ObservableCollection<CarouselObject>();

        ObservableCollection<ScheduleObject> monSchedList = new ObservableCollection<ScheduleObject>();
        ObservableCollection<ScheduleObject> tueSchedList = new ObservableCollection<ScheduleObject>();
        ObservableCollection<ScheduleObject> wedSchedList = new ObservableCollection<ScheduleObject>();
        ObservableCollection<ScheduleObject> thuSchedList = new ObservableCollection<ScheduleObject>();
        ObservableCollection<ScheduleObject> friSchedList = new ObservableCollection<ScheduleObject>();
        ObservableCollection<ScheduleObject> satSchedList = new ObservableCollection<ScheduleObject>();
        ObservableCollection<ScheduleObject> sunSchedList = new ObservableCollection<ScheduleObject>();
        ObservableCollection<TestAds> ads_details = new ObservableCollection<TestAds>();
        public ObservableCollection<TestAds> PrerollAds = new ObservableCollection<TestAds>();
        public ObservableCollection<TestAds> MidrollAds = new ObservableCollection<TestAds>();

        private ObservableCollection<NewVideoOnDemandObject> vodContentCollection = new ObservableCollection<NewVideoOnDemandObject>();
        /// <summary>
        /// Replacing the whole collection raises PropertyChanged so bindings switch to the new
        /// instance; adding to the existing instance is reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<NewVideoOnDemandObject> VODContentCollection
        {
            get
            {
                return vodContentCollection;
            }
            set
            {
                vodContentCollection = value;

                OnPropertyChanged("VODContentCollection");
            }
        }

        ObservableCollection<NewVideoOnDemandObject> vodPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>();
        public ObservableCollection<NewVideoOnDemandObject> VODPilipinasHDObjects
        {
            get
            {
                return vodPilipinasHDObjects;
            }
            set
            {
                vodPilipinasHDObjects = value;

                OnPropertyChanged("VODPilipinasHDObjects");
            }
        }

        ObservableCollection<NewVideoOnDemandObject> vodIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>();
        public ObservableCollection<NewVideoOnDemandObject> VODIslandLivingObjects
        {
            get
            {
                return vodIslandLivingObjects;
            }
            set
            {
                vodIslandLivingObjects = value;

                OnPropertyChanged("VODIslandLivingObjects");
            }
        }

        VODTabletView.VideoOnDemandObject videoOnDemandObject;

        string PopupPermalink = "";
        string PopupVideoTitle = "";

        public bool userIsSubscribed { get; set; }

        //Premium Popup
        bool ThisIsPpv = false;
        string ThisIsMuviID;

        /// <summary>
        /// Slides the page in from the left at the library's normal duration when it is pushed or
        /// popped.
        /// </summary>
        public IPageAnimation PageAnimation { get; } = new FormsControls.Base.SlidePageAnimation
        {
            Duration = AnimationDuration.NORMAL,
            Subtype = AnimationSubtype.FROM_LEFT
        };

        /// <summary>
        /// Required by IAnimationPage; nothing needs to run when the slide animation starts.
        /// </summary>
        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        SfPopupLayout popupLayout = new SfPopupLayout();

        //PPV Globals
        List<AlacarteDataStruct> alacarte = new List<AlacarteDataStruct>();
        string SubsPlan;
        string AlacartePrice;

        bool mobileBannerAdsEnabled = true;

        /// <summary>
        /// Takes the channel permalink; it is passed both to GetContentDetails and to LoadAsync.
        /// </summary>
        public PlayLiveTvTabletView(string passedLiveNowObject)
        {
            // Must run first, because every later call touches named XAML elements such as ads,
            // channelBanner and IsBusy.
            InitializeComponent();

            // Not awaited, so the constructor continues while the request is still in flight.
            GetMobileBannerStatus();
            CheckIfUserLoggedIn();
            GetContentDetails(passedLiveNowObject);
            // async void, so the constructor returns before any of the three lists has loaded.
            LoadAsync(passedLiveNowObject);
            GeneratePopupLayout();
        }

        /// <summary>
        /// The awaits run strictly in order, so the trailer list is requested only after the banner
        /// and VOD list have finished. The busy indicator stays visible until all three are done.
        /// </summary>
        private async void LoadAsync(string permalink)
        {
            await GetLiveTvBannerAsync(permalink);
            await GetVODVideoList();
            await GetTrailersContentListAsync();
            IsBusy.IsVisible = false;
            IsBusy.IsRunning = false;
            Content.IsEnabled = true;
        }

        /// <summary>
        /// Reads the server switch for mobile banner ads into mobileBannerAdsEnabled. Every failure
        /// is caught, which leaves the flag at its current value.
        /// </summary>
        public async Task GetMobileBannerStatus()
        {
            try
            {
                DateTime dt = DateTime.Now;
                // Appends the current time as the i query value, so every request URL is
                // different.
                var response = await App.hTTPClient.GetAsync(new System.Uri(App.apiLink + "/cms/get-emba?i=" + dt));
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    var data = JsonConvert.DeserializeObject<ObservableCollection<EnableMobileBanner>>(result);
                    // Only the first array element is read. An empty array throws here, and the
                    // catch leaves the flag unchanged.
                    var res = data[0].emba_status;
                    // An empty status leaves the flag as it was. "1" sets it to true, while "0" or
                    // any other number sets it to false. A non-numeric value makes int.Parse
                    // throw, and the catch swallows it.
                    if (res != "")
                    {
                        if (int.Parse(res) == 1)
                            mobileBannerAdsEnabled = true;
                        else
                            mobileBannerAdsEnabled = false;
                    }
                    Console.WriteLine(mobileBannerAdsEnabled.ToString() + " : mobileBannerAdsEnabled");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Expects the UserData preference to hold a JSON object with an Email field. When the
        /// preference is missing, the default text "Empty" is not valid JSON and the parse
        /// exception reaches the caller. Exceptions from the HTTP call are also not caught here.
        /// </summary>
        private async Task checkIfSubscribed()
        {

            var user = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
            var secondResponse = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/check_user_subscriptionV2?email=" + user["Email"]));
            if (secondResponse.IsSuccessStatusCode)
            {
                JObject secondJObject = JObject.Parse(await secondResponse.Content.ReadAsStringAsync());

                // When the request succeeds but the value is anything other than "1", no view or
                // flag is changed.
                if (secondJObject["is_subscribed"].ToString() == "1")
                {
                    ads.IsVisible = false;
                    noAds = true;
                    userIsSubscribed = true;
                }
            }
            else
            {
                // When the check request fails, the server's banner switch decides which area is
                // shown: the ads view when banner ads are enabled, otherwise the channel banner.
                if (mobileBannerAdsEnabled == true)
                {
                    channelBanner.IsVisible = false;
                    ads.IsVisible = true;
                }
                else
                {
                    channelBanner.IsVisible = true;
                    ads.IsVisible = false;
                }

                userIsSubscribed = false;
                noAds = false;
            }
        }
    }
}
