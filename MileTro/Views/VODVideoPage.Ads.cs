/*
 * Runs the ad phases around the main video. GetPrerollAds fetches the ad settings for
 * ads_permalink and keeps the preroll entries. GetOtherAds sorts the same ads_details into
 * MidrollAds and PostrollAds, so it must run after GetPrerollAds. The Run methods play one entry
 * per call: either an interstitial shown through IAdInterstitial, or an in-player clip whose URLs
 * come from the ad tag's VAST XML and which plays in videoPlayerForAds. OnSkipButtonClicked either
 * starts the next ad or hides the ad area and resumes videoPlayer. Each view, skip or click is
 * posted through SaveReports using the shared report_data.
 */
using MileTro.Models;
using MileTro.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FormsVideoLibrary;
using System.ComponentModel;
using Xamarin.Auth;
using System.Security.Cryptography;
using CarouselView.FormsPlugin.Abstractions;

namespace MileTro.Views
{
    public partial class VODVideoPage : ContentPage, INotifyPropertyChanged, FormsControls.Base.IAnimationPage
    {
        //Functions
        public async Task RunPrerollAds()
        {
            // Plays the preroll at PrerollIndex. The shared report_data is overwritten with this
            // ad's fields and the stored user's email, so later reports describe this ad until
            // another Run call replaces them. Any exception, such as an index past the end or
            // missing UserData, clears PrerollIsPlaying and still advances the index.
            try
            {
                PrerollIsPlaying = true;
                report_data.ad_table_id = this.PrerollAds[PrerollIndex].ad_table_id;
                report_data.ad_type = this.PrerollAds[PrerollIndex].ad_type;
                report_data.skippable = this.PrerollAds[PrerollIndex].skippable;
                report_data.permalink = this.PrerollAds[PrerollIndex].permalink;
                report_data.ad_server_type = this.PrerollAds[PrerollIndex].ad_server_type;
                report_data.content_name = this.PrerollAds[PrerollIndex].content_name;
                var data = JsonConvert.DeserializeObject(Xamarin.Essentials.Preferences.Get("UserData", "Empty")) as JContainer;
                report_data.email = data["Email"].ToString();
                report_data.provider_name = this.PrerollAds[PrerollIndex].provider_name;

                await Task.Delay(100);
                if (PrerollAds[PrerollIndex].ad_type == "preroll")
                {
                    // Interstitial branch. The main player is stopped and set to the bundled black
                    // clip, so the content does not play behind the interstitial. The ad player
                    // gets the same clip, paused, with VideoAdUpdateStatus attached. The grid is
                    // disabled and the spinner runs. ads_source is emptied because no in-player
                    // clip plays.
                    if (PrerollAds[PrerollIndex].ad_server_type == "Google")
                    {
                        showingInterstitialAd = true;
                        videoPlayer.Stop();
                        DependencyService.Get<IAdInterstitial>().ShowAd();
                        videoPlayer.Source = VideoSource.FromResource("black_video.mp4");
                        videoPlayer.Stop();
                        this.VideoContainerForAds.IsVisible = true;
                        this.videoPlayerForAds.Source = VideoSource.FromResource("black_video.mp4");
                        this.videoPlayerForAds.Pause();
                        videoPlayerForAds.UpdateStatus += VideoAdUpdateStatus;
                        this.videoControlButton.IsEnabled = false;
                        IsBusy.IsRunning = true;
                        this.IsBusy.IsVisible = true;
                        this.midRollShown = false;
                        this.postRollShown = false;
                        this.VideoGrid.IsEnabled = false;
                        element_used_count++;
                        this.ads_source = "";
                    }
                    else if (PrerollAds[PrerollIndex].ad_server_type == "Muvi" &&  PrerollAds[PrerollIndex].ad_source != ""){
                        LocalAdIsPlaying = true;
                        this.ads.IsEnabled = false;
                        // Resizing and revealing the ad container is queued on the main thread.
                        // The source and Play below are set straight away, possibly before that
                        // queued layout has run.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            VideoForAdsRowHeight.Height = GridLength.Auto;
                            this.videoPlayerForAds.HeightRequest = this.videoPlayer.Height;
                            this.VideoContainerForAds.IsVisible = true;
                            this.videoPlayerForAds.IsVisible = true;
                        });
                       
                        videoPlayerForAds.Source = VideoSource.FromUri(PrerollAds[PrerollIndex].ad_source);
                        videoPlayerForAds.Play();
                        videoPlayerForAds.UpdateStatus += VideoAdUpdateStatus;

                        // Check if skip button is enabled
                        if (PrerollAds[PrerollIndex].skippable == "1")
                        {
                            // A skippable value other than "1" or "0" leaves show_ads_button as it
                            // was.
                            this.show_ads_button = true;
                        }
                        else if (PrerollAds[PrerollIndex].skippable == "0")
                        {
                            this.show_ads_button = false;
                        }
                       
                        // The main play and control buttons stay hidden while the clip plays.
                        // OnSkipButtonClicked brings them back.
                        this.videoPlayButton.IsEnabled = false;
                        this.videoPlayButton.IsVisible = false;
                        this.videoControlButton.IsVisible = false;

                        ad_link_label.IsVisible = true;
                       
                        this.ads_source = PrerollAds[PrerollIndex].ad_source;
                        // element_used_count rises once for each ad started in either branch.
                        element_used_count++;
                        // The "view" report is posted as the clip starts, not when it finishes.
                        this.report_data.action = "view";

                        //Muvi Redirect function
                        if(PrerollAds[PrerollIndex].ad_url_link != "")
                        {
                            // With a click-through URL, the label shows " Visit: " plus the URL
                            // and test_link opens it. With an empty link, the previous
                            // ads_redirection_url and label text are left in place.
                            ad_redirection_link.Text = " Visit: " + PrerollAds[PrerollIndex].ad_url_link;
                            this.ads_redirection_url = PrerollAds[PrerollIndex].ad_url_link;
                        }

                        this.ads_showing = true;
                        SaveReports(report_data);
                    }
                }
               
