/*
 * Shows the videos of one category, passed in as a VideoOnDemandObject, together with a
 * live-channel strip, content-partner tiles and trailers. The second constructor sets the banner
 * and starts LoadAsync, which fills each section in turn and then hides the busy indicator. Each
 * fetch stores its raw response in Application.Current.Properties as JSON with Content and
 * Timestamp fields. The video and live lists reuse that entry until it is more than two hours old.
 * ContentPartnersVideo feeds three grids at once, while fields such as ThisIsPpv, ThisIsMuviID,
 * PopupPermalink and videoOnDemandObject are read by PlayPopupVideo when a popup starts playback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class VODListTabletView : ContentPage
{
    /// <summary>
    /// Exposes vodListInfo for binding; the loaders set BindingContext to this page after filling
    /// it.
    /// </summary>
    public ObservableCollection<VODListInfo> VODListInfo { get => vodListInfo; set => vodListInfo = value; }

    /// <summary>
    /// Asked by the playback handlers whether DRM blocks playback before any player page is pushed.
    /// </summary>
    private DRM drm = new DRM();
    private BEAM beam = new BEAM();
    private ObservableCollection<VODListInfo> vodListInfo = new ObservableCollection<VODListInfo>();
    private ObservableCollection<VideoOnDemandObject> ContentPartnersVideo = new ObservableCollection<VideoOnDemandObject>();
    private ObservableCollection<LiveTvTabletView.LiveNowObject> liveChannels = new ObservableCollection<LiveTvTabletView.LiveNowObject>();
    private ObservableCollection<VideoOnDemandListObject> ContentPartnersVOD = new ObservableCollection<VideoOnDemandListObject>();
    private ObservableCollection<LiveTvTabletView.TrailersObject> ContentPartnersTrailer = new ObservableCollection<LiveTvTabletView.TrailersObject>();
    Syncfusion.XForms.PopupLayout.SfPopupLayout popupLayout = new Syncfusion.XForms.PopupLayout.SfPopupLayout();
    Services.AuthServices authServices = new Services.AuthServices();
    /// <summary>
    /// Passed to PlayVODTabletView by PlayPopupVideo; the title is also stored under
    /// "VODGAVideoTitle".
    /// </summary>
    string PopupPermalink = "";
    string PopupVideoTitle = "";
    private string SubsPlan;
    private string AlacartePrice;
    /// <summary>
    /// When true, PlayPopupVideo takes the pay-per-view path and checks a purchase using
    /// ThisIsMuviID.
    /// </summary>
    private bool ThisIsPpv;
    private string ThisIsMuviID;
    /// <summary>
    /// Assigned only by the constructor that takes a VideoOnDemandObject; PlayPopupVideo reads its
    /// Permalink, ImageUrl and ContentPartnerName.
    /// </summary>
    private VODTabletView.VideoOnDemandObject videoOnDemandObject;
    private List<Models.AlacarteDataStruct> ads = new List<Models.AlacarteDataStruct>();

    /// <summary>
    /// This constructor loads no banner and no lists.
    /// </summary>
    public VODListTabletView()
	{
        InitializeComponent();
        CheckIfUserLoggedIn();
        GeneratePopupLayout();
    }

    public VODListTabletView(VODTabletView.VideoOnDemandObject videoOnDemandObject)
	{
        InitializeComponent();
        CheckIfUserLoggedIn();
        this.videoOnDemandObject = videoOnDemandObject;
        BannerImage.Source = this.videoOnDemandObject.ImageUrl;
        // The banner is sized from the main page height, for example 1024 / 1.3 ≈ 787.7 units.
        BannerImage.HeightRequest = (Xamarin.Forms.Application.Current.MainPage.Height / 1.3);
        // LoadAsync is async void and not awaited, so the constructor returns and
        // GeneratePopupLayout runs while the requests are still in flight.
        LoadAsync(this.videoOnDemandObject.Permalink);
        GeneratePopupLayout();
    }

    /// <summary>
    /// Each step is awaited, so the sections load one after another in this order. The busy
    /// indicator and scroll lock are released only after all four have finished.
    /// </summary>
    async void LoadAsync(string permalink)
    {
        await GetVideoListAsync(permalink);
        await GetLiveTvBannerAsync();
        await GetVODContentAsync();
        await GetTrailersContentListAsync();

        IsBusy.IsVisible = false;
        IsBusy.IsRunning = false;
        scrollContent.IsEnabled = true;
    }

    public async Task GetVideoListAsync(string Permalink)
    {
        // The whole body runs on the main thread because it sets ItemsSource and BindingContext on
        // visual elements.
        await Device.InvokeOnMainThreadAsync(async () => {
            try
            {
                // For example, permalink "drama" gives the key "VODdramaCache".
                string cacheName = "VOD" + Permalink + "Cache";
                if (Application.Current.Properties.ContainsKey(cacheName))
                {
                    try
                    {
                        // The stored value is a JSON envelope whose Content field is itself the
                        // raw API response string, so it is deserialized twice.
                        JContainer resultsCache = (JContainer)JsonConvert.DeserializeObject(Application.Current.Properties[cacheName] as string);
                        JContainer Content = (JContainer)JsonConvert.DeserializeObject((string)resultsCache["Content"]);
                        // The timestamp was written with DateTime.Now.ToString() and is parsed
                        // back with the current culture. A parse failure lands in the inner catch,
                        // which refetches.
                        var cacheTimestamp = DateTime.Parse(resultsCache["Timestamp"].ToString());
                        var differenceTicks = DateTime.Now - cacheTimestamp;

                        // Entries older than two hours are refetched. For example, an entry stored
                        // at 10:00 is refetched at 12:30 (2.5 hours) but reused at 11:59.
                        if (differenceTicks.TotalHours > 2)
                        {
                            await RefreshData(cacheName, Permalink);
                        }
                        else
                        {
                            foreach (var item in Content["data"])
                            {
                                string releaseDate = "2018-10-30";
                                // An empty release date becomes today, so ParseExact never sees an
                                // empty string. Any other value must be yyyy-MM-dd, or ParseExact
                                // throws and the inner catch refetches.
                                if (string.IsNullOrEmpty(item["release_date"].ToString()))
                                {
                                    releaseDate = DateTime.Now.ToString("yyyy-MM-dd");
                                }
                                else
                                {
                                    releaseDate = item["release_date"].ToString();
                                }

                                var dateUpload = DateTime.ParseExact(releaseDate, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                                // An empty view count counts as 0; otherwise the value must parse
                                // as an int.
                                var viewCount = string.IsNullOrEmpty(item["viewStatus"]["viewcount"].ToString()) ? 0 : int.Parse(item["viewStatus"]["viewcount"].ToString());

                                // Each item is appended to both collections. ContentPartnersVideo
                                // drives the grids and VODListInfo is the bindable list.
                                ContentPartnersVideo.Add(new VideoOnDemandObject()
                                {
                                    ImageUrl = item["allposters"]["thumb"].ToString(),
                                    Permalink = item["permalink"].ToString(),
                                    VideoTitle = item["name"].ToString(),
                                    DateUpload = dateUpload,
                                    ViewCount = viewCount,
                                    BorderColor = Color.Transparent,
                                    IsPpv = Convert.ToInt32(item["is_ppv"]) != 0,
                                    MuviID = item["movie_id"].ToString()
                                });

                                VODListInfo vODListInfo = new VODListInfo
                                {
                                    ImageUrl = item["allposters"]["thumb"].ToString(),
                                    Permalink = item["permalink"].ToString(),
                                    VideoTitle = item["name"].ToString(),
                                    DateUpload = dateUpload,
                                    ViewCount = viewCount
                                };

                                VODListInfo.Add(vODListInfo);
                            }
                        

                            // All three grids read the same collection. The first shows every
                            // video newest first, the second the 12 with the most views, and the
                            // third the 12 with the fewest. Take(12) returns every item when there
                            // are fewer than 12.
                            ContentPartnersVideoGridView.ItemsSource = ContentPartnersVideo.OrderByDescending(i => { return i.DateUpload; });
                            MostWatchedVideoGridView.ItemsSource = ContentPartnersVideo.OrderByDescending(i => { return i.ViewCount; }).Take(12);
                            RecommendedVideoGridView.ItemsSource = ContentPartnersVideo.OrderBy(i => { return i.ViewCount; }).Take(12);

                            BindingContext = this;
                        }
                    }
                    catch(Exception e)
                    {
                        // Clears whatever the failed cache pass had added, so the refetch does not
                        // append on top of it.
                        ContentPartnersVideo.Clear();
                        VODListInfo.Clear();
                        await RefreshData(cacheName, Permalink);
                    }
                }
                else
                {
                    await RefreshData(cacheName, Permalink);
                }
            }
            catch(Exception e)
            {
                // Any failure outside the cache parsing is swallowed, leaving the grids as they
                // are.
                return;
            }
        });
    }

    /// <summary>
    /// Fetches the category list, replaces the cache entry and fills the collections and grids the
    /// same way the cache path does.
    /// </summary>
    public async Task RefreshData(string cacheName, string Permalink)
    {
        try
        {
            var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=movie&genre=" + Permalink));
            // A non-success status changes nothing and shows no message.
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsStringAsync();

                // The raw response goes into Content unparsed, which is why the cache path
                // deserializes it a second time.
                ViewLiveTv.CacheObject cacheObject = new ViewLiveTv.CacheObject
                {
                    Content = result,
                    Timestamp = DateTime.Now.ToString()
                };

                string cacheString = JsonConvert.SerializeObject(cacheObject);

                // Properties is a dictionary and Add throws on an existing key, so the old entry
                // is removed first.
                if (Application.Current.Properties.ContainsKey(cacheName))
                {
                    Application.Current.Properties.Remove(cacheName);
                }

                Application.Current.Properties.Add(cacheName, cacheString);

                JObject results = JObject.Parse(cacheObject.Content);
                JContainer Contents = (JContainer)JsonConvert.DeserializeObject(cacheObject.Content);

                foreach (var item in results["data"])
                {
                    string releaseDate = "2018-10-30";
                    if (string.IsNullOrEmpty(item["release_date"].ToString()))
                    {
                        releaseDate = DateTime.Now.ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        releaseDate = item["release_date"].ToString();
                    }

                    var dateUpload = DateTime.ParseExact(releaseDate, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    var viewCount = string.IsNullOrEmpty(item["viewStatus"]["viewcount"].ToString()) ? 0 : int.Parse(item["viewStatus"]["viewcount"].ToString());

                    ContentPartnersVideo.Add(new VideoOnDemandObject()
                    {
                        ImageUrl = item["allposters"]["thumb"].ToString(),
                        Permalink = item["permalink"].ToString(),
                        VideoTitle = item["name"].ToString(),
                        DateUpload = dateUpload,
                        ViewCount = viewCount,
                        BorderColor = Color.Transparent,
                        IsPpv = Convert.ToInt32(item["is_ppv"]) != 0,
                        MuviID = item["movie_id"].ToString()
                    });

                    VODListInfo vODListInfo = new VODListInfo();
                    vODListInfo.ImageUrl = item["allposters"]["thumb"].ToString();
                    vODListInfo.Permalink = item["permalink"].ToString();
                    vODListInfo.VideoTitle = item["name"].ToString();
                    vODListInfo.DateUpload = dateUpload;
                    vODListInfo.ViewCount = viewCount;

                    VODListInfo.Add(vODListInfo);
                }


                ContentPartnersVideoGridView.ItemsSource = ContentPartnersVideo.OrderByDescending(i => { return i.DateUpload; });
                MostWatchedVideoGridView.ItemsSource = ContentPartnersVideo.OrderByDescending(i => { return i.ViewCount; }).Take(12);
                RecommendedVideoGridView.ItemsSource = ContentPartnersVideo.OrderBy(i => { return i.ViewCount; }).Take(12);

                BindingContext = this;
            }
        }
        catch(Exception e)
        {
            // Any exception, whether from the network, the JSON or date parsing, ends in this
            // alert. Collections may be left partly filled.
            await Application.Current.MainPage.DisplayAlert("Oppss", "Connection Error", "OK");
        }
    }

    /// <summary>
    /// Fills the live-channel strip, using "liveTvBannerCache" with the same two-hour rule as the
    /// video list.
    /// </summary>
    public async Task GetLiveTvBannerAsync()
    {
        try
        {
            if (Application.Current.Properties.ContainsKey("liveTvBannerCache"))
            {
                try
                {
                    JContainer resultsCache = (JContainer)JsonConvert.DeserializeObject(Application.Current.Properties["liveTvBannerCache"] as string);
                    JContainer Contents = (JContainer)JsonConvert.DeserializeObject((string)resultsCache["Content"]);
                    var cacheTimestamp = DateTime.Parse(resultsCache["Timestamp"].ToString());
                    var differenceTicks = DateTime.Now - cacheTimestamp;

                    if (differenceTicks.TotalHours > 2)
                    {
                        await RequestLiveContentDetails();
                    }
                    else
                    {
                        foreach (var item in Contents["data"])
                        {
                            liveChannels.Add(new LiveTvTabletView.LiveNowObject()
                            {
                                ImageUrl = item["allposters"]["thumb"].ToString(),
                                VideoUrl = item["feed_url"].ToString(),
                                LiveChannelName = item["name"].ToString(),
                                Permalink = item["permalink"].ToString(),
                                Description = item["story"].ToString(),
                                ChannelStatus = "LIVE CHANNEL",
                                ColorStatus = "#b4b4b4",
                                OutlineColor = Color.Transparent,
                            });

                            ChannelListView1.ItemsSource = liveChannels;
                            BindingContext = this;
                        }
                    }
                }
                catch (Exception e)
                {
                    // An unreadable or malformed cache entry falls back to a fresh request.
                    await RequestLiveContentDetails();
                }
            }
            else
            {
                await RequestLiveContentDetails();
            }
        }
        catch (Exception e)
        {
            return;
        }
        finally
        {
            // Runs even after the outer catch returns. The item size is a quarter of the page
            // width, for example 1280 / 4 = 320, so about four channels fit across.
            ChannelListView1.IsVisible = true;
            ChannelListView1.ItemSize = Xamarin.Forms.Application.Current.MainPage.Width / 4;
            BindingContext = this;
        }
    }

    /// <summary>
    /// Clears liveChannels before refilling it, so a refresh replaces the list instead of appending
    /// to it.
    /// </summary>
    public async Task RequestLiveContentDetails()
    {
        try
        {
            var responseVideo = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=tv"));
            if (responseVideo.IsSuccessStatusCode)
            {
                var resultLine = await responseVideo.Content.ReadAsStringAsync();

                LiveTvTabletView.CacheObject cacheObject = new LiveTvTabletView.CacheObject
                {
                    Content = resultLine,
                    Timestamp = DateTime.Now.ToString()
                };

                liveChannels.Clear();

                JObject results = JObject.Parse(cacheObject.Content);
                JContainer Contents = (JContainer)JsonConvert.DeserializeObject(cacheObject.Content);

                foreach (var item in results["data"])
                {
                    liveChannels.Add(new LiveTvTabletView.LiveNowObject
                    {
                        ImageUrl = item["allposters"]["thumb"].ToString(),
                        VideoUrl = item["feed_url"].ToString(),
                        LiveChannelName = item["name"].ToString(),
                        Permalink = item["permalink"].ToString(),
                        Description = item["story"].ToString(),
                        ChannelStatus = "LIVE CHANNEL",
                        ColorStatus = "#b4b4b4",
                        OutlineColor = Color.Transparent
                    });
                }

                var cacheString = JsonConvert.SerializeObject(cacheObject);

                // Remove returns false on a missing key without throwing, so no ContainsKey check
                // is needed before Add.
                Application.Current.Properties.Remove("liveTvBannerCache");
                Application.Current.Properties.Add("liveTvBannerCache", cacheString);

                ChannelListView1.ItemsSource = liveChannels;
                BindingContext = this;
            }
            else
            {
                // The error body is read, but the user only sees the generic alert.
                var error = await responseVideo.Content.ReadAsStringAsync();
                await Application.Current.MainPage.DisplayAlert("Oppss", "Connection Error", "OK");
            }
        }
        catch (Exception e)
        {
            await Application.Current.MainPage.DisplayAlert("Oppss", "Connection Error", "OK");
        }
    }

    /// <summary>
    /// Loads the content-partner tiles and caches them under "vodContentCache". A non-success
    /// status and any exception both leave the list unchanged without a message.
    /// </summary>
    public async Task RequestVODContentDetails()
    {
        try
        {
            var responseVideo = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=movie&genre=content-partner"));
            if (responseVideo.IsSuccessStatusCode)
            {
                var resultLine = await responseVideo.Content.ReadAsStringAsync();

                ViewLiveTv.CacheObject cacheObject = new ViewLiveTv.CacheObject
                {
                    Content = resultLine,
                    Timestamp = DateTime.Now.ToString()
                };

                var cacheString = JsonConvert.SerializeObject(cacheObject);

                if (Application.Current.Properties.ContainsKey("vodContentCache"))
                {
                    Application.Current.Properties.Remove("vodContentCache");
                }

                Application.Current.Properties.Add("vodContentCache", cacheString);

                JObject results = JObject.Parse(cacheObject.Content);
                JContainer Contents = (JContainer)JsonConvert.DeserializeObject(cacheObject.Content);

                ContentPartnersVOD.Clear();
                foreach (var item in results["data"])
                {
                    ContentPartnersVOD.Add(new VideoOnDemandListObject
                    {
                        ImageUrl = item["allposters"]["thumb"].ToString(),
                        ContentPartnerName = item["name"].ToString(),
                        Permalink = item["permalink"].ToString(),
                        GATrackingId = item["story"]["ga"].ToString()
                    });
                }

                VODListView.ItemsSource = ContentPartnersVOD;

                // The list shows four per row and each row is given 260 units. For example, 9
                // partners give 9 / 4 = 2.25, which rounds up to 3 rows and 780 units; 0 partners
                // give a height of 0.
                double getMathGridHeight = (double)ContentPartnersVOD.Count / 4;

                VODListView.HeightRequest = Math.Ceiling(getMathGridHeight) * 260;

                BindingContext = this;
            }
        }
        catch (Exception e)
        {
            return;
        }
    }

    /// <summary>
    /// Fetches the trailer list, then makes one video-details request per trailer to get its
    /// playable URL. N trailers therefore cost N + 1 sequential requests.
    /// </summary>
    public async Task RequestTrailersContentDetails()
    {
        try
        {
            var responseVideo = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-trailer-list?permalink=trailer"));
            if (responseVideo.IsSuccessStatusCode)
            {
                var resultLine = await responseVideo.Content.ReadAsStringAsync();

                LiveTvTabletView.CacheObject cacheObject = new LiveTvTabletView.CacheObject
                {
                    Content = resultLine,
                    Timestamp = DateTime.Now.ToString()
                };

                var trailerListCache = JsonConvert.SerializeObject(cacheObject);

                // The list-level entry is removed here and re-added only after the loop has
                // finished.
                if (Application.Current.Properties.ContainsKey("trailerListCache"))
                {
                    Application.Current.Properties.Remove("trailerListCache");
                }

                JObject results = JObject.Parse(resultLine);
                JContainer Contents = (JContainer)JsonConvert.DeserializeObject(resultLine);

                ContentPartnersTrailer.Clear();

                // The counter starts at 1 and advances on both success and failure, so each
                // numbered key matches the trailer's position in the response. For example, if the
                // third request fails, "trailerListCache3" is removed and the fourth trailer still
                // uses "trailerListCache4".
                int counter = 1;
                foreach (var item in results["data"])
                {
                    var VideoFeedResponse = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-video-details?content_uniq_id=" + item["muvi_uniq_id"].ToString() + "&stream_uniq_id=" + item["movie_stream_uniq_id"].ToString()));
                    if (VideoFeedResponse.IsSuccessStatusCode)
                    {
                        var VideoFeedResult = await VideoFeedResponse.Content.ReadAsStringAsync();

                        LiveTvTabletView.CacheObject cacheObject2 = new LiveTvTabletView.CacheObject
                        {
                            Content = VideoFeedResult,
                            Timestamp = DateTime.Now.ToString()
                        };

                        JObject results2 = JObject.Parse(VideoFeedResult);
                        JContainer Contents2 = (JContainer)JsonConvert.DeserializeObject(VideoFeedResult);

                        string genre = "";
                        // The first listed genre is used, or an empty string when there is none.
                        if (item["genre"].Count() > 0)
                        {
                            genre = item["genre"][0].ToString();
                        }

                        ContentPartnersTrailer.Add(new LiveTvTabletView.TrailersObject
                        {
                            ImageUrl = item["allposters"]["thumb"].ToString(),
                            VideoName = item["name"].ToString(),
                            VideoUrl = results2["videoUrl"].ToString(),
                            VideoDuration = item["video_duration"].ToString(),
                            Permalink = item["permalink"].ToString(),
                            FullVideoPermalink = item["custom_meta_data"]["full_video_permalink"].ToString(),
                            Genre = genre
                        });

                        if (Application.Current.Properties.ContainsKey("trailerListCache"+counter.ToString()))
                        {
                            Application.Current.Properties.Remove("trailerListCache" + counter.ToString());
                        }
                        Application.Current.Properties.Add("trailerListCache" + (counter++).ToString(), results2["videoUrl"].ToString());
                    }
                    else
                    {
                        // A failed details request drops that trailer from the list and removes
                        // any URL left under its position's key.
                        Application.Current.Properties.Remove("trailerListCache" + (counter++).ToString());
                    }
                }
                Application.Current.Properties.Add("trailerListCache", trailerListCache);

                TrailerList.ItemsSource = ContentPartnersTrailer;
                // Same four-per-row sizing as the partner list: 5 trailers give 2 rows and 520
                // units.
                double getMathGridHeight = (double)ContentPartnersTrailer.Count / 4;
                TrailerList.HeightRequest = Math.Ceiling(getMathGridHeight) * 260;

                BindingContext = this;
            }
        }
        catch (Exception e)
        {
            // Even on failure, the trailers gathered so far are bound and sized before the alert
            // is shown.
            TrailerList.ItemsSource = ContentPartnersTrailer;
            TrailerList.HeightRequest = Math.Ceiling((double)ContentPartnersTrailer.Count / 4) * 260;
            BindingContext = this;
            await Application.Current.MainPage.DisplayAlert("Oppss", "Connection Error", "OK");
        }
    }
}
