/*
 * Shows the trailer list in a two-column grid, loading it either from a JSON cache kept in
 * Application.Current.Properties or from the service. On construction GetTrailersContentListAsync
 * reads the cache and calls RequestTrailersContentDetails when the cache is missing or older than
 * two hours; pull-to-refresh runs RefreshData, which always fetches. Both fetch paths request the
 * list, then request video details one item at a time, filling the shared ContentPartners
 * collection and storing each video URL under a numbered key that the cache path reads back by
 * position. Tapping an item checks connectivity, sign-in and drm.checkDrmStatus before pushing
 * TrailersContentPage.
 */
using MileTro.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using Plugin.Connectivity;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewTrailers : ContentView
    {
        /// <summary>
        /// Row model for the grid: the item template binds ImageUrl, VideoName and VideoDuration,
        /// and the remaining properties travel with the tapped item to TrailersContentPage.
        /// </summary>
        public class TrailersObject
        {
            public string ImageUrl { get; set; }
            public string VideoName { get; set; }


            public string VideoDuration { get; set; }

            public string Permalink { get; set; }

            public string VideoUrl { get; set; }

            public string FullVideoPermalink { get; set; }

            /// <summary>
            /// First entry of the item's genre array, or an empty string when that array is empty.
            /// </summary>
            public string Genre { get; set; }
        }

        /// <summary>
        /// Serialized to JSON and stored as a string under "trailerListCache"; Content holds the
        /// raw list response and Timestamp the local fetch time, written with
        /// DateTime.Now.ToString() and read back with DateTime.Parse.
        /// </summary>
        public class CacheObject
        {
            public string Content { get; set; }

            public string Timestamp { get; set; }
        }

        DRM drm = new DRM();
        BEAM beam = new BEAM();

        AuthServices authServices = new AuthServices();

        /// <summary>
        /// The one collection shared by all load paths: each clears and refills it, assigns it as
        /// the list's ItemsSource, and the tap handler hands it to TrailersContentPage.
        /// </summary>
        ObservableCollection<TrailersObject> ContentPartners = new ObservableCollection<TrailersObject>();

        bool isLoadingTrailers;

        public ViewTrailers()
        {
            try
            {

                InitializeComponent();
                // Not awaited. The method queues its work on the main thread and returns, so the
                // handlers below are attached and the binding context is set before any loading
                // runs.
                GetTrailersContentListAsync();
                pullToRefresh.Pulling += PullToRefresh_Pulling;
                pullToRefresh.Refreshing += PullToRefresh_Refreshing;





                BindingContext = this;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fetches the list, fetches details for each entry in turn, then stores the list cache.
        /// For every successful detail response it adds a row and writes the video URL under
        /// "trailerListCache" plus the item's position starting at 1, so the first item's URL sits
        /// under "trailerListCache1". A non-success list response leaves the rows and the spinner
        /// as they were.
        /// </summary>
        public async Task RequestTrailersContentDetails()
        {
            isLoadingTrailers = true;
            try
            {

                HttpResponseMessage httpResponseMessage = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-trailer-list?permalink=trailer"));
                if (httpResponseMessage.IsSuccessStatusCode)
                {

                    string getJson = await httpResponseMessage.Content.ReadAsStringAsync();



                    // Cache Trailer List
                    CacheObject cacheObject = new CacheObject
                    {
                        Content = getJson,
                        Timestamp = DateTime.Now.ToString()
                    };

                    // Properties is a dictionary, so Add throws on an existing key; removing the
                    // entry first lets it be replaced.
                    if (Application.Current.Properties.ContainsKey("trailerListCache"))
                    {
                        Application.Current.Properties.Remove("trailerListCache");

                    }

                    JObject joResponseParent = JObject.Parse(getJson);
                    JContainer contentCast = JsonConvert.DeserializeObject(getJson) as JContainer;
                    // Cleared only after a successful list response, so a failed request keeps the
                    // rows already shown.
                    ContentPartners.Clear();
                    int counter = 1;
                    foreach (var getContentResult in joResponseParent["data"])
                    {
                        // Requests run one after another, so load time grows with the number of
                        // trailers. An item whose detail request fails gets no row and its
                        // numbered key is removed.
                        HttpResponseMessage httpResponseMessageStream = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-video-details?content_uniq_id=" + getContentResult["muvi_uniq_id"].ToString() + "&stream_uniq_id=" + getContentResult["movie_stream_uniq_id"].ToString()));
                        if (httpResponseMessageStream.IsSuccessStatusCode)
                        {

                            string getJsonStream = await httpResponseMessageStream.Content.ReadAsStringAsync();
                            var trailerObj = new CacheObject
                            {
                                Content = getJsonStream,
                                Timestamp = DateTime.Now.ToString()
                            };

                            var profileInfo = JsonConvert.SerializeObject(trailerObj);
                            JObject joResponseStreamURL = JObject.Parse(getJsonStream);
                            JContainer contentInfo = JsonConvert.DeserializeObject(getJsonStream) as JContainer;

                            var genre = "";
                            // Example: a genre array of ["Drama","Action"] gives "Drama"; an empty
                            // array leaves "".
                            if (getContentResult["genre"].Count() > 0) {
                                genre = getContentResult["genre"][0].ToString();
                                
                            }


                            ContentPartners.Add(new TrailersObject { ImageUrl = getContentResult["allposters"]["thumb"].ToString(), VideoName = getContentResult["name"].ToString(), VideoUrl = contentInfo["videoUrl"].ToString(), VideoDuration =getContentResult["video_duration"].ToString(), Permalink =getContentResult["permalink"].ToString(), FullVideoPermalink = getContentResult["custom_meta_data"]["full_video_permalink"].ToString(), Genre=genre});

                            if (Application.Current.Properties.ContainsKey("trailerListCache" + counter.ToString()))
                            {
                                Application.Current.Properties.Remove("trailerListCache"+ counter.ToString());
                            }
                            // The post-increment builds the key from the current counter, then
                            // advances it for the next item.
                            Application.Current.Properties.Add("trailerListCache" + counter++.ToString(), contentInfo["videoUrl"].ToString());
                        }
                        else
                        {
                            Application.Current.Properties.Remove("trailerListCache" + counter++.ToString());
                        }
                    }
                    Application.Current.Properties.Add("trailerListCache", JsonConvert.SerializeObject(cacheObject));
                   // Assigned after the loop, so the rows appear together once every detail
                   // request has finished.
                   TESTTEST.ItemsSource = ContentPartners;


                    BindingContext = this;
                    // The spinner is hidden only here, after the list has been built.
                    IsBusy.IsRunning = false;
                    IsBusy.IsVisible = false;


                }
            }
            catch (Exception)
            {
                TESTTEST.ItemsSource = ContentPartners;
                IsBusy.IsRunning = false;
                IsBusy.IsVisible = false;
            }
            finally
            {
                isLoadingTrailers = false;
            }
        }

        /// <summary>
        /// Queues the load on the main thread because it touches controls. The returned task
        /// completes once the work is queued, not when the list has loaded.
        /// </summary>
        public async Task GetTrailersContentListAsync()
        {

            Device.BeginInvokeOnMainThread(async () =>
            {

                try
                {

                    if (Application.Current.Properties.ContainsKey("trailerListCache"))
                    {
                        try
                        {

                            // The stored string is parsed twice: first into the CacheObject shape,
                            // then its Content into the list JSON.
                            var cachedObject = JsonConvert.DeserializeObject(((string)Application.Current.Properties["trailerListCache"])) as JContainer;

                            JContainer joResponseParent = JsonConvert.DeserializeObject(((JToken)cachedObject)["Content"].ToString()) as JContainer;


                            DateTime timestamp = DateTime.Parse(((JToken)cachedObject)["Timestamp"].ToString());

                            // Example: cached at 10:00 and read at 12:30 gives 2.5 hours, so the
                            // list is fetched again. At exactly 2 hours the cache is still used.
                            if ((DateTime.Now - timestamp).TotalHours > 2)
                            {
                                //request new lists
                                await RequestTrailersContentDetails();
                            }
                            else
                            {
                                ContentPartners.Clear();
                                int counter = 1;
                                // Rebuilds the rows from the cached list JSON without network
                                // requests. Video URLs come from the numbered keys, read in the
                                // order of the data array.
                                foreach (var getContentResult in ((JToken)joResponseParent)["data"])
                                {
                                    var genre = "";
                                    if (getContentResult["genre"].Count() > 0)
                                    {
                                        genre = getContentResult["genre"][0].ToString();
                                    }


                                    // The counter matches the numbering used when the keys were
                                    // written, so the nth item read takes "trailerListCacheN". An
                                    // item without a key had no video details and gets no row.
                                    if (!Application.Current.Properties.ContainsKey("trailerListCache" + counter.ToString()))
                                    {
                                        counter++;
                                        continue;
                                    }
                                    ContentPartners.Add(new TrailersObject {
                                        ImageUrl = getContentResult["allposters"]["thumb"].ToString(),
                                        VideoName = getContentResult["name"].ToString(),
                                        VideoUrl = Application.Current.Properties["trailerListCache" + counter++.ToString()].ToString(),
                                        VideoDuration = getContentResult["video_duration"].ToString(),
                                        Permalink = getContentResult["permalink"].ToString(),
                                        FullVideoPermalink = getContentResult["custom_meta_data"]["full_video_permalink"].ToString(),
                                        Genre = genre
                                });
                                }
                                TESTTEST.ItemsSource = ContentPartners;

                                BindingContext = this;
                                IsBusy.IsRunning = false;
                                IsBusy.IsVisible = false;

                            }
                        }
                        catch (Exception)
                        {
                            await RequestTrailersContentDetails();
                        }

                    }
                    else
                    {
                        // No cache entry exists, so the list is fetched from the service.
                        await RequestTrailersContentDetails();
                    }
                }

                catch (Exception)
                {

                }
            });


        }

        /// <summary>
        /// Shows the refresh indicator, then starts RefreshData, which queues its work and returns
        /// at once. The indicator is cleared in RefreshData's finally block.
        /// </summary>
        private async void PullToRefresh_Refreshing(object sender, EventArgs args)
        {
            pullToRefresh.IsRefreshing = true;

            RefreshData();
        }

        /// <summary>
        /// Always fetches from the service, whatever the age of the cache. Unlike
        /// RequestTrailersContentDetails, it assigns the emptied collection before the loop, so
        /// rows appear as each detail response arrives. It writes the list cache with a fresh
        /// timestamp only after the loop and does not touch the spinner.
        /// </summary>
        void RefreshData()
        {

            Device.BeginInvokeOnMainThread(async () => {

                if (isLoadingTrailers)
                {
                    pullToRefresh.IsRefreshing = false;
                    return;
                }
                isLoadingTrailers = true;
                try
                {
                    HttpResponseMessage httpResponseMessage = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-trailer-list?permalink=trailer"));
                    if (httpResponseMessage.IsSuccessStatusCode)
                    {

                        string getJson = await httpResponseMessage.Content.ReadAsStringAsync();
                        var cacheObject = new CacheObject
                        {
                            Content = getJson,
                            Timestamp = DateTime.Now.ToString()
                        };
                        JObject joResponseParent = JObject.Parse(cacheObject.Content);
                        JContainer contentCast = JsonConvert.DeserializeObject(cacheObject.Content) as JContainer;
                        // Cleared only after a successful list response, so a failed refresh keeps
                        // the current rows.
                        ContentPartners.Clear();
                        TESTTEST.ItemsSource = ContentPartners;

                        int counter = 1;
                        foreach (var getContentResult in joResponseParent["data"])
                        {
                            HttpResponseMessage httpResponseMessageStream = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-video-details?content_uniq_id=" + getContentResult["muvi_uniq_id"].ToString() + "&stream_uniq_id=" + getContentResult["movie_stream_uniq_id"].ToString()));
                            if (httpResponseMessageStream.IsSuccessStatusCode)
                            {

                                string getJsonStream = await httpResponseMessageStream.Content.ReadAsStringAsync();
                                JObject joResponseStreamURL = JObject.Parse(getJsonStream);
                                JContainer contentInfo = JsonConvert.DeserializeObject(getJsonStream) as JContainer;

                                var genre = "";
                                if (getContentResult["genre"].Count() > 0)
                                {
                                    genre = getContentResult["genre"][0].ToString();

                                }
                                ContentPartners.Add(new TrailersObject { ImageUrl = getContentResult["allposters"]["thumb"].ToString(), VideoName = getContentResult["name"].ToString(), VideoUrl = contentInfo["videoUrl"].ToString(), VideoDuration = getContentResult["video_duration"].ToString(), Permalink = getContentResult["permalink"].ToString(), FullVideoPermalink=getContentResult["custom_meta_data"]["full_video_permalink"].ToString(), Genre=genre });

                                // Uses the same numbering as the initial load, so a refresh
                                // overwrites the keys that the cache path reads.
                                if (Application.Current.Properties.ContainsKey("trailerListCache" + counter.ToString()))
                                {
                                    Application.Current.Properties.Remove("trailerListCache" + counter.ToString());
                                }
                                Application.Current.Properties.Add("trailerListCache" + counter++.ToString(), contentInfo["videoUrl"].ToString());

                            }
                            else
                            {
                                Application.Current.Properties.Remove("trailerListCache" + counter++.ToString());
                            }
                        }

                        //Cache new Trailer Content List
                        var profileInfo = JsonConvert.SerializeObject(cacheObject);
                        // Remove returns false rather than throwing when the key is absent, so no
                        // existence check is needed before Add.
                        Application.Current.Properties.Remove("trailerListCache");
                        Application.Current.Properties.Add("trailerListCache", profileInfo);



                        // After a one-second pause the same collection is assigned again as
                        // ItemsSource.
                        await Task.Delay(1000);
                        TESTTEST.ItemsSource = ContentPartners;


                        BindingContext = this;





                    }

                }
                catch (Exception)
                {
                    pullToRefresh.IsRefreshing = false;
                }
                finally
                {

                    // Runs on success, on failure and on a non-success status, so the pull
                    // indicator is dismissed in every case.
                    pullToRefresh.IsRefreshing = false;
                    isLoadingTrailers = false;

                }
            });

        }
        private void PullToRefresh_Pulling(object sender, PullingEventArgs args)
        {

            

            // Setting Cancel to false lets every pull go ahead to the refresh.
            args.Cancel = false;

            var pulledValue = args.Progress;
        }


        /// <summary>
        /// Every tap first calls beam.resetData(beam.FULLVID()). A row with a null or empty
        /// VideoUrl then does nothing more.
        /// </summary>
        async void TESTTEST_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            beam.resetData(beam.FULLVID());
            if (String.IsNullOrEmpty(((e.ItemData as TrailersObject).VideoUrl)))
            {

            }
            else
            {
                // Without a connection a modal NoConnectionPage is pushed instead of the trailer
                // page.
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (authServices.CheckIfUserLoggedIn())
                    {
                        IsBusy.IsVisible = true;
                        IsBusy.IsRunning = true;
                        // The spinner is shown and the list disabled while the awaits run, so
                        // further taps are not taken before navigation finishes.
                        TESTTEST.IsEnabled = false;
                        var drmStat = await drm.checkDrmStatus();

                        // When drm.checkDrmStatus returns true, the list is restored and
                        // drm.openGenericPrompt is shown instead of navigating.
                        if (drmStat)
                        {
                            IsBusy.IsVisible = false;
                            IsBusy.IsRunning = false;
                            TESTTEST.IsVisible = true;
                            TESTTEST.IsEnabled = true;
                            drm.openGenericPrompt(false,false);
                        }
                        else
                        {
                            // A new TrailersObject copied field by field from the tapped row is
                            // passed on with the full ContentPartners collection. The third
                            // argument is false for a signed-in user and true in the signed-out
                            // branch below.
                            var trailerObj = new TrailersObject
                            {
                                ImageUrl = (e.ItemData as TrailersObject).ImageUrl,
                                VideoName = (e.ItemData as TrailersObject).VideoName,
                                VideoDuration = (e.ItemData as TrailersObject).VideoDuration,
                                Permalink = (e.ItemData as TrailersObject).Permalink,
                                VideoUrl = (e.ItemData as TrailersObject).VideoUrl,
                                FullVideoPermalink = (e.ItemData as TrailersObject).FullVideoPermalink,
                                Genre = (e.ItemData as TrailersObject).Genre
                            };

                            await Application.Current.MainPage.Navigation.PushAsync(new TrailersContentPage(trailerObj,ContentPartners, false), true);
                            IsBusy.IsVisible = false;
                            IsBusy.IsRunning = false;
                            TESTTEST.IsVisible = true;
                            TESTTEST.IsEnabled = true;
                        }

                    }
                    else
                    {
                        // Signed-out users skip the drm check and go straight to
                        // TrailersContentPage with true as the third argument.
                        IsBusy.IsVisible = true;
                        IsBusy.IsRunning = true;
                        TESTTEST.IsEnabled = false;

                        var trailerObj = new TrailersObject
                        {
                            ImageUrl = (e.ItemData as TrailersObject).ImageUrl,
                            VideoName = (e.ItemData as TrailersObject).VideoName,
                            VideoDuration = (e.ItemData as TrailersObject).VideoDuration,
                            Permalink = (e.ItemData as TrailersObject).Permalink,
                            VideoUrl = (e.ItemData as TrailersObject).VideoUrl,
                            FullVideoPermalink = (e.ItemData as TrailersObject).FullVideoPermalink,
                            Genre = (e.ItemData as TrailersObject).Genre
                        };

                        await Application.Current.MainPage.Navigation.PushAsync(new TrailersContentPage(trailerObj, ContentPartners, true),true);
                        IsBusy.IsVisible = false;
                        IsBusy.IsRunning = false;
                        TESTTEST.IsEnabled = true;
                    }
                }
                else
                {
                    await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
                }
            }
        }
    }
}