                // The index advances after every attempt, whichever branch ran. The guard caps it
                // at the list count: with 2 ads it goes 0, 1, then 2, and at 2 OnSkipButtonClicked
                // stops running prerolls.
                if(PrerollIndex < PrerollAds.Count())
                {
                    PrerollIndex++;
                }
            } catch(Exception)
            {
                PrerollIsPlaying = false;
                if (PrerollIndex < PrerollAds.Count())
                {
                    PrerollIndex++;
                }
            }
        }


        public async Task RunMidrollAds(int index)
        {
            // Plays MidrollAds[index], where the caller chooses the index instead of a stored
            // counter. report_data is overwritten just as in RunPrerollAds. Any failure only
            // clears MidrollIsPlaying.
            try
            {
                MidrollIsPlaying = true;
                report_data.ad_table_id = this.MidrollAds[index].ad_table_id;
                report_data.ad_type = this.MidrollAds[index].ad_type;
                report_data.skippable = this.MidrollAds[index].skippable;
                report_data.permalink = this.MidrollAds[index].permalink;
                report_data.ad_server_type = this.MidrollAds[index].ad_server_type;
                report_data.content_name = this.MidrollAds[index].content_name;
                var data = JsonConvert.DeserializeObject(Xamarin.Essentials.Preferences.Get("UserData", "Empty")) as JContainer;
                report_data.email = data["Email"].ToString();
                report_data.provider_name = this.MidrollAds[index].provider_name;

                await Task.Delay(100);
                if (MidrollAds[index].ad_type == "midroll")
                {
                    // Here only the interstitial is shown. Unlike the preroll and postroll
                    // interstitials, the main player, the spinner and the grid are left untouched.
                    if (MidrollAds[index].ad_server_type == "Google")
                    {
                        showingInterstitialAd = true;
                        DependencyService.Get<IAdInterstitial>().ShowAd();

                        this.element_used_count++;
                        this.ads_source = "";
                    }
                    else if (MidrollAds[index].ad_server_type == "Muvi" && MidrollAds[index].ad_source != "")
                    {
                        LocalAdIsPlaying = true;
                        this.ads.IsEnabled = false;
                        // The source is assigned first, then a 500 ms wait passes before the
                        // container is revealed and Play is called.
                        this.videoPlayerForAds.Source = VideoSource.FromUri(MidrollAds[index].ad_source);

                        await Task.Delay(500);
                       
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            VideoForAdsRowHeight.Height = GridLength.Auto;
                            this.videoPlayerForAds.HeightRequest = this.videoPlayer.Height;
                            this.VideoContainerForAds.IsVisible = true;
                            this.videoPlayerForAds.IsVisible = true;
                        });

                        videoPlayerForAds.Play();
                        videoPlayerForAds.UpdateStatus += VideoAdUpdateStatus;
                        

                        // Check if skip button is enabled
                        if (MidrollAds[index].skippable == "1")
                        {
                            this.show_ads_button = true;
                        }
                        else if (MidrollAds[index].skippable == "0")
                        {
                            this.show_ads_button = false;
                        }

                        this.videoPlayButton.IsEnabled = false;
                        this.videoPlayButton.IsVisible = false;
                        this.videoControlButton.IsVisible = false;

                        ad_link_label.IsVisible = true;
                        
                        this.ads_source = MidrollAds[index].ad_source;
                       
                        element_used_count++;
                        this.report_data.action = "view";

                        //Muvi Redirect function
                        if (MidrollAds[index].ad_url_link != "")
                        {
                            ad_redirection_link.Text = " Visit: " + MidrollAds[index].ad_url_link;
                            this.ads_redirection_url = MidrollAds[index].ad_url_link;
                        }

                        this.ads_showing = true;
                        // ads_shown is cleared only on this midroll path, together with setting
                        // ads_showing.
                        this.ads_shown = false;
                        SaveReports(report_data);
                    }
                }
            }  catch (Exception)
            {
                MidrollIsPlaying = false;
            }
        }

        public async Task RunPostrollAds()
        {
            // Plays the postroll at PostrollIndex, with report_data overwritten as in the other
            // Run methods. Exceptions are swallowed without clearing PostrollIsPlaying and without
            // advancing the index.
            try
            {
                PostrollIsPlaying = true;
                report_data.ad_table_id = this.PostrollAds[PostrollIndex].ad_table_id;
                report_data.ad_type = this.PostrollAds[PostrollIndex].ad_type;
                report_data.skippable = this.PostrollAds[PostrollIndex].skippable;
                report_data.permalink = this.PostrollAds[PostrollIndex].permalink;
                report_data.ad_server_type = this.PostrollAds[PostrollIndex].ad_server_type;
                report_data.content_name = this.PostrollAds[PostrollIndex].content_name;
                var data = JsonConvert.DeserializeObject(Xamarin.Essentials.Preferences.Get("UserData", "Empty")) as JContainer;
                report_data.email = data["Email"].ToString();
                report_data.provider_name = this.PostrollAds[PostrollIndex].provider_name;

                await Task.Delay(100);
                if (PostrollAds[PostrollIndex].ad_type == "postroll")
                {
                    if (PostrollAds[PostrollIndex].ad_server_type == "Google")
                    {
                        // The main container is hidden and the ad container shows the black clip
                        // behind the interstitial. The mid- and post-roll shown flags are reset
                        // and the grid is disabled, as in the preroll interstitial.
                        this.videoContainter.IsVisible = false;
                        this.VideoContainerForAds.IsVisible = true;
                        this.videoPlayerForAds.Source = VideoSource.FromResource("black_video.mp4");
                        videoPlayerForAds.UpdateStatus += VideoAdUpdateStatus;
                        this.videoControlButton.IsEnabled = false;
                        showingInterstitialAd = true;

                        this.videoControlButton.IsEnabled = false;
                        DependencyService.Get<IAdInterstitial>().ShowAd();
                       
                        IsBusy.IsRunning = true;
                        this.IsBusy.IsVisible = true;
                        this.midRollShown = false;
                        this.postRollShown = false;
                        this.VideoGrid.IsEnabled = false;
                        element_used_count++;
                        this.ads_source = "";
                    }
                    else if (PostrollAds[PostrollIndex].ad_server_type == "Muvi" && PostrollAds[PostrollIndex].ad_source != "")
                    {
                        LocalAdIsPlaying = true;
                        this.ads.IsEnabled = false;
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            VideoForAdsRowHeight.Height = GridLength.Auto;
                            this.videoPlayerForAds.HeightRequest = this.videoPlayer.Height;
                            this.VideoContainerForAds.IsVisible = true;
                            this.videoPlayerForAds.IsVisible = true;
                        });
                        this.videoPlayerForAds.Source = VideoSource.FromUri(PostrollAds[PostrollIndex].ad_source);
                        videoPlayerForAds.Play();
                        videoPlayerForAds.UpdateStatus += VideoAdUpdateStatus;


                        // Check if skip button is enabled
                        if (PostrollAds[PostrollIndex].skippable == "1")
                        {
                            this.show_ads_button = true;
                        }
                        else if (PostrollAds[PostrollIndex].skippable == "0")
                        {
                            this.show_ads_button = false;
                        }

                        this.videoPlayButton.IsEnabled = false;
                        this.videoPlayButton.IsVisible = false;
                        this.videoControlButton.IsVisible = false;

                        ad_link_label.IsVisible = true;
                        this.ads_source = PostrollAds[PostrollIndex].ad_source;
                        element_used_count++;
                        this.report_data.action = "view";

                        //Muvi Redirect function
                        if (PostrollAds[PostrollIndex].ad_url_link != "")
                        {
                            ad_redirection_link.Text = " Visit: " + PostrollAds[PostrollIndex].ad_url_link;
                            this.ads_redirection_url = PostrollAds[PostrollIndex].ad_url_link;
                        }

                        this.ads_showing = true;
                        SaveReports(report_data);
                    }
                }
                
                // Advances with no bound check. OnSkipButtonClicked compares the index with
                // PostrollAds.Count before starting another postroll.
                PostrollIndex++;
            }  catch (Exception)
            {
            }
        }

       
        //Skip button function
        private async void OnSkipButtonClicked(object sender, EventArgs args)
        {
            // Each phase block is checked in turn, and each one clears its own playing flag first.
            // The preroll and postroll blocks may call their Run method, which sets its flag again
            // for the next ad.
            if (this.PrerollIsPlaying)
            {
                this.show_ads_button = false;
                this.skip_button.IsVisible = false;
                ad_link_label.IsVisible = false;
                PrerollIsPlaying = false;
                LocalAdIsPlaying = false;
                ad_redirection_link.Text = "";

                // The ad player is given the black clip and then an empty URI, with a 0.5 s pause
                // before and a 1 s pause after, before the main controls return.
                await Task.Delay(500);
                this.videoPlayerForAds.Source = VideoSource.FromResource("black_video.mp4");
                this.videoPlayerForAds.Source = VideoSource.FromUri("");

                await Task.Delay(1000);
                this.videoPlayButton.IsEnabled = true;
                this.videoPlayButton.IsVisible = true;
                this.videoControlButton.IsVisible = true;
                this.ads_source = "";


                this.report_data.action = "skip";
                SaveReports(report_data);
                // More prerolls remain while PrerollIndex is below the count, so the next one
                // starts at once. Otherwise AllPrerollsArePlayed is set, the ad row collapses to
                // zero height, and the main player starts original_source with VideoUpdateStatus
                // attached.
                if (PrerollIndex < PrerollAds.Count())
                {
                    await RunPrerollAds();
                }
                else
                {
                    AllPrerollsArePlayed = true;
                    this.ads_source = "";
                    this.ads.IsEnabled = true;

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        VideoForAdsRowHeight.Height = 0;
                        this.videoPlayerForAds.HeightRequest = 0;
                        this.VideoContainerForAds.IsVisible = false;
                    });
                    this.videoPlayer.Source = VideoSource.FromUri(original_source);
                    this.videoPlayer.Play();
                    videoPlayer.UpdateStatus += VideoUpdateStatus;
                    this.videoContainter.IsVisible = true;
                    this.videoContainter.IsEnabled = true;

                }
            }

            // A skipped midroll resumes videoPlayer where it was, because its source is not
            // replaced. No further midroll is looked up here.
            if (this.MidrollIsPlaying)
            {
                this.show_ads_button = false;
                this.skip_button.IsVisible = false;
                this.videoControlButton.IsVisible = true;
                ad_link_label.IsVisible = false;
                LocalAdIsPlaying = false;
                MidrollIsPlaying = false;
                ad_redirection_link.Text = "";

                await Task.Delay(500);
                this.videoPlayerForAds.Source = VideoSource.FromResource("black_video.mp4");
                this.videoPlayerForAds.Source = VideoSource.FromUri("");

                await Task.Delay(1000);
                
                Device.BeginInvokeOnMainThread(async () =>
                {
                    VideoForAdsRowHeight.Height = 0;
                    this.videoPlayerForAds.HeightRequest = 0;
                    this.VideoContainerForAds.IsVisible = false;
                });


                this.videoPlayButton.IsEnabled = true;
                this.videoPlayButton.IsVisible = true;
                
                ad_redirection_link.Text = "";
                this.report_data.action = "skip";
                this.ads_source = "";
                this.ads.IsEnabled = true;
                SaveReports(report_data);
                videoPlayer.Play();
                videoPlayer.UpdateStatus += VideoUpdateStatus;
            }

            // There is no wait before resetting the source here, only the 1 s wait after it.
            if (this.PostrollIsPlaying)
            {
                this.show_ads_button = false;
                this.skip_button.IsVisible = false;
                ad_link_label.IsVisible = false;
                PostrollIsPlaying = false;
                LocalAdIsPlaying = false;
                ad_redirection_link.Text = "";

                this.videoPlayerForAds.Source = VideoSource.FromResource("black_video.mp4");
                this.videoPlayerForAds.Source = VideoSource.FromUri("");

                await Task.Delay(1000);
                this.videoPlayButton.IsEnabled = true;
                this.videoPlayButton.IsVisible = true;
                this.videoControlButton.IsVisible = true;
                this.ads_source = "";


                this.report_data.action = "skip";
                SaveReports(report_data);

                // When the postrolls are exhausted, the ad row collapses and the main container is
                // shown again, but playback is not restarted.
                if (PostrollIndex < PostrollAds.Count())
                {
                    await RunPostrollAds();
                }
                else
                {
                    this.ads_source = "";
                    this.ads.IsEnabled = true;

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        VideoForAdsRowHeight.Height = 0;
                        this.videoPlayerForAds.HeightRequest = 0;
                        this.VideoContainerForAds.IsVisible = false;
                    });

                    this.videoContainter.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// The ad player's position, saved when the ad link opens the browser.
        /// </summary>
        private TimeSpan CurrentPositionofAds { get; set; }
        /// <summary>
        /// Static, so one HttpClient fetches ad tag XML for every instance of this page.
        /// </summary>
        private static readonly HttpClient adTagClient = new HttpClient();
        public async void test_link(object sender, EventArgs e)
        {
            // Pauses the ad and saves both player positions, then opens ads_redirection_url in the
            // system browser. The "click" report is posted only after OpenAsync returns. Any
            // failure, such as a URL that cannot be parsed, is swallowed, and in that case
            // AdLinkIsClicked stays unset.
            try
            {
                BrowserIsOpened = true;
                this.videoPlayerForAds.Pause();

                CurrentPosition = videoPlayer.Position;
                CurrentPositionofAds = videoPlayerForAds.Position;

                await Browser.OpenAsync(this.ads_redirection_url, BrowserLaunchMode.SystemPreferred);
                report_data.action = "click";
                SaveReports(report_data);
                this.AdLinkIsClicked = true;
            } catch (Exception){

            }
        }




        public async void SaveReports(Report report_data)
        {
            try
            {
                // The JSON is built synchronously, before the first await. A report therefore
                // captures report_data as it was at the call, even though callers cannot await
                // this method. The response is not read and any failure is ignored.
                var content = new StringContent(JsonConvert.SerializeObject(report_data));
                var url = new Uri(App.apiLink + "/cms/add-report");
                await App.hTTPClient.PostAsync(url, content);
            }
            catch (Exception)
            {
            }
        }


        async Task checkIfSubscribed()
        {
            // The email is escaped for the query. On success, is_subscribed "1" hides the banner
            // and sets noAds; any other value shows it only when mobileBannerAdsEnabled is true.
            // On a failed request, a pay-per-view title (ISPPV) also hides ads, and otherwise the
            // banner flag decides. This method only ever sets noAds to true.
            var data = JsonConvert.DeserializeObject(Xamarin.Essentials.Preferences.Get("UserData", "Empty")) as JContainer;
            HttpResponseMessage result = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/check_user_subscriptionV2?email=" + Uri.EscapeDataString(data["Email"].ToString())));
            if (result.IsSuccessStatusCode)
            {
                var str = await result.Content.ReadAsStringAsync();
                var jdata = JObject.Parse(str);

                var is_subscribed = jdata["is_subscribed"].ToString();

                if (is_subscribed == "1")
                {
                    ads.IsVisible = false;
                    this.noAds = true;
                }
                else
                {
                    if (mobileBannerAdsEnabled) ads.IsVisible = true;
                    else ads.IsVisible = false;
                }
            }
            else
            {
                if (ISPPV == true)
                {
                    ads.IsVisible = false;
                    this.noAds = true;
                }
                else
                {
                    if (mobileBannerAdsEnabled) ads.IsVisible = true;
                    else ads.IsVisible = false;
                }
            }

        }


        public async Task GetPrerollAds()
        {
            // Loads every ad setting for ads_permalink into ads_details, then rebuilds PrerollAds
            // from scratch with PrerollIndex back at 0. Entries whose ad_type is not "preroll" are
            // skipped here and left for GetOtherAds.
            try
            {
                // The status code is not checked. If the body fails to parse, ads_details has
                // already been cleared, while PrerollAds and PrerollIndex keep their previous
                // values.
                HttpResponseMessage res = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/cms/get-app-ads-settings-details?permalink=" + ads_permalink));
                string str = await res.Content.ReadAsStringAsync();
                this.ads_details.Clear();
                this.ads_details = JsonConvert.DeserializeObject<ObservableCollection<TestAds>>(str);
                this.PrerollIndex = 0;
                this.PrerollAds.Clear();


                foreach (TestAds ad_detail in this.ads_details)
                {
                    string normal_url = "";
                    string clicked_url = "";

                    if (ad_detail.ad_type != "preroll")
                    {
                        continue;
                    }

                    // For in-player entries, the tag URL is fetched and parsed as VAST XML. The
                    // first MediaFile under Ad/InLine/Creatives/Creative/Linear gives the clip
                    // URL, and VideoClicks/ClickThrough gives the redirect. A missing element
                    // throws, which ends the whole loop in the catch, so the later prerolls are
                    // not added.
                    if (ad_detail.ad_server_type == "Muvi")
                    {
                        Uri url = new Uri(ad_detail.ad_tag_url);
                        string xml;
                        using (var response = await adTagClient.GetAsync(url))
                        {
                            xml = await response.Content.ReadAsStringAsync();
                        }

                        XDocument doc = XDocument.Parse(xml);

                        // Result for returning value
                        normal_url = doc.Root.Element("Ad").Element("InLine").Element("Creatives").Element("Creative").Element("Linear").Element("MediaFiles").Element("MediaFile").Value.ToString();
                        clicked_url = doc.Root.Element("Ad").Element("InLine").Element("Creatives").Element("Creative").Element("Linear").Element("VideoClicks").Element("ClickThrough").Value.ToString();
                    }

                    // Interstitial entries are added with an empty ad_source and ad_url_link.
                    this.PrerollAds.Add(new TestAds
                    {
                        id = ad_detail.id,
                        ad_type = ad_detail.ad_type,
                        skippable = ad_detail.skippable,
                        permalink = ad_detail.permalink,
                        ad_time = ad_detail.ad_time,
                        ad_table_id = ad_detail.ad_table_id,
                        ad_tag_url = ad_detail.ad_tag_url,
                        ad_source = normal_url,
                        ad_url_link = clicked_url,
                        ad_server_type = ad_detail.ad_server_type,
                        ads_settings_status = ad_detail.ads_settings_status,
                        ad_status = ad_detail.ad_status,
                        content_name = ad_detail.content_name,
                        provider_name = ad_detail.provider_name,
                        numbering = ad_detail.numbering,
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        public async Task GetOtherAds()
        {
            // Sorts the already loaded ads_details into the midroll and postroll lists, resetting
            // PostrollIndex and current_index. It fetches no settings itself.
            try
            {
                // Clear the previous running data
                this.MidrollAds.Clear();
                this.PostrollAds.Clear();
                this.PostrollIndex = 0;
                this.current_index = 0;

                foreach (TestAds ad_detail in this.ads_details)
                {
                    string ad_source_url = "";
                    string ads_redirect_url = "";
                    if (ad_detail.ad_server_type == "Muvi")
                    {
                        Uri url = new Uri(ad_detail.ad_tag_url);
                        HttpResponseMessage response = await adTagClient.GetAsync(url);

                        // A malformed tag skips just that entry. A non-success response keeps the
                        // entry with empty URLs, which the Run methods then ignore. A failed fetch
                        // throws into the outer catch and ends the loop.
                        if (response.IsSuccessStatusCode)
                        {
                            try
                            {
                                XDocument doc = XDocument.Parse(await response.Content.ReadAsStringAsync());

                                // Result for returning value
                                ad_source_url = doc.Root.Element("Ad").Element("InLine").Element("Creatives").Element("Creative").Element("Linear").Element("MediaFiles").Element("MediaFile").Value.ToString();
                                ads_redirect_url = doc.Root.Element("Ad").Element("InLine").Element("Creatives").Element("Creative").Element("Linear").Element("VideoClicks").Element("ClickThrough").Value.ToString();
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                        }
                    }

                    // Entries of any other type, including preroll, are not kept here. Midroll
                    // entries start with already_played set to false.
                    if (ad_detail.ad_type == "midroll")
                    {
                        this.MidrollAds.Add(new TestAds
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
                            already_played = false,
                        });
                    }
                    else if (ad_detail.ad_type == "postroll")
                    {
                        this.PostrollAds.Add(new TestAds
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
                        }) ;
                    }

                }
            }
            catch (Exception)
            {

            }
        }

        public async void showMsg()
        {
            // async void, so callers carry on without waiting for the alert to be dismissed.
            await DisplayAlert("Notice", "Content not found.", "Okay");
        }
    }
}
