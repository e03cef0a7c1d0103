using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MileTro.Models;
using MileTro.ViewModels;
using MileTro.Views;
using FFImageLoading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace MileTro.Views.TabletView
{
    public partial class VODTabletView : ContentView
    {
#if ORIGINAL_DUPLICATE // VODTabletView.xaml.cs holds these properties (ImageUrl: VODTabletView.RefreshSharePopupAndPremium.cs)
        public ObservableCollection<NewVideoOnDemandObject> VODContentCollection { get; set; }

        public ObservableCollection<NewVideoOnDemandObject> VODPilipinasHDObjects { get; set; }
        public ObservableCollection<NewVideoOnDemandObject> VODIslandLivingObjects { get; set; }

        public bool IsLoading { get; set; }

        public string ImageUrl { get; set; }
#endif

        public async Task GetVODVideoList()
        {
            IsLoading = true;
           await Task.Delay(500);
            var loadCompletion = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                pullToRefresh.IsEnabled = false;
                LiveContent.IsEnabled = false;
                var cacheName = "VODCache";
                VODContentCollection.Clear();
                VODPilipinasHDObjects.Clear();
                VODIslandLivingObjects.Clear();
                if (Application.Current.Properties.ContainsKey(cacheName))
                {
                    try
                    {
                        // get value from cache
                        var cache = (JContainer) JsonConvert.DeserializeObject((string)Xamarin.Forms.Application.Current.Properties[cacheName]);
                        var cacheContent = (JContainer) JsonConvert.DeserializeObject((string)cache["Content"]);
                        var test22 = DateTime.Parse(cache["Timestamp"].ToString());
                        var test23 = DateTime.Now - test22;

                        if (test23.TotalHours > 2) // check if cache expired
                        {
                            IsLoading = true;
                            // refresh data
                            await RefreshVODData();
                            IsLoading = false;
                            return;
                        }

                        var vodCount = 0;
                        foreach (var item in cacheContent["data"])
                        {
                            var date = "2018-10-30";

                            if (string.IsNullOrEmpty(item["release_date"].ToString()))
                                date = DateTime.Now.ToString("yyyy-MM-dd");
                            else
                                date = item["release_date"].ToString();

                            var releaseTime =
                                DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture);

                            var viewCount = item["viewStatus"]["viewcount"].ToString() == ""
                                ? 0
                                : int.Parse(item["viewStatus"]["viewcount"].ToString());

                            var isPpv = item["is_ppv"].ToString() == "0" ? false : true;

                            VODContentCollection.Add(new NewVideoOnDemandObject
                            {
                                ImageUrl = item["allposters"]["thumb"].ToString(),
                                Permalink = item["permalink"].ToString(),
                                VideoTitle = item["name"].ToString(),
                                DateUpload = releaseTime,
                                ViewCount = viewCount,
                                BorderColor = Color.Transparent,
                                IsPpv = isPpv,
                                MuviID = item["movie_id"].ToString(),
                                Genre = item["genre"][0].ToString(),
                                VODGATrackingID = string.IsNullOrEmpty(item["story"]["ga"].ToString(
                                    ))
                                    ? ""
                                    : item["story"]["ga"].ToString()
                            });

                            vodCount++;
                        }

                        var filterGenrePHD = VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd"));

                        VODPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>(filterGenrePHD);

                        var filterGenreLP = VODContentCollection.Where(VOD =>
                            VOD.Genre.Contains("Cp-island-living"));

                        VODIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>(filterGenreLP);

                        var vod14 = VODPilipinasHDObjects
                            .OrderByDescending(i => i.DateUpload)
                            .Take(7);

                        var vod15 = VODIslandLivingObjects
                            .OrderByDescending(i => i.DateUpload)
                            .Take(7);
                        var VODLatestCollection =
                            new ObservableCollection<NewVideoOnDemandObject>((vod14.Union(vod15)).OrderByDescending(
                                i => i.DateUpload));


                        VODLatestRow.ItemsSource = VODLatestCollection;

                        var vod16 = VODPilipinasHDObjects
                            .OrderByDescending(i => i.ViewCount)
                            .Take(10);

                        var vod17 = VODIslandLivingObjects
                            .OrderByDescending(i => i.ViewCount)
                            .Take(10);

                        var VODMostWatchedCollection = new ObservableCollection<NewVideoOnDemandObject>(
                            (vod16.Union(vod17).OrderByDescending(i => i.ViewCount)));


                        VODMostWatchedRow.ItemsSource = VODMostWatchedCollection;

                        var vod18 = VODPilipinasHDObjects
                            .OrderBy(i => i.ViewCount)
                            .Take(10);

                        var vod19 = VODIslandLivingObjects
                            .OrderBy(i => i.ViewCount)
                            .Take(10);

                        var VODRecommendedCollection = new ObservableCollection<NewVideoOnDemandObject>(
                            (vod18.Union(vod19).OrderBy(i => i.ViewCount)));

                        VODRecommendedRow.ItemsSource = VODRecommendedCollection;

                        VODPilipinasHDObjects.Shuffle();
                        VODIslandLivingObjects.Shuffle();

                        VODPilipinasHDRow.ItemsSource = VODPilipinasHDObjects;
                        VODIslandLivingRow.ItemsSource = VODIslandLivingObjects;

                        BindingContext = this;
                    }
                    catch (Exception ex)
                    {
                        // Facing formatting issues sometimes, force to refresh data
                        await RefreshVODData();
                    }
                    finally
                    {
                        pullToRefresh.IsEnabled = true;
                        LiveContent.IsEnabled = true;
                        loadCompletion.TrySetResult(true);
                    }
                }
                else
                {
                    try
                    {
                        // get from api
                        var content = await App.hTTPClient.GetAsync(new Uri(App.apiLink +
                                                                            "/content/get-content-list?permalink=movie"));

                        if (content.IsSuccessStatusCode)
                        {
                            var res = await content.Content.ReadAsStringAsync();

                            var strHome = new ViewLiveTv.CacheObject
                            {
                                Content = res,
                                Timestamp = DateTime.Now.ToString()
                            };

                            var strHomeSer = JsonConvert.SerializeObject(strHome);

                            if (Application.Current.Properties.ContainsKey(cacheName))
                                Application.Current.Properties.Remove(cacheName);
                            Application.Current.Properties.Add(cacheName, strHomeSer);

                            var test1 = JObject.Parse(strHome.Content);
                            var getObj = (JContainer) JsonConvert.DeserializeObject(strHome.Content);

                            foreach (var item in test1["data"])
                            {
                                if (item["genre"][0].ToString() == "Content-partner")
                                    continue;

                                var date = "2018-10-30";

                                if (string.IsNullOrEmpty(item["release_date"].ToString()))
                                    date = DateTime.Now.ToString("yyyy-MM-dd");
                                else
                                    date = item["release_date"].ToString();

                                var releaseTime = DateTime.ParseExact(date, "yyyy-MM-dd",
                                    CultureInfo.InvariantCulture);

                                var viewCount = item["viewStatus"]["viewcount"].ToString() == ""
                                    ? 0
                                    : int.Parse(item["viewStatus"]["viewcount"].ToString());

                                var isPpv = item["is_ppv"].ToString() == "0" ? false : true;

                                VODContentCollection.Add(new NewVideoOnDemandObject
                                {
                                    ImageUrl = item["allposters"]["thumb"].ToString(),
                                    Permalink = item["permalink"].ToString(),
                                    VideoTitle = item["name"].ToString(),
                                    DateUpload = releaseTime,
                                    ViewCount = viewCount,
                                    BorderColor = Color.Transparent,
                                    IsPpv = Convert.ToInt32(item["is_ppv"]) != 0 ? true : false,
                                    MuviID = item["movie_id"].ToString(),
                                    Genre = item["genre"][0].ToString(),
                                    VODGATrackingID = string.IsNullOrEmpty(item["story"]["ga"].ToString(
                                        ))
                                        ? ""
                                        : item["story"]["ga"].ToString()
                                });
                            }

                            // Display only PH Shows
                            var filterGenrePHD = VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd"));

                            VODPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>(filterGenrePHD);
                           
                            // Display only Island Living Shows
                            var filterGenreLP = VODContentCollection.Where(VOD =>
                                VOD.Genre.Contains("Cp-island-living"));
                            
                            VODIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>(filterGenreLP);

                            var vod4 = VODPilipinasHDObjects
                                .OrderByDescending(i => i.DateUpload)
                                .Take(7);

                            var vod5 = VODIslandLivingObjects
                                .OrderByDescending(i => i.DateUpload)
                                .Take(7);

                            var VODLatestCollection = new ObservableCollection<NewVideoOnDemandObject>(
                                (vod4.Union(vod5).OrderByDescending(i => i.DateUpload)));

                            VODLatestRow.ItemsSource = VODLatestCollection;

                            var vod6 = VODPilipinasHDObjects
                                .OrderByDescending(i => i.ViewCount)
                                .Take(10);

                            var vod7 = VODIslandLivingObjects
                                .OrderByDescending(i => i.ViewCount)
                                .Take(10);

                            var VODMostWatchedCollection = new ObservableCollection<NewVideoOnDemandObject>(
                                (vod6.Union(vod7).OrderByDescending(i => i.ViewCount)));

                            VODMostWatchedRow.ItemsSource = VODMostWatchedCollection;

                            var vod8 = VODPilipinasHDObjects
                                .OrderBy(i => i.ViewCount)
                                .Take(10);

                            var vod9 = VODIslandLivingObjects
                                .OrderBy(i => i.ViewCount)
                                .Take(10);

                            var VODRecommendedCollection = new ObservableCollection<NewVideoOnDemandObject>(
                                (vod8.Union(vod9).OrderBy(i => i.ViewCount)));

                            VODRecommendedRow.ItemsSource = VODRecommendedCollection;


                            VODPilipinasHDObjects.Shuffle();
                            VODIslandLivingObjects.Shuffle();

                            VODPilipinasHDRow.ItemsSource = VODPilipinasHDObjects;
                            VODIslandLivingRow.ItemsSource = VODIslandLivingObjects;



                            BindingContext = this;
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    finally
                    {
                        pullToRefresh.IsEnabled = true;
                        LiveContent.IsEnabled = true;
                        loadCompletion.TrySetResult(true);
                    }
                }
            });
            await loadCompletion.Task;
            IsLoading = false;
        }
    }
}
