/*
 * Handles the trailer page's playback lifecycle and prompts: switching video quality, posting view
 * logs, counting watch seconds, opening the full video behind login, pay-per-view, purchase and
 * DRM checks, showing the à la carte buy prompt, swapping trailers from the list, toggling
 * description panels and sharing. These methods coordinate through shared page fields. OnAppearing
 * starts timers that run until closing becomes true. OnDisappearing sets closing only when the
 * page is not leaving for Login or a share. A trailer tap resets isUpdated and restarts
 * UpdateViewLogs, which lets UVL post logs once.
 */
using MileTro.Models;
using MileTro.ViewModels;
using MileTro.Views.Account;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using FormsControls.Base;
using FormsVideoLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Windows.Input;

namespace MileTro.Views
{
    public partial class TrailersContentPage : ContentPage, IAnimationPage 
    {
        /// <summary>
        /// Lists every VideoProfiling label in an action sheet, with the current video_resolution
        /// marked by a check. Picking an unmarked label swaps the player source to that profile's
        /// URL and records the new resolution. On Android it also seeks back to where playback was.
        /// Any exception ends the handler.
        /// </summary>
        private async void SelectProfiling(object sender, EventArgs args)
        {  
            try
            {        
                var _NowPosition = videoPlayer.Position;
                var VideoResSimilarName = new List<string>();
                foreach (VideoProfile res in VideoProfiling)
                {
                    var res_ = res.VideoLabel;
                    // Only the label equal to video_resolution gets the prefix, e.g. "720" becomes
                    // "✔ 720". That marked text then never equals a plain VideoLabel in the loop
                    // below.
                    if (video_resolution == res.VideoLabel)
                    {
                        res_ = "✔ " + res.VideoLabel;
                    }
                    VideoResSimilarName.Add(res_);
                }
                string action = await DisplayActionSheet("Choose Quality", "Cancel", null, VideoResSimilarName.ToArray());
                // A marked entry is the quality already playing, so choosing it, or Cancel,
                // changes nothing.
                if (action.Contains("✔") || action == "Cancel")
                {
                    return;
                }
                else
                {
                    foreach (VideoProfile res in VideoProfiling)
                    {
                        if (action == res.VideoLabel)
                        {   
                            var item_pos = videoPlayer.Position;
                            // POSITION carries the playback time across the source change so that
                            // setPosition can seek back to it once the new stream plays.
                            POSITION = videoPlayer.Position;
                            videoPlayer.Pause();
                            videoPlayer.Stop();
                            if ("iOS" == Device.RuntimePlatform)
                            {
                                videoPlayer.Source = FormsVideoLibrary.VideoSource.FromUri("");
                            }
                            videoPlayer.Source = FormsVideoLibrary.VideoSource.FromUri(res.VideoUrl);
                            video_resolution = res.VideoLabel;
                            // For "BEST", the stored resolution becomes one step above the label
                            // of VideoProfiling[1]. For example, "480" at index 1 stores "720".
                            // Any other label there leaves "BEST" stored. Fewer than two profiles
                            // makes the index throw, and the catch below absorbs it.
                            if (res.VideoLabel == "BEST")
                            {//from HD to BEST and still HD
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
                            // Only Android restores the saved position here. On other platforms
                            // POSITION stays set and the stream starts from wherever the player
                            // begins it.
                            if (Device.RuntimePlatform == "Android")
                            {
                                setPosition();
                            }
                            // The GA tracking id must exist in App.Current.Properties. A missing
                            // key throws before the event is sent.
                            var ga_tracker = App.Current.Properties["GATrackingID"].ToString();              
                            DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Video Resolution", TrailerVideoName, video_resolution, ga_tracker);
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
        }
        //to start playing from last second
        private void setPosition()
        {
            // Retries through a one-shot 100 ms timer until the player reports Playing, then seeks
            // to zero and adds POSITION. For example, POSITION 00:01:30 ends at 1:30. POSITION is
            // then zeroed so a later call does not re-apply the same offset.
            if(videoPlayer.Status == VideoStatus.Playing)
            {
                videoPlayer.Position = TimeSpan.Parse("00:00:00");    
                //Set position
                videoPlayer.Position += POSITION;
                //now reset the position
                POSITION = TimeSpan.Parse("00:00:00");
            }
            else
            {
                Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
                {
                    setPosition();
                    return false;
                });
            }     
        }
        /// <summary>
        /// Starts a repeating 5-second timer that calls UVL on each tick. The timer ends on the
        /// first tick that finds videoViewIsActive false. A trailer tap and OnDisappearing clear
        /// that flag.
        /// </summary>
        public async void UpdateViewLogs(){
            Device.StartTimer(TimeSpan.FromSeconds(5), () => 
            {
                if (videoViewIsActive == false) { return false; }
                else
                {
                    UVL();
                    return true;
                }
                
            });
        }

        /// <summary>
        /// Posts two JSON bodies once per trailer while isUpdated is false. The first holds movie
        /// id, stream id, position, duration and the fixed status "complete". The second holds
        /// movie id, today's date and the user's email. Json.NET writes each Tuple as Item1, Item2
        /// and so on. isUpdated becomes true after the first call whether or not the player was
        /// playing, so at most one attempt is made until a trailer tap resets it.
        /// </summary>
        public async void UVL()
        {
            if(isUpdated == false)
            {
                try
                {
                    if (videoPlayer.Status == VideoStatus.Playing)
                    {
                        // Without the UserData preference the default "Empty" is not valid JSON,
                        // so parsing throws and both posts are skipped.
                        var userData = Preferences.Get("UserData", "Empty");
                        JObject jObject = JsonConvert.DeserializeObject(userData) as JObject;
                        var data = new Tuple<string, string, TimeSpan, TimeSpan, string>(MovieId, StreamId, videoPlayer.Position, videoPlayer.Duration, "complete");
                        HttpContent updateLogs = new StringContent(JsonConvert.SerializeObject(data));
                        await App.hTTPClient.PostAsync(App.apiLink + "/content/update-view-logs", updateLogs);

                        // The history post starts only after the view-log post completes. A
                        // failure in the first request skips the second.
                        var data2 = new Tuple<string, string, string>(MovieId, DateTime.Now.ToString("yyyy-MM-dd"), jObject["Email"].ToString());
                        HttpContent historyLogs = new StringContent(JsonConvert.SerializeObject(data2));
                        await App.hTTPClient.PostAsync(App.apiLink + "/content/update-watch-history", historyLogs);
                    }
                }
                catch (Exception e)
                {//no internet

                }
                isUpdated = true;
            }
        }
        /// <summary>
        /// Drops the Login subscription that OnDisappearing registers when leaving for login, then
        /// resets the navigation flags. It also starts timers that keep running until closing is
        /// set.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Unsubscribe<Login>(this, "remove event of player");
            goingToLogIn = false;
            videoViewIsActive = true;
            if (videoViewIsActive == true)
            {
                // The returned task is not awaited. The buttons fade only if the player is already
                // playing at this moment.
                HidePlayerButtons();
            }
            // The only effect of this timer is to stop itself once closing becomes true.
            Device.StartTimer(TimeSpan.FromSeconds(5), () => 
            {
                if (closing == true) { return false; }
                return true;
            });
            //for accumulating seconds
            Device.StartTimer(TimeSpan.FromSeconds(1), () => 
            {
                // Counts one second per tick only while recording is on, a user is logged in and
                // ads are shown. On closing, secs plus the stored total is saved through beam
                // under the SECOND key. For example, secs 42 plus a stored 100 saves 142. secs is
                // cleared only when saveData reports success.
                if (recordAccumalation == true && authServices.CheckIfUserLoggedIn() == true && noAds == false)
                {
                    secs += 1;
                    //accumulate for subs
                    accumulateWatchTimeForSubs();
                }
                if (closing == true)
                {
                    recordAccumalation = false;
                    if (authServices.CheckIfUserLoggedIn() == true && noAds == false)
                    {
                        var modifiedSecond = secs + beam.getAccumulatedSecs();
                        var isSaved = beam.saveData(beam.SECOND(), modifiedSecond, "none");
                        if (isSaved == true) { secs = 0; }
                    }
                    return false;
                }
                return true;
            });
            //for screen  capturing on iOS
            if (Device.RuntimePlatform == "iOS")
            {
                // overlayBlackScreen is both the start state and the timer's return value.
                // OnDisappearing sets it false, which stops the polling.
                overlayBlackScreen = true;
                // Polls about every millisecond. While the player is playing, it shows the black
                // overlay exactly when the platform service reports screen recording.
                Device.StartTimer(TimeSpan.FromSeconds(0.001), () => 
                {
                    if (videoPlayer.Status == VideoStatus.Playing)
                    {
                        var isRecording = DependencyService.Get<ScreenRecord>().IsRecording();
                        if (isRecording)
                        {
                            overLay.IsVisible = true;
                        }
                        else
                        {
                            overLay.IsVisible = false;
                        }
                        return overlayBlackScreen;
                    }
                    return overlayBlackScreen;
                });
            }
            goingToLogIn = false;
            executingShare = false;
            // The drawer fills the grid's height left below the video container.
            navigationDrawer.DrawerHeight = (float)(VideoGrid.Height - videoContainter.Height);
            toSubscription = false;
            videoViewIsActive = true;
            App.currentOpenView = "TrailersContentPage";
            // Allows rotation while this page is shown. OnDisappearing sends "preventLandScape" to
            // undo it.
            MessagingCenter.Send(this, "allowLandScapePortrait");
        }
        //premium buttons
        private async void btnSubNow_Clicked(object sender, EventArgs e)
        {
            // Pauses and hides the popup. In landscape it forces portrait and waits 2 seconds
            // before pushing the Subscription modal.
            videoPlayer.Pause();
            popupLoadingView.IsVisible = false;
            if (isPortrait == false)
            {
                DependencyService.Get<IOrientationService>().Portrait();
                await Task.Delay(2000);
            }
            await Navigation.PushModalAsync(new Subscription(false));
            App.mustOpen = false;
        }

        private void btnNotNow_Clicked(object sender, EventArgs e)
        {
            // Dismisses the subscription popup and resumes the trailer where it was paused.
            popupLoadingView.IsVisible = false;
            videoPlayer.Play();
        }

        /// <summary>
        /// Built in btnOk_Clicked from the content's cp- permalink and handed to VODVideoPage. The
        /// open timers wait until its IsBusy is false.
        /// </summary>
        public MileTro.ViewModels.VODListViewModel ViewModel { get; set; }
        /// <summary>
        /// Does nothing unless hasFullVideo is true. For a logged-in user, it loads the full
        /// content's details and chooses a route. Pay-per-view content with a subscription, or
        /// already bought, opens the video. Unbought pay-per-view content opens the buy prompt.
        /// Free content opens directly. A true DRM check shows a prompt instead of the video. A
        /// guest's destination is saved and Login is pushed.
        /// </summary>
        private async void btnOk_Clicked(object sender, EventArgs e)
        {
            if (hasFullVideo())
            {
                fullVideoView.IsVisible = false;
                if (Preferences.ContainsKey("UserData"))
                {
                    // FullVideoLink must contain a '/'. For example, "abc/my-show" gives
                    // PermalinkCP "cp-abc", Permalink "abc" and title "my-show".
                    string[] linkNames = FullVideoLink.Split('/');
                    string PermalinkCP = "cp-" + linkNames[0];
                    string Permalink = linkNames[0];
                    string title = linkNames[1];
                    var contentDetailsRequest = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-details?permalink=" + title));
                    bool isPPV = false;
                    string MuviID = "";
                    // If the details request fails, isPPV stays false, MuviID stays empty and
                    // SelectedContent keeps its earlier items, so the free-content route runs.
                    if (contentDetailsRequest.IsSuccessStatusCode)
                    {
                        string contentResult = await contentDetailsRequest.Content.ReadAsStringAsync();
                        JObject jObject = JObject.Parse(contentResult);
                        JObject jObject_ = JObject.Parse(contentResult);
                        // Only the string "1" marks pay-per-view. Any other value counts as free.
                        isPPV = jObject["data"]["is_ppv"].ToString() == "1" ? true : false;
                        MuviID = jObject["data"]["movie_id"].ToString();
                        SelectedContent.Clear();
                        // SelectedContent is reduced to this one item for VODVideoPage. Every JSON
                        // path read here must exist, or indexing a missing node throws.
                        SelectedContent.Add(new NewVideoOnDemandObject
                        {
                            ImageUrl = jObject_["data"]["allposters"]["thumb"].ToString(),
                            Permalink = jObject_["data"]["permalink"].ToString(),
                            VideoTitle = jObject_["data"]["name"].ToString(),
                            MuviID = jObject_["data"]["movie_id"].ToString(),
                            VODGATrackingID = jObject_["data"]["story"]["ga"].ToString(),
                            Name = jObject_["data"]["name"].ToString(),
                            Description = jObject_["data"]["story"]["desc"].ToString(),
                            Director = jObject_["data"]["custom_meta_data"]["director1"].ToString(),
                            Cast = jObject_["data"]["custom_meta_data"]["cast1"].ToString(),
                            EpisodeGenre = jObject_["data"]["custom_meta_data"]["episode_genre"].ToString(),
                            MuviUniqueID = jObject_["data"]["muvi_uniq_id"].ToString(),
                            MovieStreamUniqueID = jObject_["data"]["movie_stream_uniq_id"].ToString()
                        });
                    }
                    ViewModel = new VODListViewModel(PermalinkCP);
                    var userData = Preferences.Get("UserData", "Empty");
                    JObject jObjectUser = JsonConvert.DeserializeObject(userData) as JObject;
                    if (isPPV)
                    {
                        // A success status from this check counts as an active subscription. A
                        // missing Email becomes an empty query value through the null-conditional.
                        var subscriptionResponse = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/check_user_subscriptionV2?email=" + jObjectUser["Email"]?.ToString()));
                        if (subscriptionResponse.IsSuccessStatusCode)
                        {
                            if (await drm.checkDrmStatus())
                            {
                                drm.openGenericPrompt(true, false);
                            }
                            else
                            {
                                // Re-checks every second and opens the video page on the first
                                // tick where the view model is no longer busy.
                                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                                {
                                    if (!ViewModel.IsBusy)
                                    {
                                        int vod_index_settings = ViewModel.VODListInfo.IndexOf((ViewModel.VODListInfo.Where(p => p.Permalink == title).FirstOrDefault()));
                                        // Permalink is upper-cased here. openVideoPage then
                                        // replaces hyphens with spaces, e.g. "abc-def" becomes
                                        // "ABC DEF". The title also fills the tracking-id
                                        // argument.
                                        openVideoPage(title, Permalink.ToUpper(), PermalinkCP, title);
                                        return false;
                                    }
                                    return true;
                                });
                            }
                        }
                        else
                        {
                            // Without a subscription, a success status from the à la carte check
                            // counts as bought.
                            var isBought = await checkIfContentIsBought(jObjectUser["Email"].ToString(), MuviID);
                            if (isBought)
                            {
                                if (await drm.checkDrmStatus())
                                {
                                    drm.openGenericPrompt(true, false);
                                }
                                else
                                {
                                    Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                                    {
                                        if (!ViewModel.IsBusy)
                                        {
                                            int vod_index_settings = ViewModel.VODListInfo.IndexOf((ViewModel.VODListInfo.Where(p => p.Permalink == title).FirstOrDefault()));
                                            openVideoPage(title, Permalink.ToUpper(), PermalinkCP, title);
                                            return false;
                                        }
                                        return true;
                                    });
                                }
                            }
                            else
                            {
                                // Shows the buy prompt priced from the "Alacarte" plan, with the
                                // content title as its name.
                                openPremPrompt(jObjectUser["Email"].ToString(), jObjectUser["Name"].ToString(), "Alacarte", MuviID, title);
                            }
                        }
                    }
                    else
                    {
                        // Free content skips both the subscription and purchase checks.
                        if (await drm.checkDrmStatus())
                        {
                            drm.openGenericPrompt(true, false);
                        }
                        else
                        {
                            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                            {
                                if (!ViewModel.IsBusy)
                                {
                                    int vod_index_settings = ViewModel.VODListInfo.IndexOf((ViewModel.VODListInfo.Where(p => p.Permalink == title).FirstOrDefault()));
                                    openVideoPage(title, Permalink.ToUpper(), PermalinkCP, title);
                                    return false;
                                }
                                return true;
                            });
                        }
                    }
                }
                else
                {
                    // Guest path: records the target permalinks, title and a timestamp as JSON
                    // under beam's FULLVID key, then pushes Login.
                    string[] linkNames = FullVideoLink.Split('/');
                    string PermalinkCP = "cp-" + linkNames[0];
                    string Permalink = linkNames[0];
                    string Redirect = linkNames[1];
                    string TrailerTitleContent = ContentTitle.Text;
                    RedirectionStructure RedirectPageStructure = new RedirectionStructure{ PermalinkCP = PermalinkCP, Permalink = Permalink, RedirectTitle = Redirect, TrailerTitle = TrailerTitleContent, SaveDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
                    var json_ = JsonConvert.SerializeObject(RedirectPageStructure);
                    // This flag makes OnDisappearing keep the player alive and subscribe to
                    // Login's message instead of shutting down.
                    goingToLogIn = true;
                    beam.saveData(beam.FULLVID(), 0000, json_);
                    await Application.Current.MainPage.Navigation.PushAsync(new Login());
                }
                // Runs after both paths. The video-opening route also resets these controls in
                // openVideoPage.
                IsBusy.IsVisible = false;
                IsBusy.IsRunning = false;
                TrailerListView.IsEnabled = true;
            }
        }
        
        /// <summary>
        /// On iOS it opens TempSubsUI. On other platforms it builds a payment URL from ADS[0]
        /// fields, joined by '/' in the order email, name, plan, id and title. ADS must already
        /// hold an entry, which openPremPrompt supplies.
        /// </summary>
        public async void btnPremium_Clicked(object sender, EventArgs e)
        {
            if(Device.RuntimePlatform == "iOS")
            {
                await Navigation.PushModalAsync(new TempSubsUI());
            }
            else
            {
                string PPVUrl = "https://www.payments.example/alacarte-payment/" + ADS[0].Email + "/" + ADS[0].Name + "/" + ADS[0].SubsName + "/" + ADS[0].MuviID + "/" + ADS[0].MuviName;
                await Application.Current.MainPage.Navigation.PushAsync(new PaymentWebView(PPVUrl));
            }
            premiumPrompt.IsVisible = false;
        }

        private void OnTapClose(object sender, EventArgs args)
        {
            // Resets the loading state and closes both the full-video and premium overlays
            // together.
            IsBusy.IsVisible = false;
            IsBusy.IsRunning = false;
            TrailerListView.IsEnabled = true;
            fullVideoView.IsVisible = false;
            premiumPrompt.IsVisible = false;
        }

        /// <summary>
        /// Shows the prompt at once, then loads the plan list and reads the price of the last entry
        /// named "Alacarte". The price is floored for the button, e.g. "149.50" shows "BUY NOW! PHP
        /// 149". If no plan matches, the empty amount fails conversion and the catch runs. In that
        /// case the loader keeps spinning and the buy button stays hidden.
        /// </summary>
        public async void openPremPrompt(string email, string name, string subsName, string muviID, string muviName)
        {
            try
            {
                premiumPrompt.IsVisible = true;
                var subDetailsRequest = await App.hTTPClient.GetAsync(App.apiLink + "/get/subscription-details");
                if (subDetailsRequest.IsSuccessStatusCode)
                {
                    string subsResult = await subDetailsRequest.Content.ReadAsStringAsync();

                    JContainer jObject = JsonConvert.DeserializeObject(subsResult) as JContainer;
                    var amount = "";

                    foreach (JToken item in jObject)
                    {
                        if (item["name"].ToString() == "Alacarte")
                        {
                            amount = item["price"].ToString();
                        }
                    }
                    btnPremium.Text = "BUY NOW! PHP " + Math.Floor(Convert.ToDouble(amount)).ToString();

                    // ADS is cleared first, so ADS[0] is always the most recent prompt's data.
                    ADS.Clear();
                    ADS.Add(new AlacarteDataStruct { Email = email, Name = name, SubsName = subsName, MuviID = muviID, MuviName = muviName });
                    premPromptLoader.IsVisible = false;
                    premPromptLoader.IsRunning = false;
                    btnPremium.IsVisible = true;
                }
            }
            catch (Exception e)
            {

            }
        }

        private async Task<bool> checkIfContentIsBought(string email, string muviID)
        {
            // Only the status code decides the result and the body is not read. A network
            // exception reaches the caller.
            var httpAlacarte = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/check/alacarte?email=" + email + "&muviID=" + muviID));
            if (httpAlacarte.IsSuccessStatusCode)
            {
                return true;
            }

            return false;
        }

        private async void openVideoPage(string title, string Permalink, string PermalinkCP, string VODGATrackingID)
        {
            // Properties rejects Add on an existing key, so each key is removed before it is set
            // again.
            if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
            {
                Application.Current.Properties.Remove("VODGAVideoTitle");
            }
            Application.Current.Properties.Add("VODGAVideoTitle", title);

            if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
            {
                Application.Current.Properties.Remove("VODGATrackingID");
            }
            Application.Current.Properties.Add("VODGATrackingID", VODGATrackingID);
            // Pops to the root before pushing, so the new video page sits directly above the root
            // rather than above this page.
            await Application.Current.MainPage.Navigation.PopToRootAsync();
            await Application.Current.MainPage.Navigation.PushAsync(new VODVideoPage(title, SelectedContent, null, Permalink.Replace("-"," "), PermalinkCP, ViewModel));
            IsBusy.IsVisible = false;
            IsBusy.IsRunning = false;
            TrailerListView.IsEnabled = true;
        }

        /// <summary>
        /// Handles three cases. Leaving for Login subscribes to Login's message, so the status
        /// handler is detached only when Login sends it. Leaving for a share changes nothing. Any
        /// other exit sets closing, which ends the OnAppearing timers, and pauses and detaches the
        /// player.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Send(this, "preventLandScape");
            //for screen  capturing on iOS
            overlayBlackScreen = false;
            if (goingToLogIn == true)
            {
                MessagingCenter.Subscribe<Login>(this, "remove event of player", (sender) => {
                    videoPlayer.UpdateStatus -= VideoPlayer_UpdateStatus;
                });
            }
            else
            {
                if(executingShare == false)
                {
                    closing = true;
                    videoPlayer.Pause();
                    // Pauses again if the player still reports Playing after the first call.
                    if (videoPlayer.Status == VideoStatus.Playing)
                    {
                        videoPlayer.Pause();
                    }
                    videoViewIsActive = false;
                    // Clears the DRM session flags. A failure here is ignored, so detaching the
                    // handler below still runs.
                    try { drm.s.Change(-1, -1); drm.stop = true; sessionOnGoing = false; }
                    catch (Exception e) { }
                    videoPlayer.UpdateStatus -= VideoPlayer_UpdateStatus;
                    isPortrait = true;
                }              
            }
        }
        /// <summary>
        /// Switches to the tapped trailer. It stops and clears the current stream, resets the tabs
        /// to Description and clears beam's FULLVID entry. It also flushes counted seconds the same
        /// way the closing timer does. Guests load the new trailer at once. Logged-in users pass a
        /// DRM check first. Both paths finish by resetting isUpdated and restarting UpdateViewLogs.
        /// </summary>
        private async void TESTTEST_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            videoPlayer.Pause();
            videoPlayer.Stop();
            videoPlayer.Source = FormsVideoLibrary.VideoSource.FromUri("");
            DescriptionTab.IsVisible = true;
            ContentGenre.IsVisible = false;
            GenreIcon.Source = ImageSource.FromFile("genre_white.png");
            DescriptionIcon.Source = ImageSource.FromFile("description_yellow.png");
            beam.resetData(beam.FULLVID());

