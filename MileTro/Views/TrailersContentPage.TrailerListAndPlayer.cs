using static MileTro.App;
using MileTro.Models;
using MileTro.Views.Account;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using FormsControls.Base;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Xaml;
using Syncfusion.SfRating.XForms;
using Plugin.Permissions;
using MileTro.Views;
using Plugin.InAppBilling;
using static MileTro.Views.ViewTrailers;
using FormsVideoLibrary;
using Plugin.LatestVersion.Abstractions;
using Plugin.LatestVersion;
using Xamarin.Forms.Maps;
using Syncfusion.SfPullToRefresh.XForms;
using FFImageLoading;
using FFImageLoading.Forms;
using System.ComponentModel;

namespace MileTro.Views
{
#if ORIGINAL_DUPLICATE // the attribute stands once, in TrailersContentPage.xaml.cs
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class TrailersContentPage : ContentPage, IAnimationPage
    {
        
        private void ContentPartnersVideoShare_Tapped(object sender, EventArgs e)
        {
            videoPlayer.Pause();

            var shareTapGestureRecognizer = new TapGestureRecognizer();
            var watchTapGestureRecognizer = new TapGestureRecognizer();



            string Permalink = trailersListObject.Permalink;
            string FullVideoPermalink = FullVideoLink;

            Label shareLabel = new Label();
            Label watchLabel = new Label();

            popupLayout.PopupView.ShowCloseButton = false;
            popupLayout.PopupView.ShowHeader = false;
            popupLayout.PopupView.WidthRequest = 200;
            popupLayout.PopupView.HeightRequest = 150;
            popupLayout.PopupView.PopupStyle.BorderColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.FooterBackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonBackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonTextColor = Color.Transparent;
            popupLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            popupLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            popupLayout.PopupView.ContentTemplate = new DataTemplate(() =>
            {
                StackLayout layout = new StackLayout();
                Frame frame = new Frame { CornerRadius = 25, BorderColor = Color.Yellow };
                frame.BackgroundColor = new Color(0, 0, 0, 0.65);
                layout.HorizontalOptions = LayoutOptions.FillAndExpand;
                layout.VerticalOptions = LayoutOptions.FillAndExpand;

                shareLabel.Text = "Share";
                shareLabel.TextColor = Color.White;
                shareLabel.FontSize = 18;
                shareLabel.HorizontalTextAlignment = TextAlignment.Center;
                shareLabel.FontFamily = Application.Current.Resources["NormalFont"].ToString();
                shareLabel.GestureRecognizers.Add(shareTapGestureRecognizer);

                layout.Children.Add(shareLabel);

                if (!string.IsNullOrEmpty(FullVideoPermalink))
                {
                    layout.Children.Add(watchLabel);
                }


                frame.Content = layout;

                return frame;
            });

            popupLayout.Show();

            try
            {
                while (shareLabel.GestureRecognizers.Count > 1)
                {
                    shareLabel.GestureRecognizers.Remove(shareTapGestureRecognizer);
                }
            }
            catch (Exception ee)
            {

            }



            shareTapGestureRecognizer.Tapped += async (ss, ee) =>
            {
                executingShare = true;

                if (Preferences.ContainsKey("UserData"))
                {
                    string content = Preferences.Get("UserData", "Empty");
                    JContainer jsonArray = (JContainer)JsonConvert.DeserializeObject(content);
                    DependencyService.Get<IGAService>().Track_App_Event("Share", trailersListObject.VideoName, jsonArray["Email"].ToString());

                    var shareTextRequest = new ShareTextRequest
                    {
                        Text = "You should check out our Mobile App in Google Playstore and Appstore!",
                        Uri = App.beamlink + "/trailer/" + Permalink,
                        Title = "MileTro"
                    };

                    await Share.RequestAsync(shareTextRequest);
                }
                else
                {
                    goingToLogIn = true;
                    await Application.Current.MainPage.Navigation.PushAsync(new Login());
                }

                popupLayout.Dismiss();
            };
        }


        public async Task GetTrailersContentListAsync()
        {
            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {

                        if (Application.Current.Properties.ContainsKey("trailerListCache"))
                        {
                            try
                            {
                            JContainer res = (JContainer)JsonConvert.DeserializeObject((String)Application.Current.Properties["trailerListCache"]);
                            JContainer res_content = (JContainer)JsonConvert.DeserializeObject((String)res["Content"]);
                            DateTime res_time = DateTime.Parse(res["Timestamp"].ToString());

                            if (((TimeSpan)(DateTime.Now - res_time)).TotalHours > 2)
                            {
                                await RequestTrailersContentDetails();
                                return;
                            }

                            ContentPartners.Clear();

                            int counter = 1;

                            foreach (JToken prop in res_content["data"])
                            {
                                string genre = "";

                                if (prop["genre"].Count() > 0)
                                {
                                    genre = prop["genre"][0].ToString();
                                }

                                ContentPartners.Add(new TrailersObject()
                                {
                                    ImageUrl = prop["allposters"]["thumb"].ToString(),
                                    VideoName = prop["name"].ToString(),
                                    VideoUrl = Application.Current.Properties["trailerListCache" + counter++.ToString()].ToString(),
                                    VideoDuration = prop["video_duration"].ToString(),
                                    Permalink = prop["permalink"].ToString(),
                                    FullVideoPermalink = prop["custom_meta_data"]["full_video_permalink"].ToString(),
                                    Genre = genre
                                });
                            }

                            TrailerList = ContentPartners;
                            TESTTEST.ItemsSource = ContentPartners;
                            BindingContext = this;
                            IsBusy.IsRunning = false;
                            IsBusy.IsVisible = false;
                            }
                            catch(Exception e)
                            {
                                await RequestTrailersContentDetails();
                            }
                        }
                        else
                        {
                            await RequestTrailersContentDetails();
                        }
   
                    }
                    catch (Exception e)
                    {

                    }
                });
            }
            catch (Exception e)
            {
                await Task.Delay(500);
            }
            finally
            {
                IsBusy.IsRunning = false;
                IsBusy.IsVisible = false;
                VideoGrid.IsVisible = true;
            }
        }


        public async Task RequestTrailersContentDetails()
        {
            try
            {
                HttpResponseMessage result = await App.hTTPClient.GetAsync(new System.Uri(App.apiLink + "/content/get-trailer-list?permalink=" + "trailer"));

                if (result.IsSuccessStatusCode)
                {
                    string content = await result.Content.ReadAsStringAsync();

                    CacheObject cacheData = new CacheObject
                    {
                        Content = content,
                        Timestamp = DateTime.Now.ToString()
                    };

                    if (Application.Current.Properties.ContainsKey("trailerListCache"))
                        Application.Current.Properties.Remove("trailerListCache");

                    Application.Current.Properties.Add("trailerListCache", JsonConvert.SerializeObject(cacheData));

                    JObject result_json = JObject.Parse(content);

                    JContainer res = (JContainer)JsonConvert.DeserializeObject(content);

                    ContentPartners.Clear();

                    int counter = 1;
                    foreach (JToken prop in result_json["data"])
                    {

                        HttpResponseMessage result1 = await App.hTTPClient.GetAsync(new System.Uri(App.apiLink + "/content/get-video-details?content_uniq_id=" + prop["muvi_uniq_id"].ToString() + "&stream_uniq_id=" + prop["movie_stream_uniq_id"].ToString()));

                        if (result1.IsSuccessStatusCode)
                        {
                            string content1 = await result1.Content.ReadAsStringAsync();

                            CacheObject cacheData1 = new CacheObject
                            {
                                Content = content1,
                                Timestamp = DateTime.Now.ToString()
                            };

                            String data1 = JsonConvert.SerializeObject(cacheData1);
                            JObject result_json1 = JObject.Parse(content1);
                            JContainer res1 = (JContainer)JsonConvert.DeserializeObject(content1);
                            string genre = "";
                            if (prop["genre"].Count() > 0)
                            {
                                genre = prop["genre"][0].ToString();
                            }

                            ContentPartners.Add(new TrailersObject()
                            {
                                ImageUrl = prop["allposters"]["thumb"].ToString(),
                                VideoName = prop["name"].ToString(),
                                VideoUrl = result_json1["videoUrl"].ToString(),
                                VideoDuration = prop["video_duration"].ToString(),
                                Permalink = prop["permalink"].ToString(),
                                FullVideoPermalink = prop["custom_meta_data"]["full_video_permalink"].ToString(),
                                Genre = genre
                            });

                            if (Application.Current.Properties.ContainsKey("trailerListCache" + counter.ToString()))
                                Application.Current.Properties.Remove("trailerListCache" + counter.ToString());

                            Application.Current.Properties.Add("trailerListCache" + counter++.ToString(), result_json1["videoUrl"].ToString());

                        }
                        else
                        {
                            Application.Current.Properties.Remove("trailerListCache" + counter++.ToString());
                        }
                    }

                    TrailerList = ContentPartners;
                    TESTTEST.ItemsSource = ContentPartners;
                    BindingContext = this;
                    IsBusy.IsRunning = false;
                    IsBusy.IsVisible = false;

                }
            }
            catch (Exception e)
            {

            }


        }

        private async Task GetSelectedTrailerDetails(string permalink, bool isNotLoggedIn)
        {
            try
            {
                await GetMobileBannerStatus();

                if (!isNotLoggedIn)
                {
                    await checkIfSubscribed();
                }
                else if (mobileBannerAdsEnabled)
                {
                    ads.IsVisible = true;
                }

                isUserPaused = false;

                String link = permalink;

                HttpResponseMessage result = await App.hTTPClient.GetAsync(new System.Uri(App.apiLink + "/content/get-content-details?permalink=" + link + "&contentType=" + "trailer"));

                if (result.IsSuccessStatusCode)
                {
                    string content = await result.Content.ReadAsStringAsync();

                    JObject result_json = JObject.Parse(content);

                    JContainer res = (JContainer)JsonConvert.DeserializeObject(content);

                    HttpResponseMessage result1 = await App.hTTPClient.GetAsync(new System.Uri(App.apiLink + "/content/get-video-details?content_uniq_id=" + result_json["data"]["muvi_uniq_id"].ToString() + "&stream_uniq_id=" + result_json["data"]["movie_stream_uniq_id"].ToString()));

                    if (result1.IsSuccessStatusCode)
                    {
                        string content1 = await result1.Content.ReadAsStringAsync();

                        JObject result_json1 = JObject.Parse(content1);

                        JContainer res1 = (JContainer)JsonConvert.DeserializeObject(content1);


                        video_resolution = "240";

                        VideoProfiling = new ObservableCollection<VideoProfile>();

                        foreach (JToken prop_in in res1["videoDetails"])
                        {
                            string label = prop_in["resolution"].ToString();

                            if (prop_in["resolution"].ToString() == "BEST")
                            {
                                if (res1["videoDetails"][1]["resolution"].ToString() == "720")
                                {
                                    label = "1080";
                                }
                                else if (res1["videoDetails"][1]["resolution"].ToString() == "480")
                                {
                                    label = "720";
                                }
                                else if (res1["videoDetails"][1]["resolution"].ToString() == "360")
                                {
                                    label = "480";
                                }
                                else if (res1["videoDetails"][1]["resolution"].ToString() == "240")
                                {
                                    label = "360";
                                }
                                else if (res1["videoDetails"][1]["resolution"].ToString() == "144")
                                {
                                    label = "240";
                                }
                            }

                            VideoProfiling.Add(new VideoProfile()
                            {
                                VideoLabel = label,
                                VideoUrl = prop_in["url"].ToString()
                            });

                            if (result_json1["videoUrl"].ToString() == prop_in["url"].ToString())
                            {
                                video_resolution = prop_in["resolution"].ToString();
                            }

                        }


                        TrailersObject details = new TrailersObject()
                        {
                            ImageUrl = res["data"]["allposters"]["thumb"].ToString(),
                            VideoName = res["data"]["name"].ToString(),
                            VideoUrl = result_json1["videoUrl"].ToString(),
                            VideoDuration = res["data"]["video_duration"].ToString(),
                            Permalink = res["data"]["permalink"].ToString()
                        };

                        PERMALINK = res["data"]["permalink"].ToString();

                        trailersListObject = details;

                        MovieId = res["data"]["id"].ToString();
                        StreamId = res["data"]["movie_stream_id"].ToString();
                        TrailerVideoName = res["data"]["name"].ToString();


                        videoPlayer.UpdateStatus += VideoPlayer_UpdateStatus;

                        await GetUserBandwidth();

                        string UserID = "Tracking ID";
                        string UserType = "Visitor";

                        JContainer jsonArray1;

                        if (!isNotLoggedIn)
                        {
                            string content_getUserInfo = Preferences.Get("UserData", "Empty");
                            jsonArray1 = (JContainer)JsonConvert.DeserializeObject(content_getUserInfo);
                            var GATrackID = Application.Current.Properties["GATrackingID"];
                            UserID = GATrackID.ToString();
                            SharedContentTrackingID = GATrackID.ToString();
                            UserType = jsonArray1["Email"].ToString();
                        }

                        DependencyService.Get<IGAService>().Track_Multi_App_Event("Video Resolution", res["data"]["name"].ToString(), video_resolution, UserID);

                        DependencyService.Get<IGAService>().Track_Multi_App_Event("Play Trailer", res["data"]["name"].ToString(), UserType, UserID);

                        videoViewIsActive = true;


                        var htmlSource = new HtmlWebViewSource();
                        var metaTag = "<meta name='viewport' content='width=device-width, shrink-to-fit=YES, user-scalable=no'>";
                        var style = "<style type=\"text/css\">@font-face {font-family: CenturyGothic;src: url('CenturyGothic.ttf')}body {font-family: CenturyGothic;font-size: medium;text-align: justify;color: white;background-color: #212121;padding-left: 20;padding-right: 20;margin: 0;}</style>";
                        var bodyHtml = "<html>" + style + "<body>" + $"<p>{res["data"]["story"].ToString()}</p>" + "</body></html>";
                        htmlSource.Html = $"{metaTag}{bodyHtml}";


                        ContentTitle.Text = res["data"]["name"].ToString();
                        ContentDescription.Text = res["data"]["story"].ToString() == "" ? "No Description" : res["data"]["story"].ToString();
                        ShowMoreOrLessButton = res["data"]["story"].ToString() == "" ? false : true;
                        SelectedVideoTitle.Text = res["data"]["name"].ToString();
                        SelectedVideoDuration.Text = res["data"]["video_duration"].ToString();
                        Genre.Text = res["data"]["custom_meta_data"]["episode_genre"].ToString();
                        Cast.Text = res["data"]["custom_meta_data"]["cast1"].ToString();
                        Director.Text = res["data"]["custom_meta_data"]["director1"].ToString();

                        SharedContentPermalink = res["data"]["permalink"].ToString();
                        SharedContentName = res["data"]["name"].ToString();

                        await GetSelectedVideoDetails(details.VideoUrl);
                    }



                }
            }
            catch (Exception e)
            {

            }

        }

        public void accumulateWatchTimeForSubs()
        {
            if (authServices.CheckIfUserLoggedIn() && App.subsNowMustOpen && !noAds)
            {
                try
                {
                    int totalDurationToday = beam.getAccumulatedSecs();

                    if ((totalDurationToday + secs) >= 120)
                    {
                        videoPlayer.Pause();

                        popupLoadingView.IsVisible = true;

                        beam.saveData(beam.SECOND(), (totalDurationToday + secs), "none");

                        App.subsNowMustOpen = false;
                    }
                }
                catch (Exception e)
                {

                }
            }
        }

        public async void VideoPlayer_UpdateStatus(object sender, EventArgs args)
        {
            if (videoViewIsActive)
            {
                VideoPlayer Instance = (VideoPlayer)sender;

                if (Instance.Status == VideoStatus.NotReady && !isNotReadyUpdated)
                {
                    isNotReadyUpdated = true;
                    isPauseUpdated = false;
                }

                if (Instance.Status == VideoStatus.Playing)
                {
                    fullVidPromptShown = false;
                    recordAccumalation = true;
                    drm.stop = false;
                    if (POSITION != new TimeSpan(0) && Device.RuntimePlatform == "iOS")
                    {
                        setPosition();
                    }

                    if (!sessionOnGoing)
                    {
                        sessionOnGoing = true;

                        if (await drm.checkDrmStatuS())
                        {
                            videoPlayer.Pause();
                            videoPlayer.Stop();
                            drm.openGenericPrompt(true, false);
                        }

                        drm.startSessionPolling();
                    }
                }

                if (Instance.Status == VideoStatus.Paused)
                {
                    if (recordAccumalation && authServices.CheckIfUserLoggedIn() && !noAds && Instance.Status == VideoStatus.Paused)
                    {
                        recordAccumalation = false;

                        int total = secs + beam.getAccumulatedSecs();

                        if (beam.saveData(beam.SECOND(), total, "none"))
                        {
                            secs = 0;
                        }
                    }

                    try
                    {
                        drm.s.Change(-1, -1);
                        sessionOnGoing = false;
                    }
                    catch (Exception e)
                    {

                    }

                    if (!fullVidPromptShown)
                    {
                        if (!authServices.CheckIfUserLoggedIn())
                        {
                            var cur = videoPlayer.Position;
                            TimeSpan current_pos = new TimeSpan(cur.Ticks);

                            var total = videoPlayer.Duration;

                            TimeSpan total_pos = new TimeSpan(total.Ticks);

                            if (current_pos >= total_pos.Subtract(new TimeSpan(0, 0, 1)))
                            {
                                btnOk.BackgroundColor = Color.FromHex("#175BAD");
                                fullVideoView.IsVisible = true;
                                IsBusy.IsVisible = true;
                                IsBusy.IsRunning = true;
                                TrailerListView.IsEnabled = false;
                                fullVidPromptShown = true;

                                if (!hasFullVideo())
                                {
                                    btnOk.BackgroundColor = Color.FromHex("#757575");
                                    btnOk.IsEnabled = false;
                                }
                            }
                        }
                    }
                }

                if (!isUserPaused && Instance.Status == VideoStatus.Paused && !isPauseUpdated)
                {
                    isNotReadyUpdated = false;
                    isPauseUpdated = true;
                }
            }
        }

        private bool hasFullVideo() {
            if (FullVideoLink != "") {
                return true;
            }
            return false;
        }

        public async void OpenSearch(object sender, EventArgs args)
        {
            await Application.Current.MainPage.Navigation.PopAsync();
            await Application.Current.MainPage.Navigation.PushAsync(new SearchPage());
        }


        public async Task GetUserBandwidth()
        {
            var result = await App.hTTPClient.GetAsync(new System.Uri(App.apiLink + "/content/get-image-download"));

            if (result.IsSuccessStatusCode)
            {
                string content = await result.Content.ReadAsStringAsync();

                JObject result_json = JObject.Parse(content);

                JContainer res = (JContainer)JsonConvert.DeserializeObject(content);

                await CheckConnectionSpeed(res["image_url"].ToString());

            }
        }

        public async Task CheckConnectionSpeed(string URL)
        {
            try
            {
                var client = new HttpClient();

                DateTime startTime;
                startTime = DateTime.Now;

                Byte[] downloadedBytes = await client.GetByteArrayAsync(URL);

                DateTime endTime;
                endTime = DateTime.Now;

                var elapsedTime = endTime - startTime;
                int sizeOfFileInBytes = downloadedBytes.Length;
                double timeTakenInSecs = elapsedTime.TotalSeconds;
                double bitsPerSecUsingBytesLength = sizeOfFileInBytes * 8 / timeTakenInSecs;
                double kbpsUsingBytesLength = bitsPerSecUsingBytesLength / 1024;
                double mbpsUsingBytesLength = kbpsUsingBytesLength / 1024;


                string used_id = Application.Current.Properties["GATrackingID"].ToString();

                DependencyService.Get<IGAService>().Track_Multi_App_Event("Bandwidth", kbpsUsingBytesLength.ToString(), TrailerVideoName, used_id);
            }
            catch (Exception e)
            {
            }
        }

        private async void videoPlayerFocus(object sender, EventArgs ee)
        {

            videoPlayButton.Opacity = 1;
            videoPlayButton2.Opacity = 1;
            videoControlButton.Opacity = 1;
            videoFullscreenButton.Opacity = 1;

            if (videoPlayer.Status == VideoStatus.Playing)
            {

                await Task.Delay(2000);

                videoPlayButton.FadeTo(0, 1000);
                videoPlayButton2.FadeTo(0, 1000);
                videoControlButton.FadeTo(0, 1000);
                videoFullscreenButton.FadeTo(0, 1000);
            }
        }

        private void OnSkip(object sender, EventArgs args)
        {
            if (videoPlayer.Status == VideoStatus.Playing)
                videoPlayer.Position += TimeSpan.FromSeconds(10);
        }

        /// <summary>
        /// If the video from video player is playing, the video will pause. 
        /// If the video from video player is paused, the video will resume.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="args">EventArgs</param>
        private void OnPlayPauseButtonClicked(object sender, EventArgs args)
        {
            if (videoPlayer.Status == VideoStatus.Playing)
            {
                isUserPaused = true;
                videoPlayer.Pause();
            }

            else if (videoPlayer.Status == VideoStatus.Paused)
            {
                isUserPaused = false;
                videoPlayer.Play();
            }
        }


        /// <summary>
        /// Pauses and stops the video player.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="args">EventArgs</param>
        private void OnStopButtonClicked(object sender, EventArgs args)
        {
            {
                videoPlayer.Pause();
                videoPlayer.Stop();
            }
        }


        private void ChangeScreenOrientation(object sender, EventArgs args)
        {
            if (isPortrait)
            {
                DependencyService.Get<IOrientationService>().Landscape();
                isPortrait = false;
            }
            else
            {
                DependencyService.Get<IOrientationService>().Portrait();
                isPortrait = true;
            }
        }
    }
}
