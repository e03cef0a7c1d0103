/*
 * This part of the tablet VOD screen loads the banner carousel and then the video rows, and routes
 * carousel taps. The banner API response is kept in Application.Current.Properties under
 * "blaCacheVOD" together with a timestamp, and it is reused while under two hours old.
 * Pull-to-refresh drops that cache and reloads both banners and video data. A carousel tap passes
 * through several checks in order: connectivity, login, DRM status, trailer or VOD category, then
 * PPV, subscription and purchase status. The result is playback, a prompt or sign-in. The
 * collection properties and IsLoading raise OnPropertyChanged, so XAML bindings see collections
 * that are replaced rather than edited.
 */
using MileTro.Models;
using MileTro.Services;
using MileTro.Views.Account;
using MileTro.Views.Tablet;
using CarouselView.FormsPlugin.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
    public partial class VODTabletView : ContentView
    {
        DRM drm = new DRM();
        BEAM beam = new BEAM();
        private Dictionary<string, string> imageUrl = new Dictionary<string, string>();
        private ObservableCollection<LiveNowObject> liveChannels = new ObservableCollection<LiveNowObject>();
        private ObservableCollection<TrailersObject> ContentPartnersTrailer = new ObservableCollection<TrailersObject>();
        private ObservableCollection<VideoOnDemandObject> ContentPartnersVOD = new ObservableCollection<VideoOnDemandObject>();
        private ObservableCollection<CarouselObject> carouselItems = new ObservableCollection<CarouselObject>();
        private VideoOnDemandObject videoOnDemandObject;
        AuthServices authServices = new AuthServices();
        List<AlacarteDataStruct> adsList = new List<AlacarteDataStruct>();
        private ObservableCollection<NewVideoOnDemandObject> vodContentCollection = new ObservableCollection<NewVideoOnDemandObject>();
        private ObservableCollection<NewVideoOnDemandObject> vodPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>();
        private ObservableCollection<NewVideoOnDemandObject> vodIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>();
        private ObservableCollection<NewVideoOnDemandObject> vodContentPartnerCollection = new ObservableCollection<NewVideoOnDemandObject>();
        /// <summary>
        /// These hold the item the popup handlers act on; they read it instead of taking
        /// parameters.
        /// </summary>
        private bool ThisIsPpv;
        private string ThisIsMuviID, PopupPermalink = "", PopupVideoTitle = "";
        private bool isLoading;
        private string SubsPlan, AlacartePrice;
        /// <summary>
        /// The popup handlers dismiss this shared popup instance before acting.
        /// </summary>
        SfPopupLayout popupLayout = new SfPopupLayout();
        List<AlacarteDataStruct> ads = new List<AlacarteDataStruct>();
        /// <summary>
        /// InitializeComponent must run first so that the named controls exist for the
        /// subscriptions, event hooks and loads that follow.
        /// </summary>
        public VODTabletView()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == "Android")
            {
                // Android only: a "d" message from LogInSignUp reloads the banners, then drops
                // this instance's "r" and "d" subscriptions for that sender. As a result it reacts
                // once per construction.
                MessagingCenter.Subscribe<LogInSignUp>(this, "d", (sender) =>
                {
                    GetBannerListAsync();
                    MessagingCenter.Unsubscribe<LogInSignUp>(this, "r");
                    MessagingCenter.Unsubscribe<LogInSignUp>(this, "d");
                });

                // This does the same as the LogInSignUp handler, for a "d" message sent by
                // PlayVODTabletView.
                MessagingCenter.Subscribe<PlayVODTabletView>(this, "d", (sender) =>
                {
                    GetBannerListAsync();
                    MessagingCenter.Unsubscribe<PlayVODTabletView>(this, "r");
                    MessagingCenter.Unsubscribe<PlayVODTabletView>(this, "d");
                });
            }

            // The "Close Prompt" message from HomeTabletView hides the premium prompt through
            // closePrompt.
            MessagingCenter.Subscribe<HomeTabletView>(this, "Close Prompt", (sender) =>
            {
                closePrompt();
            });

            // LoadAsync is async void and is not awaited. The constructor therefore continues
            // while the banner and video loads run.
            LoadAsync();

            GeneratePopupLayout();

            PilipinasHDGridButtonClickedCommand = new Command(PilipinasHDGridButtonClicked);
            IslandLivingGridButtonClickedCommand = new Command(IslandLivingGridButtonClicked);

            pullToRefresh.Pulling += PullToRefresh_Pulling;
            pullToRefresh.Refreshing += PullToRefresh_Refreshing;

            BindingContext = this;
        }

        /// <summary>
        /// The width guard skips layout passes with no size yet. The carousel height is set to
        /// MainPage.Height / 1.35, so a 1000-point page gives about 740.7.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width > 0)
            {
                double slideHeight = Application.Current.MainPage.Width / 4;

                CarouselList.HeightRequest = Application.Current.MainPage.Height / 1.35;
            }
        }

        /// <summary>
        /// The order is banners first, then the video list. Each call is awaited, so the two loads
        /// never overlap.
        /// </summary>
        private async void LoadAsync()
        {
            await GetBannerListAsync();
            await GetVODVideoList();
        }

        public async void OnSelectedChannel(LiveNowObject channel)
        {
        }

        private async void Login_Pressed(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Views.Account.Login());
        }

        private async void Login_Clicked(object sender, EventArgs e)
        {
        }

        private async void Signup_Pressed(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Views.Account.Signup());

        }

        private async void Signup_Clicked(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Banners are fetched from the API and the carousel is rebuilt from items whose category
        /// is "vod" or "trailer". The raw response is cached with its timestamp. A failed status
        /// changes nothing, and any exception is swallowed.
        /// </summary>
        public async Task getBLA()
        {
            // Awaiting the one-millisecond delay hands control back to the caller before the
            // main-thread work is queued.
            await Task.Delay(1);
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-banner-list"));

                    if (response.IsSuccessStatusCode)
                    {
                        string content = await response.Content.ReadAsStringAsync();

                        CacheObject cacheObject = new CacheObject()
                        {
                            Content = content,
                            Timestamp = DateTime.Now.ToString()
                        };

                        // The list is cleared before parsing, so an exception partway through
                        // leaves only the items added so far.
                        carouselItems.Clear();

                        JObject json = JObject.Parse(content);
                        foreach (var item in ((JContainer)JsonConvert.DeserializeObject(content))["data"])
                        {
                            if (item["category"].ToString() == "vod" || item["category"].ToString() == "trailer")
                            {
                                // titleUpper swaps hyphens for spaces and uppercases, so
                                // "island-tour" becomes "ISLAND TOUR". The tracking ID reads
                                // story.ga only when the item's id is non-empty.
                                carouselItems.Add(new CarouselObject
                                {
                                    Banner = item["original"].ToString(),
                                    Permalink = item["permalink"].ToString(),
                                    title = item["title"].ToString(),
                                    titleUpper = item["title"].ToString().Replace("-", " ").ToUpper(),
                                    desc = item["desc"].ToString(),
                                    VODGATrackingID = string.IsNullOrEmpty(item["id"].ToString()) ? "" : item["story"]["ga"].ToString(),
                                    category = item["category"].ToString()
                                });
                            }
                        }
                        // The old cache entry is removed first because Add throws on an existing
                        // key.
                        if (Application.Current.Properties.ContainsKey("blaCacheVOD"))
                        {
                            Application.Current.Properties.Remove("blaCacheVOD");
                        }
                        Application.Current.Properties.Add("blaCacheVOD", JsonConvert.SerializeObject(cacheObject));
                        CarouselList.ItemsSource = carouselItems;
                    }
                }
                catch (Exception e)
                {
                }
            });
        }

        /// <summary>
        /// This tries the cache first. For example, a timestamp 3 hours old gives TotalHours 3 &gt;
        /// 2 and triggers getBLA, while 1.5 hours rebuilds the carousel from the cached JSON. A
        /// missing cache also triggers getBLA. The timestamp is written with DateTime.Now.ToString
        /// and read with DateTime.Parse, both using the current culture.
        /// </summary>
        public async Task GetBannerListAsync()
        {
            await Task.Delay(1);
            IsLoading = true;
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    if (Application.Current.Properties.ContainsKey("blaCacheVOD"))
                    {
                        JContainer json1 = (JContainer)JsonConvert.DeserializeObject(((string)Application.Current.Properties["blaCacheVOD"]));
                        JContainer json2 = (JContainer)JsonConvert.DeserializeObject((string)json1["Content"]);
                        DateTime timestamp = DateTime.Parse(json1["Timestamp"].ToString());

                        if ((DateTime.Now - timestamp).TotalHours > 2)
                        {
                            await getBLA();
                        }
                        else
                        {
                            carouselItems.Clear();
                            foreach (var item in json2["data"])
                            {
                                if (item["category"].ToString() == "vod" || item["category"].ToString() == "trailer")
                                {
                                    carouselItems.Add(new CarouselObject
                                    {
                                        Banner = item["original"].ToString(),
                                        Permalink = item["permalink"].ToString(),
                                        title = item["title"].ToString(),
                                        titleUpper = item["title"].ToString().Replace("-", " ").ToUpper(),
                                        desc = item["desc"].ToString(),
                                        VODGATrackingID = string.IsNullOrEmpty(item["id"].ToString()) ? "" : item["story"]["ga"].ToString(),
                                        category = item["category"].ToString()
                                    });
                                }
                            }
                            CarouselList.ItemsSource = carouselItems;
                        }
                    }
                    else
                    {
                        await getBLA();
                    }
                }
                catch (Exception e)
                {
                }
            });
            // IsLoading is cleared only after the main-thread work, including any getBLA call, has
            // finished.
            IsLoading = false;
        }

        /// <summary>
        /// This runs when a carousel button is tapped; its CommandParameter must be a
        /// CarouselObject. Signed-in users go through the DRM, trailer and PPV checks. Guests may
        /// play trailers directly, but VOD needs sign-in first.
        /// </summary>
        public async void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            IsLoading = true;
            beam.resetData(beam.FULLVID());
            AuthServices authServices = new AuthServices();
            
            Button button = (Button) sender;
            string title = ((CarouselObject)button.CommandParameter).title;
            string ImageUrl = ((CarouselObject)button.CommandParameter).Banner;
            string VODGATrackingID = ((CarouselObject)button.CommandParameter).VODGATrackingID;
            string CPPermalink = ((CarouselObject)button.CommandParameter).Permalink;
            // The partner name is derived from the permalink: "Cp-island-living" becomes
            // "island-living" and then "ISLAND LIVING".
            string modifiedCPPermalink = CPPermalink.Replace("Cp-", "");
            string ContentPartnerName = modifiedCPPermalink.Replace("-", " ").ToUpper(); ;
            string category = ((CarouselObject)button.CommandParameter).category;

            if (CrossConnectivity.Current.IsConnected)
            {
                if (authServices.CheckIfUserLoggedIn())
                {
                    IsBusy.IsRunning = true;
                    IsBusy.IsVisible = true;
                    LiveContent.IsEnabled = false;
                    // A true DRM status blocks both trailers and VOD and shows the generic prompt
                    // instead.
                    if (await drm.checkDrmStatus())
                    {
                        IsBusy.IsRunning = false;
                        IsBusy.IsVisible = false;
                        LiveContent.IsEnabled = true;
                        drm.openGenericPrompt(false, false);
                    }
                    else if (category.Equals("trailer"))
                    {
                        IsBusy.IsRunning = false;
                        IsBusy.IsVisible = false;
                        LiveContent.IsEnabled = true;
                        // The trailer permalink is built from the title, so "Island Tour" becomes
                        // "island-tour".
                        await Application.Current.MainPage.Navigation.PushAsync(new PlayTrailersTabletView(title.ToLower().Replace(" ", "-"), ImageUrl), true);
                    }
                    else
                    {
                        try
                        {
                            string data = Preferences.Get("UserData", "Empty");
                            JContainer json = (JContainer)JsonConvert.DeserializeObject(data);

                            // Content details are looked up by the same title-derived permalink to
                            // learn is_ppv, movie_id and name.
                            HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-details?permalink="
                                + title.ToLower().Replace(" ", "-")));

                            if (response.IsSuccessStatusCode)
                            {
                                JObject contentData = JObject.Parse(await response.Content.ReadAsStringAsync());

                                // Only is_ppv "1" triggers the subscription and purchase checks;
                                // any other value plays directly.
                                if (contentData["data"]["is_ppv"].ToString() == "1")
                                {
                                    if (json["IsSubscribed"].ToString().Equals("0"))
                                    {
                                        if (await checkIfContentIsBought(json["Email"].ToString(), contentData["data"]["movie_id"].ToString()))
                                        {
                                            IsBusy.IsRunning = false;
                                            IsBusy.IsVisible = false;
                                            LiveContent.IsEnabled = true;
                                            gotoContent(title, CPPermalink, ImageUrl, VODGATrackingID, ContentPartnerName);
                                        }
                                        else
                                        {
                                            IsBusy.IsRunning = false;
                                            IsBusy.IsVisible = false;
                                            LiveContent.IsEnabled = true;
                                            // adsList is reset to a single entry, and that entry's
                                            // fields feed the premium prompt.
                                            adsList.Clear();
                                            adsList.Add(new AlacarteDataStruct()
                                            {
                                                Email = json["Email"].ToString(),
                                                Name = json["Name"].ToString(),
                                                SubsName = "Alacarte",
                                                MuviID = contentData["data"]["movie_id"].ToString(),
                                                MuviName = contentData["data"]["name"].ToString()
                                            });

                                            openPremPrompt(adsList[0].Email, adsList[0].Name, adsList[0].SubsName, adsList[0].MuviID, adsList[0].MuviName);
                                        }
                                    }
                                    else
                                    {
                                        IsBusy.IsRunning = false;
                                        IsBusy.IsVisible = false;
                                        LiveContent.IsEnabled = true;
                                        gotoContent(title, CPPermalink, ImageUrl, VODGATrackingID, ContentPartnerName);
                                    }
                                }
                                else
                                {
                                    IsBusy.IsRunning = false;
                                    IsBusy.IsVisible = false;
                                    LiveContent.IsEnabled = true;
                                    gotoContent(title, CPPermalink, ImageUrl, VODGATrackingID, ContentPartnerName);
                                }

                            }
                            else
                            {
                                // If the details request fails, the spinner is cleared and nothing
                                // opens.
                                IsBusy.IsRunning = false;
                                IsBusy.IsVisible = false;
                                LiveContent.IsEnabled = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            IsBusy.IsRunning = false;
                            IsBusy.IsVisible = false;
                            LiveContent.IsEnabled = true;
                            // Any exception in this branch, including a parse failure or a failed
                            // purchase-check request, ends with a "Connection Error" alert.
                            await Application.Current.MainPage.DisplayAlert("Oppss", "Connection Error", "OK");
                        }
                    }
                }
                else
                {
                    // Guests reach trailers without signing in. For VOD, the item is saved under
                    // the four vod_ Preferences keys, and LogInSignUp is opened with argument 1,
                    // unlike the popup's 0.
                    if (category.Equals("trailer"))
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new PlayTrailersTabletView(title.ToLower().Replace(" ", "-"), ImageUrl), true);
                    }
                    else
                    { 
                        if (Preferences.ContainsKey("vod_permalink"))
                        {
                            Preferences.Remove("vod_permalink");
                            Preferences.Remove("vod_genre");
                            Preferences.Remove("vod_image_url");
                            Preferences.Remove("vod_partner_name");

                            Preferences.Set("vod_permalink", title);
                            Preferences.Set("vod_genre", CPPermalink);
                            Preferences.Set("vod_image_url", ImageUrl);
                            Preferences.Set("vod_partner_name", ContentPartnerName);
                        }
                        else
                        {
                            Preferences.Set("vod_permalink", title);
                            Preferences.Set("vod_genre", CPPermalink);
                            Preferences.Set("vod_image_url", ImageUrl);
                            Preferences.Set("vod_partner_name", ContentPartnerName);
                        }

                        await Application.Current.MainPage.Navigation.PushAsync(new MileTro.Views.Tablet.LogInSignUp(1));
                    }
                    IsBusy.IsRunning = false;
                    IsBusy.IsVisible = false;
                    LiveContent.IsEnabled = true;
                }
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
            }
            IsLoading = false;
        }

        /// <summary>
        /// A purchase counts as confirmed purely from a success status code; the response body is
        /// never read. Exceptions from the request propagate to the caller.
        /// </summary>
        private async Task<bool> checkIfContentIsBought(string email, string muviID)
        {
            HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/check/alacarte?email=" + email + "&muviID=" + muviID));
            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This is async void, so callers cannot await the navigation. The banner title is passed
        /// as the first PlayVODTabletView argument, where the popup passes the item permalink.
        /// </summary>
        private async void gotoContent(string title, string Permalink, string img, string VODGATrackingID, string cpName)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(title, Permalink, img, cpName), true);
        }

        /// <summary>
        /// The Refreshing event delegates to RefreshData, which resets pullToRefresh.IsRefreshing
        /// itself.
        /// </summary>
        private async void PullToRefresh_Refreshing(object sender, EventArgs args)
        {
            RefreshData();
        }

        /// <summary>
        /// Setting Cancel to false lets every pull proceed to a refresh.
        /// </summary>
        private void PullToRefresh_Pulling(object sender, PullingEventArgs args)
        {
            args.Cancel = false;
            var progress = args.Progress;
        }

        /// <summary>
        /// The refresh indicator and overlay are shown first, and the banner cache is removed. If
        /// the fetch then fails, GetBannerListAsync later finds no cache and fetches again rather
        /// than reusing old data. Banners and VOD data reload in sequence on the main thread, and
        /// the indicators are cleared only after both finish.
        /// </summary>
        private void RefreshData()
        {
            pullToRefresh.IsRefreshing = true;
            TransparentContentView.IsVisible = true;
            Application.Current.Properties.Remove("blaCacheVOD");

            Device.BeginInvokeOnMainThread(async () =>
            {
                await getBLA();
                await RefreshVODData();
                TransparentContentView.IsVisible = false;
                pullToRefresh.IsRefreshing = false;
            });
        }

        /// <summary>
        /// The setters raise change notification because GetVODVideoList assigns new collections,
        /// for example to VODPilipinasHDObjects, rather than only editing the old ones.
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

        public ObservableCollection<NewVideoOnDemandObject> VODContentPartnerCollection
        {
            get
            {
                return vodContentPartnerCollection;
            }
            set
            {
                vodContentPartnerCollection = value;
                OnPropertyChanged("VODContentPartnerCollection");
            }
        }

        /// <summary>
        /// Bindings watching IsLoading are notified on every assignment, including when the value
        /// repeats.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// This instance subscribes to "Close Prompt" only in its constructor. After the first
        /// close it ignores later messages, while direct calls still hide the prompt.
        /// </summary>
        public void closePrompt()
        {
            premiumPrompt.IsVisible = false;
            MessagingCenter.Unsubscribe<HomeTabletView>(this, "Close Prompt");
        }
    }
}
