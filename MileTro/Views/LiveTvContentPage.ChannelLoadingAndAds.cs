/*
 * Loads live channel data from the API, runs preroll and midroll ads, tracks player state and
 * gathers location for one live TV page. GetLiveVideoDetails and GetLiveTvContentList read from
 * App.Current.Properties when a cache entry exists; otherwise they fetch over HTTP and store the
 * raw response. OnLoadingContent ties it together in a fixed order: it marks the chosen channel,
 * fetches ad settings through GetPrerollAds, fills report_data through GetUserLocation, then
 * either shows the not-broadcasting prompt or starts prerolls or playback and attaches
 * VideoUpdateStatus. VideoUpdateStatus then runs on each player status update and drives the
 * midroll stopwatch, DRM session start and saving of watched seconds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using MileTro.Models;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    public partial class LiveTvContentPage : ContentPage, FormsControls.Base.IAnimationPage
    {
        /// <summary>
        /// Returns the details of one channel, marked as the one being watched, or null on any
        /// failure or non-success HTTP status. The cache key embeds the permalink, so permalink
        /// "abc" uses "Live-abcCache", and the entry holds the raw API response string, not a
        /// wrapped object.
        /// </summary>
        public async Task<ViewLiveTv.LiveNowObject> GetLiveVideoDetails(string permalink)
        {
            try
            {
                // The cache lives in App.Current.Properties, so a second call for the same
                // permalink skips the network entirely and never refreshes.
                var cacheName = "Live-" + permalink + "Cache";
                if (App.Current.Properties.ContainsKey(cacheName))
                {

                    try
                    {
                        // Reads the same data.* fields as the network branch below; a cached body
                        // missing any of them throws inside this try and the method returns null.
                        dynamic array = JsonConvert.DeserializeObject(App.Current.Properties[cacheName].ToString());

                        return new ViewLiveTv.LiveNowObject()
                        {
                            ImageUrl = array["data"]["allposters"]["thumb"].ToString(),
                            VideoUrl = array["data"]["feed_url"].ToString(),
                            LiveChannelName = array["data"]["name"].ToString(),
                            Permalink = array["data"]["permalink"].ToString(),
                            Description = array["data"]["story"].ToString(),
                            ChannelStatus = "WATCHING NOW",
                            ColorStatus = "#ff4040",
                            OutlineColor = Color.FromHex("#ff4040")
                        };


                    }
                    catch (Exception e)
                    {
                        return null;
                    }

                }
                else
                {
                    try
                    {
                        // The permalink is appended to the query string as given, with no
                        // encoding.
                        var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-details?permalink=" + permalink));
                        if (response.IsSuccessStatusCode)
                        {
                            string my_response = await response.Content.ReadAsStringAsync();
                            // Checked again after the awaits because Properties.Add throws on a
                            // key that already exists, which can happen if another call stored the
                            // same key meanwhile.
                            if (!App.Current.Properties.ContainsKey(cacheName))
                            {
                                App.Current.Properties.Add(cacheName, my_response);
                            }
                            JObject json = JObject.Parse(my_response);
                            // The object returned below is built from this dynamic parse; any
                            // missing data field throws and the catch returns null.
                            dynamic array = JsonConvert.DeserializeObject(my_response);

                            return new ViewLiveTv.LiveNowObject()
                            {
                                ImageUrl = array["data"]["allposters"]["thumb"].ToString(),
                                VideoUrl = array["data"]["feed_url"].ToString(),
                                LiveChannelName = array["data"]["name"].ToString(),
                                Permalink = array["data"]["permalink"].ToString(),
                                Description = array["data"]["story"].ToString(),
                                ChannelStatus = "WATCHING NOW",
                                ColorStatus = "#ff4040",
                                OutlineColor = Color.FromHex("#ff4040")
                            };
                        }
                        else
                        {
                            return null;
                        }
                    }
                    catch (Exception e)
                    {
                        return null;
                    }

                }
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the channel list from the "tv" content list by appending to the
        /// liveChannelsFromSearch field and returning that same collection, or null on failure.
        /// Each entry starts in the plain "LIVE CHANNEL" style; OnLoadingContent later restyles the
        /// chosen one.
        /// </summary>
        public async Task<ObservableCollection<ViewLiveTv.LiveNowObject>> GetLiveTvContentList()
        {
            try
            {
                // Unlike the per-channel cache, this entry is a serialized CacheObject whose
                // Content holds the raw response, so reading it takes two deserializations.
                if (App.Current.Properties.ContainsKey("liveTvBannerCache"))
                {

                    try
                    {
                        dynamic responseTvLive = JsonConvert.DeserializeObject(App.Current.Properties["liveTvBannerCache"].ToString());
                        // Unwraps the stored response text from the CacheObject before walking its
                        // data array.
                        var contentCache = JsonConvert.DeserializeObject(responseTvLive["Content"].ToString());

                        foreach (var content in contentCache["data"])
                        {
                            liveChannelsFromSearch.Add(new ViewLiveTv.LiveNowObject()
                            {
                                ImageUrl = content["allposters"]["thumb"].ToString(),
                                VideoUrl = content["feed_url"].ToString(),
                                LiveChannelName = content["name"].ToString(),
                                Permalink = content["permalink"].ToString(),
                                Description = content["story"].ToString(),
                                ChannelStatus = "LIVE CHANNEL",
                                ColorStatus = "#b4b4b4",
                                OutlineColor = Color.Transparent
                            });

                        }

                        // The returned collection is the field itself, so items added here are
                        // visible to anything else holding liveChannelsFromSearch.
                        return liveChannelsFromSearch;

                    }
                    catch (Exception e)
                    {
                        return null;
                    }

                }
                else
                {

                    try
                    {
                        // Only reached when no cache entry exists; a non-success status returns
                        // null without caching anything.
                        var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=tv"));
                        if (response.IsSuccessStatusCode)
                        {
                            string my_response = await response.Content.ReadAsStringAsync();
                            if (!App.Current.Properties.ContainsKey("liveTvBannerCache"))
                            {
                                // Stores the response together with a timestamp of when it was
                                // fetched; the read branch above uses only Content.
                                App.Current.Properties.Add("liveTvBannerCache", JsonConvert.SerializeObject(new ViewLiveTv.CacheObject { Content = my_response, Timestamp = DateTime.Now.ToString() }));
                            }


                            JObject json = JObject.Parse(my_response);
                            dynamic array = JsonConvert.DeserializeObject(my_response);

                            // Iterates the data array of the parsed JObject; a missing data key or
                            // a missing field on any item throws and the method returns null after
                            // the earlier items were already appended.
                            foreach (JToken content in json["data"])
                            {

                                liveChannelsFromSearch.Add(new ViewLiveTv.LiveNowObject()
                                {
                                    ImageUrl = content["allposters"]["thumb"].ToString(),
                                    VideoUrl = content["feed_url"].ToString(),
                                    LiveChannelName = content["name"].ToString(),
                                    Permalink = content["permalink"].ToString(),
                                    Description = content["story"].ToString(),
                                    ChannelStatus = "LIVE CHANNEL",
                                    ColorStatus = "#b4b4b4",
                                    OutlineColor = Color.Transparent
                                });
                            }



                            return liveChannelsFromSearch;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    catch (Exception e)
                    {
                        return null;
                    }

                }

            }
            catch (Exception e)
            {
                return null;
            }

        }

        /// <summary>
        /// Handles a tap on the banner ad: sets BannerAdIsClicked and pauses whichever player is
        /// active, checking the main player first.
        /// </summary>
        void Ads_AdsClicked(System.Object sender, System.EventArgs e)
        {
            BannerAdIsClicked = true;
            if (videoPlayerIsActive)
            {
                videoPlayer.Pause();
            }
            else
            {
                if (videoPlayerForAdsIsActive)
                {
                    // The ad player's position is saved before pausing so ad playback can later
                    // continue from this point.
                    CurrentPositionofAds = videoPlayerForAds.Position;
                    videoPlayerForAds.Pause();
                }
            }


        }
        /// <summary>
        /// Runs on every UpdateStatus event of the main player once videoViewIsActive is set, and
        /// does nothing before that. Several blocks below can run in the same call, because each
        /// tests the current status separately.
        /// </summary>
        async void VideoUpdateStatus(System.Object sender, System.EventArgs args)
        {
            if (videoViewIsActive)
            {
                // When the interstitial service reports its status, the busy indicator is hidden
                // and the midroll stopwatch and flag are cleared, so midroll timing starts over.
                if (DependencyService.Get<IAdInterstitial>().getStatus())
                {
                    IsBusy.IsRunning = false;
                    IsBusy.IsVisible = false;
                    midRollWatch.Reset();
                    midRollStarted = false;

                }
                //check first if video player status not ready
                if (videoPlayer.Status == FormsVideoLibrary.VideoStatus.NotReady && !isNotReadyUpdated)
                {
                    // isNotReadyUpdated makes this run once per NotReady phase; the Paused
                    // handling at the end clears it again so a later NotReady is handled anew.
                    midRollWatch.Stop();
                    isNotReadyUpdated = true;
                    isPauseUpdated = false;
                }

                //while video is playing
                if (videoPlayer.Status == FormsVideoLibrary.VideoStatus.Playing)
                {
                    // Marks the main player as the active one, which decides what Ads_AdsClicked
                    // pauses.
                    videoPlayerIsActive = true;
                    videoPlayerForAdsIsActive = false;
                    if (!noAds)
                    {
                        // While a preroll is running the main video must not play, so it is
                        // stopped on every Playing update until prerolls finish.
                        if (PrerollIsPlaying)
                        {
                            if (showingInterstitialAd)
                            {
                                videoPlayer.Stop();
                            }
                            videoPlayer.Stop();
                        }

                        // Starting a Stopwatch that is already running has no effect, so repeated
                        // Playing updates keep counting from the first start.
                        if (AllPrerollsArePlayed || NoPreroll)
                        {
                            midRollWatch.Start();
                        }

                        // Midroll timing example: with MidrollAds[MidrollIndex].ad_time of 30,
                        // RunMidrollAds fires once the stopwatch passes 30 seconds of playing
                        // time, and the watch is reset first so the next ad is timed from zero.
                        if (MidrollAds.Count() > 0 && !MidrollIsPlaying)
                        {
                            if (MidrollIndex < MidrollAds.Count())
                            {
                                if (midRollWatch.Elapsed >= (new TimeSpan(0, 0, Convert.ToInt32(MidrollAds[MidrollIndex].ad_time))))
                                {
                                    midRollWatch.Stop();
                                    midRollWatch.Reset();
                                    await RunMidrollAds();
                                }
                            }
                            else
                            {
                                // When the index has moved past the last midroll it wraps back to
                                // 0, so the list repeats.
                                MidrollIndex = 0;
                            }
                        }

                        // While a midroll interstitial is showing, the main video is held paused
                        // and the stopwatch does not count.
                        if (MidrollIsPlaying && showingInterstitialAd)
                        {
                            videoPlayer.Pause();
                            midRollWatch.Stop();
                            midRollWatch.Reset();
                        }
                    }
                    else
                    {
                        // In this branch a DRM session is started once per playing stretch;
                        // sessionOnGoing is cleared on pause so the next play checks again.
                        if (!sessionOnGoing)
                        {
                            sessionOnGoing = true;
                            // When the status check returns true, playback is stopped and the
                            // prompt is opened before polling starts.
                            if (await drm.checkDrmStatuS())
                            {
                                videoPlayer.Stop();
                                drm.openGenericPrompt(true, false);
                            }
                            drm.startSessionPolling();
                        }
                    }
                    // Flags that a playing stretch happened, so the next Paused update saves
                    // watched seconds exactly once.
                    recordAccumalation = true;
                }

                //while video is paused
                if (videoPlayer.Status == FormsVideoLibrary.VideoStatus.Paused)
                {
                    // Paused time never counts toward the next midroll.
                    midRollWatch.Stop();

                    //auto play video if midroll ad is playing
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
                        midRollWatch.Start();
                    }

                    // Ends the DRM session state on pause; a failure in this call is swallowed and
                    // leaves sessionOnGoing as it was.
                    try
                    {
                        drm.s.Change(-1, -1);
                        sessionOnGoing = false;
                    }
                    catch (Exception e)
                    {

                    }

                    // recordAccumalation is cleared first, so further Paused updates do not save
                    // the same stretch twice.
                    if (recordAccumalation && videoPlayer.Status == FormsVideoLibrary.VideoStatus.Paused)
                    {
                        recordAccumalation = false;
                        if (!noAds)
                        {
                            // Adds this page's secs to the stored total, e.g. 40 local plus 200
                            // accumulated gives 240; secs is zeroed only when the save reports
                            // success, otherwise it is kept and retried on the next pause.
                            int acumulado = (secs + beam.getAccumulatedSecs());
                            if (beam.saveData(beam.SECOND(), acumulado, "none"))
                            {
                                secs = 0;
                            }
                        }
                    }
                }

                // A pause not made by the user clears isNotReadyUpdated, so the NotReady block can
                // run again if the stream drops back to NotReady.
                if (!isUserPaused && videoPlayer.Status == FormsVideoLibrary.VideoStatus.Paused && !isPauseUpdated)
                {
                    isNotReadyUpdated = false;
                    isPauseUpdated = true;
                }
            }
        }
        /// <summary>
        /// Fills MidrollAds from the ads_details loaded by GetPrerollAds, so it must run after that
        /// call, as OnLoadingContent does. The list and MidrollIndex are reset first, so each call
        /// rebuilds the schedule.
        /// </summary>
        public async Task GetMidrollAds()
        {
            try
            {
                string ad_source_url = "";
                string ads_redirect_url = "";
                MidrollAds.Clear();
                MidrollIndex = 0;
                foreach (var ad_detail in ads_details)
                {
                    if (ad_detail.ad_type == "midroll")
                    {
                        // Reset per ad so an ad of another server type never inherits the previous
                        // ad's URLs; such ads keep empty source and redirect values.
                        ad_source_url = "";
                        ads_redirect_url = "";

                        if (ad_detail.ad_server_type == "Muvi")
                        {
                            // For this server type the tag URL returns XML; the media file URL is
                            // read from Ad/InLine/Creatives/Creative/Linear/MediaFiles/MediaFile
                            // and the click target from the matching VideoClicks/ClickThrough.
                            var uri = new Uri(ad_detail.ad_tag_url);
                            string xmlBody;
                            using (HttpClient httpClient = new HttpClient())
                            using (var response2 = await httpClient.GetAsync(uri))
                            {
                                xmlBody = await response2.Content.ReadAsStringAsync();
                            }
                            XDocument doc = XDocument.Parse(xmlBody);
                            // Element returns null for a missing node, so any gap in this path
                            // throws; the catch below then ends the whole loop, leaving only the
                            // midrolls added before it.
                            ad_source_url = doc.Root
                                .Element("Ad")
                                .Element("InLine")
                                .Element("Creatives")
                                .Element("Creative")
                                .Element("Linear")
                                .Element("MediaFiles")
                                .Element("MediaFile")
                                .Value.ToString();

                            ads_redirect_url = doc.Root
                                .Element("Ad")
                                .Element("InLine")
                                .Element("Creatives")
                                .Element("Creative")
                                .Element("Linear")
                                .Element("VideoClicks")
                                .Element("ClickThrough")
                                .Value.ToString();
                        }
                        // Copies every field of the settings entry and replaces ad_source and
                        // ad_url_link with the values resolved above.
                        MidrollAds.Add(new MileTro.Models.TestAds()
                        {
                            id = ad_detail.id,
                            ad_type = ad_detail.ad_type,
                            skippable = ad_detail.skippable,
                            permalink = ad_detail.permalink,
                            ad_time = ad_detail.ad_time,
                            ad_table_id = ad_detail.ad_table_id,
                            ad_tag_url = ad_detail.ad_tag_url,
                            ad_source = ad_source_url,
                            ad_url_link = ads_redirect_url,
                            ad_server_type = ad_detail.ad_server_type,
                            ads_settings_status = ad_detail.ads_settings_status,
                            ad_status = ad_detail.ad_status,
                            created_by = ad_detail.created_by,
                            created_date = ad_detail.created_date,
                            updated_by = ad_detail.updated_by,
                            updated_date = ad_detail.updated_date,
                            content_name = ad_detail.content_name,
                            provider_name = ad_detail.provider_name,
                            numbering = ad_detail.numbering
                        });
                    }
                }
            }
            catch (Exception e)
            {

            }

        }
        /// <summary>
        /// Fetches the ad settings for ads_permalink, replaces ads_details with them and builds
        /// PrerollAds in server order. GetMidrollAds relies on the ads_details loaded here.
        /// </summary>
        public async Task GetPrerollAds()
        {
            try
            {
                string ad_source_url = "";
                string ads_redirect_url = "";


                // The status code is not checked; a non-JSON body makes the deserialization throw,
                // the catch swallows it and PrerollAds stays empty, which OnLoadingContent treats
                // as having no preroll.
                string ads_details_temp = await (await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/cms/get-app-ads-settings-details?permalink=" + ads_permalink))).Content.ReadAsStringAsync();

                // Both PrerollIndex and PrerollAds are reset, so a newly chosen channel starts its
                // prerolls from the first one.
                ads_details.Clear();
                ads_details = JsonConvert.DeserializeObject<ObservableCollection<MileTro.Models.TestAds>>(ads_details_temp);

                PrerollIndex = 0;

                PrerollAds.Clear();
                foreach (var ad_detail in ads_details)
                {
                    if (ad_detail.ad_type == "preroll")
                    {
                        ad_source_url = "";
                        ads_redirect_url = "";

                        // Uses the same XML path as GetMidrollAds, and a missing node stops the
                        // loop the same way.
                        if (ad_detail.ad_server_type == "Muvi")
                        {
                            var uri = new Uri(ad_detail.ad_tag_url);
                            string xmlBody;
                            using (HttpClient httpClient = new HttpClient())
                            using (var response2 = await httpClient.GetAsync(uri))
                            {
                                xmlBody = await response2.Content.ReadAsStringAsync();
                            }
                            XDocument doc = XDocument.Parse(xmlBody);
                            ad_source_url = doc.Root
                                .Element("Ad")
                                .Element("InLine")
                                .Element("Creatives")
                                .Element("Creative")
                                .Element("Linear")
                                .Element("MediaFiles")
                                .Element("MediaFile")
                                .Value.ToString();

                            ads_redirect_url = doc.Root
                                .Element("Ad")
                                .Element("InLine")
                                .Element("Creatives")
                                .Element("Creative")
                                .Element("Linear")
                                .Element("VideoClicks")
                                .Element("ClickThrough")
                                .Value.ToString();
                        }

                        PrerollAds.Add(new MileTro.Models.TestAds()
                        {
                            id = ad_detail.id,
                            ad_type = ad_detail.ad_type,
                            skippable = ad_detail.skippable,
                            permalink = ad_detail.permalink,
                            ad_time = ad_detail.ad_time,
                            ad_table_id = ad_detail.ad_table_id,
                            ad_tag_url = ad_detail.ad_tag_url,
                            ad_source = ad_source_url,
                            ad_url_link = ads_redirect_url,
                            ad_server_type = ad_detail.ad_server_type,
                            ads_settings_status = ad_detail.ads_settings_status,
                            ad_status = ad_detail.ad_status,
                            content_name = ad_detail.content_name,
                            provider_name = ad_detail.provider_name,
                            numbering = ad_detail.numbering

                        });
                    }
                }
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Switches the page to a chosen channel. The order matters: ad settings must be loaded
        /// before the ads decision, location and subscription run before playback starts, and
        /// VideoUpdateStatus is attached only after the player source is set.
        /// </summary>
        public async Task OnLoadingContent(ViewLiveTv.LiveNowObject _chosenContent, ObservableCollection<ViewLiveTv.LiveNowObject> liveChannels)
        {
            await GetMobileBannerStatus();

            // Setting ItemsSource to null first makes the list rebind even when the same
            // collection instance is passed again.
            ChannelListView.ItemsSource = null;
            ChannelListView.ItemsSource = liveChannels;

            report_data.source = "APP";
            // Every channel is reset to the plain style, then only the one whose name matches the
            // chosen channel gets the red watching style; matching is by name, so channels with
            // the same name would all be marked.
            foreach (var liveChannel in liveChannels)
            {
                liveChannel.ChannelStatus = "LIVE CHANNEL";
                liveChannel.ColorStatus = "#b4b4b4";
                liveChannel.OutlineColor = Color.Transparent;
                if (liveChannel.LiveChannelName == _chosenContent.LiveChannelName)
                {
                    liveChannel.ChannelStatus = "WATCHING NOW";
                    liveChannel.ColorStatus = "#ff4040";
                    liveChannel.OutlineColor = Color.FromHex("#ff4040");
                }

            }

            // ads_permalink must be set before GetPrerollAds, which builds its request URL from
            // it.
            ContentPermalink = _chosenContent.Permalink;
            ads_permalink = _chosenContent.Permalink;
            original_source = _chosenContent.VideoUrl;

            GetContentDetails();

            // Sizes the list to show all rows without scrolling, e.g. 6 channels at RowHeight 80
            // give 485.
            ChannelListView.HeightRequest = liveChannels.Count() * ChannelListView.RowHeight + 5;

            await GetPrerollAds();
            await GetUserLocation();

            await checkIfSubscribed();

            isUserPaused = false;
            {
                chosenContent = _chosenContent;
                ChosenVideoUrl = _chosenContent.VideoUrl;
            }

            IsBusy.IsRunning = false;
            IsBusy.IsVisible = false;
            VideoGrid.IsVisible = true;

            GetSelectedVideoDetails(_chosenContent.Permalink);

            // Inside the unbroadcast window playback is stopped and the prompt shown, and none of
            // the ad, sizing or tracking steps below run.
            if (DateTime.Now >= unbroadcastStartTime && DateTime.Now <= unbroadcastEndTime)
            {
                videoPlayer.Stop();
                notBroadcastingPrompt.IsVisible = true;
            }
            else
            {
                if (!noAds)
                {
                    // Whether prerolls exist decides the path: with prerolls, the video area is
                    // disabled while RunPrerollAds plays them; without, NoPreroll lets
                    // VideoUpdateStatus start midroll timing as soon as the main video plays.
                    if (PrerollAds.Count() > 0)
                    {
                        videoContainter.IsEnabled = false;
                        await RunPrerollAds();

                        await GetMidrollAds();
                    }
                    else
                    {
                        NoPreroll = true;
                        VideoGrid.IsEnabled = true;
                        videoContainter.IsEnabled = true;
                        videoControlButton.IsVisible = true;
                        videoControlButton.IsEnabled = true;
                        videoPlayer.Source = FormsVideoLibrary.VideoSource.FromUri(original_source);
                        videoPlayer.Play();
                        // Removing before adding keeps exactly one subscription when a channel is
                        // loaded again on the same page.
                        videoPlayer.UpdateStatus -= VideoUpdateStatus;
                        videoPlayer.UpdateStatus += VideoUpdateStatus;

                        await GetMidrollAds();
                    }
                }
                else
                {
                    // With noAds the source is set and the handler attached, but Play is not
                    // called here.
                    videoPlayer.Source = FormsVideoLibrary.VideoSource.FromUri(original_source);
                    videoPlayer.UpdateStatus -= VideoUpdateStatus;
                    videoPlayer.UpdateStatus += VideoUpdateStatus;
                }

                // Height follows the page width, e.g. a width of 400 gives about 224.7.
                videoPlayer.HeightRequest = Application.Current.MainPage.Width / 1.78;

                // Copies the main player's current laid-out Height, not the request just set
                // above.
                videoPlayerForAds.HeightRequest = videoPlayer.Height;

                await GetUserBandwidth();
                isUpdated = false;
                // The channel's Description must be a JSON object with a "ga" key; otherwise the
                // parse or the indexer throws out of this method to its caller.
                JObject json = JObject.Parse(_chosenContent.Description);
                TrackingID = json["ga"].ToString();
                DependencyService.Get<App.IGAService>().Track_App_Page("/channel/" + chosenContent.Permalink, "SKYLINE | CHANNEL > " + chosenContent.LiveChannelName);
                DependencyService.Get<App.IGAService>().Track_Multi_App_Page("/channel/" + chosenContent.Permalink, "SKYLINE | CHANNEL > " + chosenContent.LiveChannelName, json["ga"].ToString());
                // Expects the "UserData" preference to hold JSON with an Email field; the event is
                // sent both with the app-wide tracking ID from Properties and with the channel's
                // own ID.
                dynamic array = JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
                var GATrackingID = App.Current.Properties["GATrackingID"];
                DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Play Live Channel", _chosenContent.LiveChannelName, array["Email"].ToString(), GATrackingID.ToString());
                DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Play Live Channel", _chosenContent.LiveChannelName, array["Email"].ToString(), json["ga"].ToString());
                IsBusy.IsRunning = true;

                // From here on VideoUpdateStatus stops ignoring player updates.
                videoViewIsActive = true;

                UpdateViewLogs();

            }

            // Set on both branches so the page's bindings resolve against this page.
            BindingContext = this;
        }

        /// <summary>
        /// Fills report_data.country, region and city from the device's last known location, or
        /// sets all three to empty strings whenever any step yields nothing.
        /// </summary>
        public async Task GetUserLocation()
        {
            // This permission status is only used on non-iOS platforms; on iOS the gate is the
            // tracking authorization status below.
            var statusLocation = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
            if (Device.RuntimePlatform == "iOS")
            {
                if (AppTrackingTransparency.ATTrackingManager.TrackingAuthorizationStatus == AppTrackingTransparency.ATTrackingManagerAuthorizationStatus.Authorized)
                {
                    // Only the last known location is used, so no new position fix is requested
                    // here and a device with none stored yields empty fields.
                    var location = await Geolocation.GetLastKnownLocationAsync();
                    if (location != null)
                    {
                        double latitude = location.Latitude;
                        double longitude = location.Longitude;
                        IEnumerable<Placemark> placemarks = await Geocoding.GetPlacemarksAsync(latitude, longitude);

                        // Only the first placemark from reverse geocoding is used; a null or empty
                        // result falls through to empty strings.
                        Placemark placemark = placemarks?.FirstOrDefault();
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
            else if (statusLocation == PermissionStatus.Granted)
            {
                // Same lookup as the iOS branch, reached only when location permission is already
                // granted; this method never requests it.
                var location = await Geolocation.GetLastKnownLocationAsync();
                if (location != null)
                {
                    double latitude = location.Latitude;
                    double longitude = location.Longitude;
                    IEnumerable<Placemark> placemarks = await Geocoding.GetPlacemarksAsync(latitude, longitude);

                    Placemark placemark = placemarks?.FirstOrDefault();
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
    }
}
