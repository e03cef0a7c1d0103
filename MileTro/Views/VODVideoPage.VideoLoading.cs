/*
 * Runs video-on-demand playback for the page: LoadVideo fills report_data's location fields, loads
 * preroll ads and the selected video's URL, then either plays prerolls on videoPlayerForAds or
 * starts videoPlayer directly. VideoUpdateStatus (main player) and VideoAdUpdateStatus (ad player)
 * run on every status change. They start midrolls when the position passes an ad time and
 * postrolls near the end, and they hand playback back to the main player when an ad ends or an
 * interstitial asks to auto-play. The phase flags PrerollIsPlaying, MidrollIsPlaying,
 * PostrollIsPlaying, LocalAdIsPlaying and showingInterstitialAd are shared by both handlers, along
 * with PrerollIndex, PostrollIndex and current_index, and decide which player acts. Sharing a
 * link, pausing on a banner-ad click and the content-grid drawer are handled here too.
 */
using MileTro.Models;
using FFImageLoading;
using FormsControls.Base;
using FormsVideoLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using AppTrackingTransparency;
using MileTro.Services;
using static MileTro.App;

namespace MileTro.Views
{
		public partial class VODVideoPage : ContentPage, INotifyPropertyChanged, IAnimationPage
		{
           
            /// <summary>
            /// Points the grid at the island-living collection and preselects the entry whose
            /// Permalink equals ContentPermalink, then flips the drawer so the grid shows.
            /// </summary>
            async void IslandLivingGridButtonClicked()
            {
                VODContentGridView.ItemsSource = VODIslandLivingObjects;
                // FirstOrDefault leaves the selection null when no entry matches the current
                // permalink.
                VODContentGridView.SelectedItem = VODIslandLivingObjects.Where(p => p.Permalink == ContentPermalink).FirstOrDefault();
                navigationDrawer.ToggleDrawer();
            }
            /// <summary>
            /// Uses the same ToggleDrawer call as the grid button, so it flips the drawer's current
            /// state rather than forcing it shut.
            /// </summary>
            void CloseGridView()
            {
                navigationDrawer.ToggleDrawer();
            }

            /// <summary>
            /// Pauses playback, opens the system share sheet with a web link to this video, then
            /// logs a "Share" analytics event under the stored user's email. Any exception is
            /// swallowed, and the finally block still re-enables the play buttons.
            /// </summary>
            private async void OnShareVideoLink(object sender, EventArgs e)
            {
                try
                {
                    videoPlayer.Pause();
                    SearchIsOpened = true;
                    // The link is beamlink + "/vod/" + partner permalink (lower-cased, "cp-"
                    // removed) + "/" + ContentPermalink; e.g. partner "CP-Abc" and content "ep1"
                    // give beamlink + "/vod/abc/ep1". ToLower runs before Replace, so an
                    // upper-case "CP-" prefix is removed as well.
                    await Share.RequestAsync(new ShareTextRequest
                    {
                        Text = "You should check out our Mobile App in Google Playstore and Appstore!",
                        Uri = beamlink+"/vod/"+ ContentPartnerPermalink.ToLower().Replace("cp-",string.Empty) + "/"+ContentPermalink,
                        Title = "Share Web Link"

                    });
                    // UserData is read from Preferences with "Empty" as the fallback. If that
                    // value is not valid JSON or has no Email, the exception goes to the empty
                    // catch and skips the tracking call.
                    var user_details = JsonConvert.DeserializeObject<JContainer>(Xamarin.Essentials.Preferences.Get("UserData", "Empty"));
                    // Runs only after the share sheet's await returns, so the event is not logged
                    // if RequestAsync throws.
                    DependencyService.Get<IGAService>().Track_App_Event("Share", videoName, user_details["Email"].ToString());
                }
                catch (Exception ex)
                {

                }
                finally
                {
                    // Both play buttons are re-enabled whether sharing and tracking succeeded or
                    // threw.
                    videoPlayButton.IsEnabled = true;
                    videoPlayButton2.IsEnabled = true;
                }
            }

