/*
 * Loads one video's details and ads, then starts either the preroll chain or the video itself, and
 * handles each status update of the main player. GetContentDetails is the entry point: it awaits
 * GetPrerollAds, starts GetUserLocation without awaiting it, requests the content and video
 * details, builds the quality list and labels, then runs prerolls or plays directly, and after
 * that calls GetOtherAds. GetOtherAds reuses the ads_details list that GetPrerollAds downloaded,
 * so it must run after it. VideoUpdateStatus, attached to the main player's UpdateStatus, decides
 * on each Playing tick whether a midroll or the postroll chain is due, runs DRM checks when ads
 * are off, and saves watched seconds on pause. All ad reporting goes through the shared
 * report_data object that the ad-playing code also writes.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Xml.Serialization;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using FormsVideoLibrary;
using System.Linq;
using Plugin.Connectivity;
using Syncfusion.ListView.XForms;
using Syncfusion.DataSource;
using Plugin.InAppBilling;
using Syncfusion.ListView.XForms.Control.Helpers;
using System.Net.Http.Headers;
using MileTro.Services;
using Syncfusion.SfNavigationDrawer.XForms;
using MileTro.Models;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Web;

namespace MileTro.Views.TabletView
{
    public partial class PlayVODTabletView : Xamarin.Forms.ContentPage, FormsControls.Base.IAnimationPage
    {
        /// <summary>
        /// Any exception ends the method silently, but the finally block still shows the player and
        /// sets UpperGrid to the container width divided by 1.78, e.g. a 1280-wide container gives
        /// a height of about 719.
        /// </summary>
        public async Task GetContentDetails(string Permalink)
        {
            try
            {
                ads_permalink = Permalink;

                // Awaited before the details request, so PrerollAds and ads_details are filled by
                // the time the preroll decision is made further down.
                await GetPrerollAds();

                // Not awaited: the location lookup runs alongside the requests and fills
                // report_data.country, region and city whenever it completes.
                GetUserLocation();

                var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-details?permalink=" + Permalink));

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var details = JObject.Parse(content);
                    JContainer c = (JContainer)JsonConvert.DeserializeObject(content);

                    // Any value of is_ppv other than 1 leaves ISPPV false.
                    ISPPV = Convert.ToInt32(details["data"]["is_ppv"]) == 1;

                    // The second request is built from two ids in the first response, muvi_uniq_id
                    // and movie_stream_uniq_id.
                    var response2 = await App.hTTPClient.GetAsync(
                new Uri(App.apiLink + "/content/get-video-details?content_uniq_id=" + details["data"]["muvi_uniq_id"].ToString() + "&stream_uniq_id=" + details["data"]["movie_stream_uniq_id"].ToString()));

                    if (response2.IsSuccessStatusCode)
                    {
                        var content2 = await response2.Content.ReadAsStringAsync();
                        var details2 = JObject.Parse(content2);
                        JContainer c2 = (JContainer)JsonConvert.DeserializeObject(content2);

                        // Reported resolution when no videoDetails entry has the same url as
                        // videoUrl.
                        video_resolution = "240";

                        VideoProfiling = new ObservableCollection<TrailersContentPage.VideoProfile>();
                        // Each videoDetails entry becomes one quality option in VideoProfiling;
                        // the entry whose url equals videoUrl sets video_resolution, which is sent
                        // to analytics below.
                        foreach (var item in c2["videoDetails"])
                        {

                            string temp_resolution = item["resolution"].ToString();
                            // A "BEST" entry is labelled one step above the second entry's
                            // resolution: if entry [1] is "480" the option shows "720", if it is
                            // "144" it shows "240". With only one entry, or a second resolution
                            // outside that list, the label stays "BEST".
                            if (item["resolution"].ToString() == "BEST" && c2["videoDetails"].Count() > 1)
                            {
                                if (c2["videoDetails"][1]["resolution"].ToString() == "720")
                                {
                                    temp_resolution = "1080";
                                }
                                else if (c2["videoDetails"][1]["resolution"].ToString() == "480")
                                {
                                    temp_resolution = "720";
                                }
                                else if (c2["videoDetails"][1]["resolution"].ToString() == "360")
                                {
                                    temp_resolution = "480";
                                }
                                else if (c2["videoDetails"][1]["resolution"].ToString() == "240")
                                {
                                    temp_resolution = "360";
                                }
                                else if (c2["videoDetails"][1]["resolution"].ToString() == "144")
                                {
                                    temp_resolution = "240";
                                }

                            }

                            VideoProfiling.Add(new TrailersContentPage.VideoProfile { VideoLabel = temp_resolution, VideoUrl = item["url"].ToString() });

                            // video_resolution takes the raw resolution, so when the playing url
                            // is the BEST entry it is reported as "BEST", not as the derived
                            // label.
                            if (details2["videoUrl"].ToString() == item["url"].ToString())
                            {
                                video_resolution = item["resolution"].ToString();
                            }
                        }

                        this.videoName = details["data"]["name"].ToString();
                        this.MovieId = details["data"]["id"].ToString();
                        this.StreamId = details["data"]["movie_stream_id"].ToString();


                        // Stopping and clearing the source first drops any stream already loaded
                        // before the new one is chosen below.
                        videoPlayer.Stop();

                        videoPlayer.Source = VideoSource.FromUri("");

                        await GetUserBandwidth();

                        // VODGATrackingID is optional and gives null when absent; GATrackingID is
                        // read through the indexer, so if it is missing the exception ends the
                        // method through the catch.
                        String TrackingID = Application.Current.Properties.TryGetValue("VODGATrackingID", out var vodTracking) ? vodTracking as string : null;

                        string userData = Preferences.Get("UserData", "Empty");
                        JContainer json = (JContainer)JsonConvert.DeserializeObject(userData);

                        Object e = Application.Current.Properties["GATrackingID"];
                        string GATrackinID = e.ToString();

                        FormattedString fs = new FormattedString();


                        SelectedVideoDuration.Text = details["data"]["video_duration"].ToString();
                        SelectedVideoGenre.Text = details["data"]["custom_meta_data"]["episode_genre"].ToString();
                        SelectedVideoCast.Text = details["data"]["custom_meta_data"]["cast1"].ToString();
                        SelectedVideoDirector.Text = details["data"]["custom_meta_data"]["director1"].ToString();

                        // An empty story description is shown as "No description available".
                        string description = details["data"]["story"]["desc"].ToString() == "" ? "No description available" : details["data"]["story"]["desc"].ToString();

                        _LiveChannelName.Text = description;

                        await checkIfSubscribed();


                        // original_source is the main stream: it is loaded here when there are no
                        // prerolls, and by EndAd after the last preroll otherwise.
                        original_source = details2["videoUrl"].ToString();
                        report_data.source = "APP";

                        // With noAds the source is set and the handler attached, but playback is
                        // not started here.
                        if (!noAds)
                        {
                            midRollShown = false;
                            postRollShown = false;


                            // With prerolls the container is disabled and the first preroll is
                            // started; the midroll and postroll lists are only built after
                            // RunPrerollAds returns.
                            if (PrerollAds.Count() > 0)
                            {
                                videoContainter.IsEnabled = false;
                                await RunPrerollAds();
                                await GetOtherAds();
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
                                // The remove-then-add pair keeps a single subscription from this
                                // method however many times it runs.
                                videoPlayer.UpdateStatus -= VideoUpdateStatus;
                                videoPlayer.UpdateStatus += VideoUpdateStatus;

                                await GetOtherAds();
                            }
                        }else{
                            videoPlayer.Source = FormsVideoLibrary.VideoSource.FromUri(original_source);
                            videoPlayer.UpdateStatus -= VideoUpdateStatus;
                            videoPlayer.UpdateStatus += VideoUpdateStatus;
                        }

                        // Repeated after both branches, so the handler ends up attached whichever
                        // path ran, still only once from here.
                        videoPlayer.UpdateStatus -= VideoUpdateStatus;
                        videoPlayer.UpdateStatus += VideoUpdateStatus;
                        // Analytics: the resolution event goes to GATrackingID and the play event
                        // to three targets; json["Email"] must exist in the stored UserData or the
                        // exception goes to the catch.
                        DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Video Resolution", details["data"]["name"].ToString(), video_resolution, GATrackinID);

                        DependencyService.Get<App.IGAService>().Track_App_Event("Play Video On Demand", details["data"]["name"].ToString(), json["Email"].ToString());

                        DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Play Video On Demand", details["data"]["name"].ToString(), json["Email"].ToString(), TrackingID);

                        DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Play Video On Demand", details["data"]["name"].ToString(), json["Email"].ToString(), GATrackinID);
                    }



                    // Set only when the content-details request succeeded, whether or not the
                    // video-details request did.
                    BindingContext = this;
                }

            }
            catch (Exception ex)
            {
            }
            finally
            {
                this.videoPlayer.IsVisible = true;
                this.UpperGrid.HeightRequest = this.videoContainter.Width / 1.78;

            }

        }

        /// <summary>
        /// VideoUpdateStatus ignores every status update while this is false.
        /// </summary>
        public bool videoViewIsActive { get; set; }

        /// <summary>
        /// Set once the slider drag handlers are attached, so VideoUpdateStatus adds them only once
        /// per page.
        /// </summary>
        private bool sliderHandlersAdded;

        /// <summary>
        /// Fills report_data.country, region and city from the last known location,
        /// reverse-geocoded to its first placemark; every path where that is not possible sets all
        /// three to "". On iOS the gate is App Tracking Transparency authorization, elsewhere the
        /// location permission; the permission status is read on all platforms but used only off
        /// iOS.
        /// </summary>
        public async Task GetUserLocation()
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);

            if (Device.RuntimePlatform == Device.iOS)
            {
                if (AppTrackingTransparency.ATTrackingManager.TrackingAuthorizationStatus ==
                    AppTrackingTransparency.ATTrackingManagerAuthorizationStatus.Authorized)
                {
                    var location = await Geolocation.GetLastKnownLocationAsync();

                    if (location != null)
                    {
                        var lat = location.Latitude;
                        var lon = location.Longitude;

                        var placemarks = await Geocoding.GetPlacemarksAsync(lat, lon);

                        // placemarks may be null or empty; either way placemark is null and the
                        // fields are blanked.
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
                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    var location = await Geolocation.GetLastKnownLocationAsync();

                    if (location != null)
                    {
                        var lat = location.Latitude;
                        var lon = location.Longitude;

                        var placemarks = await Geocoding.GetPlacemarksAsync(lat, lon);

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
        }

        /// <summary>
        /// Downloads the ad settings for ads_permalink, keeps the whole list in ads_details for
        /// GetOtherAds, and rebuilds PrerollAds with only the "preroll" entries. PrerollIndex is
        /// reset so the chain starts from the first preroll.
        /// </summary>
        public async Task GetPrerollAds()
        {

            try
            {

                var response = await App.hTTPClient.GetAsync(
                new Uri(App.apiLink + "/cms/get-app-ads-settings-details?permalink=" + ads_permalink));
                var content = await response.Content.ReadAsStringAsync();

                ads_details.Clear();
                ads_details = JsonConvert.DeserializeObject<ObservableCollection<TestAds>>(content);

                PrerollIndex = 0;
                PrerollAds.Clear();

                foreach (TestAds ad_detail in ads_details)
                {
                    var ad_source_url = "";
                    var ads_redirect_url = "";

                    if (ad_detail.ad_type != "preroll")
                    {
                        continue;
                    }

                    // For a Muvi ad the tag URL returns XML; the MediaFile of the first
                    // Ad/InLine/Creatives/Creative/Linear becomes ad_source and its ClickThrough
                    // becomes ad_url_link. A missing element makes .Value throw, which ends the
                    // whole loop in the catch and leaves every later preroll out.
                    if (ad_detail.ad_server_type == "Muvi")
                    {

                        Uri uri = new Uri(ad_detail.ad_tag_url);
                        HttpClient httpclient = new HttpClient();
                        HttpResponseMessage response_xml = await httpclient.GetAsync(uri);
                        var content_xml = await response_xml.Content.ReadAsStringAsync();

                        var xml_response = XDocument.Parse(content_xml);

                        ad_source_url = xml_response.Root.Element("Ad")
                            .Element("InLine")
                            .Element("Creatives")
                            .Element("Creative")
                            .Element("Linear")
                            .Element("MediaFiles")
                            .Element("MediaFile").Value.ToString();

                        ads_redirect_url = xml_response.Root.Element("Ad")
                            .Element("InLine")
                            .Element("Creatives")
                            .Element("Creative")
                            .Element("Linear")
                            .Element("VideoClicks")
                            .Element("ClickThrough").Value.ToString();




                    }




                    // Non-Muvi prerolls are kept with empty ad_source and ad_url_link; RunAd then
                    // shows a Google interstitial or ends them at once.
                    PrerollAds.Add(new TestAds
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
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Rebuilds MidrollAds and PostrollAds from ads_details, so GetPrerollAds must have loaded
        /// it first, and resets PostrollIndex and current_index for the new video. The tag URL of
        /// every Muvi ad is fetched again, prerolls included, though prerolls are not added here.
        /// An unsuccessful response leaves ad_source empty, so RunAd later ends that ad unplayed.
        /// </summary>
        public async Task GetOtherAds() {
            
            try
            {
                MidrollAds.Clear();
                PostrollAds.Clear();
                PostrollIndex = 0;
                current_index = 0;
                foreach (TestAds ad_detail in ads_details)
                {
                    var ad_source_url = "";
                    var ads_redirect_url = "";

                    if (ad_detail.ad_server_type == "Muvi")
                    {

                        Uri uri = new Uri(ad_detail.ad_tag_url);
                        HttpClient httpclient = new HttpClient();
                        HttpResponseMessage response_xml = await httpclient.GetAsync(uri);

                        if (response_xml.IsSuccessStatusCode)
                        {
                            var content_xml = await response_xml.Content.ReadAsStringAsync();

                            var xml_response = XDocument.Parse(content_xml);

                            ad_source_url = xml_response.Root.Element("Ad")
                                .Element("InLine")
                                .Element("Creatives")
                                .Element("Creative")
                                .Element("Linear")
                                .Element("MediaFiles")
                                .Element("MediaFile").Value.ToString();

                            ads_redirect_url = xml_response.Root.Element("Ad")
                                .Element("InLine")
                                .Element("Creatives")
                                .Element("Creative")
                                .Element("Linear")
                                .Element("VideoClicks")
                                .Element("ClickThrough").Value.ToString();

                        }


                    }


                    // Midrolls start with already_played false; the status handler sets it when it
                    // launches one, so each midroll plays at most once per load.
                    if (ad_detail.ad_type == "midroll") {

                        MidrollAds.Add(new TestAds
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
                            numbering = ad_detail.numbering,
                            already_played = false
                        });

                    } else if (ad_detail.ad_type == "postroll") {

                        PostrollAds.Add(new TestAds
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
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Acts only while videoViewIsActive. On Playing it resizes the container once, hooks the
        /// slider handlers the first time, and with ads on either starts the postroll chain in the
        /// last second or runs a due midroll; with ads off it runs the DRM session checks. On
        /// Paused it resumes after a midroll interstitial, ends DRM polling and saves watched
        /// seconds for non-subscribers.
        /// </summary>
        public async void VideoUpdateStatus(object sender, EventArgs e)
        {
            if (videoViewIsActive)
            {
                // When getStatus() is true the loading spinner is hidden and the page content
                // shown.
                if (DependencyService.Get<IAdInterstitial>().getStatus())
                {
                    IsBusy.IsRunning = false;
                    IsBusy.IsVisible = false;
                    Content.IsVisible = true;
                }

                if (videoPlayer.Status == VideoStatus.Playing)
                    {

                    if (!heightChanged)
                    {
                        // -1 resets HeightRequest to automatic; if the container is then under 375
                        // high it is held at 375.
                        videoContainter.HeightRequest = -1;
                        if (videoContainter.Height < 375)
                        {
                            videoContainter.HeightRequest = 375;
                        }

                    }

                        videoPlayerIsActive = true;
                        videoPlayerForAdsIsActive = false;
                        if (!sliderHandlersAdded)
                        {
                        sliderHandlersAdded = true;
                        // These lambdas cannot be removed later, which is why sliderHandlersAdded
                        // guards them.
                        VideoSlider.DragStarted += (s, ee) => videoPlayer.Pause();

                        VideoSlider.DragCompleted += async (s, ee) =>
                        {
                            if (!noAds)
                            {
                                // After a drag back to 0:00 playback resumes and the midroll scan
                                // restarts from the first ad. Otherwise the loop walks from the
                                // last midroll down and runs the first unplayed one the new
                                // position has reached; e.g. ad_times 60, 300, 600 and a drag to
                                // 7:00: i=2 is not reached so play resumes, then i=1 is reached
                                // and runs.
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
                                            for (var i = MidrollAds.Count() - 1; i >= 0; i--)
                                            {
                                                // ad_time is read as whole seconds; new TimeSpan(0,
                                                // 0, s) accepts values above 59, so "300" means
                                                // 5:00.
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
                                                        // A reached midroll that has already played sets
                                                        // AllMidrollsArePlayed, which stops the tick-time
                                                        // scan below when there were no prerolls; the loop
                                                        // goes on to lower entries.
                                                        AllMidrollsArePlayed = true;
                                                    }

                                                }
                                                else
                                                {
                                                    // A midroll not yet reached resumes playback and
                                                    // resets current_index to 0; the loop then checks
                                                    // the entries with lower ad_time.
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
                                videoPlayer.Play();
                            }
                        };
                        }


                        if (!noAds)
                        {
                            // While a preroll's interstitial is showing, the main video is kept
                            // stopped.
                            if (PrerollIsPlaying && showingInterstitialAd)
                            {
                                videoPlayer.Stop();
                            }

                        // Within the last second the handler waits 1 s, then starts the postroll
                        // chain once, detaching itself first so later ticks cannot start it again.
                        if (videoPlayer.TimeToEnd < new TimeSpan(0, 0, 1)) {
                            await Task.Delay(1000);
                            if (PostrollAds.Count() >0 &&  !PostrollIsPlaying) {
                                videoPlayer.UpdateStatus -= VideoUpdateStatus;
                                
                                await RunPostrollAds();
                            }
                        } else {

                            // Midrolls are scanned after all prerolls played, or when there were
                            // none and not every reached midroll has played. The check
                            // current_index <= i skips entries below the last one run: after index
                            // 1 plays, only indexes 1 and up are considered on later ticks.
                            if (AllPrerollsArePlayed || (NoPreroll && !AllMidrollsArePlayed)) {

                                

                                if(!MidrollIsPlaying){
                                    if(MidrollAds.Count() > 0)
                                    {
                                        for (var i = MidrollAds.Count() - 1; i >= 0; i--)
                                        {
                                          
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
                                                    AllMidrollsArePlayed = true;
                                                }
                                            }


                                        }
                                    }else{
                                        NoMidroll=true;
                                    }
                                    
                                }
                            }

                        }

                            // A midroll shown as an interstitial keeps the main video paused; the
                            // Paused branch resumes it once mustAutoPlay() reports true.
                            if (MidrollIsPlaying && showingInterstitialAd)
                            {
                                
                            videoPlayer.Pause();
                            }
                        }
                        else
                        {
                            // With ads off: on iOS a saved POSITION is restored, and the DRM
                            // status check and session polling start once per session, guarded by
                            // sessionOnGoing, which the Paused branch clears.
                            drm.stop = false;


                            if (POSITION != new TimeSpan(0) && Device.RuntimePlatform == Device.iOS)
                            {
                                setPosition();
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
                    // Marks that playback has run, so the next pause saves the watched time.
                    recordAccumalation = true;

                }

                if (videoPlayer.Status == VideoStatus.Paused)
                    {

                    if (MidrollIsPlaying)
                    {
                        // After a midroll interstitial, mustAutoPlay() true means the video should
                        // resume: setMustAutoPlay() is called, the controls are re-enabled and the
                        // flags cleared before playback restarts.
                        if (DependencyService.Get<IAdInterstitial>().mustAutoPlay())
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
                    }

                    try
                    {
                        drm.s.Change(-1, -1);

                        // Cleared so the next Playing tick starts a new DRM session check.
                        sessionOnGoing = false;
                    }
                    catch (Exception ex)
                    { }



                    // Only the first pause after playback saves time, since recordAccumalation is
                    // cleared here and set again on the next Playing tick. Non-subscribers send
                    // secs plus beam.getAccumulatedSecs(), e.g. 40 + 120 = 160, and secs is reset
                    // to 0 only when saveData succeeds.
                    if (recordAccumalation && videoPlayer.Status == VideoStatus.Paused)
                    {
                        recordAccumalation = false;

                        if (!userIsSubscribed)
                        {
                            int toSend = secs + beam.getAccumulatedSecs();

                            if (beam.saveData(beam.SECOND(), toSend, "none"))
                            {
                                secs = 0;
                            }
                       }
                    }



                }
            }

        }
    }
}
