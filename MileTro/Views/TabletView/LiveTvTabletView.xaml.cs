/*
 * Builds a tablet screen that fills a banner carousel, a live-channel list and two trailer lists
 * from the content API, and keeps each list's raw JSON in the app-wide Properties dictionary with
 * a timestamp so it is reused for two hours. The constructor starts the loads in a fixed order:
 * banners, live channels, trailers, then the video-on-demand rows. Each loader checks its cache
 * key and calls the matching Request or get method when the key is missing or stale.
 * Pull-to-refresh deletes those keys and calls the same network methods directly. A tap on a
 * channel opens it through OnCarouselLiveNow_Tapped. A tap on a banner asks DRM for access, then
 * either starts playback in the web view or opens the purchase popup prepared by getAlaCarteDataStruct.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using MileTro.Services;
using System.Threading.Tasks;
using Syncfusion.ListView.XForms;
using Newtonsoft.Json.Linq;
using Syncfusion.XForms.Buttons;
using FFImageLoading;
using Newtonsoft.Json;
using Plugin.Connectivity;
using MileTro.Models;
using MileTro.Views.Account;
using Syncfusion.XForms.PopupLayout;

namespace MileTro.Views.TabletView
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LiveTvTabletView : ContentView
	{
        /// <summary>
        /// Answers the access check that decides, on every channel or banner tap, between playback
        /// and the purchase popup.
        /// </summary>
        DRM drm = new DRM();
        BEAM beam = new BEAM();
        AuthServices authServices = new AuthServices();
        /// <summary>
        /// Backing list for ChannelListView1, cleared and refilled by the cache path and by
        /// RequestLiveContentDetails.
        /// </summary>
        ObservableCollection<LiveNowObject> liveChannels = new ObservableCollection<LiveNowObject>();
        /// <summary>
        /// Backing list shared by TrailerList and TrailerList2; both trailer loaders add to this
        /// same instance.
        /// </summary>
        ObservableCollection<TrailersObject> ContentPartnersTrailer = new ObservableCollection<TrailersObject>();
        ObservableCollection<VideoOnDemandObject> ContentPartnersVOD = new ObservableCollection<VideoOnDemandObject>();
        /// <summary>
        /// Backing list for CarouselList, cleared and refilled by getBLA and by the cached path of
        /// GetBannerListAsync.
        /// </summary>
        ObservableCollection<CarouselObject> carouselItems = new ObservableCollection<CarouselObject>();

        ObservableCollection<NewVideoOnDemandObject> vodContentCollection = new ObservableCollection<NewVideoOnDemandObject>();
        ObservableCollection<NewVideoOnDemandObject> vodPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>();
        ObservableCollection<NewVideoOnDemandObject> vodIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>();

        /// <summary>
        /// Raises change notifications by name because the view sets itself as BindingContext, so
        /// XAML bindings see a swapped collection.
        /// </summary>
        public ObservableCollection<NewVideoOnDemandObject> VODContentCollection
        {
            get { return vodContentCollection; }
            set
            {
                vodContentCollection = value;
                OnPropertyChanged("VODContentCollection");
            }
        }
        public ObservableCollection<NewVideoOnDemandObject> VODPilipinasHDObjects
        {
            get { return vodPilipinasHDObjects; }
            set
            {
                vodPilipinasHDObjects = value;
                OnPropertyChanged("VODPilipinasHDObjects");
            }
        }
        public ObservableCollection<NewVideoOnDemandObject> VODIslandLivingObjects
        {
            get { return vodIslandLivingObjects; }
            set
            {
                vodIslandLivingObjects = value;
                OnPropertyChanged("VODIslandLivingObjects");
            }
        }

        /// <summary>
        /// Sizes the carousel from the main page rather than from this view, so it tracks the
        /// window height. A main page 1350 units tall gives a carousel 1000 units high. The
        /// zero-width guard skips the early layout pass made before the view has a size.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > 0)
            {
                    double width1 = Application.Current.MainPage.Width / 4;
                	
                    CarouselList.HeightRequest = Application.Current.MainPage.Height / 1.35;
            }
        }

        bool isLoading = false;
        /// <summary>
        /// Bound loading flag. Each loader sets it true on entry and clears it in its finally block
        /// or at its end, so with loads overlapping it turns false when the first of them finishes.
        /// </summary>
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        VODTabletView.VideoOnDemandObject videoOnDemandObject;
        /// <summary>
        /// Permalink and title of the item whose purchase popup is about to open. A banner tap sets
        /// them before awaiting getAlaCarteDataStruct and opening the popup.
        /// </summary>
        string PopupPermalink = "",PopupVideoTitle = "";
        bool ThisIsPpv = false;
        string ThisIsMuviID = "";
        /// <summary>
        /// One popup instance reused for every denied tap; it is added to A1 and opened each time
        /// access is refused.
        /// </summary>
        SfPopupLayout popupLayout = new SfPopupLayout();
        List<AlacarteDataStruct> ads = new List<AlacarteDataStruct>();
        string SubsPlan,AlacartePrice;
        /// <summary>
        /// Awaits the four loaders one after another. GetBannerListAsync and
        /// GetTrailersContentListAsync return once their work is queued on the main thread, so the
        /// next loader can start before the earlier list is filled.
        /// </summary>
        private async Task LoadAsync()
        {
            await GetBannerListAsync();
            await GetLiveTvBannerAsync();
            await GetTrailersContentListAsync();
            await GetVODVideoList();
        }

        /// <summary>
        /// Builds the view, starts loading and wires the handlers. BindingContext is set last so
        /// bindings resolve against this instance once the handlers exist.
        /// </summary>
        public LiveTvTabletView()
        {
            InitializeComponent();
            var authService = new AuthServices();
            // Called without await, so the constructor carries on wiring handlers while the first
            // loads run.
            LoadAsync();
            GeneratePopupLayout();
#if OTHER_PROGRAM // another program's web-portal player (its portal page, access cookie and popup); a channel tap is this view's OnCarouselLiveNow_Tapped
            // A channel tap checks streaming access using the channel's permalink and the session
            // cookie parameter. If access is granted, the web view is pointed at a player page and
            // playback starts. If it is refused, the channel is recorded and the purchase popup
            // opens.
            ChannelListView1.ItemTapped += async (object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e) =>
            {

                var hasAccess = await drm.CanUseContent((e.ItemData as LiveNowObject).Permalink, CookieParams.asia_StreamingAccess);

                if (hasAccess == true)
                {
                    // Picks the web view's next page from its current URL; a URL matching neither
                    // prefix leaves the source unchanged.
                    var webSource = (webview.Source as UrlWebViewSource);
                    var onTvPage = webSource.Url.Contains("https://www.tvportal.example/tv");
                    var onBltvsePage = webSource.Url.Contains("https://www.tvportal.example/bltvse");

                    if (onTvPage == true)
                    {
                        webview.Source = "https://www.tvportal.example/tvphone";
                    }
                    else if (onBltvsePage == true)
                    {
                        webview.Source = "https://www.tvportal.example/bltvse";
                    }
 
                    webview.GoBack();
                    ThisIsPpv = true;
                    LiveIndicator.IsVisible = true;
                    var seriesobject = e.ItemData as LiveNowObject;
                    setLiveObject(seriesobject.ImageUrl, seriesobject.VideoUrl, seriesobject.LiveChannelName, seriesobject.Permalink, false, seriesobject.Description);
                    webview.GoBack();
                    // Holds for four seconds after going back before showing and enabling the web
                    // view, so it stays hidden while the page changes.
                    await Task.Delay(4000);
                    webview.IsVisible = true;
                    IsPageLoaded = true;
                    IsLoaded = false;
                    webview.IsEnabled = true;
                    ThisIsPpv = true;
                    LiveIndicator.IsVisible = false;

                    VideoPlayerLayoutMethod();

                }
                else

                {
                    // Saved before the popup opens so the purchase flow knows which content is
                    // being offered.
                    ThisIsMuviID = (e.ItemData as LiveNowObject).Muvi_ID;
                    setLiveObject((e.ItemData as LiveNowObject).ImageUrl, (e.ItemData as LiveNowObject).VideoUrl, (e.ItemData as LiveNowObject).LiveChannelName,
                        (e.ItemData as LiveNowObject).Permalink, (e.ItemData as LiveNowObject).IsPremium, (e.ItemData as LiveNowObject).Description);
                    Console.WriteLine((e.ItemData as LiveNowObject).LiveChannelName);
                    PopupPermalink = (e.ItemData as LiveNowObject).Permalink;
                    PopupVideoTitle = (e.ItemData as LiveNowObject).LiveChannelName;
                    // Awaited before the popup is opened, so the popup shows the data this call
                    // loads.
                    await getAlaCarteDataStruct();
                    A1.Children.Add(popupLayout);
                    popupLayout.BackgroundLayout = PopupBackgroundLayout;
                    popupLayout.IsOpen = true;
                }
            };
#endif
            ChannelListView1.ItemTapped += OnCarouselLiveNow_Tapped;
            // Pull events are wired after the list handler; Refreshing drives the full reload in
            // RefreshData.
            pullToRefresh.Pulling += PullToRefresh_Pulling;
            pullToRefresh.Refreshing += PullToRefresh_Refreshing;
            BindingContext = this;
        }


        /// <summary>
        /// Handles a tap on the carousel by reading its current item, not a tapped argument, so it
        /// acts on the banner showing at that moment. A title containing a fixed tag, checked
        /// without regard to case, takes a branch with a hard-coded permalink, stream URL and
        /// display title. Every other banner uses its own permalink and passes an empty video URL
        /// to setLiveObject.
        /// </summary>
        public async void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            var tappedSeries = CarouselList.CurrentItem as CarouselObject;


            // Calling ToUpper on both sides of Contains makes the match ignore case; a banner with
            // a null title would throw here, outside any try block.
            if (tappedSeries.title.ToUpper().Contains("NFL"))
            {
                try
                {
                    this.IsLoading = true;
                    // If the web view is on the portal's tv page, it goes back first and waits two
                    // seconds before the access check.
                    var webSource = (webview.Source as UrlWebViewSource);
                    var onTvPage = webSource.Url.Contains("https://www.tvportal.example/tv");
                    if (onTvPage == true)
                    {
                        webview.GoBack();
                        await Task.Delay(2000);
                    }

                    // Uses a fixed permalink for the access check instead of the banner's own
                    // Permalink.
                    var hasAccess = await drm.CanUseContent("nfl-2022", CookieParams.asia_StreamingAccess);
                    if (hasAccess == true)
                    {
                            webview.Source = "https://www.tvportal.example/nfl-2022";

                        webview.GoBack();
                        ThisIsPpv = true;
                        LiveIndicator.IsVisible = true;

                        setLiveObject(tappedSeries.Banner, "https://cdn.tvportal.example/30004/hls-master.m3u8", "2022 NFL GAME", "nfl-2022", false, tappedSeries.desc);
                        webview.GoBack();
                        await Task.Delay(4000);
                        webview.IsVisible = true;
                        IsPageLoaded = true;
                        IsLoaded = false;
                        webview.IsEnabled = true;
                        ThisIsPpv = true;
                        LiveIndicator.IsVisible = false;

                        VideoPlayerLayoutMethod();
                    }
                    else
                    {
                        // Fixed content id handed to the purchase flow for this banner, in place
                        // of the banner's muvi_id.
                        ThisIsMuviID = "724f0610-f6a8-4ae3-9b05-b9aff96c44cd";
                        Console.WriteLine("2022 NFL GAME");
                        PopupPermalink = "nfl-2022";
                        PopupVideoTitle = "2022 NFL GAME";
                        await getAlaCarteDataStruct();
                        A1.Children.Add(popupLayout);
                        popupLayout.BackgroundLayout = PopupBackgroundLayout;
                        popupLayout.IsOpen = true;
                        // Cleared only when access is refused; the granted path leaves IsLoading
                        // as it is.
                        this.IsLoading = false;
                    }
                }catch (Exception e)
                {
                    this.IsLoading = false;
                    Console.WriteLine(e);
                }
            }
            else
            {
                // Same access check as the channel tap, keyed on the banner's permalink.
                var hasAccess = await drm.CanUseContent(tappedSeries.Permalink,
                CookieParams.asia_StreamingAccess);

                if (hasAccess == true)
                {
                    var webSource = (webview.Source as UrlWebViewSource);
                    var onTvPage = webSource.Url.Contains("https://www.tvportal.example/tv");
                    var onBltvsePage = webSource.Url.Contains("https://www.tvportal.example/bltvse");

                    if (onTvPage == true)
                    {
                        webview.Source = "https://www.tvportal.example/tvphone";
                    }
                    else if (onBltvsePage == true)
                    {
                        webview.Source = "https://www.tvportal.example/bltvse";
                    }

                    webview.GoBack();
                    ThisIsPpv = true;
                    LiveIndicator.IsVisible = true;
                    // Reads CarouselList.CurrentItem again rather than reusing tappedSeries, so if
                    // the carousel moved during the awaited access check this can be a different
                    // banner.
                    var seriesobject = CarouselList.CurrentItem as CarouselObject;
                    setLiveObject(seriesobject.Banner, "", seriesobject.title, seriesobject.Permalink, false, seriesobject.desc);
                    webview.GoBack();
                    await Task.Delay(4000);
                    webview.IsVisible = true;
                    IsPageLoaded = true;
                    IsLoaded = false;
                    webview.IsEnabled = true;
                    ThisIsPpv = true;
                    LiveIndicator.IsVisible = false;

                    VideoPlayerLayoutMethod();
                }
                else

                {
                    ThisIsMuviID = tappedSeries.muvi_id;
                    setLiveObject(tappedSeries.Banner, "", tappedSeries.title,
                        tappedSeries.Permalink, false, tappedSeries.desc);
                    Console.WriteLine(tappedSeries.title);
                    PopupPermalink = tappedSeries.Permalink;
                    PopupVideoTitle = tappedSeries.title;
                    await getAlaCarteDataStruct();
                    A1.Children.Add(popupLayout);
                    popupLayout.BackgroundLayout = PopupBackgroundLayout;
                    popupLayout.IsOpen = true;
                }
            }
        }

        public async void OnSelectedChannel(LiveNowObject channel)
        {
        }

        /// <summary>
        /// Pushes the Login page onto this view's own Navigation stack.
        /// </summary>
        private async void Login_Pressed(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Login());
        }

        private async void Login_Clicked(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Pushes the Signup page onto this view's own Navigation stack.
        /// </summary>
        private async void Signup_Pressed(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Signup());
        }

        private async void Signup_Clicked(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Downloads the banner list, keeps only entries whose category is "tv", and writes the raw
        /// response to the "blaCacheLiveTV" key with the current local time. The one-millisecond
        /// delay makes the method asynchronous, and the real work is posted to the main thread.
        /// Awaiting callers therefore resume once it is queued, not when the carousel is filled. A
        /// failed status or any exception leaves the carousel and cache unchanged.
        /// </summary>
        public async Task getBLA()
        {
            await Task.Delay(1);
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var getBLASync = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-banner-list"));


                    if (getBLASync.IsSuccessStatusCode)
                    {
                        var bannerListJson = await getBLASync.Content.ReadAsStringAsync();

                        // The cache entry wraps the untouched response text, so the cached path
                        // can parse it the same way the network path does.
                        var thisBLACache = new CacheObject();
                        thisBLACache.Content = bannerListJson;
                        thisBLACache.Timestamp = DateTime.Now.ToString();


                        var bannerListObject = JObject.Parse(bannerListJson);
                        JContainer result = (JContainer)JsonConvert.DeserializeObject(bannerListJson);
                        carouselItems.Clear();

                        foreach (JToken child in result["data"])
                        {
                            if (child["category"].ToString() == "tv")
                            {
                                // Turns the permalink into a display title: "morning-news" becomes
                                // "MORNING NEWS".
                                String pintutClean = child["permalink"].ToString().Replace("-", " ").ToUpper();
                                carouselItems.Add(new CarouselObject()
                                {
                                    Banner = child["original"].ToString(),
                                    Permalink = child["permalink"].ToString(),
                                    title = pintutClean,
                                    desc = child["desc"].ToString()
                                });
                            }
                        }

                        // Application.Current.Properties.Add throws on an existing key, so the old
                        // entry is removed first.
                        if (Application.Current.Properties.ContainsKey("blaCacheLiveTV"))
                        {
                            Application.Current.Properties.Remove("blaCacheLiveTV");

                        }
                        Application.Current.Properties.Add("blaCacheLiveTV", JsonConvert.SerializeObject(thisBLACache));
                        // Assigned after the loop, so the carousel shows the rebuilt list in one
                        // step.
                        CarouselList.ItemsSource = carouselItems;
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Loads the carousel from cache when the "blaCacheLiveTV" entry is two hours old or less,
        /// and otherwise from getBLA. The work runs on the main thread. Any parse failure of the
        /// cached JSON is swallowed, leaving the carousel as it was.
        /// </summary>
        public async System.Threading.Tasks.Task GetBannerListAsync()
        {
            await Task.Delay(1);
            IsLoading = true;
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (Application.Current.Properties.ContainsKey("blaCacheLiveTV"))
                    {
                        JContainer cacheObject = (JContainer)JsonConvert.DeserializeObject((string)Application.Current.Properties["blaCacheLiveTV"]);
                        JContainer GetCachedContent = (JContainer)JsonConvert.DeserializeObject((string)cacheObject["Content"]);

                        var todaytime = DateTime.Now;
                        // The timestamp was written with DateTime.Now.ToString() and is parsed
                        // back here, so both sides use local time and the current culture.
                        DateTime cachedtime = DateTime.Parse(cacheObject["Timestamp"].ToString());

                        TimeSpan minutespassed = todaytime - cachedtime;

                        //hour
                        if (minutespassed.TotalHours > 2)
                        {
                            await getBLA();

                        }
                        else
                        {
                            carouselItems.Clear();

                            // Applies the same "tv" filter and title cleaning as getBLA, so cached
                            // and fresh carousels match.
                            foreach (JToken child in GetCachedContent["data"])
                            {
                                if (child["category"].ToString() == "tv")
                                {                         
                                    String pintutClean = child["permalink"].ToString().Replace("-", " ").ToUpper();
                                    carouselItems.Add(new CarouselObject()
                                    {
                                        Banner = child["original"].ToString(),
                                        Permalink = child["permalink"].ToString(),
                                        title = pintutClean,
                                        desc = child["desc"].ToString()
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
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Fills the live-channel list from the "liveTvBannerCache" entry when it is two hours old
        /// or less, and otherwise calls RequestLiveContentDetails. Unlike the banner loader, this
        /// runs on the caller's context without posting to the main thread.
        /// </summary>
        public async Task GetLiveTvBannerAsync()
        {
            this.IsLoading = true;
            try
            {

                if (Application.Current.Properties.ContainsKey("liveTvBannerCache"))
                {
                    try
                    {
                        JContainer cacheObject = (JContainer)JsonConvert.DeserializeObject((string)Application.Current.Properties["liveTvBannerCache"]);

                        JContainer GetCachedContent = (JContainer)JsonConvert.DeserializeObject((string)cacheObject["Content"]);

                        var todaytime = DateTime.Now;
                        DateTime cachedtime = DateTime.Parse(cacheObject["Timestamp"].ToString());

                        TimeSpan minutespassed = todaytime - cachedtime;

                        //hour
                        if (minutespassed.TotalHours > 2)
                        {
                            // On a stale cache, refetches and returns early; the finally block
                            // still resets BindingContext and IsLoading.
                            this.IsLoading = true;
                            await RequestLiveContentDetails();

                            this.IsLoading = false;
                            return;

                        }
                        else
                        {
                        liveChannels.Clear();

                            foreach (JToken child in GetCachedContent["data"])
                            {
                            // Every cached channel is tagged "LIVE CHANNEL" in gray with a
                            // transparent outline, the same values the network path uses.
                            liveChannels.Add(new LiveNowObject()
                                {
                                    ImageUrl = child["allposters"]["thumb"].ToString(),
                                    VideoUrl = child["feed_url"].ToString(),
                                    LiveChannelName = child["name"].ToString(),
                                    Permalink = child["permalink"].ToString(),
                                    Description = child["story"].ToString(),
                                    ChannelStatus = "LIVE CHANNEL",
                                    ColorStatus = "#b4b4b4",
                                    OutlineColor = Color.Transparent
                                });

                        }

                            ChannelListView1.ItemsSource = liveChannels;

                        BindingContext = this;
                        }



                    }
                    catch (Exception)
                    {
                    }



                }
                else
                {
                    await RequestLiveContentDetails();

                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on every path, including the early return and a swallowed exception.
                BindingContext = this;

                this.IsLoading = false;
            }


            return;
        }

        /// <summary>
        /// Shows the refresh spinner and starts RefreshData, which clears IsRefreshing after all
        /// four reloads finish.
        /// </summary>
        private async void PullToRefresh_Refreshing(object sender, EventArgs args)
        {
            this.pullToRefresh.IsRefreshing = true;
            RefreshData();


        }
        private void PullToRefresh_Pulling(object sender, Syncfusion.SfPullToRefresh.XForms.PullingEventArgs args)
        {
            // Leaves every pull gesture allowed; the progress value is read but not acted on.
            args.Cancel = false;
            var progress = args.Progress;
        }

        /// <summary>
        /// Forces a full reload by deleting the cache keys the loaders read, then calls the network
        /// methods directly instead of the cache-checking loaders. The overlay blocks the screen
        /// until the last reload ends. The numbered trailer URL keys are not removed here;
        /// RequestTrailersContentDetails overwrites them.
        /// </summary>
        void RefreshData()
        {
            this.TransparentContentView.IsVisible = true;

            Application.Current.Properties.Remove("liveTvBannerCache");

            Application.Current.Properties.Remove("vodContentCache");
            Application.Current.Properties.Remove("trailerListCache");
            Application.Current.Properties.Remove("blaCacheLiveTV");

            // The reloads run one after another on the main thread. getBLA returns once its own
            // work is queued, so the banner download can finish after the overlay is hidden.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await getBLA();
                await RequestLiveContentDetails();
                await RefreshVODData();
                await RequestTrailersContentDetails();
                this.TransparentContentView.IsVisible = false;
                pullToRefresh.IsRefreshing = false;
            });


        }

        /// <summary>
        /// Fetches the live channel list, rebuilds liveChannels from its "data" array, and saves
        /// the raw JSON under "liveTvBannerCache" with the current time. A non-success status shows
        /// a connection alert. Exceptions are swallowed and IsLoading is always cleared.
        /// </summary>
        public async Task RequestLiveContentDetails()
        {
            try
            {
                var getContentPartnerList = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=tv"));


                if (getContentPartnerList.IsSuccessStatusCode)
                {
                    var content = await getContentPartnerList.Content.ReadAsStringAsync();
                    var result = content;

                    var thisContentPartnerListCache = new CacheObject();

                    thisContentPartnerListCache.Content = result;
                    thisContentPartnerListCache.Timestamp = DateTime.Now.ToString();

                    // Each channel needs "allposters.thumb", "feed_url", "name", "permalink" and
                    // "story". If any is missing the loop throws, the cache is not written, and
                    // the list keeps the items added so far.
                    var contentListObject = JObject.Parse(thisContentPartnerListCache.Content);

                    JContainer GetCachedContent = (JContainer)JsonConvert.DeserializeObject(thisContentPartnerListCache.Content);

                    liveChannels.Clear();
                    foreach (JToken child in contentListObject["data"])
                    {
                        liveChannels.Add(new LiveNowObject()
                        {
                            ImageUrl = child["allposters"]["thumb"].ToString(),
                            VideoUrl = child["feed_url"].ToString(),
                            LiveChannelName = child["name"].ToString(),
                            Permalink = child["permalink"].ToString(),
                            Description = child["story"].ToString(),
                            ChannelStatus = "LIVE CHANNEL",
                            ColorStatus = "#b4b4b4",
                            OutlineColor = Color.Transparent
                        });
                    }
                    // The cache is written only after every channel parsed, so a failed parse
                    // leaves the previous entry in place.
                    var thisCacheContent = JsonConvert.SerializeObject(thisContentPartnerListCache);
                    if (Application.Current.Properties.ContainsKey("liveTvBannerCache"))
                    {
                        Application.Current.Properties.Remove("liveTvBannerCache");

                    }
                    // Load Cache Here
                    Application.Current.Properties.Add("liveTvBannerCache", thisCacheContent);
                    ChannelListView1.ItemsSource = liveChannels;

                    BindingContext = this;


                }
                else
                {
                    var error = await getContentPartnerList.Content.ReadAsStringAsync();
                    await Application.Current.MainPage.DisplayAlert("Oppss", "Connection Error", "OK");


                }
            }
            catch (Exception)
            {
            }

            finally
            {
                this.IsLoading = false;
            }

        }

        /// <summary>
        /// Fetches the trailer list, caches it under "trailerListCache", then makes one more
        /// request per trailer for its playable URL. Three trailers mean four requests in sequence.
        /// Each URL is stored under its own key, "trailerListCache1", "trailerListCache2" and so
        /// on, which the cached path reads back by position.
        /// </summary>
        public async Task RequestTrailersContentDetails()
        {
            try
            {
                var getContentPartnerList = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-trailer-list?permalink=trailer"));


                if (getContentPartnerList.IsSuccessStatusCode)
                {
                    var content = await getContentPartnerList.Content.ReadAsStringAsync();
                    var thisContentPartnerListCache = new CacheObject();

                    thisContentPartnerListCache.Content = content;
                    thisContentPartnerListCache.Timestamp = DateTime.Now.ToString();

                    // Unlike the live list, the list cache is saved before parsing, so a later
                    // failure still leaves a fresh timestamp.
                    if (Application.Current.Properties.ContainsKey("trailerListCache"))
                    {
                        Application.Current.Properties.Remove("trailerListCache");
                    }

                    Application.Current.Properties.Add("trailerListCache", JsonConvert.SerializeObject(thisContentPartnerListCache));

                    var contentListObject = JObject.Parse(content);
                 
                    JContainer result = (JContainer)JsonConvert.DeserializeObject(content);

                    // Advances for every trailer, so the nth trailer's URL sits under
                    // "trailerListCacheN"; a trailer whose detail request fails has its key removed.
                    int counter = 1;
                    ContentPartnersTrailer.Clear();
                    foreach (JToken child in contentListObject["data"])
                    {
                        // The detail request is keyed on the trailer's "muvi_uniq_id" and
                        // "movie_stream_uniq_id"; a failed status drops that trailer from the
                        // list.
                        var getVideoFeed = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-video-details?content_uniq_id=" + child["muvi_uniq_id"].ToString()
                                                                                                        + "&stream_uniq_id=" + child["movie_stream_uniq_id"].ToString()));

                        if (getVideoFeed.IsSuccessStatusCode)
                        {
                            var contentVideoFeed = await getVideoFeed.Content.ReadAsStringAsync();
                            var thisContentVideoPartnerListCache = new CacheObject();
                            string checkIfItHasA = "";

                            thisContentVideoPartnerListCache.Content = contentVideoFeed;
                            thisContentVideoPartnerListCache.Timestamp = DateTime.Now.ToString();
                            var contentVideoListObject = JObject.Parse(contentVideoFeed);

                            JContainer videoUrl = (JContainer)JsonConvert.DeserializeObject(contentVideoFeed);

                            // Uses the first genre as the trailer's genre, or an empty string when
                            // the genre array is empty.
                            if (child["genre"].Count() > 0)
                            {
                                checkIfItHasA = (child["genre"][0].ToString());
                            }


                            ContentPartnersTrailer.Add(new TrailersObject()
                            {
                           
                            ImageUrl = child["allposters"]["thumb"].ToString(),
                                VideoName = child["name"].ToString(),
                                VideoUrl = contentVideoListObject["videoUrl"].ToString(),
                                VideoDuration = child["video_duration"].ToString(),
                                Permalink = child["permalink"].ToString(),
                                FullVideoPermalink = child["custom_meta_data"]["full_video_permalink"].ToString(),
                            Genre = checkIfItHasA

                            });
                            // Removed before Add because Properties.Add throws on a duplicate key.
                            if (Application.Current.Properties.ContainsKey("trailerListCache" + counter))
                            {
                                Application.Current.Properties.Remove("trailerListCache" + counter);

                            }
                            Application.Current.Properties.Add("trailerListCache" + (counter++), (contentVideoListObject["videoUrl"].ToString()));
                        }
                        else
                        {
                            Application.Current.Properties.Remove("trailerListCache" + (counter++));
                        }

                    }

                    TrailerList2.ItemsSource = ContentPartnersTrailer;

                    // TrailerList takes its height from TrailerList2 plus 20 units of padding,
                    // measured after both are bound to the same list; TrailerList2 is then hidden.
                    TrailerList.HeightRequest = TrailerList2.Height + 20;
                    TrailerList.ItemsSource = ContentPartnersTrailer;
                    TrailerList2.IsVisible = false;

                    BindingContext = this;


                }
            }
            catch (Exception)
            {
            }

            // Runs after the try block, so the flag clears whether or not the fetch succeeded.
            this.IsLoading = false;
        }

        /// <summary>
        /// Loads trailers from cache when the "trailerListCache" entry is two hours old or less,
        /// and otherwise from RequestTrailersContentDetails. It waits half a second, then posts the
        /// work to the main thread, so awaiting callers resume before the trailers appear.
        /// </summary>
        public async Task GetTrailersContentListAsync()
        {
            this.IsLoading = true;
            await Task.Delay(500);
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (Application.Current.Properties.ContainsKey("trailerListCache"))
                    {
                        try
                        {
                            JContainer cacheObject = (JContainer)JsonConvert.DeserializeObject((string)Application.Current.Properties["trailerListCache"]);

                            JContainer GetCachedContent = (JContainer)JsonConvert.DeserializeObject((string)cacheObject["Content"]);

                            var todaytime = DateTime.Now;
                            DateTime cachedtime = DateTime.Parse(cacheObject["Timestamp"].ToString());

                            TimeSpan minutespassed = todaytime - cachedtime;

                            //hour
                            if (minutespassed.TotalHours > 2)
                            {
                                this.IsLoading = true;
                                await RequestTrailersContentDetails();

                                this.IsLoading = false;
                                return;

                            }
                            else
                            {

                                // Starts at 1 to match the numbering used when the URLs were
                                // saved.
                                int counter = 1;

                                foreach (JToken child in GetCachedContent["data"])
                                {

                                    string checkIfItHasA = "";
                                    if (child["genre"].Count() > 0)
                                    {
                                        checkIfItHasA = (child["genre"][0].ToString());
                                    }


                                    ContentPartnersTrailer.Add(new TrailersObject()
                                    {
                                        ImageUrl = child["allposters"]["thumb"].ToString(),
                                        VideoName = child["name"].ToString(),
                                        VideoUrl = Application.Current.Properties["trailerListCache" + (counter++)].ToString(),
                                        VideoDuration = child["video_duration"].ToString(),
                                        Permalink = child["permalink"].ToString(),
                                        FullVideoPermalink = child["custom_meta_data"]["full_video_permalink"].ToString(),
                                        Genre = checkIfItHasA
                                    });
                                }

                                TrailerList2.ItemsSource = ContentPartnersTrailer;

                                TrailerList.HeightRequest = TrailerList2.Height + 20;


                                TrailerList.ItemsSource = ContentPartnersTrailer;
                                TrailerList2.IsVisible = false;

                                BindingContext = this;
                            }



                        }
                        catch (Exception)
                        {
                            // A cache another view is still writing (its per-trailer URL keys not
                            // all stored yet) is fetched again, as GetVODVideoList does.
                            await RequestTrailersContentDetails();
                        }



                    }
                    else
                    {
                        await RequestTrailersContentDetails();

                    }
                }
                catch (Exception)
                {
                }
                finally
                {

                    this.IsLoading = false;
                }
            });
        }

        /// <summary>
        /// Opens the on-demand list for a tapped partner tile after clearing the full-video state
        /// in BEAM. Tiles named "SOON" do nothing. Without a connection, a no-connection page is
        /// shown modally instead.
        /// </summary>
        private async void VODListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            beam.resetData(beam.FULLVID());
            if ((e.ItemData as VideoOnDemandObject).ContentPartnerName == "SOON")
            {
                return;
            }
            if (CrossConnectivity.Current.IsConnected)
            {
                // The busy indicator shows, and LiveContent stays disabled, until the push
                // completes, so a second tap cannot start another navigation.
                this.IsBusy.IsRunning = true;
                this.IsBusy.IsVisible = true;
                this.LiveContent.IsEnabled = false;



                // Stores the partner's tracking id app-wide for the next page; removal comes first
                // because Properties.Add throws on a duplicate key.
                if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
                {
                    Application.Current.Properties.Remove("VODGATrackingID");
                }
                Application.Current.Properties.Add("VODGATrackingID", (e.ItemData as VideoOnDemandObject).GATrackingId);

                // Copies the tile's fields into the VODTabletView object type that
                // VODListTabletView takes, and pushes it on the main page's stack rather than this
                // view's.
                await Application.Current.MainPage.Navigation.PushAsync(new VODListTabletView(new VODTabletView.VideoOnDemandObject()
                {
                    ImageUrl = (e.ItemData as VideoOnDemandObject).ImageUrl,
                    ContentPartnerName = (e.ItemData as VideoOnDemandObject).ContentPartnerName,
                    Permalink = (e.ItemData as VideoOnDemandObject).Permalink,
                    GATrackingId = (e.ItemData as VideoOnDemandObject).GATrackingId

                }));

                this.IsBusy.IsRunning = false;
                this.IsBusy.IsVisible = false;
                this.LiveContent.IsEnabled = true;

            }
            else
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
            }

        }
    }

}