            /// <summary>
            /// When true during a preroll or midroll, the handlers stop or pause the players. It is
            /// cleared when the interstitial service reports mustAutoPlay.
            /// </summary>
            bool showingInterstitialAd { get; set; }  
            /// <summary>
            /// Set by LoadVideo to the requested permalink just before GetPrerollAds is awaited.
            /// </summary>
            string ads_permalink { get; set; } 
            /// <summary>
            /// Reset to "" whenever a preroll, midroll or postroll finishes.
            /// </summary>
            public string ads_source { get; set; } 
            public string ads_redirection_url { get; set; } 
            public string ads_duration { get; set; } 
            /// <summary>
            /// Ad-phase flags; the status handlers read them to decide whether a Playing or Paused
            /// event belongs to a preroll, midroll or postroll.
            /// </summary>
            public bool PrerollIsPlaying { get; set; } 
            public bool MidrollIsPlaying { get; set; } 
            public bool PostrollIsPlaying { get; set; } 
            /// <summary>
            /// Set once PrerollIndex is no longer below PrerollAds.Count(); from then on the main
            /// handler checks midroll times.
            /// </summary>
            public bool AllPrerollsArePlayed { get; set; } 

            /// <summary>
            /// Main-player position saved when a banner ad is clicked.
            /// </summary>
            TimeSpan CurrentPosition { get; set; }
           
            /// <summary>
            /// Recomputed with All(already_played) each time a midroll scan meets an entry that has
            /// already played.
            /// </summary>
            public bool AllMidrollsArePlayed { get; set; } 
            /// <summary>
            /// Set by LoadVideo when there are no prerolls; combined with !AllMidrollsArePlayed it
            /// lets midroll checks run even though AllPrerollsArePlayed stays false.
            /// </summary>
            public bool NoPreroll { get; set; } 