            // Stops the one-second timer from adding more seconds before the count is saved.
            recordAccumalation = false;
            if (authServices.CheckIfUserLoggedIn() == true && noAds == false)
            {
                var modifiedSecond = secs + beam.getAccumulatedSecs();
                var isSaved = beam.saveData(beam.SECOND(), modifiedSecond, "none");
                if (isSaved == true) { secs = 0; }
            }

            if (IsNotLoggedIn==true)
            {
                // Lets the running UpdateViewLogs timer end on its next tick. It also detaches the
                // old status handler before new details load.
                videoViewIsActive = false;
                videoPlayer.UpdateStatus -= VideoPlayer_UpdateStatus;
                FullVideoLink = (e.ItemData as ViewTrailers.TrailersObject).FullVideoPermalink;
                var VideoUrl = (e.ItemData as ViewTrailers.TrailersObject).VideoUrl;
                VideoTimeDuration = (e.ItemData as ViewTrailers.TrailersObject).VideoDuration;
                // Tidies the genre for display, e.g. "Cp-drama-series" becomes "DRAMA SERIES".
                Production.Text = (e.ItemData as ViewTrailers.TrailersObject).Genre.Replace("Cp-", "").Replace("-", " ").ToString().ToUpper();
                // Trailer details load before the video URL is applied, and each is awaited in
                // turn.
                await GetSelectedTrailerDetails((e.ItemData as ViewTrailers.TrailersObject).Permalink, IsNotLoggedIn);
                await GetSelectedVideoDetails(VideoUrl);
                // Clearing isUpdated lets UVL post logs once for the new trailer.
                isUpdated = false;
                UpdateViewLogs();

            }
            else
            {
                // If the DRM check is true, only the prompt opens. The old trailer has already
                // been stopped above.
                if (await drm.checkDrmStatuS())
                {
                    drm.openGenericPrompt(true, false);
                }
                else
                {
                    videoViewIsActive = false;
                    try { drm.s.Change(-1, -1); drm.stop = true; sessionOnGoing = false; }
                    catch (Exception e1) { }
                    videoPlayer.UpdateStatus -= VideoPlayer_UpdateStatus;
                    FullVideoLink = (e.ItemData as ViewTrailers.TrailersObject).FullVideoPermalink;
                    var VideoUrl = (e.ItemData as ViewTrailers.TrailersObject).VideoUrl;
                    VideoTimeDuration = (e.ItemData as ViewTrailers.TrailersObject).VideoDuration;
                    Production.Text = (e.ItemData as ViewTrailers.TrailersObject).Genre.Replace("Cp-", "").Replace("-", " ").ToString().ToUpper();
                    await GetSelectedTrailerDetails((e.ItemData as ViewTrailers.TrailersObject).Permalink, IsNotLoggedIn);
                    await GetSelectedVideoDetails(VideoUrl);
                    isUpdated = false;
                    UpdateViewLogs();
                }
            }
        }

