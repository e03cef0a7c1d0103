/*
 * Runs the tablet trailer player page: the side lists of live channels and trailers, the player
 * controls, and tracking of watch time. The channel and trailer lists are cached in
 * Application.Current.Properties as JSON with a timestamp and are reused for two hours. The
 * trailer video URLs are cached separately under numbered keys. OnAppearing attaches the status
 * handler and starts timers that count viewing seconds for logged-in users without a subscription,
 * and offers a subscription popup once 120 seconds have built up. OnDisappearing sets closing,
 * which ends those timers after a final save. The tap handlers save the pending seconds before
 * switching content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using FormsVideoLibrary;
using System.Net;
using Syncfusion.ListView.XForms;
using Xamarin.Auth;
using Xamarin.Essentials;
using MileTro.Services;
using FormsControls.Base;
using DLToolkit.Forms.Controls;
using Plugin.InAppBilling;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace MileTro.Views.TabletView
{
    public partial class PlayTrailersTabletView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Sends the view log and the watch-history entry at most once per content. The player must
        /// be playing at the time of the call. isUpdated is set to true even when nothing was sent
        /// or a request failed, so a retry happens only after a tap handler resets it.
        /// </summary>
        public async void UVL()
        {
            if (isUpdated == false)
            {
                try
                {
                    if (videoPlayer.Status == VideoStatus.Playing)
                    {
                        // With no stored user, the "Empty" default fails to parse, and the catch
                        // below skips both posts.
                        var serializedInfo = Preferences.Get("UserData", "Empty");
                        JContainer mydata = (JContainer)JsonConvert.DeserializeObject(serializedInfo);

                        // Reports the player's current position and duration, with the status text
                        // "complete".
                        UpdateViewLog logInfoDetails = new UpdateViewLog(MovieId, StreamId, videoPlayer.Position, videoPlayer.Duration, "complete");
                        var jsonInfoDetails = JsonConvert.SerializeObject(logInfoDetails);
                        StringContent contentInfoDetails = new StringContent(jsonInfoDetails);
                        var responseInfoDetails = await App.hTTPClient.PostAsync(App.apiLink + "/content/update-view-logs", contentInfoDetails);
                        var resultInfoDetails = responseInfoDetails.IsSuccessStatusCode;

                        // The watch date is sent as yyyy-MM-dd in local time; for example, 5 March
                        // 2024 becomes "2024-03-05".
                        UpdateWatchHistory logInfoDetails2 = new UpdateWatchHistory(MovieId, DateTime.Now.ToString("yyyy-MM-dd"), mydata["Email"].ToString());
                        var jsonInfoDetails2 = JsonConvert.SerializeObject(logInfoDetails2);
                        StringContent contentInfoDetails2 = new StringContent(jsonInfoDetails2);
                        var responseInfoDetails2 = await App.hTTPClient.PostAsync(App.apiLink + "/content/update-watch-history", contentInfoDetails2);
                        var resultInfoDetails2 = responseInfoDetails2.IsSuccessStatusCode;
                    }
                }
                catch (Exception ex)
                {
                }

                isUpdated = true;
            }
        }

        /// <summary>
        /// Fills liveChannels from the cache when it is no more than two hours old, and otherwise
        /// requests fresh data. The finally block shows the list and rebinds the page whether or
        /// not loading succeeded.
        /// </summary>
        public async Task GetLiveTvBannerAsync()
        {
            try
            {
                if (Application.Current.Properties.ContainsKey("liveTvBannerCache"))
                {
                    // Set when the cached entry cannot be read, for example when a key is missing
                    // or the JSON is malformed. The fresh request then runs outside the inner try.
                    int errorState = 0;
                    try
                    {
                        JContainer cacheObject = (JContainer)JsonConvert.DeserializeObject(Application.Current.Properties["liveTvBannerCache"].ToString());
                        JContainer mydata = (JContainer)JsonConvert.DeserializeObject(cacheObject["Content"].ToString());
                        DateTime cacheTimestamp = DateTime.Parse(cacheObject["Timestamp"].ToString());
                        double totalHour = (DateTime.Now - cacheTimestamp).TotalHours;

                        // Example: a timestamp of 10:00 read at 12:30 gives 2.5 hours, which is
                        // more than 2, so the data is requested again. At 11:59 the cached data is
                        // used.
                        if (totalHour > 2)
                        {
                            await RequestLiveContentDetails();
                        }
                        else
                        {
                            foreach (var collections in mydata["data"])
                            {
                                liveChannels.Add(new LiveNowObject
                                {
                                    ImageUrl = collections["allposters"]["thumb"].ToString(),
                                    VideoUrl = collections["feed_url"].ToString(),
                                    LiveChannelName = collections["name"].ToString(),
                                    Permalink = collections["permalink"].ToString(),
                                    Description = collections["story"].ToString(),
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
                        errorState = 1;                   
                    }

                    if (errorState == 1)
                    {
                        await RequestLiveContentDetails();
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
            finally {
                ChannelListView1.IsVisible = true;
                BindingContext = this;
            }
        }

        /// <summary>
        /// Downloads the live channel list, rebuilds liveChannels, and stores the raw body with the
        /// current time under liveTvBannerCache for GetLiveTvBannerAsync. All exceptions are
        /// swallowed.
        /// </summary>
        public async Task RequestLiveContentDetails()
        {
            try
            {
                var response1 = await (App.hTTPClient.GetAsync(new Uri(App.apiLink+"/content/get-content-list?permalink=tv")));
                if (response1.IsSuccessStatusCode)
                {
                    string bodyLiveTV = await response1.Content.ReadAsStringAsync();

                    //for initial cache api
                    CacheObject newCacheObject = new CacheObject();
                    newCacheObject.Content = bodyLiveTV;
                    // Written with the current culture's format, and read back later with
                    // DateTime.Parse in the same culture.
                    newCacheObject.Timestamp = DateTime.Now.ToString();

                    // Cleared first, so a refresh replaces the channels instead of adding them a
                    // second time.
                    liveChannels.Clear();
                    JObject brand = JObject.Parse(newCacheObject.Content);
                    JContainer mydata = (JContainer)JsonConvert.DeserializeObject(newCacheObject.Content);
                    foreach (JObject collections in brand["data"])
                    {
                            liveChannels.Add(new LiveNowObject
                            {
                                ImageUrl = collections["allposters"]["thumb"].ToString(),
                                VideoUrl = collections["feed_url"].ToString(),
                                LiveChannelName = collections["name"].ToString(),
                                Permalink = collections["permalink"].ToString(),
                                Description = collections["story"].ToString(),

                                ChannelStatus = "LIVE CHANNEL",
                                ColorStatus = "#b4b4b4",

                                OutlineColor = Color.Transparent
                                });                                   
                    }

                    //for initial cache api update json
                    var serializedInfo = JsonConvert.SerializeObject(newCacheObject);

                    // Properties.Add throws on an existing key, so the old entry is removed before
                    // the new one is added.
                    if (Application.Current.Properties.ContainsKey("liveTvBannerCache"))
                    {
                        Application.Current.Properties.Remove("liveTvBannerCache");
                    }

                    Application.Current.Properties.Add("liveTvBannerCache", serializedInfo);

                    ChannelListView1.ItemsSource = liveChannels;
                    BindingContext = this;
                    return;
                }
                else
                {
                    // A non-success status shows a connection alert, and the list and cache are
                    // left unchanged.
                    var response2 = await response1.Content.ReadAsStringAsync();
                    await Application.Current.MainPage.DisplayAlert("Oppss", "Connection Error", "OK");
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Waits half a second, then queues the load on the main thread and returns. The returned
        /// Task completes once the work is queued, not when the trailers have loaded.
        /// </summary>
        public async Task GetTrailersContentListAsync(string permalink)
        {
            await Task.Delay(500);
            Device.BeginInvokeOnMainThread(() => GettingTrailersDetails(permalink));

            async void GettingTrailersDetails(string permalink)
            {
                try
                {
                    // UserPrefProcess catches its own failures and retries from the network, so
                    // this alert appears only for exceptions that escape it.
                    await Task.WhenAll(
                            UserPrefProcess(permalink)
                       );
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert("Oppss", "Connection Error. Please Try Again!", "OK");
                }

            }
        }

        /// <summary>
        /// Fetches the trailer list, then awaits one details request per trailer, one after
        /// another, to get each video URL. The list body goes into trailerListCache. Each URL goes
        /// into trailerListCache1, trailerListCache2 and so on, in list order, which is how
        /// UserPrefProcess matches URLs to items when it reads from the cache.
        /// </summary>
        public async Task RequestTrailersContentDetails(string permalink)
        {
            try
            {
                var response1trailers = await (App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-trailer-list?permalink=trailer")));
                if (response1trailers.IsSuccessStatusCode)
                {
                    string bodyTrailerList = await response1trailers.Content.ReadAsStringAsync();
                    //for initial cache api
                    CacheObject newCacheObject = new CacheObject();
                    newCacheObject.Content = bodyTrailerList;
                    newCacheObject.Timestamp = DateTime.Now.ToString();

                    //for initial cache api update json
                    var serializedInfo = JsonConvert.SerializeObject(newCacheObject);

                    if (Application.Current.Properties.ContainsKey("trailerListCache"))
                    {
                        Application.Current.Properties.Remove("trailerListCache");
                    }
                    // The list cache is written before the detail requests run, so its timestamp
                    // marks when the list was fetched.
                    Application.Current.Properties.Add("trailerListCache", serializedInfo);

                    JObject brand = JObject.Parse(newCacheObject.Content);
                    JContainer mydata = (JContainer)JsonConvert.DeserializeObject(newCacheObject.Content);

                    ContentPartnersTrailer.Clear();
                    // Counts list positions starting at 1, and advances even when a details
                    // request fails, so key N always refers to the Nth list item.
                    int counter = 1;
                    foreach (JObject collections in brand["data"])
                    {
                        var movieStreamUniqueID = collections["movie_stream_uniq_id"];
                        var contentUniqueID = collections["muvi_uniq_id"];
                        var response2trailers = await (App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-video-details?content_uniq_id=" + contentUniqueID.ToString() + "&stream_uniq_id=" + movieStreamUniqueID.ToString())));
                        if (response2trailers.IsSuccessStatusCode)
                        {
                            string bodyContent = await response2trailers.Content.ReadAsStringAsync();

                            //for initial cache api
                            CacheObject newCacheObject2 = new CacheObject();
                            newCacheObject2.Content = bodyContent;
                            newCacheObject2.Timestamp = DateTime.Now.ToString();

                            //for initial cache api update json
                            var serializedInfo2 = JsonConvert.SerializeObject(newCacheObject2);

                            JObject brand2 = JObject.Parse(newCacheObject2.Content);
                            JContainer mydata2 = (JContainer)JsonConvert.DeserializeObject(newCacheObject2.Content);

                            var collectDataArray = collections["genre"];
                            // Only the first genre is kept; an empty genre array gives an empty
                            // string.
                            var arrayCountGenre = collections["genre"].Count();
                            var genreCodeStatus = "";
                            if (arrayCountGenre > 0)
                            {
                                genreCodeStatus = collections["genre"][0].ToString();
                            }

                            ContentPartnersTrailer.Add(new TrailersObject
                            {
                                ImageUrl = collections["allposters"]["thumb"].ToString(),
                                VideoName = collections["name"].ToString(),
                                VideoUrl = brand2["videoUrl"].ToString(),
                                VideoDuration = collections["video_duration"].ToString(),
                                Permalink = collections["permalink"].ToString(),
                                FullVideoPermalink = collections["custom_meta_data"]["full_video_permalink"].ToString(),
                                Genre = genreCodeStatus,
                            });

                            if (Application.Current.Properties.ContainsKey("trailerListCache" + counter.ToString()))
                            {
                                Application.Current.Properties.Remove("trailerListCache" + counter.ToString());
                            }
                            Application.Current.Properties.Add("trailerListCache" + counter.ToString(), brand2["videoUrl"].ToString());
                            counter++;
                        }
                        else
                        {
                            // A failed item still uses up its number, and its old URL key is
                            // removed. For example, with items A, B and C where B fails, keys 1
                            // and 3 are set and key 2 is gone. A later cached read then fails on
                            // key 2, and UserPrefProcess falls back to a fresh request.
                            Application.Current.Properties.Remove("trailerListCache" + counter++.ToString());
                        }
                    }

                    TrailerList2.ItemsSource = ContentPartnersTrailer;
                    // TrailerList2 is filled only so that its measured height can size
                    // TrailerList, and it is hidden afterwards.
                    TrailerList.HeightRequest = TrailerList2.Height + 20;
                    TrailerList.ItemsSource = ContentPartnersTrailer;
                    TrailerList2.IsVisible = false;
                    // IndexOf of a null item returns -1, so nothing is selected when the permalink
                    // is not in the list.
                    var indexPos = ContentPartnersTrailer.IndexOf(ContentPartnersTrailer.Where(p => p.Permalink == permalink).FirstOrDefault());
                    if (indexPos >= 0)
                        TrailerList.SelectedItem = ContentPartnersTrailer[indexPos];

                    BindingContext = this;
                    return;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Shows the four player controls at full opacity. If the video is playing, waits two
        /// seconds and then fades them out over one second. The fades are not awaited, so they run
        /// together.
        /// </summary>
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
            {
                // Skips ahead 10 seconds, only while playing; the new position is not limited to
                // the duration.
                videoPlayer.Position = (videoPlayer.Position + TimeSpan.FromSeconds(10));
            }
        }

        /// <summary>
        /// Any status other than Playing or Paused, such as NotReady, is ignored. isUserPaused
        /// records whether the pause came from this button.
        /// </summary>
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

        private void OnStopButtonClicked(object sender, EventArgs args)
        {
            videoPlayer.Stop();
        }

        private void ChangeScreenOrientation(object sender, EventArgs args)
        {      
            changeOrientation();
        }

        /// <summary>
        /// Switches between fullscreen and normal layout based on isFullscreen. Fullscreen hides
        /// the navigation bar, the lower grid, the side content and the status bar, widens the
        /// video to two columns and stretches Content over rows 0 to 2. The other branch restores
        /// row 2 with a span of 1.
        /// </summary>
        void changeOrientation()
        {
            if (isFullscreen == false)
            {
                Navibar.IsVisible = false;
                LowerGrid.IsVisible = false;
                SideContent.IsVisible = false;

                DependencyService.Get<IStatusBar>().HideStatusBar();

                Grid.SetColumnSpan(videoContainter, 2);
                Grid.SetRowSpan(UpperGrid, 2);
                Grid.SetRow(Content, 0);
                Grid.SetRowSpan(Content, 3);

                isFullscreen = true;
                VideoGrid.ForceLayout();
            }
            else
            {
                Navibar.IsVisible = true;
                LowerGrid.IsVisible = true;
                SideContent.IsVisible = true;

                DependencyService.Get<IStatusBar>().ShowStatusBar();

                Grid.SetColumnSpan(videoContainter, 1);
                Grid.SetRowSpan(UpperGrid, 1);
                Grid.SetRow(Content, 2);
                Grid.SetRowSpan(Content, 1);
                isFullscreen = false;
                VideoGrid.ForceLayout();
            }
        }
        
        /// <summary>
        /// Offers the quality labels from VideoProfiling, with a check mark on the current one.
        /// Picking the marked entry or Cancel does nothing. Picking another label reloads that
        /// stream and tries to return to the previous position. Any exception is swallowed.
        /// </summary>
        async private void SelectProfiling(object sender, EventArgs args)
        {
            try
            {
                List<string> ListOfVideoProfile = new List<string>();

                foreach (var item in VideoProfiling)
                {
                    var tempVideoProfile = item.VideoLabel;
                    if (video_resolution == item.VideoLabel)
                    {
                        tempVideoProfile = "✔ " + item.VideoLabel;
                    }
                    ListOfVideoProfile.Add(tempVideoProfile);
                }

                string action = await DisplayActionSheet("Choose Quality", "Cancel", null, ListOfVideoProfile.ToArray());
                if (!action.Contains("✔"))
                {
                    if (action != "Cancel")
                    {
                        foreach (var item in VideoProfiling)
                        {
                            if (action == item.VideoLabel)
                            {
                                TimeSpan currentPostData = videoPlayer.Position;
                                // Saved for setPosition, which seeks back to this point once the
                                // new source is playing.
                                POSITION = videoPlayer.Position;

                                videoPlayer.Stop();
                                if (Device.RuntimePlatform == "iOS")
                                {
                                    // On iOS the source is first set to an empty URI before the
                                    // new stream is set.
                                    videoPlayer.Source = VideoSource.FromUri("");
                                }
                                videoPlayer.Source = VideoSource.FromUri(item.VideoUrl);
                                fullVidPromptShown = false;
                                video_resolution = item.VideoLabel;
                                // BEST is recorded as one step above the second entry in the list.
                                // For example, a second label of "720" gives "1080", and "144"
                                // gives "240". Any other label leaves "BEST". This reads index 1,
                                // so it expects at least two profiles.
                                if (item.VideoLabel == "BEST")
                                {
                                    if (VideoProfiling[1].VideoLabel == "720")
                                    {
                                        video_resolution = "1080";
                                    }
                                    else if (VideoProfiling[1].VideoLabel == "480")
                                    {
                                        video_resolution = "720";
                                    }
                                    else if (VideoProfiling[1].VideoLabel == "360")
                                    {
                                        video_resolution = "480";
                                    }
                                    else if (VideoProfiling[1].VideoLabel == "240")
                                    {
                                        video_resolution = "360";
                                    }
                                    else if (VideoProfiling[1].VideoLabel == "144")
                                    {
                                        video_resolution = "240";
                                    }
                                }
                                // The saved position is restored only on Android; on other
                                // platforms the new source plays from its own start.
                                if (Device.RuntimePlatform == "Android")
                                {
                                    setPosition();
                                }
                                // Throws if GATrackingID was never stored. The outer catch then
                                // drops the analytics event, but the source has already been
                                // switched.
                                var TrackingID = Application.Current.Properties["GATrackingID"].ToString();
                                DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Video Resolution", TrailerVideoName, video_resolution, TrackingID);
                                
                            }
                        }
                        return;
                    }
                }
            } catch (Exception ex) { }
        }
        /// <summary>
        /// Seeks to POSITION as soon as the player is playing, then resets POSITION to zero. If the
        /// player is not playing yet, it checks every 100 ms and stops trying when closing is set.
        /// For example, with POSITION at 1:23 the position is set to 0 and then to 0 + 1:23.
        /// </summary>
        void setPosition()
        {
            if (videoPlayer.Status == VideoStatus.Playing)
            {
                videoPlayer.Position = new TimeSpan(0);
                videoPlayer.Position = videoPlayer.Position + POSITION;
                POSITION = new TimeSpan(0);
            }
            else
            {
                Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
                {
                    if (closing)
                        return false;
                    // Returning true keeps the timer running, so the check repeats until the
                    // player is playing.
                    if (videoPlayer.Status != VideoStatus.Playing)
                        return true;
                    setPosition();
                    return false;
                });
            }
            return;
        }

        /// <summary>
        /// Switches the info area to the genre tab and swaps the two tab icons.
        /// </summary>
        public void OnTappedGenre(object sender, EventArgs args)
        {
            _genre.IsVisible = true;
            _desc.IsVisible = false;

            genre.Source = ImageSource.FromFile("genre_yellow.png");
            description.Source = ImageSource.FromFile("description_white.png");          
        }

        public void OnTappedDescription(object sender, EventArgs args)
        {
            _desc.IsVisible = true;
            _genre.IsVisible = false;
            description.Source = ImageSource.FromFile("description_yellow.png");
            genre.Source = ImageSource.FromFile("genre_white.png");
        }

        /// <summary>
        /// Shares the current FullVideoPermalink as a link. Any failure is read and then discarded.
        /// </summary>
        async void OnShareVideoLink(object sender, EventArgs e)
        {
            try
            {
                await Share.RequestAsync(new ShareTextRequest
                {
                    Uri = FullVideoPermalink,
                    Title = "Share Web Link"
                });
            }
            catch (Exception ex)
            {
                var messages = ex.Message;
            }
        }

        /// <summary>
        /// The push is not awaited, so the handler returns before the search page is shown.
        /// </summary>
        public void OpenSearchCommand(object sender, EventArgs args)
        {
           Navigation.PushAsync(new Tablet.Search(SearchValue.Text));
        }

        private void Login_Pressed(object sender, EventArgs e)
        {
            // Marks that the login page was opened from here; OnAppearing clears the flag when the
            // user returns.
            toLoggedInPage = true;
            //opens login page
            Navigation.PushAsync(new Tablet.LogInSignUp(0));
        }

        private void Signup_Pressed(object sender, EventArgs e)
        {
            toLoggedInPage = true;
            //goes to registration page
            Navigation.PushAsync(new Tablet.LogInSignUp(1));
        }

        /// <summary>
        /// Switches the player to a tapped live channel. With internet access, it saves any pending
        /// watch seconds and, for stored users, checks the DRM status first. A DRM hit shows the
        /// generic prompt instead of switching channels. Without internet access, it shows the
        /// no-connection page.
        /// </summary>
        private async void ChannelListView1_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                _desc.IsVisible = true;
                _genre.IsVisible = false;
                description.Source = ImageSource.FromFile("description_red.png");
                genre.Source = ImageSource.FromFile("genre_gray.png");

                //stop video if already playing
                videoPlayer.Pause();

                IsBusy.IsVisible = true;
                IsBusy.IsRunning = true;
                Content.IsEnabled = false;
                page.BackgroundColor = Color.FromHex("#212121");

                beam.resetData(beam.FULLVID());
                recordAccumalation = false;

                //save previous postion of current trailer if user is logged in and not subscribed
                if (authServices.CheckIfUserLoggedInT() && userIsSubscribed == false)
                {
                    // Adds the seconds counted on this page to the stored total and saves the sum.
                    // Example: secs of 15 plus 90 already stored gives 105. secs is reset only
                    // when the save succeeds, so the same seconds are not saved twice.
                    int stuff = secs + beam.getAccumulatedSecs();
                    if (beam.saveData(beam.SECOND(), stuff, "none"))
                    {
                        secs = 0;
                    }
                }


                Permalink = (e.ItemData as LiveNowObject).Permalink;
                int indexPos = liveChannels.IndexOf(liveChannels.Where(p => p.Permalink == Permalink).FirstOrDefault());
                
                // Users with no stored UserData skip the DRM check and switch channels directly.
                if (Preferences.ContainsKey("UserData"))
                {
                    if (await drm.checkDrmStatus())
                    {
                        IsBusy.IsVisible = false;
                        IsBusy.IsRunning = false;
                        Content.IsEnabled = true;
                        page.BackgroundColor = Color.FromHex("#102541");

                        drm.openGenericPrompt(false, false);
                    }
                    else
                    {
                        videoPlayer.Stop();
                        ExecuteChannelListView1ItemTapped(e);
                    }
                }
                else
                {
                    videoPlayer.Stop();
                    ExecuteChannelListView1ItemTapped(e);
                }

                // The local method below is async void and is not awaited, so the busy indicator
                // is cleared before the new content details have loaded.
                IsBusy.IsVisible = false;
                IsBusy.IsRunning = false;
                Content.IsEnabled = true;
                page.BackgroundColor = Color.FromHex("#102541");
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
            }

            async void ExecuteChannelListView1ItemTapped(ItemTappedEventArgs e)
            {
                channelBanner.Source = (e.ItemData as LiveNowObject).ImageUrl;
                await GetContentDetails((e.ItemData as LiveNowObject).Permalink);
                // Cleared after the details load so that the next view-log update can run again
                // for the new content.
                isUpdated = false;
                UpdateViewLogs();
            }
        }



        /// <summary>
        /// Switches the player to a tapped trailer, with the same steps as the channel tap: save
        /// pending seconds, check DRM for stored users, then load the details. Here the loading is
        /// awaited before the busy indicator is cleared.
        /// </summary>
        private async void TrailerList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            _desc.IsVisible = true;
            _genre.IsVisible = false;
            description.Source = ImageSource.FromFile("description_red.png");
            genre.Source = ImageSource.FromFile("genre_gray.png");

            videoPlayer.Pause();

            IsBusy.IsVisible = true;
            IsBusy.IsRunning = true;
            Content.IsEnabled = false;
            page.BackgroundColor = Color.FromHex("#212121");

            Permalink = (e.ItemData as TrailersObject).Permalink;

            var text4 = (e.ItemData as TrailersObject).Genre;
            // Turns a genre code into a label, for example "Cp-island-living" into "ISLAND
            // LIVING".
            var text5 = text4.Replace("Cp-", "");
            SelectedVideoProduction.Text = text5.Replace("-", " ").ToUpper();

            beam.resetData(beam.FULLVID());
            recordAccumalation = false;

            //save previous postion of current trailer if user is logged in and not subscribed
            if (authServices.CheckIfUserLoggedInT() && userIsSubscribed == false)
            {
                int stuff = secs + beam.getAccumulatedSecs();
                if (beam.saveData(beam.SECOND(), stuff, "none"))
                {
                    secs = 0;
                }
            }

            if (Preferences.ContainsKey("UserData"))
            {
                if (await drm.checkDrmStatus())
                {
                    IsBusy.IsVisible = false;
                    IsBusy.IsRunning = false;
                    Content.IsEnabled = true;
                    page.BackgroundColor = Color.FromHex("#102541");

                    drm.openGenericPrompt(false, false);
                }
                else
                {
                    videoPlayer.Stop();
                    channelBanner.Source = (e.ItemData as TrailersObject).ImageUrl;
                    await GetContentDetails((e.ItemData as TrailersObject).Permalink);
                    isUpdated = false;
                    UpdateViewLogs();
                }
            }
            else
            {
                videoPlayer.Stop();
                channelBanner.Source = (e.ItemData as TrailersObject).ImageUrl;
                // Only the branch for users without stored UserData sets FullVideoPermalink from
                // the tapped item.
                FullVideoPermalink = (e.ItemData as TrailersObject).FullVideoPermalink;
                await GetContentDetails((e.ItemData as TrailersObject).Permalink);
                isUpdated = false;
                UpdateViewLogs();
            }

            IsBusy.IsVisible = false;
            IsBusy.IsRunning = false;
            Content.IsEnabled = true;
            page.BackgroundColor = Color.FromHex("#102541");
        }


        /// <summary>
        /// Opens the VOD list of a tapped content partner. Items named "SOON" are ignored, although
        /// the beam reset above still runs for them.
        /// </summary>
        private async void VODListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            beam.resetData(beam.FULLVID());

            if ((e.ItemData as VideoOnDemandObject).ContentPartnerName != "SOON")
            {
                recordAccumalation = false;

                //save previous postion of current trailer if user is logged in and not subscribed
                if (authServices.CheckIfUserLoggedInT() && userIsSubscribed == false)
                {
                    int stuff = secs + beam.getAccumulatedSecs();
                    if (beam.saveData(beam.SECOND(), stuff, "none"))
                    {
                        secs = 0;
                    }
                }

                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    IsBusy.IsVisible = true;
                    IsBusy.IsRunning = true;
                    Content.IsEnabled = false;
                    page.BackgroundColor = Color.FromHex("#212121");

                    // The partner's analytics ID is stored app-wide under VODGATrackingID,
                    // replacing any earlier value, before the VOD page is pushed.
                    if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
                    {
                        Application.Current.Properties.Remove("VODGATrackingID");
                    }
                    Application.Current.Properties.Add("VODGATrackingID", (e.ItemData as VideoOnDemandObject).GATrackingId);

                    await Application.Current.MainPage.Navigation.PushAsync(new VODListTabletView(new VODTabletView.VideoOnDemandObject
                    {
                        ImageUrl = (e.ItemData as VideoOnDemandObject).ImageUrl,
                        ContentPartnerName = (e.ItemData as VideoOnDemandObject).ContentPartnerName,
                        Permalink = (e.ItemData as VideoOnDemandObject).Permalink,
                        GATrackingId = (e.ItemData as VideoOnDemandObject).GATrackingId
                    }));

                    IsBusy.IsVisible = false;
                    IsBusy.IsRunning = false;
                    Content.IsEnabled = true;
                }
                else
                {
                    await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
                }
            }
        }



        /// <summary>
        /// Stops playback and sets closing, which makes the per-second timer save the pending
        /// seconds and stop on its next tick. It also ends the iOS recording check, cancels the DRM
        /// session and detaches the status handler that OnAppearing attached. Without this detach,
        /// every visit would add the handler again.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            overlayBlackScreen = false;
            videoPlayer.Stop();
            closing = true;
            if (videoPlayer.Status == VideoStatus.Playing)
            {
                videoPlayer.Stop();
            }

            if (videoPlayer.Status == VideoStatus.Paused)
            {
                videoPlayer.Stop();
            }

            videoViewIsActive = false;
            // Wrapped in a try so that a failure in the DRM calls does not stop the status handler
            // from being removed.
            try
            {
                drm.s.Change(-1, -1);
                drm.stop = true;
                sessionOnGoing = false;
            }
            catch (Exception ex)
            {}

            videoPlayer.UpdateStatus -= OnStatusChanged;
            isFullscreen = false;
        }

        /// <summary>
        /// Called once per second by the OnAppearing timer, while App.subsNowMustOpen is set. Once
        /// the stored seconds plus this page's seconds reach 120, it pauses the video, shows the
        /// subscription popup, saves the total and clears the flag so the popup opens only once.
        /// Example: 100 stored plus 20 here gives 120, which opens the popup.
        /// </summary>
        public void accumulateWatchTimeForSubs()
        {
            if (authServices.CheckIfUserLoggedIn() && (App.subsNowMustOpen == true))
            {
                try
                {
                    int getAccumulatedSecs = beam.getAccumulatedSecs();
                    int total_total = getAccumulatedSecs + secs;

                    //save the total seconds
                    if (total_total >= 120)
                    {
                        //open the paywall
                        videoPlayer.Pause();
                        popupLoadingView.IsVisible = true;
                        beam.saveData(beam.SECOND(), total_total , "none");
                        App.subsNowMustOpen = false;
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Attaches the status handler, clears closing and starts the page timers. Each visit
        /// starts new timers, and the timers from the previous visit have already stopped because
        /// closing was set.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            videoPlayer.UpdateStatus += OnStatusChanged;

            closing = false;

            if (videoViewIsActive)
            {
                HidePlayerButtons();
            }

            // Unsubscribes this page from the login page's "remove event of player" message each
            // time the page appears.
            MessagingCenter.Unsubscribe<Tablet.LogInSignUp>(this, "remove event of player");
            toLoggedInPage = false;

            Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {
                if (closing)
                    return false;

                return true;
            });

            //record accumalation
            Device.StartTimer(TimeSpan.FromSeconds(1), () => //main timer
            {
                // One second is added per tick, only while recording is on and the user is logged
                // in without a subscription.
                if (recordAccumalation)
                {
                    if (authServices.CheckIfUserLoggedInT() && userIsSubscribed == false) 
                    {
                        secs = secs + 1;
                        accumulateWatchTimeForSubs();
                    }
                }

                // Runs on the first tick after OnDisappearing, so seconds are saved even when the
                // user leaves without pausing.
                if (closing)
                {
                    recordAccumalation = false;
                    //save seconds - this is a fail safe, when user just leave page without pausing video or transition to full video page
                    if (authServices.CheckIfUserLoggedInT() && userIsSubscribed == false)
                    {
                        int stuff = secs + beam.getAccumulatedSecs();
                        if (beam.saveData(beam.SECOND(), stuff, "none"))
                        {
                            secs = 0;
                        }
                    }
                    return false;
                }

                return true;
            });

            // On iOS, checks every millisecond while the video plays and covers the video with
            // overLay whenever the screen is being recorded. The timer keeps running until
            // OnDisappearing sets overlayBlackScreen to false.
            if (Device.RuntimePlatform == "iOS")
            {

                overlayBlackScreen = true;

                Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
                    {
                        if (videoPlayer.Status == VideoStatus.Playing)
                        {
                            if (DependencyService.Get<ScreenRecord>().IsRecording())
                            {
                                overLay.IsVisible = true;
                                return overlayBlackScreen;
                            }
                            else
                            {
                                overLay.IsVisible = false;
                                return overlayBlackScreen;
                            }
                        }
                        else
                        {
                            return overlayBlackScreen;
                        }
                    });
            }

            // Lets the next OnAppearing know the player was already shown, so it hides the player
            // buttons.
            videoViewIsActive = true;
            toSubscription = false;

            App.currentOpenView = "PlayTrailersTabletView";
        }

        //popup - accumulation reached the limit
        private async void btnSubNow_Clicked(object sender, EventArgs e)
        {
            // Pauses the video and closes the popup, leaving fullscreen first so the status bar
            // and normal layout are back before the subscription page is pushed as a modal.
            videoPlayer.Pause();
            popupLoadingView.IsVisible = false;

            if (isFullscreen)
            {
                changeOrientation();
            }

            //open subscription modal
            toSubscription = true;
            await this.Navigation.PushModalAsync(new Subscription(false));
            // Cleared only after the modal push has completed.
            App.mustOpen = false;
        }

        /// <summary>
        /// Closes the limit popup and resumes playback; the seconds counted so far stay saved.
        /// </summary>
        private void btnNotNow_Clicked(object sender, EventArgs e)
        {
            //play the video and close the popup
            popupLoadingView.IsVisible = false;
            videoPlayer.Play();
        }
    }
}
