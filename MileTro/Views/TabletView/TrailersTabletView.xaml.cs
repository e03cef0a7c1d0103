/*
 * Loads live channels and trailers from the web API into Syncfusion list views and keeps each raw
 * response in Application.Current.Properties, wrapped with the time it was fetched. The
 * constructor starts the loaders in sequence: each one uses its stored copy while that copy is at
 * most two hours old, and otherwise calls the matching Request* method, which downloads, rebuilds
 * the collection and rewrites the stored copy. Pull-to-refresh deletes the stored copies and runs
 * the Request* methods again on the main thread. Tapping a trailer checks connectivity, login and
 * the DRM status before pushing the player page. It then broadcasts the trailer list height, which
 * ListView_Loaded measured.
 */
#pragma warning disable XLS0011 // XLS0011: Incorrect namespace
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Syncfusion.ListView.XForms.Control.Helpers;
using System.Reflection;
using Plugin.Connectivity;
using FFImageLoading.Transformations;
using Syncfusion.XForms.PopupLayout;
using System.Net.Http;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Auth;
using Plugin.LatestVersion;
using Plugin.LatestVersion.Abstractions;
using MileTro.Services;
using System.Net.Http.Headers;
using MileTro.Views.Account;
using Newtonsoft.Json.Serialization;
using MileTro.Models;
using System.Runtime;
using MileTro.Views;
using MileTro.Views.TabletView;

namespace MileTro.Views.TabletView
{
#if ORIGINAL_DUPLICATE // the attribute stands once, in TrailersTabletView.ItemTapsAndObjects.cs
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif

     public partial class TrailersTabletView : ContentView
    {
#if ORIGINAL_DUPLICATE // ImageUrl stands in TrailersTabletView.VODRowsPopupAndPremium.cs
        public string ImageUrl { get; set; }
#endif
        /// <summary>
        /// Replacing the whole collection raises PropertyChanged so bindings pick up the new
        /// instance; adds and removes inside the same instance are reported by ObservableCollection
        /// itself. The two properties below follow the same pattern.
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

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
    
            if (width > 0)
            {
                double array = Application.Current.MainPage.Width/4;
    
            }
        }

        bool isLoading;
        /// <summary>
        /// Bound loading flag. The loaders set it to true on entry and back to false when they
        /// finish, so its last value depends on which loader wrote it most recently.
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

         /// <summary>
         /// The three loads run one after another, so the trailer request starts only after the
         /// live channel request has completed. Because the method is async void, the constructor
         /// does not wait for it and keeps running at the first real await.
         /// </summary>
         private async void LoadAsync()
         {
             await GetLiveTvBannerAsync();
             await GetTrailersContentListAsync();
             await GetVODVideoList();
         }

        DRM drm = new DRM();
        BEAM beam = new BEAM();
        AuthServices authServices = new AuthServices();
        /// <summary>
        /// Shared by the cache path and the network path. RequestLiveContentDetails clears it
        /// before refilling it, while the cache path in GetLiveTvBannerAsync only appends to it.
        /// </summary>
        ObservableCollection<LiveNowObject> liveChannels = new ObservableCollection<LiveNowObject>();
        ObservableCollection<TrailersObject> ContentPartnersTrailer = new ObservableCollection<TrailersObject>();
        ObservableCollection<VideoOnDemandObject> ContentPartnersVOD = new ObservableCollection<VideoOnDemandObject>();
        ObservableCollection<CarouselObject> carouselItems = new ObservableCollection<CarouselObject>();

        ObservableCollection<NewVideoOnDemandObject> vodContentCollection = new ObservableCollection<NewVideoOnDemandObject>();
        ObservableCollection<NewVideoOnDemandObject> vodPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>();
        ObservableCollection<NewVideoOnDemandObject> vodIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>();

        string PopupPermalink = "";
        string PopupVideoTitle = "";
        bool ThisIsPpv;
        string ThisIsMuviID;
        string SubsPlan;
        string AlacartePrice;