            /// <summary>
            /// The order matters: banner status, location for report_data, preroll list, video
            /// details, subscription check and the playable URL all finish before any player gets a
            /// source. Handlers then get attached, and only at the end is videoViewIsActive set,
            /// which the status handlers wait for.
            /// </summary>
            public async Task LoadVideo(String permalink)
            {
            await GetMobileBannerStatus();
                report_data.source = "APP";
                // The location permission is checked once here and reused by both platform
                // branches.
                var permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                // On iOS, location is only read when App Tracking Transparency is Authorized and
                // location permission is Granted; in every other case the three fields are
                // blanked.
                if(Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    if (ATTrackingManager.TrackingAuthorizationStatus == ATTrackingManagerAuthorizationStatus.Authorized && permissionStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        // Uses the last cached fix, which may be null. No new location request is
                        // made.
                        var location = await Geolocation.GetLastKnownLocationAsync();
                              if (location != null)
                              {
                                  var lat = location.Latitude;
                                  var lng = location.Longitude;
                                  var placemarks = await Geocoding.GetPlacemarksAsync(lat, lng);

                                  // The null-conditional covers a null placemark result; a null or
                                  // empty result leaves placemark null and blanks the fields.
                                  var placemark = placemarks?.FirstOrDefault();
                                  if (placemark != null)
                                  {
                                      report_data.country = placemark.CountryName;
                                      report_data.region = placemark.AdminArea;
                                      report_data.city = placemark.Locality;                                 
                                  }
                                  else
                                  {
                                      report_data.country = "";
                                      report_data.region = "";
                                      report_data.city = "";
                                  }
                              }
                              else
                              {
                                  report_data.country = "";
                                  report_data.region = "";
                                  report_data.city = "";
                              }
                      }
                    else
                    {
                        report_data.country = "";
                        report_data.region = "";
                        report_data.city = "";
                    }
                }
                else
                {
                    // On other platforms, the fields are blanked first and only overwritten when
                    // permission is granted and a placemark is found.
                    report_data.country = "";
                    report_data.region = "";
                    report_data.city = "";
                    if (permissionStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        var location = await Geolocation.GetLastKnownLocationAsync();
                        if (location != null)
                        {
                            var lat = location.Latitude;
                            var lng = location.Longitude;
                            var placemarks = await Geocoding.GetPlacemarksAsync(lat, lng);

                            var placemark = placemarks?.FirstOrDefault();
                            if (placemark != null)
                            {
                                report_data.country = placemark.CountryName;
                                report_data.region = placemark.AdminArea;
                                report_data.city = placemark.Locality;
                            }
                            else
                            {
                                report_data.country = "";
                                report_data.region = "";
                                report_data.city = "";
                            }
                        }
                        else
                        {
                            report_data.country = "";
                            report_data.region = "";
                            report_data.city = "";
                        }
                    }
                    else
                    {
                        report_data.country = "";
                        report_data.region = "";
                        report_data.city = "";
                    }
                }
                // A new load starts as not paused by the user, so the main handler's non-user
                // pause bookkeeping runs again.
                isUserPaused = false;
                ads_permalink = permalink;
                await GetPrerollAds();
                GetSelectedVideoDetails(permalink);
                await checkIfSubscribed();

                // Kept in original_source because the main player is pointed at it later, after
                // the last preroll, in VideoAdUpdateStatus.
                original_source = await GetSelectedVideoUrl();

                if (!noAds) {
                    midRollShown = false;
                    postRollShown = false;

                    // With prerolls, the main container is disabled and RunPrerollAds takes over.
                    // The main player is not given a source here; VideoAdUpdateStatus sets it when
                    // the last preroll ends or an interstitial auto-plays.
                    if (PrerollAds.Count() > 0)
                    {
                        videoContainter.IsEnabled = false;
                        await RunPrerollAds();
                        await GetOtherAds();
                    }
                    else
                    {
                        // No prerolls: NoPreroll makes midrolls reachable, and the main player
                        // starts at once with its status handler attached after Play.
                        NoPreroll = true;
                        VideoGrid.IsEnabled = true;
                        videoContainter.IsEnabled = true;
                        videoControlButton.IsVisible = true;
                        videoControlButton.IsEnabled = true;
                        videoPlayer.Source = FormsVideoLibrary.VideoSource.FromUri(original_source);
                        videoPlayer.Play();
                        // VideoUpdateStatus is attached in several places, here and after each ad
                        // finishes. It is detached before postrolls run.
                        videoPlayer.UpdateStatus += VideoUpdateStatus;
                        await GetOtherAds();
                    }
                    
                }
                else
                {
                    // With noAds, the source and handler are set, but this method does not call
                    // Play.
                    videoPlayer.Source = FormsVideoLibrary.VideoSource.FromUri(original_source);
                    videoPlayer.UpdateStatus += VideoUpdateStatus;
                }
                // Height follows screen width divided by 1.78; for a width of 360 that is about
                // 202.2.
                videoPlayer.HeightRequest = Application.Current.MainPage.Width / 1.78;
                await GetUserBandwidth();
                // The as-casts yield null when the stored value is not a string.
                string VODGAVideoTitle = Application.Current.Properties["VODGAVideoTitle"] as string;
                string VODGATrackingID = Application.Current.Properties["VODGATrackingID"] as string;
                var user_details = JsonConvert.DeserializeObject<JContainer>(Xamarin.Essentials.Preferences.Get("UserData","Empty"));
                var text = Application.Current.Properties["GATrackingID"];
                // The same play event is sent twice, once with the app-wide GATrackingID and once
                // with the VOD-specific tracking ID.
                DependencyService.Get<IGAService>().Track_Multi_App_Event("Play Video On Demand", VODGAVideoTitle, user_details["Email"].ToString(), text.ToString());
                DependencyService.Get<IGAService>().Track_Multi_App_Event("Play Video On Demand", VODGAVideoTitle, user_details["Email"].ToString(), VODGATrackingID);
                // Set last, so status events that arrive during the awaits above are ignored by
                // both handlers.
                videoViewIsActive = true;
            }
            bool BannerAdIsClicked { get; set; }
            /// <summary>
            /// A banner-ad click pauses whichever player the handlers last marked active and saves
            /// its position. The ad player is paused only if it is currently Playing.
            /// </summary>
            private void Ads_AdsClicked(object sender, EventArgs e)
            {
                BannerAdIsClicked = true;
                if (videoPlayerIsActive)
                {
                    CurrentPosition = videoPlayer.Position;
                    videoPlayer.Pause();
                }
                else
                {
                   if(videoPlayerForAds.Status == VideoStatus.Playing)
                    {
                        CurrentPositionofAds = videoPlayerForAds.Position;
                        videoPlayerForAds.Pause();
                    }
                }
               
            }
            /// <summary>
            /// The handlers set these in their Playing branches, one true and the other false, so
            /// at most one is true after any Playing event.
            /// </summary>
            public bool videoPlayerIsActive { get; set; }
            public bool videoPlayerForAdsIsActive { get; set; }
            /// <summary>
            /// Handles each status change of the main player. On Playing, it wires the slider once,
            /// checks midroll and postroll times, and handles the DRM session when ads are off. On
            /// Paused, it resumes after an interstitial, ends the session flag and saves watched
            /// seconds.
            /// </summary>
            private async void VideoUpdateStatus(object sender, EventArgs args)
            {
                if (videoViewIsActive) { 
                // When the interstitial service reports a true status, the busy indicator is
                // hidden and the video grid shown.
                if (DependencyService.Get<IAdInterstitial>().getStatus())
                {
                    IsBusy.IsRunning = false;
                    IsBusy.IsVisible = false;
                    VideoGrid.IsVisible = true;
                }
                // isNotReadyUpdated makes this block run once per NotReady stretch. It is cleared
                // again by a non-user pause further down.
                if (videoPlayer.Status == VideoStatus.NotReady && !isNotReadyUpdated)
                {
                    isNotReadyUpdated = true;
                    isPauseUpdated = false;
                    IsBusy.IsRunning = false;
                    IsBusy.IsVisible = false;
                    VideoGrid.IsVisible = true;
                    VideoGrid.IsEnabled = true;
                }
                if (videoPlayer.Status == VideoStatus.Playing)
                {
                    videoPlayerIsActive = true;
                    videoPlayerForAdsIsActive = false;
                    // The guard keeps the drag handlers from being added on every Playing event;
                    // without it each event would add another pair of lambdas.
                    if (!sliderDragHandlersAttached)
                    {
                    sliderDragHandlersAttached = true;
                    VideoSlider.DragStarted += (s, e) =>
                    {
                        // Playback is paused while the thumb is dragged; DragCompleted decides
                        // whether to resume or show a midroll.
                        videoPlayer.Pause();
                    };

                    // After a drag, position zero resumes playback and resets current_index.
                    // Otherwise midrolls are scanned from the last to the first and the first
                    // unplayed one whose time has passed runs.
                    VideoSlider.DragCompleted += async (s, e) =>
                    {
                        if (!noAds)
                        {
                            if (videoPlayer.Position == new TimeSpan(0, 0, 0))
                            {
                                videoPlayer.Play();
                                current_index = 0;

                            }
                            else
                            {
                                if (!MidrollIsPlaying)
                                {
                                    if (MidrollAds.Count() > 0)
                                    {
                                        // Trace with ad_time 30, 60 and 90 and a drop at 75s: i=2
                                        // (90) fails, so Play runs and current_index becomes 0;
                                        // i=1 (60) passes and is unplayed, so the main player
                                        // pauses, it is marked played and runs, and the loop
                                        // breaks.
                                        for (int i = (MidrollAds.Count() - 1); i >= 0; i--)
                                        {
                                            // ad_time is converted to whole seconds with
                                            // Convert.ToInt32 and compared as a TimeSpan of that
                                            // many seconds.
                                            if (videoPlayer.Position >= new TimeSpan(0, 0, Convert.ToInt32(MidrollAds[i].ad_time)))
                                            {
                                                if (!MidrollAds[i].already_played)
                                                {
                                                    current_index = i;
                                                    MidrollIsPlaying = true;
                                                    videoPlayer.Pause();
                                                    MidrollAds[i].already_played = true;
                                                    await RunMidrollAds(i);
                                                    break;
                                                }
                                                else
                                                {
                                                    // A passed, already-played entry does not stop the
                                                    // scan; it only refreshes AllMidrollsArePlayed, and
                                                    // earlier entries are still checked.
                                                    AllMidrollsArePlayed = MidrollAds.All(m => m.already_played);
                                                }
                                            }
                                            else
                                            {
                                                videoPlayer.Play();
                                                current_index = 0;
                                            }

                                        }
                                    }
                                    else
                                    {
                                        NoMidroll = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With ads off, a drag simply resumes playback.
                            videoPlayer.Play();
                        }
                    };
                    }
                    if (!noAds)
                    {
                        // A Playing event during a preroll that has an interstitial up stops the
                        // main player.
                        if (PrerollIsPlaying && showingInterstitialAd)
                        {
                            videoPlayer.Stop();
                        }

                        // Within one second of the end, the handler waits a second and then runs
                        // postrolls. It detaches itself first, so later status events from the
                        // main player cannot start RunPostrollAds again.
                        if (videoPlayer.TimeToEnd < new TimeSpan(0, 0, 1))
                        {
                            await Task.Delay(1000);
                            if (PostrollAds.Count() > 0 && !PostrollIsPlaying)
                            {
                                videoPlayer.UpdateStatus -= VideoUpdateStatus;
                                await RunPostrollAds();
                            }
                        }
                        else
                        {
                            // Midrolls are checked only after all prerolls have played, or when
                            // there were none and some midroll is still unplayed.
                            if ((AllPrerollsArePlayed) || (NoPreroll && !AllMidrollsArePlayed))
                            {
                                if (!MidrollIsPlaying)
                                {
                                    if (MidrollAds.Count() > 0)
                                    {
                                        for (int i = (MidrollAds.Count() - 1); i >= 0; i--)
                                        {
                                            // Unlike the drag scan, current_index <= i limits this
                                            // to entries at or after the last midroll index. E.g.
                                            // after midroll 1 plays, current_index is 1, so entry
                                            // 0 is not reconsidered here.
                                            if (videoPlayer.Position >= new TimeSpan(0, 0, Convert.ToInt32(MidrollAds[i].ad_time)) && current_index <= i)
                                            {
                                                if (!MidrollAds[i].already_played)
                                                {
                                                    current_index = i;
                                                    MidrollIsPlaying = true;
                                                    videoPlayer.Pause();
                                                    MidrollAds[i].already_played = true;
                                                    await RunMidrollAds(i);
                                                    break;
                                                }
                                                else
                                                {
                                                    AllMidrollsArePlayed = MidrollAds.All(m => m.already_played);
                                                }
                                            }

                                        }
                                    }
                                    else
                                    {
                                        NoMidroll = true;
                                    }
                                }

                            }
                        }


                        // Keeps the main player paused while a midroll interstitial is showing.
                        if (MidrollIsPlaying && showingInterstitialAd)
                        {
                            videoPlayer.Pause();
                        }
                    }

                    else
                    {
                        // With ads off, a nonzero POSITION is restored on iOS, and a DRM check and
                        // polling start once per play, guarded by sessionOnGoing. A true
                        // checkDrmStatuS stops playback and opens the prompt, but polling still
                        // starts.
                        drm.stop = false;
                        if (POSITION != new TimeSpan(0))
                        {
                            if(Xamarin.Forms.Device.RuntimePlatform == "iOS")
                            {
                                setPosition();
                            }
                        }
                        if (!sessionOnGoing)
                        {
                            sessionOnGoing = true;
                            if (await drm.checkDrmStatuS())
                            {
                                videoPlayer.Stop();
                                drm.openGenericPrompt(true, true);
                            }
                            drm.startSessionPolling();
                        }
                    }
                    // Marks that playback ran, so the next Paused event saves the watched seconds
                    // once.
                    recordAccumalation = true;

                }
                if (videoPlayer.Status != VideoStatus.NotReady)
                {
                    if (videoPlayer.Status == VideoStatus.Paused)
                    {
                        // A pause during a midroll after the interstitial asks to auto-play clears
                        // that request, the busy state and the flags, then resumes the main
                        // player.
                        if (MidrollIsPlaying && DependencyService.Get<IAdInterstitial>().mustAutoPlay())
                        {
                            DependencyService.Get<IAdInterstitial>().setMustAutoPlay();
                            VideoGrid.IsEnabled = true;
                            IsBusy.IsRunning = false;
                            IsBusy.IsVisible = false;
                            videoControlButton.IsEnabled = true;

                            showingInterstitialAd = false;
                            MidrollIsPlaying = false;
                            videoPlayer.Play();
                        }

                        try
                        {
                            // Clears sessionOnGoing so the next Playing event starts a new DRM
                            // check. If the call throws, the flag is left as it was.
                            drm.s.Change(-1, -1);
                            sessionOnGoing = false;
                        }
                        catch (Exception)
                        {

                        }

                        // Runs once per play-then-pause because recordAccumalation is cleared
                        // first. With ads on, secs plus beam.getAccumulatedSecs() is saved; e.g.
                        // 12 + 30 saves 42. secs is reset only when saveData returns true.
                        if (recordAccumalation)
                        {
                            if (videoPlayer.Status == VideoStatus.Paused)
                            {
                                recordAccumalation = false;


                                if (!noAds)
                                {
                                    var total = secs + beam.getAccumulatedSecs();
                                    if (beam.saveData(beam.SECOND(), total, "none"))
                                    {
                                        secs = 0;
                                    }
                                }

                            }

                            
                        }
                    }
                    // A pause the user did not make is recorded once and re-arms the NotReady
                    // block above.
                    if (!isUserPaused)
                    {
                        if (videoPlayer.Status == VideoStatus.Paused && !isPauseUpdated)
                        {
                            isNotReadyUpdated = false;
                            isPauseUpdated = true;
                          
                        }
                    }
                  
                }
                }
            }

            /// <summary>
            /// Handles each status change of the ad player. It shows the skip button, detects an
            /// ad's last second to clean up and move on to the next ad or back to the main video,
            /// and handles interstitials that ask to auto-play on pause.
            /// </summary>
            private async void VideoAdUpdateStatus(object sender, EventArgs args)
            {
                if (videoViewIsActive) { 
                if (DependencyService.Get<IAdInterstitial>().getStatus())
                {
                    IsBusy.IsRunning = false;
                    IsBusy.IsVisible = false;
                    VideoGrid.IsVisible = true;
                }
                if (videoPlayerForAds.Status == VideoStatus.NotReady && !isNotReadyUpdated)
                {
                    isNotReadyUpdated = true;
                    isPauseUpdated = false;
                    IsBusy.IsRunning = false;
                    IsBusy.IsVisible = false;
                    VideoGrid.IsVisible = true;
                    VideoGrid.IsEnabled = true;
                }
                if (videoPlayerForAds.Status == VideoStatus.Playing)
                {
                    videoPlayerIsActive = false;
                    videoPlayerForAdsIsActive = true;

                    // A preroll interstitial pauses the ad player; locally played prerolls go
                    // through the skip and finish checks below.
                    if (PrerollIsPlaying)
                    {
                        if (showingInterstitialAd)
                        {
                            videoPlayerForAds.Pause();
                        }
                        if (LocalAdIsPlaying)
                        {
                            // The skip button can appear only from five seconds in, and only when
                            // show_ads_button is true.
                            if (videoPlayerForAds.Position >= new TimeSpan(0, 0, 5))
                            {
                                if (show_ads_button)
                                {
                                    skip_button.IsVisible = true;
                                }
                                else
                                {
                                    skip_button.IsVisible = false;
                                }
                            }
                            // Under one second left counts as finished. The flags are reset before
                            // the awaits, so Playing events that arrive during the delays skip
                            // this block.
                            if (videoPlayerForAds.TimeToEnd < new TimeSpan(0, 0, 1))
                            {
                                show_ads_button = false;
                                skip_button.IsVisible = false;
                                ad_link_label.IsVisible = false;
                                PrerollIsPlaying = false;
                                LocalAdIsPlaying = false;
                                ad_redirection_link.Text = "";
                                await Task.Delay(500);
                                // The ad player is pointed at the bundled resource and then at an
                                // empty Uri, with half-second and one-second delays around the
                                // switch.
                                videoPlayerForAds.Source = FormsVideoLibrary.VideoSource.FromResource("black_video.mp4");
                                videoPlayerForAds.Source = FormsVideoLibrary.VideoSource.FromUri("");
                                await Task.Delay(1000);
                                videoPlayButton.IsEnabled = true;
                                videoPlayButton.IsVisible = true;
                                videoControlButton.IsVisible = true;
                                ads_source = "";
                                // Each finished ad is reported with action "finish" on the shared
                                // report_data.
                                report_data.action = "finish";
                                SaveReports(report_data);
                                   // Another preroll runs while PrerollIndex is below the count.
                                   // Otherwise the ad row is collapsed and the main video started.
                                   if (PrerollIndex<PrerollAds.Count())
                                {
                                    await RunPrerollAds();
                                }
                                else
                                {
                                    // The ad row is collapsed to zero height on the main thread.
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        VideoForAdsRowHeight.Height = new GridLength(0, GridUnitType.Absolute);
                                        videoPlayerForAds.HeightRequest = 0;
                                        VideoContainerForAds.IsVisible = false;
                                    });
                                    AllPrerollsArePlayed = true;
                                    ads_source = "";
                                    ads.IsEnabled = true;
                                    // The main player gets its source only here (or in the
                                    // interstitial path), and its handler is attached after Play.
                                    videoPlayer.Source = FormsVideoLibrary.VideoSource.FromUri(original_source);
                                    videoPlayer.Play();
                                    videoPlayer.UpdateStatus += VideoUpdateStatus;
                                    videoContainter.IsVisible = true;
                                    videoContainter.IsEnabled = true;
                                }
                                
                            }
                        }
                    }

                    if (MidrollIsPlaying && LocalAdIsPlaying)
                    {
                        if (videoPlayerForAds.Position >= new TimeSpan(0, 0, 5))
                        {
                            if (show_ads_button)
                            {
                                skip_button.IsVisible = true;
                            }
                            else
                            {
                                skip_button.IsVisible = false;
                            }
                        }
                        // Midrolls use <= one second here, while prerolls and postrolls use < one
                        // second.
                        if (videoPlayerForAds.TimeToEnd <= new TimeSpan(0, 0, 1))
                        {
                            show_ads_button = false;
                            skip_button.IsVisible = false;
                            ad_link_label.IsVisible = false;
                            ad_redirection_link.Text = "";
                            LocalAdIsPlaying = false;
                            MidrollIsPlaying = false;
                            await Task.Delay(500);
                            videoPlayerForAds.Source = FormsVideoLibrary.VideoSource.FromResource("black_video.mp4");
                            videoPlayerForAds.Source = FormsVideoLibrary.VideoSource.FromUri("");
                            await Task.Delay(1000);
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                VideoForAdsRowHeight.Height = new GridLength(0, GridUnitType.Absolute);
                                videoPlayerForAds.HeightRequest = 0;
                                VideoContainerForAds.IsVisible = false;
                            });
                            videoPlayButton.IsEnabled = true;
                            videoPlayButton.IsVisible = true;
                            videoControlButton.IsVisible = true;
                            report_data.action = "finish";
                            SaveReports(report_data);
                            ads_source = "";
                            ads.IsEnabled = true;
                            // Resumes the main video from where the midroll paused it and attaches
                            // its handler again.
                            videoPlayer.Play();
                            videoPlayer.UpdateStatus += VideoUpdateStatus;
                        }
                    }
                    // A postroll interstitial pauses the ad player; locally played postrolls go
                    // through the same skip and finish checks as prerolls.
                    if (PostrollIsPlaying)
                    {
                        if (showingInterstitialAd)
                        {
                            videoPlayerForAds.Pause();
                        }
                        if (LocalAdIsPlaying)
                        {
                            if (videoPlayerForAds.Position >= new TimeSpan(0, 0, 5))
                            {
                                if (show_ads_button)
                                {
                                    skip_button.IsVisible = true;
                                }
                                else
                                {
                                    skip_button.IsVisible = false;
                                }
                            }
                            if (videoPlayerForAds.TimeToEnd < new TimeSpan(0, 0, 1))
                            {
                                show_ads_button = false;
                                skip_button.IsVisible = false;
                                ad_link_label.IsVisible = false;
                                ad_redirection_link.Text = "";
                                await Task.Delay(500);
                                videoPlayerForAds.Source = FormsVideoLibrary.VideoSource.FromResource("black_video.mp4");
                                // Only the postroll path also calls Stop on the ad player before
                                // clearing its source.
                                videoPlayerForAds.Stop();
                                videoPlayerForAds.Source = FormsVideoLibrary.VideoSource.FromUri("");
                                await Task.Delay(1000);
                                videoPlayButton.IsEnabled = true;
                                videoPlayButton.IsVisible = true;
                                videoControlButton.IsVisible = true;
                                ads_source = "";
                                report_data.action = "finish";
                                SaveReports(report_data);

                                PostrollIsPlaying = false;
                                LocalAdIsPlaying = false;

                                  // Another postroll runs while PostrollIndex is below the count.
                                  // Otherwise only the ad row is collapsed, and the main player is
                                  // not restarted.
                                  if (PostrollIndex< PostrollAds.Count())
                                {
                                    await RunPostrollAds();
                                }
                                else
                                {

                                    ads_source = "";
                                    ads.IsEnabled = true;
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        VideoForAdsRowHeight.Height = new GridLength(0, GridUnitType.Absolute);
                                        videoPlayerForAds.HeightRequest = 0;
                                        VideoContainerForAds.IsVisible = false;
                                    });
                                    videoContainter.IsVisible = true;
                                }
                                  
                            }
                        }
                    }

                }
                // On Paused, an interstitial that reports mustAutoPlay is treated as finished: the
                // request is cleared, the busy state reset, and the next ad or the main video
                // follows as in the Playing branch.
                if (videoPlayerForAds.Status == VideoStatus.Paused)
                {
                    if (PrerollIsPlaying)
                    {
                        if (DependencyService.Get<IAdInterstitial>().mustAutoPlay())
                        {
                            DependencyService.Get<IAdInterstitial>().setMustAutoPlay();
                            VideoGrid.IsEnabled = true;
                            IsBusy.IsRunning = false;
                            IsBusy.IsVisible = false;
                            videoControlButton.IsEnabled = true;

                            showingInterstitialAd = false;
                            PrerollIsPlaying = false;
                            // Same choice as after a local preroll: the next preroll, or the
                            // collapsed ad row and the main video from original_source.
                            if (PrerollIndex<PrerollAds.Count())
                            {
                                await RunPrerollAds();
                                
                            }
                            else
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    VideoForAdsRowHeight.Height = new GridLength(0, GridUnitType.Absolute);
                                    videoPlayerForAds.HeightRequest = 0;
                                    VideoContainerForAds.IsVisible = false;
                                });
                                AllPrerollsArePlayed = true;
                                ads_source = "";
                                ads.IsEnabled = true;
                                videoContainter.IsVisible = true;
                                videoContainter.IsEnabled = true;
                                videoPlayer.Source = FormsVideoLibrary.VideoSource.FromUri(original_source);
                                videoPlayer.Play();
                                videoPlayer.UpdateStatus += VideoUpdateStatus;
                            }

                        }
                       
                    }

                    
                    if (PostrollIsPlaying)
                    {
                        if (DependencyService.Get<IAdInterstitial>().mustAutoPlay())
                        {
                            DependencyService.Get<IAdInterstitial>().setMustAutoPlay();
                            VideoGrid.IsEnabled = true;
                            IsBusy.IsRunning = false;
                            IsBusy.IsVisible = false;
                            videoControlButton.IsEnabled = true;


                            showingInterstitialAd = false;
                            PostrollIsPlaying = false;
                            // Same choice as after a local postroll: the next postroll, or the
                            // collapsed ad row with the main container shown.
                            if (PostrollIndex < PostrollAds.Count())
                            {
                                await RunPostrollAds();
                                
                            }
                            else
                            {
                                 
                                ads_source = "";
                                ads.IsEnabled = true;
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    VideoForAdsRowHeight.Height = new GridLength(0, GridUnitType.Absolute);
                                    videoPlayerForAds.HeightRequest = 0;
                                    VideoContainerForAds.IsVisible = false;
                                });
                                videoContainter.IsVisible = true;
                            }
                           
                            
                        }
                    }
                    
                   
                }
                }
            }
            bool GoogleAdIsPlaying { get; set; }
            /// <summary>
            /// Set the first time the main player reports Playing, so the slider drag handlers are
            /// attached only once per page instance.
            /// </summary>
            bool sliderDragHandlersAttached { get; set; }
        }
}