        private void OpenMenu(object sender, EventArgs e)
        {
            // Toggles the drawer and shows the description panel with its highlighted icon. The
            // genre panel's visibility is left as it was.
            navigationDrawer.ToggleDrawer();
            DescriptionTab.IsVisible = true;
            DescriptionIcon.Source = ImageSource.FromFile("description_yellow.png");
        }

        private void OnTappedGenre(object sender, EventArgs e)
        {
            // Shows the genre panel and highlights its icon in yellow. OnTappedDescription does
            // the reverse.
            ContentGenre.IsVisible = true;
            DescriptionTab.IsVisible = false;
            GenreIcon.Source = ImageSource.FromFile("genre_yellow.png");
            DescriptionIcon.Source = ImageSource.FromFile("description_white.png");
        }

        private void OnTappedDescription(object sender, EventArgs e)
        {
            // Shows the description panel and returns the genre icon to white.
            ContentGenre.IsVisible = false;
            DescriptionTab.IsVisible = true;
            GenreIcon.Source = ImageSource.FromFile("genre_white.png");
            DescriptionIcon.Source = ImageSource.FromFile("description_yellow.png");
        }

        private void OnTappedSchedule(object sender, EventArgs e)
        {
            navigationDrawer.ToggleDrawer();
        }

        /// <summary>
        /// Checks the status once, before the 2-second delay. The four fades to zero opacity are
        /// started without awaiting, so they run together over one second.
        /// </summary>
        async Task HidePlayerButtons()
        {
            if (videoPlayer.Status == VideoStatus.Playing)
            {
                await Task.Delay(2000);
                videoPlayButton.FadeTo(0, 1000);
                videoPlayButton2.FadeTo(0, 1000);
                videoControlButton.FadeTo(0, 1000);
                videoFullscreenButton.FadeTo(0, 1000);
            }
        }
        public ICommand SeeMoreCommand { get; set; }
        public ICommand CloseGridViewCommand { get; set; }
        /// <summary>
        /// Like the properties below, the setter raises OnPropertyChanged so bound views refresh
        /// after each assignment.
        /// </summary>
        public bool SeeMoreIsClicked
        {
            get => _seeMoreIsClicked;
            set
            {
                _seeMoreIsClicked = value;
                OnPropertyChanged(nameof(SeeMoreIsClicked));
            }
        }
        public String MoreOrLessText
        {
            get => _moreOrLessText;
            set
            {
                _moreOrLessText = value;
                OnPropertyChanged(nameof(MoreOrLessText));
            }
        }
        public bool ShowMoreOrLessButton
        {
            get => _showMoreOrLessButton;
            set
            {
                _showMoreOrLessButton = value;
                OnPropertyChanged(nameof(ShowMoreOrLessButton));
            }
        }
        public String DescriptionText
        {
            get => _descriptionText;
            set
            {
                _descriptionText = value;
                OnPropertyChanged(nameof(DescriptionText));
            }
        }
        /// <summary>
        /// Switches between the full description, with word wrap and MaxLines -1 for no line limit,
        /// and a four-line tail-truncated preview. SeeMoreIsClicked tracks which state is shown.
        /// </summary>
        private async void SeeMoreClicked()
        {
            if (SeeMoreIsClicked == false)
            {
                MoreOrLessButton.Text = "SEE LESS";
                ContentDescription.LineBreakMode = LineBreakMode.WordWrap;
                ContentDescription.MaxLines = -1;
                SeeMoreIsClicked = true;
            }
            else
            {
                MoreOrLessButton.Text = "SEE MORE";
                ContentDescription.LineBreakMode = LineBreakMode.TailTruncation;
                ContentDescription.MaxLines = 4;
                SeeMoreIsClicked = false;
            }
        }
        /// <summary>
        /// These three values feed the share link and both share tracking events below.
        /// </summary>
        public string SharedContentPermalink { get; set; }
        public string SharedContentTrackingID { get; set; }
        public string SharedContentName { get; set; }
        /// <summary>
        /// Opens the system share sheet with the trailer link built from App.beamlink and the
        /// permalink. After the sheet returns, it sends two share events tagged with the user's
        /// email, or "Guest". The finally block re-enables both play buttons even when sharing or
        /// tracking throws.
        /// </summary>
        private async void OnShareVideoLink(object sender, EventArgs e)
        {
            try
            {
                ShareTextRequest st_request = new ShareTextRequest
                {
                    Text = "You should check out our Mobile App in Google Playstore and Appstore!",
                    Uri = App.beamlink + "/trailer/" + SharedContentPermalink,
                    Title = "Video Channel App"
                };
                await Share.RequestAsync(st_request);

                string thisID = "";
                if (!IsNotLoggedIn)
                {

                    // A logged-in state is assumed to have a UserData preference holding an Email
                    // value. Otherwise parsing or indexing throws, and both tracking events are
                    // skipped.
                    var userData = Preferences.Get("UserData", "Empty");
                    JObject jObject = JsonConvert.DeserializeObject(userData) as JObject;
                    thisID = jObject["Email"].ToString();
                }
                else
                {
                    thisID = "Guest";
                }
                DependencyService.Get<App.IGAService>().Track_App_Event("Share", SharedContentName, thisID);
                DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Share", SharedContentName, thisID, SharedContentTrackingID);
            }
            catch (Exception exception)
            {
            }
            finally
            {
                videoPlayButton.IsEnabled= true;
                videoPlayButton2.IsEnabled= true;
            }
        }
      
    }
}
