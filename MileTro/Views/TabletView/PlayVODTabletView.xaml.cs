/*
 * Code-behind for a tablet page that plays one on-demand video and shows related video rows, a
 * partner banner and ad areas. The constructor takes a video permalink, a list permalink, a banner
 * source and a partner name, turns them into fields and labels, and then calls the content, list,
 * login, banner-status and view-log methods. A constructor cannot await, so the async ones among
 * those calls run without being awaited. PlayVODTabletView2 repeats most of that setup on the
 * existing page for a new selection and highlights the matching item in each row.
 * GetMobileBannerStatus sets mobileBannerAdsEnabled, and checkIfSubscribed reads it to choose
 * between the ads view and the channel banner for users who are not treated as subscribed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using MileTro.Models;
using MileTro.Services;
using CarouselView.FormsPlugin.Abstractions;
using FFImageLoading.Forms;
using FormsControls.Base;
using FormsVideoLibrary;
using MarcTron.Plugin;
using MarcTron.Plugin.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.LatestVersion;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static MileTro.Views.TrailersContentPage;

namespace MileTro.Views.TabletView
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayVODTabletView : ContentPage, IAnimationPage
    {
        DRM drm = new DRM();
        BEAM beam = new BEAM();
        /// <summary>
        /// Set to true by checkIfSubscribed when the user counts as subscribed or ISPPV is set, and
        /// to false otherwise.
        /// </summary>
        bool noAds = false;
        AuthServices authServices = new AuthServices();
        SfPopupLayout popupLayout = new SfPopupLayout();

        public ICommand PilipinasHDGridButtonClickedCommand { get; set; }
        public ICommand IslandLivingGridButtonClickedCommand { get; set; }
        public bool isUpdated { get; set; }
        /// <summary>
        /// Starts true and keeps that value whenever GetMobileBannerStatus gets no usable status,
        /// so unsubscribed users then see the ads view rather than the channel banner.
        /// </summary>
        bool mobileBannerAdsEnabled = true;

        public string videoName { get; set; }
        public string MovieId { get; set; }
        public string StreamId { get; set; }
        public string video_resolution { get; set; }
        public string ads_source { get; set; }
        string original_source = "";
        public string ads_redirection_url { get; set; }

        string ads_permalink = "";

        public bool NoPreroll { get; set; }
        public bool PrerollIsPlaying { get; set; }
        public bool MidrollIsPlaying { get; set; }
        public bool AllPrerollsArePlayed { get; set; }
        Report report_data = new Report();
        bool ads_shown = true;
        bool show_ads_button = false;
        int PrerollIndex = 0;
        int MidrollIndex = 0;
        bool BrowserIsOpened = false;
        bool AdLinkIsClicked = false;
        bool LocalAdIsPlaying = false;
        private TimeSpan CurrentPositionofAds { get; set; }
        private bool BannerAdIsClicked { get; set; }

        public bool videoPlayerIsActive { get; set; }
        public bool videoPlayerForAdsIsActive { get; set; }
        private bool GoogleAdIsPlaying { get; set; }
        public bool SearchIsOpened { get; set; }

		#region Collections
		ObservableCollection<VODListInfo> vodListInfo = new ObservableCollection<VODListInfo>();
        ObservableCollection<VideoOnDemandListObject> ContentPartnersVideo = new ObservableCollection<VideoOnDemandListObject>();
        ObservableCollection<LiveNowObject> liveChannels = new ObservableCollection<LiveNowObject>();
        ObservableCollection<TrailersObject> ContentPartnersTrailer = new ObservableCollection<TrailersObject>();
        ObservableCollection<VideoOnDemandObject> ContentPartnersVOD = new ObservableCollection<VideoOnDemandObject>();
        ObservableCollection<CarouselObject> carouselItems = new ObservableCollection<CarouselObject>();
        ObservableCollection<VideoProfile> VideoProfiling = new ObservableCollection<VideoProfile>();
        LiveNowObject liveTvContentDetails = new LiveNowObject();
        ObservableCollection<NewVideoOnDemandObject> vodContentCollection = new ObservableCollection<NewVideoOnDemandObject>();
        ObservableCollection<NewVideoOnDemandObject> vodLatest = new ObservableCollection<NewVideoOnDemandObject>();
        ObservableCollection<NewVideoOnDemandObject> vodMostWatched = new ObservableCollection<NewVideoOnDemandObject>();
        ObservableCollection<NewVideoOnDemandObject> vodRecommended = new ObservableCollection<NewVideoOnDemandObject>();
        ObservableCollection<NewVideoOnDemandObject> vodPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>();
        ObservableCollection<NewVideoOnDemandObject> vodIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>();

        ObservableCollection<TestAds> ads_details = new ObservableCollection<TestAds>();
        ObservableCollection<TestAds> PrerollAds = new ObservableCollection<TestAds>();
        ObservableCollection<TestAds> MidrollAds = new ObservableCollection<TestAds>();
        ObservableCollection<TestAds> PostrollAds = new ObservableCollection<TestAds>();
        #endregion

        int PostrollIndex = 0;
        int current_index = 0;
        bool isNotReadyUpdated = false, isPauseUpdated = false;
        bool NoMidroll,ISPPV = false,sessionOnGoing,showingInterstitialAd = false;
        TimeSpan midRoll, postRoll;
        bool midRollShown = false,postRollShown=false;

        bool heightChanged = false;
        int secs = 0;
        int INDEX = 0;
        bool ThisIsPpv = false;
        string ThisIsMuviID = "";
        public bool isUserPaused { get; set; } = false;
        public string chosenVideoPermalink { get; set; }
        public string vodListPermalink { get; set; }
        public string vodListBannerLink { get; set; }
        public string vodListPartnername { get; set; }
        bool isFullscreen = false;

        TimeSpan CurrentPosition { get; set; }
        bool SetNewSource = false;
        TimeSpan VideoPositionHolder = new TimeSpan(0);

        public bool PostrollIsPlaying { get; set; }
        public bool AllMidrollsArePlayed { get; set; }
        TimeSpan POSITION = new TimeSpan(0);
        private string SubsPlan;
        private string AlacartePrice;
        private List<AlacarteDataStruct> adsListStruct = new List<AlacarteDataStruct>();
        bool recordAccumalation;

        /// <summary>
        /// Get-only, so the constructor is the only place that can assign it.
        /// </summary>
        public FormsControls.Base.IPageAnimation PageAnimation { get; }

        /*COMPATIBILITY*/
        public bool isPortrait { get; set; }
        bool toSubscription;
        bool overlayBlackScreen = false;
        bool closing = false;
        /// <summary>
        /// Both animation callbacks are required by IAnimationPage and do nothing on this page.
        /// </summary>
        public void OnAnimationStarted(bool isPopAnimation) { }
        public void OnAnimationFinished(bool isPopAnimation) { }

        /*PROPERTY CHANGED: FOR COLLECTIONS ONLY*/
        public ObservableCollection<VODListInfo> VODListInfo { get { return vodListInfo; } set { vodListInfo = value; } }
        /// <summary>
        /// These wrappers raise a change notification only when the whole collection is replaced;
        /// items added to or removed from a collection are reported by the ObservableCollection
        /// itself.
        /// </summary>
        public ObservableCollection<NewVideoOnDemandObject> VODContentCollection { get { return vodContentCollection; } set { vodContentCollection = value; OnPropertyChanged("VODContentCollection"); } }
        public ObservableCollection<NewVideoOnDemandObject> VODLatest { get { return vodLatest; } set { vodLatest = value; OnPropertyChanged("VODLatest"); } }
        public ObservableCollection<NewVideoOnDemandObject> VODMostWatched { get { return vodMostWatched; } set { vodMostWatched = value; OnPropertyChanged("VODMostWatched"); } }
        public ObservableCollection<NewVideoOnDemandObject> VODRecommended { get { return vodRecommended; } set { vodRecommended = value; OnPropertyChanged("VODRecommended"); } }
        public ObservableCollection<NewVideoOnDemandObject> VODPilipinasHDObjects { get { return vodPilipinasHDObjects; } set { vodPilipinasHDObjects = value; OnPropertyChanged("VODPilipinasHDObjects"); } }
        public ObservableCollection<NewVideoOnDemandObject> VODIslandLivingObjects { get { return vodIslandLivingObjects; } set { vodIslandLivingObjects = value; OnPropertyChanged("VODIslandLivingObjects"); } }
        /*SUBSCRIBE CHECK*/
        public bool userIsSubscribed { get; set; }
        /// <summary>
        /// Decides whether ads are shown. It reads the stored user JSON, asks the subscription
        /// endpoint about that email, and then sets ads visibility, noAds and userIsSubscribed.
        /// </summary>
        async Task checkIfSubscribed()
        {
            // If no user data is stored, the fallback "Empty" is not JSON, so deserialization
            // throws and the task faults before any request is sent.
            JObject o = (JObject)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
            HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "" + "/auth/check_user_subscriptionV2?email=" + o["Email"]));
            if (response.IsSuccessStatusCode) //Checking if the response is successful
            {
                JObject status = JObject.Parse(await response.Content.ReadAsStringAsync());
                // Example: if is_subscribed is "0", ISPPV is false and banner ads are enabled,
                // channelBanner is hidden, ads is shown and noAds ends false.
                if (status["is_subscribed"].ToString() == "1" || ISPPV) //Checking if the user is subscribed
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
            else if (ISPPV)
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
        /*INITIALIZE PAGE*/
        public PlayVODTabletView(string passedLiveNowObject, string listPermalink, string bannerLink, string contentPartnerName)
        {
            // Fast slide-in from the right, assigned before InitializeComponent builds the XAML
            // content.
            PageAnimation = new SlidePageAnimation()
            {
                Duration = AnimationDuration.Fast,
                Subtype = AnimationSubtype.FromRight
            };
            InitializeComponent();
            PilipinasHDGridButtonClickedCommand = new Command(PilipinasHDGridButtonClicked);
            IslandLivingGridButtonClickedCommand = new Command(IslandLivingGridButtonClicked);
            /*PLAYER SETUP*/
            if (Device.RuntimePlatform == "Android")
            {
                MessagingCenter.Send<PlayVODTabletView>(this, "r"); /*ROTATE*/
                MessagingCenter.Send<PlayVODTabletView>(this, "d"); /*DEFAULT ORIENTATION*/
            }
            /*INITIALIZE METHODS ON LOAD PAGE*/
            authServices.CheckIfUserLoggedIn();
            // Both login checks run, and this constructor does not use the value returned by the
            // AuthServices call.
            CheckIfUserLoggedIn();
            // Not awaited: the banner status may arrive after the steps below, so
            // mobileBannerAdsEnabled can still hold its default true when other code reads it.
            GetMobileBannerStatus();
            // Example: "My Video" becomes "my-video", and a listPermalink of "Cp-news" becomes
            // "news".
            chosenVideoPermalink = passedLiveNowObject.ToLower().Replace(" ", "-");
            vodListPermalink = listPermalink.Replace("Cp-", "");
            vodListBannerLink = bannerLink;
            vodListPartnername = contentPartnerName;
            /*GET CONTENTS*/
            GetContentDetails(passedLiveNowObject);
            // LoadAsync is async void, so GetVODVideoList keeps running after the constructor
            // returns. It receives the video permalink exactly as passed, not listPermalink.
            LoadAsync(passedLiveNowObject);
            channelBanner.Source = bannerLink;
            Production.Text = contentPartnerName; /*text: PRODUCTION STATION*/
            isUpdated = false;
            UpdateViewLogs();
            // Example: "my-video" is shown as "MY VIDEO". Spaces in the input stay as they are,
            // since only hyphens are replaced.
            title.Text = passedLiveNowObject.ToUpper().Replace("-", " ");
        }

        /// <summary>
        /// Reloads this same page for another video instead of pushing a new page. Unlike the
        /// constructor, it does not reload the video rows or the banner status; it marks the chosen
        /// video in the rows already loaded.
        /// </summary>
        public async Task PlayVODTabletView2(string SelectedVideoPermalink, string listPermalink, string bannerLink, string contentPartnerName)
        {
            // Awaiting a short delay makes the method return to its caller before any of the work
            // below runs.
            await Task.Delay(1);
            PilipinasHDGridButtonClickedCommand = new Command(PilipinasHDGridButtonClicked);
            IslandLivingGridButtonClickedCommand = new Command(IslandLivingGridButtonClicked);
            // Not awaited, so the animated scroll to the upper grid runs while the details load.
            Content.ScrollToAsync(UpperGrid, ScrollToPosition.MakeVisible, true);
            GetContentDetails(SelectedVideoPermalink);

            // Matching uses the permalink exactly as passed, before the lowercase-and-hyphen step
            // further down. FirstOrDefault gives null for a row that lacks the video, so that
            // row's selected item becomes null.
            VODLatestRow.SelectedItem = VODLatest.Where(p => p.Permalink == SelectedVideoPermalink).FirstOrDefault();
            VODMostWatchedRow.SelectedItem = VODMostWatched.Where(p => p.Permalink == SelectedVideoPermalink).FirstOrDefault();
            VODRecommendedRow.SelectedItem = VODRecommended.Where(p => p.Permalink == SelectedVideoPermalink).FirstOrDefault();
            VODPilipinasHDRow.SelectedItem = VODPilipinasHDObjects.Where(p => p.Permalink == SelectedVideoPermalink).FirstOrDefault();
            VODIslandLivingRow.SelectedItem = VODIslandLivingObjects.Where(p => p.Permalink == SelectedVideoPermalink).FirstOrDefault();


            /*PLAYER SETUP*/
            if (Device.RuntimePlatform == "Android")
            {
                MessagingCenter.Send<PlayVODTabletView>(this, "r"); /*ROTATE*/
                MessagingCenter.Send<PlayVODTabletView>(this, "d"); /*DEFAULT ORIENTATION*/
            }
            /*INITIALIZE METHODS ON LOAD PAGE*/
            authServices.CheckIfUserLoggedIn();
            CheckIfUserLoggedIn();
            chosenVideoPermalink = SelectedVideoPermalink.ToLower().Replace(" ", "-");
            vodListPermalink = listPermalink.Replace("Cp-", "");
            vodListBannerLink = bannerLink;
            vodListPartnername = contentPartnerName;
            channelBanner.Source = bannerLink;
            Production.Text = contentPartnerName; /*text: PRODUCTION STATION*/
            isUpdated = false;
            UpdateViewLogs();
            title.Text = SelectedVideoPermalink.ToUpper().Replace("-", " ");
        }
        /// <summary>
        /// async void: callers cannot await it or see its exceptions, and the parameter takes
        /// whatever permalink the caller passes.
        /// </summary>
        async void LoadAsync(string listPermalink)
        {
            await GetVODVideoList(listPermalink);
        }

        /*ENABLE MOBILE BANNER: GET STATUS*/
        public async Task GetMobileBannerStatus()
        {
            // Reads the first entry of the banner-status list. If the request fails, the list is
            // empty or the status is not numeric, the error is caught and ignored, and
            // mobileBannerAdsEnabled keeps its previous value.
            try
            {
                DateTime date = DateTime.Now;
                // The current local time goes into the query string, so each call asks for a
                // different URL. Its text form follows the device culture.
                HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "" + $"/cms/get-emba?i={date}"));
                if (response.IsSuccessStatusCode)
                {
                    ObservableCollection<EnableMobileBanner> emba = JsonConvert.DeserializeObject<ObservableCollection<EnableMobileBanner>>(await response.Content.ReadAsStringAsync());
                    string enable_banner = emba[0].emba_status;
                    // An empty status leaves mobileBannerAdsEnabled unchanged.
                    if(enable_banner != "")
                    {
                        // Example: "1" gives true, while "0" or "2" gives false.
                        if (int.Parse(enable_banner) == 1) { mobileBannerAdsEnabled = true; }
                        else { mobileBannerAdsEnabled = false; }
                    }
                    Console.WriteLine(mobileBannerAdsEnabled + " : mobileBannerAdsEnabled");
                }
            }
            catch (Exception)
            {

            }
        }


    }
}