        SfPopupLayout popupLayout = new SfPopupLayout();
        List<AlacarteDataStruct> ads = new List<AlacarteDataStruct>();

        /// <summary>
        /// InitializeComponent must come first, because the loaders started here touch named XAML
        /// controls such as ChannelListView1 and TrailerList. On a fresh live channel cache hit,
        /// nothing inside GetLiveTvBannerAsync awaits, so the channel list fills before this
        /// constructor continues; the 500 ms delay in the trailer loader is where control returns
        /// here.
        /// </summary>
        public TrailersTabletView()
        {
            InitializeComponent();
            // The XAML lists' item templates are empty: the tiles are built by the pieces' code.
            TrailerList.ItemTemplate = new DataTemplate(CreateTrailerItem);
            TrailerList2.ItemTemplate = new DataTemplate(CreateTrailerItem);
            ChannelListView1.ItemTemplate = CreateChannelItemTemplate();
            VODPilipinasHDRow.ItemTemplate = new DataTemplate(() => new VideoItemTemplateLoader { root = this }.LoadDataTemplate());
            VODIslandLivingRow.ItemTemplate = VODPilipinasHDRow.ItemTemplate;
            LoadAsync();
            GeneratePopupLayout();
            pullToRefresh.Pulling += PullToRefresh_Pulling;
            pullToRefresh.Refreshing += PullToRefresh_Refreshing;
            BindingContext = this;

        }
        public async void OnSelectedChannel(LiveNowObject channel)
        {
        }
        /// <summary>
        /// Pushes the login page on this view's own Navigation stack.
        /// </summary>
        async private void Login_Pressed(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Login());
        }

        async private void Login_Clicked(object sender, EventArgs e)
        {

        }

        private async void Signup_Pressed(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Signup());
        }

        private async void Signup_Clicked(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Shows live channels from the "liveTvBannerCache" entry, or fetches them when the entry
        /// is missing or stale. The entry is a serialized CacheObject whose Content holds the raw
        /// API response as a string, so it is deserialized twice. Any parse error in the cache
        /// branch is caught by the inner catch, which leaves the channel list as it was.
        /// </summary>
        public async Task GetLiveTvBannerAsync()
        {
            IsLoading = true;
            try
            {
                if (Application.Current.Properties.ContainsKey("liveTvBannerCache"))
                {
                    try
                    {
                        JContainer content = (JContainer)JsonConvert.DeserializeObject(Application.Current.Properties["liveTvBannerCache"].ToString());
                        JContainer Jobject = (JContainer)JsonConvert.DeserializeObject(content["Content"].ToString());
                        // The timestamp was written with DateTime.Now.ToString() and is read back
                        // with DateTime.Parse, both using the current culture. Example: stored at
                        // 10:00 and read at 12:30 gives 2.5 hours, which is over the limit, so the
                        // data is fetched again; read at 11:59, it gives about 1.98 hours and the
                        // stored copy is used.
                        var dt = DateTime.Parse(content["Timestamp"].ToString());
                        if ((DateTime.Now - dt).TotalHours > 2)
                        {
                            IsLoading = true;
                            await RequestLiveContentDetails();
                            IsLoading = true;


                        }
                        else
                        {
                            // Each element of "data" becomes one LiveNowObject. Every channel gets
                            // the same status text, grey colour and transparent outline. The same
                            // liveChannels instance is assigned as ItemsSource on every pass.
                            foreach (JToken channels in Jobject["data"])
                            {
                                
                                this.liveChannels.Add(new LiveNowObject()
                                {
                                    ImageUrl = channels["allposters"]["thumb"].ToString(),
                                    VideoUrl = channels["feed_url"].ToString(),
                                    LiveChannelName = channels["name"].ToString(),
                                    Permalink = channels["permalink"].ToString(),
                                    Description = channels["story"].ToString(),
                                    ChannelStatus = "LIVE CHANNEL",
                                    ColorStatus = "#b4b4b4",
                                    OutlineColor = Color.Transparent

                                });
                                
                                ChannelListView1.ItemsSource = liveChannels;

                                BindingContext = this;


                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        
                    }

                }
                else
                {
                    await RequestLiveContentDetails();
                }


            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Runs whether or not loading failed, so the channel list is always made visible.
                ChannelListView1.IsVisible = true;
                BindingContext = this;
            }
            IsLoading = false;

        }

        /// <summary>
        /// Starts the refresh without awaiting it; RefreshData itself turns the refresh indicator
        /// off when it finishes.
        /// </summary>
        async void PullToRefresh_Refreshing(object sender, EventArgs args)
        {
            RefreshData();

        }
        void PullToRefresh_Pulling(object sender, PullingEventArgs args)
        {
            // Leaving Cancel false lets the pull gesture go on to trigger Refreshing.
            args.Cancel = false;
            var test = args.Progress;
        }

        /// <summary>
        /// Removing the three cache keys first means any later Get* call goes to the network
        /// instead of reading old data. The overlay stays visible and the indicator keeps spinning
        /// until all three requests have finished in order. The per-trailer "trailerListCacheN"
        /// keys are not removed here; RequestTrailersContentDetails overwrites them.
        /// </summary>
        void RefreshData()
        {
            TransparentContentView.IsVisible = true;
            Application.Current.Properties.Remove("liveTvBannerCache");
            Application.Current.Properties.Remove("vodContentCache");
            Application.Current.Properties.Remove("trailerListCache");
            pullToRefresh.IsRefreshing = true;


            // Runs on the main thread because the requests write directly to list view properties
            // and to other controls.
            Device.BeginInvokeOnMainThread(async () =>
            {

                await RequestLiveContentDetails();
                await RequestTrailersContentDetails();
                await RefreshVODData();
                TransparentContentView.IsVisible = false;
                pullToRefresh.IsRefreshing = false;

            });



        }

        /// <summary>
        /// Fetches the "tv" content list, rebuilds liveChannels from its "data" array and stores
        /// the response with the current time under "liveTvBannerCache". A non-success status shows
        /// a connection error alert and leaves the list unchanged. Exceptions are swallowed, and
        /// IsLoading is cleared in every case.
        /// </summary>
        public async Task RequestLiveContentDetails()
        {
            try
            {
                var httpMessage = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=tv"));

                if (httpMessage.IsSuccessStatusCode)
                {
                    var result = await httpMessage.Content.ReadAsStringAsync();
                    var cacheObject = new CacheObject();
                    cacheObject.Content = result;
                    cacheObject.Timestamp = DateTime.Now.ToString();

                    // Clearing first keeps a refresh from showing each channel twice.
                    liveChannels.Clear();
                    JObject resultContentObject = JObject.Parse(cacheObject.Content);
                    var jsonResult = (JContainer)JsonConvert.DeserializeObject(cacheObject.Content);
                    foreach (JToken channels in resultContentObject["data"])
                    {
                        liveChannels.Add(new LiveNowObject()
                        {
                            ImageUrl = channels["allposters"]["thumb"].ToString(),
                            VideoUrl = channels["feed_url"].ToString(),
                            LiveChannelName = channels["name"].ToString(),
                            Permalink = channels["permalink"].ToString(),
                            Description = channels["story"].ToString(),
                            ChannelStatus = "LIVE CHANNEL",
                            ColorStatus = "#b4b4b4",
                            OutlineColor = Color.Transparent
                        });
                    }

                    string jsonString = JsonConvert.SerializeObject(cacheObject);

                    // Properties is a dictionary, and Add throws when the key already exists, so
                    // any old entry is removed first. The same remove-then-add step appears for
                    // every cache key below.
                    if (Application.Current.Properties.ContainsKey("liveTvBannerCache"))
                    {
                        Application.Current.Properties.Remove("liveTvBannerCache");
                    }

                    Application.Current.Properties.Add("liveTvBannerCache", jsonString);


                    ChannelListView1.ItemsSource = liveChannels;


                    BindingContext = this;

                }
                else
                {
                    var result = await httpMessage.Content.ReadAsStringAsync();
                    await Application.Current.MainPage.DisplayAlert("Oppss", "Connection Error", "OK");
                }
            }
            catch (Exception ex)
            {
            }
            IsLoading = false;
        }

        /// <summary>
        /// Fetches the trailer list and stores it raw under "trailerListCache". For each trailer it
        /// then requests the video details, one request at a time, to get its videoUrl. Each URL is
        /// stored under "trailerListCache" plus a counter that starts at 1 and goes up for every
        /// trailer; a trailer whose detail request fails has its key removed. Example: for three
        /// trailers, the URLs land in trailerListCache1, trailerListCache2 and trailerListCache3,
        /// in list order.
        /// </summary>
        public async Task RequestTrailersContentDetails()
        {
            
            try
            {
                var trailerBannerResponse = await App.hTTPClient.GetAsync(new Uri(App.apiLink+"/content/get-trailer-list?permalink=trailer"));
                if (trailerBannerResponse.IsSuccessStatusCode)
                {
                    var result = await trailerBannerResponse.Content.ReadAsStringAsync();

                    CacheObject cacheObject = new CacheObject();
                    cacheObject.Content = result;
                    cacheObject.Timestamp = DateTime.Now.ToString();

                    if (Application.Current.Properties.ContainsKey("trailerListCache"))
                    {
                        Application.Current.Properties.Remove("trailerListCache");
                    }

                    Application.Current.Properties.Add("trailerListCache", JsonConvert.SerializeObject(cacheObject));

                    JObject resultContentObject = JObject.Parse(result);
                    var jsonResult = (JContainer)JsonConvert.DeserializeObject(result);
                    ContentPartnersTrailer.Clear();
                    int counter = 1;
                    foreach (JToken jObj in resultContentObject["data"])
                    {
                        var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-video-details?content_uniq_id=" + jObj["muvi_uniq_id"].ToString() + "&stream_uniq_id=" + jObj["movie_stream_uniq_id"].ToString() + ""));
                        if (response.IsSuccessStatusCode)
                        {

                            var resultJson = await response.Content.ReadAsStringAsync();

                            string jsonString = JsonConvert.SerializeObject(new CacheObject() { Content = resultJson, Timestamp = DateTime.Now.ToString() });

                            JObject resultObject = JObject.Parse(resultJson);
                            var jsonResultInner = (JContainer)JsonConvert.DeserializeObject(resultJson);
                            string trailerGenreString = "";
                            // The card shows only the first genre; an empty genre array gives an
                            // empty string.
                            if (jObj["genre"].Count() > 0)
                            {
                                trailerGenreString = jObj["genre"][0].ToString();
                            }
                            this.ContentPartnersTrailer.Add(new TrailersObject()
                            {
                                ImageUrl = jObj["allposters"]["thumb"].ToString(),
                                VideoName = jObj["name"].ToString(),
                                VideoUrl = resultObject["videoUrl"].ToString(),
                                VideoDuration = jObj["video_duration"].ToString(),
                                Permalink = jObj["permalink"].ToString(),
                                FullVideoPermalink = jObj["custom_meta_data"]["full_video_permalink"].ToString(),
                                Genre = trailerGenreString,
                            });

                            if (Application.Current.Properties.ContainsKey("trailerListCache" + counter.ToString()))
                            {
                                Application.Current.Properties.Remove("trailerListCache"+counter.ToString());
                            }

                            Application.Current.Properties.Add("trailerListCache" + (counter++).ToString(), resultObject["videoUrl"].ToString());

                        }
                        else
                        {
                            Application.Current.Properties.Remove("trailerListCache" + (counter++).ToString());
                        }
                    }

                    var columnsPerRow = ContentPartnersTrailer.Count / 4.0;

                    // TrailerList2 gets the items so that its current Height can size TrailerList,
                    // with 20 added; TrailerList2 is then hidden and TrailerList shows the same
                    // collection.
                    TrailerList2.ItemsSource = ContentPartnersTrailer;
                    TrailerList.HeightRequest = TrailerList2.Height + 20;
                    TrailerList.ItemsSource = ContentPartnersTrailer;
                    TrailerList2.IsVisible = false;
                    BindingContext = this;

                }



            }
            catch (Exception ex)
            {
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Waits 500 ms, then posts the cache-or-fetch work to the main thread.
        /// BeginInvokeOnMainThread does not wait for that work, so the final IsLoading = false can
        /// run before the trailers appear. It uses the same two-hour freshness rule as the live
        /// channel loader.
        /// </summary>
        public async Task GetTrailersContentListAsync()
        {
            IsLoading = true;
            await Task.Delay(500);
            Device.BeginInvokeOnMainThread(async () =>
            {
                try {
                if (Application.Current.Properties.ContainsKey("trailerListCache"))
                {
                    try
                    {
                        JContainer content = (JContainer)JsonConvert.DeserializeObject(Application.Current.Properties["trailerListCache"].ToString());
                        JContainer Jobject = (JContainer)JsonConvert.DeserializeObject(content["Content"].ToString());
                        var dt = DateTime.Parse(content["Timestamp"].ToString());
                        if ((DateTime.Now - dt).TotalHours > 2)
                        {
                            IsLoading = true;
                            await RequestTrailersContentDetails();
                            IsLoading = false;
                        }
                        else
                        {
                            // On a cache hit, each trailer's video URL is read from
                            // trailerListCache1, trailerListCache2 and so on, matching the
                            // position of the trailer in "data". A missing key throws and is
                            // caught below, which fetches the list again.
                            int counter = 1;
                            foreach (JToken jObj in Jobject["data"])
                            {
                                string trailerGenreString = "";
                                if (jObj["genre"].Count() > 0)
                                {
                                    trailerGenreString = jObj["genre"][0].ToString();
                                }
                                this.ContentPartnersTrailer.Add(new TrailersObject()
                                {
                                    ImageUrl = jObj["allposters"]["thumb"].ToString(),
                                    VideoName = jObj["name"].ToString(),
                                    VideoUrl = Application.Current.Properties["trailerListCache" + (counter++).ToString()].ToString(),
                                    VideoDuration = jObj["video_duration"].ToString(),
                                    Permalink = jObj["permalink"].ToString(),
                                    FullVideoPermalink = jObj["custom_meta_data"]["full_video_permalink"].ToString(),
                                    Genre = trailerGenreString
                                });

                            }
                            var columnsPerRow = ContentPartnersTrailer.Count / 4.0;
                            TrailerList2.ItemsSource = ContentPartnersTrailer;
                            TrailerList.HeightRequest = TrailerList2.Height + 20;
                            TrailerList.ItemsSource = ContentPartnersTrailer;
                            TrailerList2.IsVisible = false;
                            BindingContext = this;

                        }
                    }
                    catch (Exception ex)
                    {
                        // A cache another view is still writing (its per-trailer URL keys not all
                        // stored yet) is fetched again.
                        await RequestTrailersContentDetails();
                    }
                }
                else
                {
                    await RequestTrailersContentDetails();
                }

                }
                catch (Exception ex) {
                }
            });
            IsLoading = false;
        }

        /// <summary>
        /// Does nothing when the tapped trailer has no VideoUrl. When offline, it opens
        /// NoConnectionPage modally. A logged-out user goes straight to the player. A logged-in
        /// user goes to the player only when drm.checkDrmStatus() returns false; otherwise drm's
        /// generic prompt is shown instead. beam.resetData runs on every tap, before any of these
        /// checks.
        /// </summary>
        async void TrailerList_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            beam.resetData(beam.FULLVID());
            if (string.IsNullOrEmpty((e.ItemData as TrailersObject).VideoUrl))
            {
                return;
            }
            if (CrossConnectivity.Current.IsConnected)
            {
                IsLoading = true;
                if (authServices.CheckIfUserLoggedIn())
                {
                    if (await drm.checkDrmStatus())
                    {

                        IsLoading = false;

                        drm.openGenericPrompt(false, false);

                    }
                    else
                    {
                        // The player page receives a new TrailersObject copied field by field from
                        // the tapped item, not the list item instance itself.
                        TrailersObject sliderMenuObjData = new TrailersObject()
                        {
                            ImageUrl = (e.ItemData as TrailersObject).ImageUrl,
                            VideoName = (e.ItemData as TrailersObject).VideoName,
                            VideoDuration = (e.ItemData as TrailersObject).VideoDuration,
                            Permalink = (e.ItemData as TrailersObject).Permalink,
                            VideoUrl = (e.ItemData as TrailersObject).VideoUrl,
                            FullVideoPermalink = (e.ItemData as TrailersObject).FullVideoPermalink,
                            Genre = (e.ItemData as TrailersObject).Genre
                        };

                        await Application.Current.MainPage.Navigation.PushAsync(new PlayTrailersTabletView(sliderMenuObjData), true);
                        IsLoading = false;
                        // Sent after the push completes; subscribers get this view as sender and
                        // the height last measured by ListView_Loaded, which is 0 if the list has
                        // not finished loading.
                        MessagingCenter.Send(this, "TrailerListHeight", TrailerListHeight);

                    }
                }
                else
                {
                    TrailersObject sliderMenuObjData = new TrailersObject()
                    {
                        ImageUrl = (e.ItemData as TrailersObject).ImageUrl,
                        VideoName = (e.ItemData as TrailersObject).VideoName,
                        VideoDuration = (e.ItemData as TrailersObject).VideoDuration,
                        Permalink = (e.ItemData as TrailersObject).Permalink,
                        VideoUrl = (e.ItemData as TrailersObject).VideoUrl,
                        FullVideoPermalink = (e.ItemData as TrailersObject).FullVideoPermalink,
                        Genre = (e.ItemData as TrailersObject).Genre
                    };

                    await Application.Current.MainPage.Navigation.PushAsync(new PlayTrailersTabletView(sliderMenuObjData), true);
                    IsLoading = false;
                    MessagingCenter.Send(this, "TrailerListHeight", TrailerListHeight);
                }
            }
            else
            {

                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
            }
        }

        /// <summary>
        /// Written only by ListView_Loaded and read when a trailer is tapped.
        /// </summary>
        public double TrailerListHeight { get; set; }
        /// <summary>
        /// Reads the TotalExtent property of the Syncfusion visual container through reflection,
        /// because GetRuntimeProperties also returns non-public properties. That value becomes the
        /// list's HeightRequest and TrailerListHeight. If the property is not found, GetValue on
        /// null throws, the catch swallows the error, and both heights keep their previous values.
        /// </summary>
        private void ListView_Loaded(object sender, ListViewLoadedEventArgs e)
        {
            {
                try
                {
                    var visualContainer = Syncfusion.ListView.XForms.Control.Helpers.SfListViewHelper.GetVisualContainer(TrailerList);
                    var collection = visualContainer.GetType().GetRuntimeProperties();
                    var totalExtent = collection.Where(x => x.Name == "TotalExtent").FirstOrDefault();
                    double resultTrailerListHeight = (double)totalExtent.GetValue(visualContainer);
                    TrailerList.HeightRequest = resultTrailerListHeight;
                    TrailerListHeight = resultTrailerListHeight;

                    TrailerList.RefreshListViewItem(-1, -1);
                }
                catch (Exception ex) {
                }
            }
        }

    }
}
