/*
 * Plays one trailer and lists its content partner's other trailers in a grid (TESTTEST) below the
 * player. Every constructor except the bare one selects the opening trailer in that grid and calls
 * GetSelectedTrailerDetails with its permalink. Every constructor that loads a trailer ends in
 * LoadDefaults, which sizes the player and the grid. The search constructor first loads the
 * partner list through LoadTrailerPage. Tapping another tile runs OnSwitchVideo, which empties the
 * current source before loading the new one. OnSizeAllocated switches between the portrait layout
 * and a full-screen landscape player. checkIfSubscribed and GetMobileBannerStatus together decide
 * whether the ads view is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MileTro.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MileTro.Models;
using Syncfusion.XForms.Buttons;
using Syncfusion.ListView.XForms;
using FormsControls.Base;
using System.Runtime.CompilerServices;
using Syncfusion.XForms.PopupLayout;
using MileTro.Services;
using Syncfusion.SfNavigationDrawer.XForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.Maps;
using Syncfusion.SfPullToRefresh.XForms;
using MarcTron.Plugin;
using FFImageLoading.Forms;
using FormsVideoLibrary;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrailersContentPage : ContentPage, IAnimationPage
    {
        DRM drm = new DRM();
        BEAM beam = new BEAM();
        /// <summary>
        /// Set true by checkIfSubscribed when the server reports is_subscribed "1", and false when
        /// that request fails.
        /// </summary>
        private bool noAds;
        public bool isNotPremium { get; set; }
        public string video_resolution { get; set; }
        SfPopupLayout popupLayout = new SfPopupLayout();
        AuthServices authServices = new AuthServices();
        /// <summary>
        /// The last size OnSizeAllocated acted on. Both start at 0, so the first real allocation
        /// always runs the layout switch.
        /// </summary>
        private double width = 0;
        private double height = 0;

        private TrailersPage.TrailersObject trailersObject;
        /// <summary>
        /// The trailer the page opened with. ShareTrailer reads its VideoName for the share
        /// tracking event.
        /// </summary>
        private ViewTrailers.TrailersObject trailersListObject;

        ObservableCollection<ViewTrailers.TrailersObject> ContentPartnersVideo = new ObservableCollection<ViewTrailers.TrailersObject>();
        ObservableCollection<ViewTrailers.TrailersObject> TrailerList = new ObservableCollection<ViewTrailers.TrailersObject>();
        ObservableCollection<ViewTrailers.TrailersObject> TrailerListFromSearch = new ObservableCollection<ViewTrailers.TrailersObject>();
        private ViewTrailers.TrailersObject trailersObject1;
        ObservableCollection<VideoProfile> VideoProfiling = new ObservableCollection<VideoProfile>();
        ObservableCollection<ViewTrailers.TrailersObject> ContentPartners = new ObservableCollection<ViewTrailers.TrailersObject>();

        /// <summary>
        /// Starts true, so the banner is allowed unless GetMobileBannerStatus reads a status other
        /// than 1. checkIfSubscribed consults it only when its request fails.
        /// </summary>
        bool mobileBannerAdsEnabled = true;

        public bool videoViewIsActive { get; set; } = false;
        public bool isUserPaused { get; set; }
        public bool isPortrait { get; set; }
        bool IsNotLoggedIn;
        public bool isUpdated { get; set; }
        public String VideoTimeDuration { get; set; }
        public string FullVideoLink { get; set; }
        public string MovieId { get; set; }
        public string StreamId { get; set; }
        public string TrailerVideoImageUrl { get; set; }
        public string TrailerVideoName { get; set; }
        public string TrailerVideoDuratione { get; set; }

        ObservableCollection<ViewTrailers.TrailersObject> trailerListViewList;
        bool fullVidPromptShown;
        bool sessionOnGoing;
        bool isNewSource;
        bool isNotReadyUpdated;
        bool isPauseUpdated;
        bool showingInterstitialAd;
        /// <summary>
        /// ShareTrailer appends this to the "/trailer/" path of the shared link.
        /// </summary>
        string PERMALINK;
        TimeSpan postRoll;
        bool postRollShown;
        bool goingToLogIn;
        bool executingShare;
        int accumulatedWatchTime;
        int secs;
        TimeSpan POSITION;
        bool closing;
        bool recordAccumalation;
        bool overlayBlackScreen;
        bool toSubscription;
        private bool _seeMoreIsClicked;
        private string _moreOrLessText;
        private bool _showMoreOrLessButton;
        private string _descriptionText;
        public string ContentPermalink;

        private MileTro.ViewModels.VODNewContentPageViewModel NewViewModel { get; set; }

        #region Page Animation Setup
        /// <summary>
        /// Slides the page in from the bottom at medium duration. The start and finish callbacks
        /// below do nothing.
        /// </summary>
        public IPageAnimation PageAnimation { get; } = new SlidePageAnimation { Duration = AnimationDuration.Medium, Subtype = AnimationSubtype.FromBottom };
        public void OnAnimationStarted(bool isPopAnimation)
        {
        }
        public void OnAnimationFinished(bool isPopAnimation)
        {
        }
        #endregion

        ObservableCollection<NewVideoOnDemandObject> SelectedContent = new ObservableCollection<NewVideoOnDemandObject>();
        List<AlacarteDataStruct> ADS = new List<AlacarteDataStruct>();

        public string ContentPartnerName { get; set; }


        #region NaviBar
        /// <summary>
        /// Backed by NavTitleProperty so bindings see changes. The property's default value is
        /// FormatedNavTitle.
        /// </summary>
        public FormattedString NavTitle
        {
            get { return (FormattedString)GetValue(NavTitleProperty); }
            set { SetValue(NavTitleProperty, value); }
        }

        /// <summary>
        /// Builds a new two-span title on every read: a white "TRAILERS" span followed by an empty
        /// red span. The setter discards whatever is assigned.
        /// </summary>
        public static FormattedString FormatedNavTitle
        {
            get
            {
                return new FormattedString { Spans = { new Span { Text = "TRAILERS", TextColor = Color.White }, new Span { Text = "", TextColor = Color.Red } } };
            }
            set { }
        }
        #endregion

        /// <summary>
        /// Only builds the UI and the SeeMore command. No trailer is selected, nothing is loaded
        /// and LoadDefaults does not run.
        /// </summary>
        public TrailersContentPage(TrailersPage.TrailersObject trailersObject)
        {
            InitializeComponent();
            SeeMoreCommand = new Command(SeeMoreClicked);
            this.BindingContext = this;
        }

        /// <summary>
        /// Opens on a trailer picked from an existing list. trailersList must contain an item with
        /// the same Permalink: otherwise IndexOf returns -1 and indexing the list with it throws.
        /// </summary>
        public TrailersContentPage(ViewTrailers.TrailersObject trailersObject, ObservableCollection<ViewTrailers.TrailersObject> trailersList, bool isNotLoggedIn = false)
        {
            InitializeComponent();
            SeeMoreCommand = new Command(SeeMoreClicked);
            videoViewIsActive = true;
            trailersListObject = trailersObject;
            IsNotLoggedIn = isNotLoggedIn;
            GetSelectedTrailerDetails(trailersListObject.Permalink, isNotLoggedIn);
            ContentPermalink = trailersListObject.Permalink;
            // Turns the genre into a partner label. For example "Cp-Some-Studio" loses the "Cp-"
            // prefix, has its dashes turned into spaces and becomes "SOME STUDIO".
            Production.Text = trailersListObject.Genre.Replace("Cp-", "").Replace("-", " ").ToString().ToUpper();
            FullVideoLink = trailersListObject.FullVideoPermalink;
            VideoTimeDuration = trailersObject.VideoDuration;
            TESTTEST.ItemsSource = trailersList;
            int index = trailersList.IndexOf(trailersList.Where(p => p.Permalink == trailersObject.Permalink).FirstOrDefault());
            TESTTEST.SelectedItem = trailersList[index];
            VideoGrid.IsVisible = true;
            trailerListViewList = trailersList;
            // TrailerList must be assigned before LoadDefaults, because LoadDefaults sizes the
            // grid from its count.
            TrailerList = trailersList;
            LoadDefaults();
            NewViewModel = new VODNewContentPageViewModel();
            this.BindingContext = this;
        }

        /// <summary>
        /// Opens by permalink. The partner name is read from the first item, so trailersList must
        /// be non-empty and must contain Permalink for the index lookup below to succeed.
        /// </summary>
        public TrailersContentPage(string Permalink, ObservableCollection<ViewTrailers.TrailersObject> trailersList, bool isNotLoggedIn, bool isRedirectEnabled)
        {
            InitializeComponent();
            videoViewIsActive = true;
            SeeMoreCommand = new Command(SeeMoreClicked);
            IsNotLoggedIn = isNotLoggedIn;
            GetSelectedTrailerDetails(Permalink, isNotLoggedIn);
            ContentPermalink = Permalink;
            ContentPartnerName = trailersList[0].Genre.Replace("Cp-", "").Replace("-", " ").ToString().ToUpper();
            Production.Text = trailersList[0].Genre.Replace("Cp-", "").Replace("-", " ").ToString().ToUpper();
            TESTTEST.ItemsSource = trailersList;
            trailerListViewList = trailersList;
            TrailerList = trailersList;

            int index = trailersList.IndexOf(trailersList.Where(p => p.Permalink == Permalink).FirstOrDefault());
            TESTTEST.SelectedItem = trailersList[index];
            // The duration comes from the matching list item, since no trailer object is passed
            // in.
            VideoTimeDuration = trailersList[index].VideoDuration;
            VideoGrid.IsVisible = true;
            // The OK button is usable only when the caller allows redirection.
            btnOk.IsEnabled = isRedirectEnabled;
            LoadDefaults();
            NewViewModel = new VODNewContentPageViewModel();
            this.BindingContext = this;
        }

        /// <summary>
        /// Works out isNotLoggedIn from the current login state and hands everything else to the
        /// constructor above.
        /// </summary>
        public TrailersContentPage(string Permalink, ObservableCollection<ViewTrailers.TrailersObject> trailersList, bool isRedirectEnabled)
            : this(Permalink, trailersList, !new AuthServices().CheckIfUserLoggedIn(), isRedirectEnabled)
        {
        }

        /// <summary>
        /// Stores the trailer and creates the view model only. It calls neither InitializeComponent
        /// nor LoadDefaults and sets no binding context.
        /// </summary>
        public TrailersContentPage(ViewTrailers.TrailersObject trailersObject1)
        {
            this.trailersObject1 = trailersObject1;
            NewViewModel = new VODNewContentPageViewModel();
            SeeMoreCommand = new Command(SeeMoreClicked);
        }

        /// <summary>
        /// Opened from search without a trailer list. LoadTrailerPage fetches the list
        /// asynchronously, so this constructor returns before the page is filled.
        /// </summary>
        public TrailersContentPage(TrailersObjectFromSearch trailersObjectFromSearch)
        {
            InitializeComponent();
            videoViewIsActive = true;
            SeeMoreCommand = new Command(SeeMoreClicked);
            IsNotLoggedIn = !authServices.CheckIfUserLoggedIn();
            LoadTrailerPage(trailersObjectFromSearch.Permalink);
            this.BindingContext = this;
            NewViewModel = new VODNewContentPageViewModel();
        }

        /// <summary>
        /// The order matters: the partner list must be loaded before the trailer can be found in
        /// ContentPartners. If no item matches, SelectedItem is null and reading FullVideoPermalink
        /// throws.
        /// </summary>
        public async void LoadTrailerPage(string Permalink)
        {
            await GetTrailersContentListAsync();

            await GetSelectedTrailerDetails(Permalink, IsNotLoggedIn);

            TESTTEST.SelectedItem = ContentPartners.Where(p => p.Permalink == Permalink).FirstOrDefault();
            FullVideoLink = ((ViewTrailers.TrailersObject)TESTTEST.SelectedItem).FullVideoPermalink;

            LoadDefaults();

        }

        /// <summary>
        /// Dividing the width by 1.78 gives roughly a 16:9 box: a page 360 wide gets a player about
        /// 202 high. LoadDefaults also calls UpdateViewLogs and hides the busy indicator.
        /// </summary>
        public void LoadDefaults()
        {
            isPortrait = true;
            UpdateViewLogs();
            videoContainter.HeightRequest = Application.Current.MainPage.Width / 1.78;
            IsBusy.IsRunning = false;
            IsBusy.IsVisible = false;

            // Grid height assumes two tiles per row of about 150 units each, with one extra row
            // when the count is odd. On Android, 6 trailers give 6*150/2 = 450, and 7 give 1057/2
            // = 528 (integer division) + 151 = 679. Other platforms leave HeightRequest unchanged.
            if (TrailerList.Count() % 2 == 0)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    TESTTEST.HeightRequest = (TrailerList.Count() * 151) / 2;
                }
                else if (Device.RuntimePlatform == "Android")
                {
                    TESTTEST.HeightRequest = TrailerList.Count() * 150 / 2;
                }
            }
            else
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    TESTTEST.HeightRequest = ((TrailerList.Count() * 148) / 2) + 148;
                }
                else if (Device.RuntimePlatform == "Android")
                {
                    TESTTEST.HeightRequest = TrailerList.Count() * 151 / 2 + 151;
                }
            }
        }

        /// <summary>
        /// Reads the email from the stored UserData JSON. Without stored data the "Empty" fallback
        /// fails to parse and this throws. A success with is_subscribed "1" hides ads, and a
        /// success with any other value changes nothing. A failed request shows the banner only
        /// when mobileBannerAdsEnabled is true.
        /// </summary>
        private async Task checkIfSubscribed()
        {
            var res = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));

            var reqs = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/check_user_subscriptionV2?email=" + res["Email"].ToString()));

            if (reqs.IsSuccessStatusCode)
            {
                string json = await reqs.Content.ReadAsStringAsync();
                JObject obj = JObject.Parse(json);

                if (obj["is_subscribed"].ToString() == "1")
                {
                    ads.IsVisible = false;
                    noAds = true;
                }
            }
            else
            {
                if (mobileBannerAdsEnabled)
                    ads.IsVisible = true;
                else
                    ads.IsVisible = false;

                noAds = false;
            }
        }

        /// <summary>
        /// Only the first element of the returned array is read. A status of 1 enables banners, any
        /// other number disables them, and an empty status leaves the flag as it was. Any
        /// exception, such as a non-numeric status or an empty array, is swallowed and the flag
        /// keeps its value.
        /// </summary>
        public async Task GetMobileBannerStatus()
        {
            try
            {
                DateTime TimeNowLocal = DateTime.Now;
                var reqs = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/cms/get-emba?i=" + TimeNowLocal.ToString()));

                if (reqs.IsSuccessStatusCode)
                {
                    var obj = JsonConvert.DeserializeObject<ObservableCollection<EnableMobileBanner>>(await reqs.Content.ReadAsStringAsync());
                    string emba_status = obj[0].emba_status;

                    if (emba_status != "")
                    {
                        if (int.Parse(emba_status) == 1)
                        {
                            mobileBannerAdsEnabled = true;
                        }
                        else
                        {
                            mobileBannerAdsEnabled = false;
                        }
                    }

                    Console.WriteLine(mobileBannerAdsEnabled + " : mobileBannerAdsEnabled");
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Pops from the application main page's navigation stack, not from this page's own
        /// Navigation.
        /// </summary>
        public async void BackCommand(object sender, EventArgs args)
        {
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync(true);
        }


        /// <summary>
        /// Points the player at the new URL and resets fullVidPromptShown for this source.
        /// </summary>
        private async Task GetSelectedVideoDetails(string video_url)
        {
            videoPlayer.Source = VideoSource.FromUri(video_url);
            fullVidPromptShown = false;
        }

        /// <summary>
        /// Expects the sender's first gesture recognizer to be a TapGestureRecognizer whose
        /// CommandParameter is the tapped TrailersObject. The old video is paused, stopped and
        /// given an empty source first. The trailer details are awaited before the new URL is
        /// applied, and isUpdated is cleared before UpdateViewLogs runs.
        /// </summary>
        private async void OnSwitchVideo(object sender, EventArgs e)
        {

            videoPlayer.Pause();
            videoPlayer.Stop();
            videoPlayer.Source = VideoSource.FromUri("");

            TapGestureRecognizer tapGestureRecognizer = (TapGestureRecognizer)((View)sender).GestureRecognizers[0];

            FullVideoLink = ((ViewTrailers.TrailersObject)tapGestureRecognizer.CommandParameter).FullVideoPermalink;

            string VideoUrl = ((ViewTrailers.TrailersObject)tapGestureRecognizer.CommandParameter).VideoUrl;
            VideoTimeDuration = ((ViewTrailers.TrailersObject)tapGestureRecognizer.CommandParameter).VideoDuration;

            await GetSelectedTrailerDetails(((ViewTrailers.TrailersObject)tapGestureRecognizer.CommandParameter).Permalink, IsNotLoggedIn);
            await GetSelectedVideoDetails(VideoUrl);
            isUpdated = false;
            UpdateViewLogs();
        }


        /// <summary>
        /// The layout switch runs only when the size actually changes. Wider than tall counts as
        /// landscape: the navigation bar, status bar, list and drawer are hidden, and the player
        /// spans both grid rows at the full page height. Otherwise they are shown again and the
        /// player returns to one row, 250 high.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;
                if (width > height)
                {
                    NaviBar.IsVisible = false;
                    DependencyService.Get<IStatusBar>().HideStatusBar();
                    TrailerListView.IsVisible = false;
                    navigationDrawer.IsVisible = false;
                    Grid.SetRowSpan(videoContainter, 2);
                    videoPlayer.HeightRequest = Xamarin.Forms.Application.Current.MainPage.Height;
                    VideoGrid.ForceLayout();
                }
                else
                {
                    NaviBar.IsVisible = true;
                    DependencyService.Get<IStatusBar>().ShowStatusBar();
                    TrailerListView.IsVisible = true;
                    navigationDrawer.IsVisible = true;
                    Grid.SetRowSpan(videoContainter, 1);
                    videoPlayer.HeightRequest = 250;
                    VideoGrid.ForceLayout();
                }
            }


        }
    }
}
