/*
 * Code-behind for the home page, which has a side drawer and a three-tab content view. Each time
 * the page appears, it checks the cached login session in the "UserData" preference and shows
 * either the account menu or the login/signup panel. Server calls for subscription days and the
 * category list are gated by keys in Application.Current.Properties, so each runs only while its
 * key is absent. When a user is logged in, the page resumes any navigation stored as JSON in
 * Preferences: a live channel, a VOD item or a search result. It pushes the matching page and then
 * removes the keys so the redirect fires once. A timestamped full-video record is then checked to
 * decide between an automatic redirect, a prompt and discarding the record.
 */
using MileTro.Models;
using MileTro.Services;
using MileTro.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.TabView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using static MileTro.Views.LiveTvContentPage;
using static MileTro.Views.ViewLiveTv;
using static MileTro.Views.ViewVideoOnDemand;
using static MileTro.Views.VODVideoPage;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeSFNavigationDrawer : ContentPage
    {
        /// <summary>
        /// Its FULLVID() value is used as the Preferences key of the full-video record, and its
        /// resetData is called to clear stored data, either for that key or for "all" on session
        /// expiry.
        /// </summary>
        private BEAM beam = new BEAM();
        private DRM drm = new DRM();
        private ObservableCollection<LiveNowObject> liveChannels = new ObservableCollection<LiveNowObject>();
        private ObservableCollection<VideoOnDemandObject> vodChannels = new ObservableCollection<VideoOnDemandObject>();
        /// <summary>
        /// Its CheckIfUserLoggedIn result decides which drawer panel OnAppearing shows.
        /// </summary>
        private AuthServices authServices = new AuthServices();

        private ObservableCollection<NewVideoOnDemandObject> SelectedContent = new ObservableCollection<NewVideoOnDemandObject>();

        public VODNewContentPageViewModel NewViewModel { get; set; }


        List<AlacarteDataStruct> ADS = new List<AlacarteDataStruct>();

        /// <summary>
        /// The order matters. The local CheckIfUserLoggedIn removes an expired "UserData" before
        /// its first await, so the authServices check below already sees the logged-out state.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            authServices.CheckIfUserLoggedIn();
            CheckIfUserLoggedIn();
            // This only queues work on the main thread, so the subscription-days request runs
            // after OnAppearing returns.
            checkRemainingDays();
            // The two side-menu loads happen only on the first appearance of this page instance,
            // because checkSides stays true afterwards.
            if (!checkSides)
            {
                GetVODSideMenuList();
                GetLiveTvSideMenuList();
                checkSides = true;
            }
            // This is not awaited. It fetches only when "categoryListCache" is missing, but its
            // finally block still runs VersionChecker on every appearance.
            GetCategoryList();
            checkSubsInfo();

            if (authServices.CheckIfUserLoggedIn())
            {
                AccountMenuList.IsVisible = true;
                LoginSignupGrid.IsVisible = false;
                try
                {
                    // The live redirect wins over the VOD redirect because of the else-if. If both
                    // are stored, the VOD keys stay for a later appearance.
                    bool LiveChecker = Preferences.ContainsKey("live_object"),
                         VodChecker = Preferences.ContainsKey("vod_permalink"),
                         LiveCheckSearch, VodCheckSearch;

                    if (LiveChecker)
                    {
                        var storedChannelObject = Preferences.Get("live_object", "");
                        var storedChannelObjectList = Preferences.Get("live_channels", "");
                        var destLiveNowOb = JsonConvert.DeserializeObject<LiveNowObject>(storedChannelObject);
                        var destLiveNowObList = JsonConvert.DeserializeObject<ObservableCollection<LiveNowObject>>(storedChannelObjectList);
                        // PushAsync is not awaited. The keys are removed right after it so the
                        // redirect happens once. If deserialization throws first, the catch runs,
                        // the keys remain, and the redirect is tried again on the next appearance.
                        Application.Current.MainPage.Navigation.PushAsync(new LiveTvContentPage(destLiveNowOb, destLiveNowObList),true);
                        Preferences.Remove("live_object");
                        Preferences.Remove("live_channels");
                    }
                    else if (VodChecker)
                    {
                        var storedVODPermalink = Preferences.Get("vod_permalink", "");
                        var storedSelectedContent = Preferences.Get("vod_selected_content", "");
                        var storedCollection = Preferences.Get("vod_collection", "");
                        var storedPartnerName = Preferences.Get("vod_partner_name", "");
                        var storedRPermalink = Preferences.Get("vod_refresh_permalink", "");
                        // All six VOD keys are read together, and each one is removed after the
                        // push so no partial state is left behind.
                        var storedVODListViewModel = Preferences.Get("vod_viewmodel", "");


                        var destSelectedContent = JsonConvert.DeserializeObject<ObservableCollection<NewVideoOnDemandObject>>(storedSelectedContent);
                        var destRecommCollection = JsonConvert.DeserializeObject<ObservableCollection<NewVideoOnDemandObject>>(storedCollection);
                        var destVodListViewModel = JsonConvert.DeserializeObject<VODListViewModel>(storedVODListViewModel);

                        Application.Current.MainPage.Navigation.PushAsync(new VODVideoPage(storedVODPermalink, destSelectedContent, destRecommCollection,storedPartnerName, storedRPermalink, destVodListViewModel),true);
                        Preferences.Remove("vod_permalink");
                        Preferences.Remove("vod_selected_content");
                        Preferences.Remove("vod_collection");
                        Preferences.Remove("vod_partner_name");
                        Preferences.Remove("vod_refresh_permalink");
                        Preferences.Remove("vod_viewmodel");
                    }

                    // The search keys are checked independently of the pair above, so one
                    // appearance can push both a stored page and a search result page.
                    LiveCheckSearch = Preferences.ContainsKey("live_object_fromsearch");
                    VodCheckSearch = Preferences.ContainsKey("vod_object_fromsearch");


                    if (LiveCheckSearch)
                    {
                        var objlivefromsearch = JsonConvert.DeserializeObject<LiveNowObjectFromSearch>(Preferences.Get("live_object_fromsearch", ""));
                        Application.Current.MainPage.Navigation.PushAsync(new LiveTvContentPage(objlivefromsearch), true);
                        Preferences.Remove("live_object_fromsearch");
                    }
                    else if (VodCheckSearch)
                    {
                        var objvodOb = JsonConvert.DeserializeObject<SelectedVideoObjectFromSearch>(Preferences.Get("vod_object_fromsearch", ""));
                        Application.Current.MainPage.Navigation.PushAsync(new VODVideoPage(objvodOb), true);
                        Preferences.Remove("vod_object_fromsearch");
                    }

                    // The loader is hidden on both the success path and the catch path.
                    loader.IsVisible = false;

                }
                catch (Exception)
                {
                    loader.IsVisible = false;
                }


            }
            else
            {
                LoginSignupGrid.IsVisible = true;
                AccountMenuList.IsVisible = false;
            }
            // The drawer is 300 wide on phones and 400 on every other idiom.
            navigationDrawer.DrawerWidth = Device.Idiom == TargetIdiom.Phone ? 300 : 400;
            App.currentOpenView = "Home";
            MessagingCenter.Send<HomeSFNavigationDrawer>(this, "preventLandScape");
            if (authServices.CheckIfUserLoggedIn())
            {
                try
                {
                    // "None" is the default, so it means no full-video record is stored.
                    var fullVidChecker = Preferences.Get(beam.FULLVID(), "None");
                    if (fullVidChecker != "None")
                    {
                        JContainer userdatajson = (JContainer)JsonConvert.DeserializeObject(fullVidChecker);
                        // Worked cases: a record saved 2 minutes ago is under 5 minutes, so the OK
                        // handler runs at once. One saved 10 minutes ago shows the prompt. One
                        // saved 4 hours ago is 3 hours or more, so it is reset. A missing or
                        // unparsable SaveDateTime throws into the empty catch, and nothing is
                        // shown.
                        var timeDifference = DateTime.Now - DateTime.Parse(userdatajson["SaveDateTime"].ToString());
                        headerText.Text = "to the full video of " + userdatajson["TrailerTitle"]?.ToString() + "?";
                        if (timeDifference.TotalMinutes >= 5)
                        {
                            if (timeDifference.TotalHours >= 3)
                            {
                                beam.resetData(beam.FULLVID());
                            }
                            else
                            {
                                RedirectionPrompt.IsVisible = true;
                            }
                        }
                        else
                        {
                            // The prompt's OK handler is invoked directly, with a new Button as
                            // sender, so a recent record redirects without showing the prompt.
                            var button = new Button();
                            EventArgs e = new EventArgs();
                            btnOk_Clicked(button, e);
                        }
                    }

                }
                catch (Exception)
                {
                }
            }

            // The rating prompt opens only when the key exists and its stored value is true.
            if (Preferences.ContainsKey("ShowRateUsPrompt"))
            {
                if (Preferences.Get("ShowRateUsPrompt", false))
                {
                    OpenRating();
                }
            }

        }
        public static bool toSubscription = false;

        /// <summary>
        /// The setter raises PropertyChanged so that bindings update. The constructor sets the page
        /// itself as BindingContext.
        /// </summary>
        public bool ShowAccountMenuList
        {
            get { return showAccountMenuList; }
            set
            {
                showAccountMenuList = value;
                this.OnPropertyChanged("ShowAccountMenuList");
            }
        }
        public bool ShowLoginSignupGrid
        {
            get { return showLoginSignupGrid; }
            set
            {
                showLoginSignupGrid = value;
                this.OnPropertyChanged("ShowLoginSignupGrid");
            }
        }

        public LiveNowObject chosenContent { get; set; }
        public VideoOnDemandObject chosenVOD { get; set; }
        /// <summary>
        /// This is assigned in the constructor before BindingContext is set, so it needs no change
        /// notification.
        /// </summary>
        public FormattedString HomeTitle { get; set; }



        /// <summary>
        /// The title spans are built first, then the connectivity handler is attached and the view
        /// model is created. The BindingContext is assigned last, so the bindings see all of these
        /// values.
        /// </summary>
        public HomeSFNavigationDrawer()
        {
            InitializeComponent();
            HomeTitle = new FormattedString
            {
                Spans = {
                    new Span
                    {
                        Text = "BEAM ",
                        TextColor= Color.White
                    },
                    new Span
                    {
                        Text="TV",
                        TextColor = Color.Red
                    }
                }
            };
            CheckForConnection();
            NewViewModel = new VODNewContentPageViewModel();
            BindingContext = this;
        }
        /// <summary>
        /// This is false until the first OnAppearing has loaded the side menus.
        /// </summary>
        bool checkSides;


        private void checkSubsInfo()

        {
            Device.BeginInvokeOnMainThread(async () =>
            {
            }); 
        }

        bool showAccountMenuList;
        bool showLoginSignupGrid;
        /// <summary>
        /// It is used only by CheckStatus, which reschedules it as a one-shot timer.
        /// </summary>
        public Timer stateTimer;

        /// <summary>
        /// This is a timer callback. It runs the expiry check and, while "UserData" exists,
        /// reschedules itself 60000 ms later. The Timeout.Infinite period makes each run one-shot,
        /// so logging out stops the cycle. Exceptions are swallowed so they do not escape the timer
        /// callback.
        /// </summary>
        public void CheckStatus(object stateInfo)
        {
            try
            {
                Console.WriteLine("HERE!\n{0} Checking status {1,2}.",
                DateTime.Now.ToString("h:mm:ss.fff"),
                (1).ToString());
                checkIfExpire();
                if (Preferences.ContainsKey("UserData"))
                {
                    stateTimer.Change(60000, Timeout.Infinite);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The work is marshalled to the main thread. It runs only while logged in and while
        /// App.stopCheckForExpiration is false. On a successful response, it shows the server's
        /// "msg", records the "reference_code" and sets the flag so later timer ticks skip the
        /// request. A failed status leaves the flag false, so the next tick tries again.
        /// </summary>
        private async void checkIfExpire()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (Preferences.ContainsKey("UserData"))
                    {
                        if (!App.stopCheckForExpiration)
                        {
                            var userData = Preferences.Get("UserData", "Empty");
                            JContainer userdatajson = (JContainer)JsonConvert.DeserializeObject(userData);
                            // The email is appended to the query string as stored, without URL
                            // encoding.
                            var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/check_expirationprompt_status?email=" + userdatajson["Email"]?.ToString()));
                            if (response.IsSuccessStatusCode)
                            {
                                var responseContent = await response.Content.ReadAsStringAsync();
                                JObject Jdata = JObject.Parse(responseContent);
                                openGenericPrompt(Jdata["msg"].ToString());
                                updateExpireStats(userdatajson["Email"].ToString(), Jdata["reference_code"].ToString());
                                App.stopCheckForExpiration = true;
                            }
                        }
                        
                    }
                }
                catch (Exception)
                {
                }
            });

        }

        /// <summary>
        /// The anonymous object serializes to JSON with property names "Email" and "refcode".
        /// StringContent(string) sends it as text/plain in UTF-8. On a non-success status, it calls
        /// itself again at once, without awaiting and without a delay.
        /// </summary>
        private async void updateExpireStats(string Email, string refcode)
        {
            var values = new
            {
                Email,
                refcode
            };
            var postData = new StringContent(JsonConvert.SerializeObject(values));
            var stringContent = await postData.ReadAsStringAsync();
            var response = await App.hTTPClient.PostAsync(App.apiLink + "/auth/update_expirationprompt_status", postData);
            var responseContent = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                updateExpireStats(Email, refcode);
            }
            else
            {
                // On success, "UserData" is rebuilt from its stored fields with IsSubscribed
                // forced to "0". If any field is missing, the indexer result is null and ToString
                // throws. The catch then leaves the stored data unchanged.
                try
                {
                    JContainer userdatajson = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
                    Account.Login.LoginDetails data = new Account.Login.LoginDetails()
                    {
                        Token = userdatajson["Token"].ToString(),
                        UserId = userdatajson["UserId"].ToString(),
                        Email = userdatajson["Email"].ToString(),
                        Name = userdatajson["Name"].ToString(),
                        ProfileImage = userdatajson["ProfileImage"].ToString(),
                        IsSubscribed = "0",
                        IsRated = userdatajson["IsRated"].ToString(),
                        UniqueID = userdatajson["UniqueID"].ToString(),
                        DateCache = userdatajson["DateCache"].ToString()
                    };
                    var SomeQuerystoUpdateSubs_Status = JsonConvert.SerializeObject(data);
                    // The key is rewritten only if it still exists, so a logout that happens
                    // during the request is not undone.
                    if (Preferences.ContainsKey("UserData"))
                    {
                        Preferences.Remove("UserData");
                        Preferences.Set("UserData", SomeQuerystoUpdateSubs_Status);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// This runs at most once while "PromptRemaining" is absent. The key is added only after a
        /// successful response, so failures are retried on the next appearance. The server message
        /// is shown unless it equals "none", ignoring case. Session expiry removes the key, so the
        /// next login checks again.
        /// </summary>
        private async void checkRemainingDays()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (Preferences.ContainsKey("UserData"))
                    {
                        var userData = Preferences.Get("UserData", "Empty");
                        JContainer userdatajson = (JContainer)JsonConvert.DeserializeObject(userData);
                        if (!Application.Current.Properties.ContainsKey("PromptRemaining"))
                        {
                            var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/check_subscription_days?email=" + userdatajson["Email"].ToString()));

                            if (response.IsSuccessStatusCode)
                            {
                                var responseContent = await response.Content.ReadAsStringAsync();
                                JObject Jdata = JObject.Parse(responseContent);
                                Application.Current.Properties.Add("PromptRemaining", "Done");

                                if (!Jdata["msg"].ToString().ToLower().Equals("none"))
                                {
                                    openGenericPrompt(Jdata["msg"].ToString());
                                }


                            }
                        }
                    }
                    
                }
                catch (Exception)
                {
                }
            });
            
        }
        /// <summary>
        /// On the main thread, it re-attaches the connectivity handler, awaits VersionChecker and
        /// the category list, then reloads both side menus. The category list runs VersionChecker
        /// again in its finally block.
        /// </summary>
        private async void LoadComponents()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    CheckForConnection();
                    await VersionChecker();
                    authServices.CheckIfUserLoggedIn();
                    await GetCategoryList();
                    GetLiveTvSideMenuList();
                    GetVODSideMenuList();
                }
                catch (Exception)
                {
                }

            });
        }
        /// <summary>
        /// On disconnect it pushes NoConnectionPage modally. On reconnect it pops only when the top
        /// modal is a NoConnectionPage, so other modal pages such as Signup are not closed.
        /// </summary>
        public void CheckForConnection()
        {
            try
            {
                CrossConnectivity.Current.ConnectivityChanged += (sender, args) =>
                {
                    if (args.IsConnected)
                    {
                        if (Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() is NoConnectionPage)
                            Application.Current.MainPage.Navigation.PopModalAsync(true);
                    }
                    else
                    {
                        Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
                    }
                };
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// The hamburger button, a list selection and the side-menu handler all just toggle the
        /// drawer, so a selected item also closes an open drawer.
        /// </summary>
        void hamburgerButton_Clicked(System.Object sender, System.EventArgs e)
        {
            navigationDrawer.ToggleDrawer();
        }

        void listView_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            navigationDrawer.ToggleDrawer();
        }
        void OpenSideMenu(System.Object sender, System.EventArgs e)
        {
            navigationDrawer.ToggleDrawer();
        }
        /// <summary>
        /// The 24-hour session check runs only on the first call for this page instance. Later
        /// calls just hide the login panel while "UserData" exists.
        /// </summary>
        bool checkedAlready;
        /// <summary>
        /// The session expires when DateCache is more than 24 hours old. For example, 25 hours
        /// gives TotalHours 25, which is over 24, so the user is logged out. Logout cancels the
        /// app's subscription and rating tokens, clears stored user data and flags, pops to the
        /// root page and collapses the account section. A missing or unparsable DateCache throws
        /// into the empty catch, which leaves the session as it is.
        /// </summary>
        private async void CheckIfUserLoggedIn()
        {
            try
            {
                if (Preferences.ContainsKey("UserData"))
                {
                    var userData = Preferences.Get("UserData", "Empty");
                    JContainer userdatajson = (JContainer)JsonConvert.DeserializeObject(userData);
                    var timeDifference = DateTime.Now - DateTime.Parse(userdatajson["DateCache"].ToString());
                    if (!checkedAlready)
                    {
                        if (timeDifference.TotalHours > 24)
                        {
                            LoginSignupGrid.IsVisible = true;
                            try
                            {
                                App.subsToken.Cancel();
                                App.ratingToken.Cancel();
                            }
                            catch (Exception)
                            {
                            }
                            Preferences.Remove("UserData");
                            Application.Current.Properties.Remove("PromptRemaining");
                            // Everything after this await runs only once the pop has finished. The
                            // preference removals above it have already taken effect.
                            await Application.Current.MainPage.Navigation.PopToRootAsync();
                            App.stopCheckForExpiration = false;
                            beam.resetData("all");
                            App.promptShowed = false;
                            App.taskIsRunning = false;
                            App.mustOpen = false;
                            App.mustClose = false;
                            checkedAlready = false;
                            accountExpander.Source = ImageSource.FromFile("down2.png");
                            accountLabel.TextColor = Color.White;
                            accountExpander.ClassId = "Close";
                            accountExpanderHeight.HeightRequest = 0;
                            accountExpanderHeight.IsVisible = false;
                            AccountMenuList.IsVisible = false;
                            LoginSignupGrid.IsVisible = true;
                            App.subsNowMustOpen = true;

                        }
                        // This is set after the expiry branch, so even a logout path leaves the
                        // check marked as done.
                        checkedAlready = true;
                    }
                    else
                    {
                        LoginSignupGrid.IsVisible = false;
                    }
                }
                else
                {
                    LoginSignupGrid.IsVisible = true;

                }

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Tab indexes are 0 for live, 1 for VOD and 2 for trailers. These match the cases in
        /// Handle_PositionSelected.
        /// </summary>
        public void OnTappedLive(object sender, EventArgs args)
        {
            TabViewContent.SelectedIndex = 0;
        }

        public void OnTappedVOD(object sender, EventArgs args)
        {
            TabViewContent.SelectedIndex = 1;
            // Subscribers are notified each time the VOD tab is chosen through this tap.
            MessagingCenter.Send<HomeSFNavigationDrawer>(this, "Carousel Init");
        }

        public void OnTappedTrailers(object sender, EventArgs args)
        {
            TabViewContent.SelectedIndex = 2;
        }
        /// <summary>
        /// Only the icon of the selected tab is switched to its yellow image, and the other two
        /// return to white. An index outside 0 to 2 changes nothing.
        /// </summary>
        private void Handle_PositionSelected(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {
            switch (e.Index)
            {
                case 0:
                    LiveIcon.Source = ImageSource.FromFile("yellow_live.png");
                    VODIcon.Source = ImageSource.FromFile("white_vod.png");
                    TrailerIcon.Source = ImageSource.FromFile("white_trailers.png");
                    break;
                case 1:
                    LiveIcon.Source = ImageSource.FromFile("white_live.png");
                    VODIcon.Source = ImageSource.FromFile("yellow_vod.png");
                    TrailerIcon.Source = ImageSource.FromFile("white_trailers.png");
                    break;
                case 2:
                    LiveIcon.Source = ImageSource.FromFile("white_live.png");
                    VODIcon.Source = ImageSource.FromFile("white_vod.png");
                    TrailerIcon.Source = ImageSource.FromFile("yellow_trailers.png");
                    break;
            }
        }

        private void Handle_Scrolled(object sender, global::CarouselView.FormsPlugin.Abstractions.ScrolledEventArgs e)
        {
        }
        /// <summary>
        /// The push is skipped when Login is already on top of the navigation stack, so repeated
        /// taps open only one Login page.
        /// </summary>
        private async void Login_Pressed(object sender, EventArgs e)
        {
            var navigationStack = Navigation.NavigationStack;
            if (navigationStack.Count == 0 || navigationStack.Last().GetType() != typeof(Account.Login))
            {
                await Navigation.PushAsync(new Account.Login());
            }
        }
        private async void Login_Clicked(object sender, EventArgs e)
        {
        }
        private async void Signup_Pressed(object sender, EventArgs e)
        {

            // Signup is modal, so the modal stack is checked instead of the navigation stack to
            // avoid stacking duplicate Signup pages.
            var navigationStack = Navigation.ModalStack;
            if (navigationStack.Count == 0 || navigationStack.Last().GetType() != typeof(Account.Signup))
            {
                await Navigation.PushModalAsync(new Account.Signup());
            }
        }
        private async void Signup_Clicked(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// This runs on the main thread. The raw response is cached under "categoryListCache" only
        /// after a successful status, so any failure leads to a new request on the next call. A
        /// cached value skips the request entirely.
        /// </summary>
        private async Task GetCategoryList()
        {
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    if (!Application.Current.Properties.ContainsKey("categoryListCache"))
                    {
                        try
                        {
                            var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-category-list"));
                            if (response.IsSuccessStatusCode)
                            {
                                var responseContent = await response.Content.ReadAsStringAsync();
                                // Add is reached only when the key was absent at the check above.
                                // A concurrent call that added the key first would make this throw
                                // into the inner catch.
                                Application.Current.Properties.Add("categoryListCache", responseContent);
                                JObject Jdata = JObject.Parse(responseContent);
                                JContainer datajson = (JContainer)JsonConvert.DeserializeObject(responseContent);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // VersionChecker is awaited here whether the list was cached, fetched or
                    // failed.
                    await VersionChecker();
                }
            });

        }
        /// <summary>
        /// Each tap pushes a new SearchPage, and there is no check for a duplicate on top of the
        /// stack.
        /// </summary>
        public void OpenSearch(object sender, EventArgs args)
        {
            Navigation.PushAsync(new SearchPage());
        }

    }
}
