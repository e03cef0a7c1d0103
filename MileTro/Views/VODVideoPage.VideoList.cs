using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Essentials;
using MileTro.Controls;
using MileTro.Models;
using MileTro.Services;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FormsControls.Base;

namespace MileTro.Views
{
    public partial class VODVideoPage : ContentPage, System.ComponentModel.INotifyPropertyChanged, FormsControls.Base.IAnimationPage
    {
        public async Task GetVODVideoList(string Permalink)
        {
            await Task.Delay(1);
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    loadingIcon.IsVisible = true;
                    IsBusy.IsVisible = true;
                    IsBusy.IsRunning = true;
                    string cacheName = "VODCache";
                    if (Application.Current.Properties.ContainsKey(cacheName) && (DateTime.Now - DateTime.Parse(((JContainer)JsonConvert.DeserializeObject((string)Application.Current.Properties[cacheName]))["Timestamp"].ToString())).TotalHours <= 2)
                    {
                        try
                        {
                            var cacheObject = (JContainer)JsonConvert.DeserializeObject((string)Application.Current.Properties[cacheName]);
                            var responseContent = (JContainer)JsonConvert.DeserializeObject((string)cacheObject["Content"]);
                            DateTime timestamp = DateTime.Parse(cacheObject["Timestamp"].ToString());
                            TimeSpan difference = DateTime.Now - timestamp;
                            foreach (var movie in responseContent["data"])
                            {
                                var DateUpload = "2018-10-30";
                                if (string.IsNullOrEmpty(movie["release_date"].ToString()))
                                {
                                    DateUpload = DateTime.Now.ToString("yyyy-MM-dd");
                                }
                                else
                                {
                                    DateUpload = movie["release_date"].ToString();
                                }
                                DateTime fdate = DateTime.ParseExact(
                                  DateUpload,
                                  "yyyy-MM-dd",
                                  CultureInfo.InvariantCulture);
                                int ViewCount = movie["viewStatus"]["viewcount"].ToString() == "" ? 0 : int.Parse(movie["viewStatus"]["viewcount"].ToString());
                                bool isppv = (movie["is_ppv"].ToString() == "0" ? false : true);
                                VODContentCollection.Add(new Models.NewVideoOnDemandObject
                                {
                                    ImageUrl = movie["allposters"]["thumb"].ToString(),
                                    Permalink = movie["permalink"].ToString(),
                                    VideoTitle = movie["name"].ToString(),
                                    DateUpload = fdate,
                                    ViewCount = ViewCount,
                                    BorderColor = Color.Transparent,
                                    IsPpv = isppv,
                                    MuviID = movie["movie_id"].ToString(),
                                    Genre = movie["genre"][0].ToString(),
                                    VODGATrackingID = string.IsNullOrEmpty(movie["story"]["ga"].ToString()) ? "" : movie["story"]["ga"].ToString(),
                                    Name = movie["name"].ToString(),
                                    Description = movie["story"]["desc"].ToString(),
                                    Director = movie["custom_meta_data"]["director1"].ToString(),
                                    Cast = movie["custom_meta_data"]["cast1"].ToString(),
                                    EpisodeGenre = movie["custom_meta_data"]["episode_genre"].ToString(),
                                    MuviUniqueID = movie["muvi_uniq_id"].ToString(),
                                    MovieStreamUniqueID = movie["movie_stream_uniq_id"].ToString()
                                });

                                if (movie["permalink"].ToString() == Permalink)
                                {
                                    this.SelectedContent.Clear();

                                    this.SelectedContent.Add(new Models.NewVideoOnDemandObject
                                    {
                                        ImageUrl = movie["allposters"]["thumb"].ToString(),
                                        Permalink = movie["permalink"].ToString(),
                                        VideoTitle = movie["name"].ToString(),
                                        DateUpload = fdate,
                                        ViewCount = ViewCount,
                                        BorderColor = Color.Transparent,
                                        IsPpv = isppv,
                                        MuviID = movie["movie_id"].ToString(),
                                        Genre = movie["genre"][0].ToString(),
                                        VODGATrackingID = string.IsNullOrEmpty(movie["story"]["ga"].ToString()) ? "" : movie["story"]["ga"].ToString(),
                                        Name = movie["name"].ToString(),
                                        Description = movie["story"]["desc"].ToString(),
                                        Director = movie["custom_meta_data"]["director1"].ToString(),
                                        Cast = movie["custom_meta_data"]["cast1"].ToString(),
                                        EpisodeGenre = movie["custom_meta_data"]["episode_genre"].ToString(),
                                        MuviUniqueID = movie["muvi_uniq_id"].ToString(),
                                        MovieStreamUniqueID = movie["movie_stream_uniq_id"].ToString()
                                    });
                                }
                            }
                            BindingContext = this;
                        }
                        catch (Exception ex)
                        {
#if DEBUG
                            Debug.WriteLine("GetVODVideoList " + ex.Message);
#endif
                        }
                    }
                    else
                    {
                        try
                        {
                            var WebResponse = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=movie"));
                            if (WebResponse.IsSuccessStatusCode)
                            {
                                string content = await WebResponse.Content.ReadAsStringAsync();
                                var cacheObject = new ViewLiveTv.CacheObject()
                                {
                                    Content = content,
                                    Timestamp = DateTime.Now.ToString()
                                };
                                var cacheObject_ = JsonConvert.SerializeObject(cacheObject);
                                Application.Current.Properties[cacheName] = cacheObject_;


                                var jObj = JObject.Parse(cacheObject.Content);
                                var cacheObject2 = (JContainer)JsonConvert.DeserializeObject(cacheObject.Content);
                                var responseContent = (JContainer)JsonConvert.DeserializeObject(content);
                                foreach (var movie in jObj["data"])
                                {
                                    if (movie["genre"][0].ToString() != "Content-partner")
                                    {
                                        var DateUpload = "2018-10-30";
                                        if (string.IsNullOrEmpty(movie["release_date"].ToString()))
                                        {
                                            DateUpload = DateTime.Now.ToString("yyyy-MM-dd");
                                        }
                                        else
                                        {
                                            DateUpload = movie["release_date"].ToString();
                                        }
                                        DateTime fdate = DateTime.ParseExact(
                                          DateUpload,
                                          "yyyy-MM-dd",
                                          CultureInfo.InvariantCulture);
                                        int ViewCount = movie["viewStatus"]["viewcount"].ToString() == "" ? 0 : int.Parse(movie["viewStatus"]["viewcount"].ToString());
                                        bool isppv = (movie["is_ppv"].ToString() == "0" ? false : true);
                                        VODContentCollection.Add(new Models.NewVideoOnDemandObject
                                        {
                                            ImageUrl = movie["allposters"]["thumb"].ToString(),
                                            Permalink = movie["permalink"].ToString(),
                                            VideoTitle = movie["name"].ToString(),
                                            DateUpload = fdate,
                                            ViewCount = ViewCount,
                                            BorderColor = Color.Transparent,
                                            IsPpv = isppv,
                                            MuviID = movie["movie_id"].ToString(),
                                            Genre = movie["genre"][0].ToString(),
                                            VODGATrackingID = string.IsNullOrEmpty(movie["story"]["ga"].ToString()) ? "" : movie["story"]["ga"].ToString(),
                                            Name = movie["name"].ToString(),
                                            Description = movie["story"]["desc"].ToString(),
                                            Director = movie["custom_meta_data"]["director1"].ToString(),
                                            Cast = movie["custom_meta_data"]["cast1"].ToString(),
                                            EpisodeGenre = movie["custom_meta_data"]["episode_genre"].ToString(),
                                            MuviUniqueID = movie["muvi_uniq_id"].ToString(),
                                            MovieStreamUniqueID = movie["movie_stream_uniq_id"].ToString()
                                        });

                                        if (movie["permalink"].ToString() == Permalink)
                                        {
                                            this.SelectedContent.Clear();

                                            this.SelectedContent.Add(new Models.NewVideoOnDemandObject
                                            {
                                                ImageUrl = movie["allposters"]["thumb"].ToString(),
                                                Permalink = movie["permalink"].ToString(),
                                                VideoTitle = movie["name"].ToString(),
                                                DateUpload = fdate,
                                                ViewCount = ViewCount,
                                                BorderColor = Color.Transparent,
                                                IsPpv = isppv,
                                                MuviID = movie["movie_id"].ToString(),
                                                Genre = movie["genre"][0].ToString(),
                                                VODGATrackingID = string.IsNullOrEmpty(movie["story"]["ga"].ToString()) ? "" : movie["story"]["ga"].ToString(),
                                                Name = movie["name"].ToString(),
                                                Description = movie["story"]["desc"].ToString(),
                                                Director = movie["custom_meta_data"]["director1"].ToString(),
                                                Cast = movie["custom_meta_data"]["cast1"].ToString(),
                                                EpisodeGenre = movie["custom_meta_data"]["episode_genre"].ToString(),
                                                MuviUniqueID = movie["muvi_uniq_id"].ToString(),
                                                MovieStreamUniqueID = movie["movie_stream_uniq_id"].ToString()
                                            });
                                        }
                                    }
                                }
                                BindingContext = this;
                            }
                        }
                        catch (Exception ex)
                        {
#if DEBUG
                            Debug.WriteLine("GetVODVideoList " + ex.Message);
#endif
                        }
                    }
                }
                catch (Exception ex)
                {
#if DEBUG
                    Debug.WriteLine("GetVODVideoList " + ex.Message);
#endif
                }
                finally
                {
                    loadingIcon.IsVisible = false;
                    IsBusy.IsRunning = false;
                    IsBusy.IsVisible = false;
                    VODPilipinasHDLatest = new ObservableCollection<Models.NewVideoOnDemandObject>(
                    from i in VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd")).OrderByDescending(i => i.DateUpload).Take(7) select i);
                    VODIslandLivingLatest = new ObservableCollection<Models.NewVideoOnDemandObject>(
                    from i in VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living")).OrderByDescending(i => i.DateUpload).Take(7) select i);
                    VODLatest = new ObservableCollection<Models.NewVideoOnDemandObject>(VODPilipinasHDLatest.Union(VODIslandLivingLatest).OrderByDescending(i => i.DateUpload));

                    VODPilipinasHDMostWatched = new ObservableCollection<Models.NewVideoOnDemandObject>(
                    from i in VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd")).OrderByDescending(i => i.ViewCount).Take(10) select i);
                    VODIslandLivingMostWatched = new ObservableCollection<Models.NewVideoOnDemandObject>(
                    from i in VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living")).OrderByDescending(i => i.ViewCount).Take(10) select i);
                    VODMostWatched = new ObservableCollection<Models.NewVideoOnDemandObject>(VODPilipinasHDMostWatched.Union(VODIslandLivingMostWatched).OrderByDescending(i => i.ViewCount));

                    VODPilipinasHDRecommended = new ObservableCollection<Models.NewVideoOnDemandObject>(
                    from i in VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd")).OrderBy(i => i.ViewCount).Take(10) select i);
                    VODIslandLivingRecommended = new ObservableCollection<Models.NewVideoOnDemandObject>(
                    from i in VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living")).OrderBy(i => i.ViewCount).Take(10) select i);
                    VODRecommended = new ObservableCollection<Models.NewVideoOnDemandObject>(VODPilipinasHDRecommended.Union(VODIslandLivingRecommended).OrderBy(i => i.ViewCount));

                    VODPilipinasHDObjects = new ObservableCollection<Models.NewVideoOnDemandObject>(
                    from i in VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd")) select i);
                    VODIslandLivingObjects = new ObservableCollection<Models.NewVideoOnDemandObject>(
                    from i in VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living")) select i);
                    VODPilipinasHDObjects.Shuffle();
                    VODIslandLivingObjects.Shuffle();

                    VODPilipinasHDListView.ItemsSource = VODPilipinasHDObjects;
                    VODIslandLivingListView.ItemsSource = VODIslandLivingObjects;
                    VODLatestListView.SelectedItem = VODLatest.Where(p => p.Permalink == Permalink).FirstOrDefault();
                    VODMostWatchedListView.SelectedItem = VODMostWatched.Where(p => p.Permalink == Permalink).FirstOrDefault();
                    VODRecommendedListView.SelectedItem = VODRecommended.Where(p => p.Permalink == Permalink).FirstOrDefault();
                    VODPilipinasHDListView.SelectedItem = VODPilipinasHDObjects.Where(p => p.Permalink == Permalink).FirstOrDefault();
                    VODIslandLivingListView.SelectedItem = VODIslandLivingObjects.Where(p => p.Permalink == Permalink).FirstOrDefault();
                }
            });
        }

        public static FormattedString FormatedNavTitle
        {
            get
            {
                var formattedNavTitle = new FormattedString
                {
                    Spans =
                    {
                        new Span
                        {
                            Text = "VIDEO ON DEMAND",
                            TextColor = Color.White
                        },
                        new Span
                        {
                            Text = "",
                            TextColor = Color.FromHex("#ff4040")
                        }
                    }
                };
                return formattedNavTitle;
            }
            set
            {

            }
        }

        private async Task GetSelectedVideoDetails(string permalink)
        {
            try
            {
                ISPPV = SelectedContent[0].IsPpv;
                VODGATrackingID = string.IsNullOrEmpty(SelectedContent[0].VODGATrackingID) ? "" : SelectedContent[0].VODGATrackingID;

                SelectedVideoTitle.Text = SelectedContent[0].Name;
                videoName = SelectedContent[0].Name;
                ContentTitle.Text = SelectedContent[0].Name;
                DescriptionText = SelectedContent[0].Description == "" ? "No Description" : SelectedContent[0].Description;
                ShowMoreOrLessButton = SelectedContent[0].Description == "" ? false : true;
                Genre.Text = SelectedContent[0].EpisodeGenre;
                Cast.Text = SelectedContent[0].Cast;
                Director.Text = SelectedContent[0].Director;
                Production.Text = ContentPartnerName;
                MovieId = SelectedContent[0].MuviID;
                if (ContentDescription.MaxLines < 4)
                {
                    ShowMoreOrLessButton = false;
                }
                if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
                {
                    Application.Current.Properties.Remove("VODGATrackingID");
                }
                Application.Current.Properties.Add("VODGATrackingID", VODGATrackingID);
                var WebResponse = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-details?permalink=" + permalink));
                if (WebResponse.IsSuccessStatusCode)
                {
                    string content = await WebResponse.Content.ReadAsStringAsync();
                    var jObj = JObject.Parse(content);
                    var responseContent = (JContainer)JsonConvert.DeserializeObject(content);
                    SelectedVideoDuration.Text = jObj["data"]["video_duration"].ToString();
                    StreamId = jObj["data"]["movie_stream_id"].ToString();
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                Debug.WriteLine("GetSelectedVideoDetails " + ex.Message);
#endif
            }
        }
    }
}
