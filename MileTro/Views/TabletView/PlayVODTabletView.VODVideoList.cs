/*
 * Fills the tablet video-on-demand screen's five list rows (latest, most watched, recommended and
 * the two channel rows) from a catalogue that is cached in Application.Current.Properties under
 * "VODCache" or fetched from the API. GetVODVideoList reads the cache when it is two hours old or
 * less and otherwise calls RefreshVODData; if the key is missing it downloads the list, stores it
 * with a timestamp and builds the rows itself. The shared fields VODContentCollection,
 * VODPilipinasHDObjects and VODIslandLivingObjects are cleared and rebuilt on each call, and every
 * row is then given a selected item matching the permalink passed in.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using MileTro.Services;
using System.Net.Http;
using MileTro.Controls;
using System.Timers;
using System.Collections.ObjectModel;
using MileTro.Models;
using FormsControls.Base;
using System.Linq;
using Plugin.InAppBilling;
using System.Collections.Generic;
using System.Globalization;

namespace MileTro.Views.TabletView
{
    public partial class PlayVODTabletView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Loads the catalogue and binds every row; permalink is the video whose tile should show
        /// as selected in each row.
        /// </summary>
        public async Task GetVODVideoList(string permalink)
        {
            // The whole body runs on the UI thread, because it clears and replaces collections
            // that list views are bound to and assigns ItemsSource, SelectedItem and
            // BindingContext.
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                // The cached value is JSON with a Content string holding the raw API response and
                // a Timestamp string, the same shape the download branch writes.
                string cacheName = "VODCache";

                // Cleared before either branch runs, so items from an earlier call are not added a
                // second time to VODContentCollection.
                VODContentCollection.Clear();
                VODPilipinasHDObjects.Clear();
                VODIslandLivingObjects.Clear();

                //Check for cache
                //If available load content from cache
                //If response is more than 2 hours load from internet
                //Else load from internet and save it in cache
                if (Application.Current.Properties.ContainsKey(cacheName))
                {
                    try
                    {
                        // Any failure while parsing the cache, the timestamp or an item falls
                        // through to the catch below, which reloads through RefreshVODData.
                        JObject cachedVOD = JObject.Parse(Application.Current.Properties[cacheName].ToString());
                        var cachedBanners = (JContainer)JsonConvert.DeserializeObject(cachedVOD["Content"].ToString());
                        var timestamp = DateTime.Parse(cachedVOD["Timestamp"].ToString());
                        var diff = (DateTime.Now - timestamp);

                        // Strictly more than two hours forces a refresh: a cache written 2.5 hours
                        // ago is reloaded, one written exactly 2 hours ago is still used.
                        if (diff.TotalHours > 2)
                        {
                            await RefreshVODData();
                        }
                        else
                        {
                            //Poppulate VOD objects
                            int itemAmt = 0;
                            // Every entry in the cached "data" array is turned into a tile; this
                            // branch does not filter on genre.
                            foreach (var item in cachedBanners["data"])
                            {
                                string date = "2018-10-30";
                                // An empty release date falls back to today's date, so such items
                                // sort as the newest in the Latest row.
                                if (string.IsNullOrEmpty(item["release_date"].ToString()))
                                {
                                    date = DateTime.Now.ToString("yyyy-MM-dd");
                                }
                                else
                                {
                                    date = item["release_date"].ToString();
                                }

                                // The date must be exactly year-month-day, for example
                                // "2020-05-03"; any other form throws and sends this branch to the
                                // refresh in the catch.
                                DateTime parsedDate = DateTime.ParseExact(date, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

                                // An empty view count becomes 0; any other text must parse as an
                                // int or the exception sends the whole load to RefreshVODData.
                                var viewCount = item["viewStatus"]["viewcount"].ToString() == "" ? 0 : int.Parse(item["viewStatus"]["viewcount"].ToString());

                                // Only the exact text "0" means not pay-per-view; every other
                                // value, including an empty string, counts as pay-per-view.
                                var isPPV = item["is_ppv"].ToString() == "0" ? false : true;


                                // Genre keeps only the first entry of the item's genre array, and
                                // that single string decides which channel row the item joins
                                // below.
                                VODContentCollection.Add(new NewVideoOnDemandObject()
                                {
                                    ImageUrl = item["allposters"]["thumb"].ToString(),
                                    Permalink = item["permalink"].ToString(),
                                    VideoTitle = item["name"].ToString(),
                                    DateUpload = parsedDate,
                                    ViewCount = viewCount,
                                    BorderColor = Color.Transparent,
                                    IsPpv = isPPV,
                                    MuviID = item["movie_id"].ToString(),
                                    Genre = item["genre"][0].ToString(),
                                    VODGATrackingID = String.IsNullOrEmpty(item["story"]["ga"].ToString()) ? "" : item["story"]["ga"].ToString()
                                });

                                itemAmt++;
                            }

                            // Channel membership is a substring test on the first genre, so an
                            // item whose genre contains neither marker appears in no row at all.
                            VODPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd")));
                            VODIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living")));

                            // The Latest row takes up to 7 newest items from each channel; with 12
                            // Pilipinas HD and 5 Island Living items it gets 7 + 5 = 12 tiles.
                            ObservableCollection<NewVideoOnDemandObject> HDLatest = new ObservableCollection<NewVideoOnDemandObject>(VODPilipinasHDObjects
                                        .OrderByDescending(i => i.DateUpload).Take<NewVideoOnDemandObject>(7));
                            ObservableCollection<NewVideoOnDemandObject> ILLatest = new ObservableCollection<NewVideoOnDemandObject>(VODIslandLivingObjects
                                        .OrderByDescending(i => i.DateUpload).Take<NewVideoOnDemandObject>(7));

                            // Union drops an item repeated in both channel lists, and the combined
                            // list is sorted newest first again across both channels.
                            VODLatest = new ObservableCollection<NewVideoOnDemandObject>((HDLatest.Union(ILLatest)).OrderByDescending(i => i.DateUpload));
                            VODLatestRow.ItemsSource = VODLatest;

                            // Most Watched takes up to 10 highest view counts per channel, so the
                            // row holds at most 20 tiles, ordered by view count descending.
                            ObservableCollection<NewVideoOnDemandObject> HDMostWatched = new ObservableCollection<NewVideoOnDemandObject>(VODPilipinasHDObjects
                                        .OrderByDescending(i => i.ViewCount).Take<NewVideoOnDemandObject>(10));
                            ObservableCollection<NewVideoOnDemandObject> ILMostWatched = new ObservableCollection<NewVideoOnDemandObject>(VODIslandLivingObjects
                                        .OrderByDescending(i => i.ViewCount).Take<NewVideoOnDemandObject>(10));

                            VODMostWatched = new ObservableCollection<NewVideoOnDemandObject>((HDMostWatched.Union(ILMostWatched)).OrderByDescending(i => i.ViewCount));
                            VODMostWatchedRow.ItemsSource = VODMostWatched;

                            // Recommended uses the opposite ordering, taking up to 10 least-viewed
                            // items per channel and listing them from lowest count upward.
                            ObservableCollection<NewVideoOnDemandObject> HDRecommended = new ObservableCollection<NewVideoOnDemandObject>(VODPilipinasHDObjects
                                        .OrderBy(i => i.ViewCount).Take<NewVideoOnDemandObject>(10));
                            ObservableCollection<NewVideoOnDemandObject> ILRecommended = new ObservableCollection<NewVideoOnDemandObject>(VODIslandLivingObjects
                                        .OrderBy(i => i.ViewCount).Take<NewVideoOnDemandObject>(10));

                            VODRecommended = new ObservableCollection<NewVideoOnDemandObject>((HDRecommended.Union(ILRecommended)).OrderBy(i => i.ViewCount));
                            VODRecommendedRow.ItemsSource = VODRecommended;

                            //Shuffle the VODPilipinasHDObjects and VODIslandLivingObjects
                            VODPilipinasHDObjects.Shuffle();
                            // Both channel collections are shuffled only after the Latest, Most
                            // Watched and Recommended rows have been built from them, so those
                            // rows keep their sorted order.
                            VODIslandLivingObjects.Shuffle();

                            // The channel rows are bound to the shuffled collections themselves,
                            // which resetVideoUrl later searches by permalink.
                            VODPilipinasHDRow.ItemsSource = VODPilipinasHDObjects;
                            VODIslandLivingRow.ItemsSource = VODIslandLivingObjects;

                            //Set the selected item based on permalink
                            VODLatestRow.SelectedItem = VODLatest.Where(p => p.Permalink == permalink).FirstOrDefault();
                            // FirstOrDefault yields null when the permalink is absent from a row,
                            // which leaves that row with nothing selected.
                            VODMostWatchedRow.SelectedItem = VODMostWatched.Where(p => p.Permalink == permalink).FirstOrDefault();
                            VODRecommendedRow.SelectedItem = VODRecommended.Where(p => p.Permalink == permalink).FirstOrDefault();
                            VODPilipinasHDRow.SelectedItem = VODPilipinasHDObjects.Where(p => p.Permalink == permalink).FirstOrDefault();
                            VODIslandLivingRow.SelectedItem = VODIslandLivingObjects.Where(p => p.Permalink == permalink).FirstOrDefault();

                            // Set only after all rows are filled, so bindings on this page are
                            // evaluated against the finished lists.
                            BindingContext = this;
                        }
                    }
                    catch (Exception ex)
                    {
                        //Cache is somewhow corruupted
                        //Load from internet
                        await RefreshVODData();
                    }

                }
                else
                {
                    //No cache available
                    //Refesh
                    try
                    {
                        // Requests the movie content list; a non-success status leaves every row
                        // empty and stores nothing in the cache.
                        var response = await App.hTTPClient.GetAsync(new Uri($"{App.apiLink}/content/get-content-list?permalink=movie"));
                        if (response.IsSuccessStatusCode)
                        {
                            var VODData = await response.Content.ReadAsStringAsync();

                            // The raw response is stored unparsed with the current local time,
                            // which the cache branch reads back with DateTime.Parse to work out
                            // its age.
                            ViewLiveTv.CacheObject newCache = new ViewLiveTv.CacheObject()
                            {
                                Content = VODData,
                                Timestamp = DateTime.Now.ToString()
                            };

                            string newCacheJson = JsonConvert.SerializeObject(newCache);

                            // Properties is a dictionary whose Add throws on an existing key, so
                            // any old entry is removed first.
                            if (Application.Current.Properties.ContainsKey(cacheName))
                            {
                                Application.Current.Properties.Remove(cacheName);
                            }

                            // The cache is written before the items are parsed, so a response that
                            // later fails to parse is still cached and will be read by the cache
                            // branch on the next call.
                            Application.Current.Properties.Add(cacheName, newCacheJson);

                            // Items are read from the stored copy of the response, so this branch
                            // and the cache branch work on the same text.
                            JObject VODObject = JObject.Parse(newCache.Content);
                            var VODObjects = JsonConvert.DeserializeObject(newCache.Content);

                            foreach (var item in VODObject["data"])
                            {
                                // Items whose first genre is exactly "Content-partner" are skipped
                                // here and never reach any row.
                                if (item["genre"][0].ToString() != "Content-partner")
                                {
                                    string date = "2018-10-30";
                                    if (string.IsNullOrEmpty(item["release_date"].ToString()))
                                    {
                                        date = DateTime.Now.ToString("yyyy-MM-dd");
                                    }
                                    else
                                    {
                                        date = item["release_date"].ToString();
                                    }

                                    DateTime parsedDate = DateTime.ParseExact(date, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

                                    var viewCount = item["viewStatus"]["viewcount"].ToString() == "" ? 0 : int.Parse(item["viewStatus"]["viewcount"].ToString());

                                    var isPPV = item["is_ppv"].ToString() == "0" ? false : true;


                                    // Here IsPpv is derived by converting the token to an int, so
                                    // a value that is not numeric throws and is swallowed by the
                                    // empty catch, leaving the rows as they stand.
                                    VODContentCollection.Add(new NewVideoOnDemandObject()
                                    {
                                        ImageUrl = item["allposters"]["thumb"].ToString(),
                                        Permalink = item["permalink"].ToString(),
                                        VideoTitle = item["name"].ToString(),
                                        DateUpload = parsedDate,
                                        ViewCount = viewCount,
                                        BorderColor = Color.Transparent,
                                        IsPpv = Convert.ToInt32(item["is_ppv"]) == 0 ? false : true,
                                        MuviID = item["movie_id"].ToString(),
                                        Genre = item["genre"][0].ToString(),
                                        VODGATrackingID = String.IsNullOrEmpty(item["story"]["ga"].ToString()) ? "" : item["story"]["ga"].ToString(),
                                    });
                                }
                            }

                            // From this point the rows are built with the same rules as the cache
                            // branch: 7 newest, 10 most viewed and 10 least viewed per channel.
                            VODPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd")));
                            VODIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living")));

                            ObservableCollection<NewVideoOnDemandObject> HDLatest = new ObservableCollection<NewVideoOnDemandObject>(VODPilipinasHDObjects
                                        .OrderByDescending(i => i.DateUpload).Take<NewVideoOnDemandObject>(7));
                            ObservableCollection<NewVideoOnDemandObject> ILLatest = new ObservableCollection<NewVideoOnDemandObject>(VODIslandLivingObjects
                                        .OrderByDescending(i => i.DateUpload).Take<NewVideoOnDemandObject>(7));

                            // The Latest, Most Watched and Recommended lists of this branch are
                            // locals bound straight to their rows.
                            ObservableCollection<NewVideoOnDemandObject> LatestVOD = new ObservableCollection<NewVideoOnDemandObject>((HDLatest.Union(ILLatest)).OrderByDescending(i => i.DateUpload));
                            VODLatestRow.ItemsSource = LatestVOD;

                            ObservableCollection<NewVideoOnDemandObject> HDMostWatched = new ObservableCollection<NewVideoOnDemandObject>(VODPilipinasHDObjects
                                        .OrderByDescending(i => i.ViewCount).Take<NewVideoOnDemandObject>(10));

                            ObservableCollection<NewVideoOnDemandObject> ILMostWatched = new ObservableCollection<NewVideoOnDemandObject>(VODIslandLivingObjects
                                        .OrderByDescending(i => i.ViewCount).Take<NewVideoOnDemandObject>(10));

                            ObservableCollection<NewVideoOnDemandObject> MostWatchedVOD = new ObservableCollection<NewVideoOnDemandObject>((HDMostWatched.Union(ILMostWatched)).OrderByDescending(i => i.ViewCount));
                            VODMostWatchedRow.ItemsSource = MostWatchedVOD;

                            ObservableCollection<NewVideoOnDemandObject> HDRecommended = new ObservableCollection<NewVideoOnDemandObject>(VODPilipinasHDObjects
                                        .OrderBy(i => i.ViewCount).Take<NewVideoOnDemandObject>(10));

                            ObservableCollection<NewVideoOnDemandObject> ILRecommended = new ObservableCollection<NewVideoOnDemandObject>(VODIslandLivingObjects
                                        .OrderBy(i => i.ViewCount).Take<NewVideoOnDemandObject>(10));

                            ObservableCollection<NewVideoOnDemandObject> RecommendedVOD = new ObservableCollection<NewVideoOnDemandObject>((HDRecommended.Union(ILRecommended)).OrderBy(i => i.ViewCount));
                            VODRecommendedRow.ItemsSource = RecommendedVOD;

                            // Shuffling again happens after the sorted rows are taken, so only the
                            // two channel rows come out in random order.
                            VODPilipinasHDObjects.Shuffle();
                            VODIslandLivingObjects.Shuffle();

                            VODPilipinasHDRow.ItemsSource = VODPilipinasHDObjects;
                            VODIslandLivingRow.ItemsSource = VODIslandLivingObjects;

                            //Set the selected item based on permalink
                            VODLatestRow.SelectedItem = LatestVOD.Where(p => p.Permalink == permalink).FirstOrDefault();
                            VODMostWatchedRow.SelectedItem = MostWatchedVOD.Where(p => p.Permalink == permalink).FirstOrDefault();
                            VODRecommendedRow.SelectedItem = RecommendedVOD.Where(p => p.Permalink == permalink).FirstOrDefault();
                            VODPilipinasHDRow.SelectedItem = VODPilipinasHDObjects.Where(p => p.Permalink == permalink).FirstOrDefault();
                            VODIslandLivingRow.SelectedItem = VODIslandLivingObjects.Where(p => p.Permalink == permalink).FirstOrDefault();

                            // Any exception in this branch is caught below and ignored, so a
                            // failed download or parse leaves the page with whatever rows were
                            // bound before it.
                            BindingContext = this;
                        }
                    }
                    catch (Exception ex)
                    {
                    }

                }
            });
        }
    }
}
