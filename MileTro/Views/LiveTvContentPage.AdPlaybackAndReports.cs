using MileTro.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.LatestVersion;
using Application = Xamarin.Forms.Application;

using Device = Xamarin.Forms.Device;
using App = MileTro.App;
using Xamarin.Forms.Internals;
using MileTro.Views;
using FormsVideoLibrary;
using static MileTro.Views.ViewLiveTv;

namespace MileTro.Views
{
#if ORIGINAL_DUPLICATE // the attribute stands on the main piece already
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class LiveTvContentPage : ContentPage, FormsControls.Base.IAnimationPage
    {
        async void VideoAdUpdateStatus(object sender, EventArgs args)
        {
            if (this.videoViewIsActive)
            {
                if (Xamarin.Forms.DependencyService.Get<IAdInterstitial>().getStatus())
                {
                    IsBusy.IsRunning = false;
                    IsBusy.IsVisible = false;
                    VideoGrid.IsVisible = true;

                }

                if (videoPlayerForAds.Status == FormsVideoLibrary.VideoStatus.NotReady && !isNotReadyUpdated)
                {
                    isNotReadyUpdated = true;
                    isPauseUpdated = false;

                    IsBusy.IsRunning = false;
                    IsBusy.IsVisible = false;
                    VideoGrid.IsVisible = true;
                    VideoGrid.IsEnabled = true;

                }

                if (videoPlayerForAds.Status == FormsVideoLibrary.VideoStatus.Playing)
                {
                    videoPlayerIsActive = false;
                    videoPlayerForAdsIsActive = true;

                    if (PrerollIsPlaying)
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
                                    this.skip_button.IsVisible = true;
                                }
                                else
                                {
                                    this.skip_button.IsVisible = false;
                                }
                            }

                            if (this.videoPlayerForAds.TimeToEnd < new TimeSpan(0, 0, 1))
                            {
                                PrerollIsPlaying = false;
                                LocalAdIsPlaying = false;
                                show_ads_button = false;
                                this.skip_button.IsVisible = false;
                                this.ad_link_label.IsVisible = false;
                                this.ad_redirection_link.Text = "";
                              
                                await Task.Delay(500);
                                videoPlayerForAds.Source = VideoSource.FromResource("black_video.mp4");
                                videoPlayerForAds.Source = VideoSource.FromResource("");
                                await Task.Delay(1000);
                                videoPlayButton.IsEnabled = true;
                                videoPlayButton.IsVisible = true;
                                videoControlButton.IsVisible = true;

                                report_data.action = "finish";
                                SaveReports(report_data);
                                if (PrerollIndex < PrerollAds.Count())
                                {
                                    await RunPrerollAds();
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        this.VideoForAdsRowHeight.Height = 0;
                                        this.videoPlayerForAds.HeightRequest = 0;
                                        this.VideoContainerForAds.IsVisible = false;
                                        this.VideoGrid.LowerChild(this.videoPlayerForAds);
                                    });
                                    this.AllPrerollsArePlayed = true;
                                    this.ads.IsEnabled = true;
                                    videoPlayer.Source = VideoSource.FromUri(original_source);
                                    videoPlayer.Play();
                                    videoPlayer.UpdateStatus -= VideoUpdateStatus;
                                    videoPlayer.UpdateStatus += VideoUpdateStatus;
                                    this.videoContainter.IsVisible = true;
                                    this.videoContainter.IsEnabled = true;
                                    midRollWatch.Start();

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

                                this.skip_button.IsVisible = true;
                            }
                            else
                            {
                                this.skip_button.IsVisible = false;
                            }
                        }

                        if (this.videoPlayerForAds.TimeToEnd < new TimeSpan(0, 0, 1))
                        {

                            show_ads_button = false;
                            this.skip_button.IsVisible = false;
                            this.ad_link_label.IsVisible = false;
                            LocalAdIsPlaying = false;
                            MidrollIsPlaying = false;
                            this.ad_redirection_link.Text = "";
                            await Task.Delay(500);
                            videoPlayerForAds.Source = VideoSource.FromResource("black_video.mp4");
                            videoPlayerForAds.Source = VideoSource.FromResource("");
                            await Task.Delay(1000);

                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                this.VideoForAdsRowHeight.Height = 0;
                                this.videoPlayerForAds.HeightRequest = 0;
                                this.VideoContainerForAds.IsVisible = false;
                                this.VideoGrid.LowerChild(this.videoPlayerForAds);
                            });

                            this.videoPlayButton.IsEnabled = true;
                            this.videoPlayButton.IsVisible = true;
                            this.videoControlButton.IsVisible = true;
                            report_data.action = "finish";
                            SaveReports(report_data);
                            this.ads.IsEnabled = true;
                            videoPlayer.Play();
                            videoPlayer.UpdateStatus -= VideoUpdateStatus;
                            videoPlayer.UpdateStatus += VideoUpdateStatus;
                            midRollWatch.Start();

                        }

                    }
                }
                if (videoPlayerForAds.Status == FormsVideoLibrary.VideoStatus.Paused)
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

                            if (PrerollIndex < PrerollAds.Count())
                            {

                                await RunPrerollAds();
                            }
                            else
                            {
                                this.AllPrerollsArePlayed = true;
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    this.VideoForAdsRowHeight.Height = 0;
                                    this.videoPlayerForAds.HeightRequest = 0;
                                    this.VideoContainerForAds.IsVisible = false;
                                    this.VideoGrid.LowerChild(this.videoPlayerForAds);
                                });

                                this.videoContainter.IsVisible = true;
                                this.videoContainter.IsEnabled = true;
                                this.ads.IsEnabled = true;
                                videoPlayer.Source = VideoSource.FromUri(original_source);
                                videoPlayer.Play();
                                videoPlayer.UpdateStatus -= VideoUpdateStatus;
                                videoPlayer.UpdateStatus += VideoUpdateStatus;
                                midRollWatch.Start();
                            }

                        }
                    }
                }

            }
        }
        public async Task RunPrerollAds()
        {
            try
            {
                PrerollIsPlaying = true;

                report_data.ad_table_id = PrerollAds[PrerollIndex].ad_table_id;
                report_data.ad_type = PrerollAds[PrerollIndex].ad_type;
                report_data.skippable = PrerollAds[PrerollIndex].skippable;
                report_data.permalink = PrerollAds[PrerollIndex].permalink;
                report_data.ad_server_type = PrerollAds[PrerollIndex].ad_server_type;
                report_data.content_name = PrerollAds[PrerollIndex].content_name;
                JContainer JSONObj = (JContainer)JsonConvert.DeserializeObject(Xamarin.Essentials.Preferences.Get("UserData", "Empty"));             
                report_data.email = JSONObj["Email"].ToString();                
                report_data.provider_name = PrerollAds[PrerollIndex].provider_name;
                await Task.Delay(100);
                if (PrerollAds[PrerollIndex].ad_type == "preroll")
                {
                    if (PrerollAds[PrerollIndex].ad_server_type == "Google")
                    {
                        showingInterstitialAd = true;
                        GoogleAdIsPlaying = true;
                        videoPlayer.Stop();
                        midRollWatch.Stop();
                        videoPlayer.Source = VideoSource.FromResource("black_video.mp4");
                        videoPlayer.Stop();
                        Xamarin.Forms.DependencyService.Get<IAdInterstitial>().ShowAd();
                        VideoContainerForAds.IsVisible = true;
                        videoPlayerForAds.Source = VideoSource.FromResource("black_video.mp4");
                        videoPlayerForAds.Pause();
                        videoPlayerForAds.UpdateStatus -= VideoAdUpdateStatus;
                        videoPlayerForAds.UpdateStatus += VideoAdUpdateStatus;
                        
                        videoControlButton.IsEnabled = false;
                        videoControlButton.IsEnabled = false;
                        IsBusy.IsRunning = true;
                        IsBusy.IsVisible = true;
                        this.VideoGrid.IsEnabled = false;

                    }
                    else if (PrerollAds[PrerollIndex].ad_server_type == "Muvi" && PrerollAds[PrerollIndex].ad_source != "")
                    {                        
                        videoPlayer.Stop();
                        midRollWatch.Stop();
                        LocalAdIsPlaying = true;
                        
                        this.ads.IsEnabled = false;
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            this.VideoGrid.RaiseChild(this.videoPlayerForAds);
                            this.VideoForAdsRowHeight.Height = GridLength.Auto;
                            this.videoPlayerForAds.HeightRequest = this.videoPlayer.Height;                            

                            this.VideoContainerForAds.IsVisible = true;
                            this.videoPlayerForAds.IsVisible = true;
                           
                        });

                        videoPlayerForAds.Source = VideoSource.FromUri(PrerollAds[PrerollIndex].ad_source);
                        videoPlayerForAds.Play();
                        videoPlayerForAds.UpdateStatus -= VideoAdUpdateStatus;
                        videoPlayerForAds.UpdateStatus += VideoAdUpdateStatus;
                        

                        if (PrerollAds[PrerollIndex].skippable == "1")
                        {
                            show_ads_button = true;
                        }
                        else if (PrerollAds[PrerollIndex].skippable == "0")
                        {
                            show_ads_button = false;
                        }
                        videoPlayButton.IsEnabled = false;
                        videoPlayButton.IsVisible = false;
                        videoControlButton.IsVisible = false;
                        ads_source = PrerollAds[PrerollIndex].ad_source;
                        report_data.action = "view";

                        if (PrerollAds[PrerollIndex].ad_url_link != "")
                        {
                            ad_redirection_link.Text = " Visit: " + PrerollAds[PrerollIndex].ad_url_link;
                            ads_redirection_url = PrerollAds[PrerollIndex].ad_url_link;
                            await Task.Delay(1500);
                            this.ad_link_label.IsVisible = true;
                        }
                       
                        SaveReports(report_data);
                    }
                }
                if (PrerollIndex < PrerollAds.Count())
                {
                    PrerollIndex++;
                }

            }
            catch (Exception e)
            {
                PrerollIsPlaying = false;
                PrerollIndex++;
                if (PrerollIndex < PrerollAds.Count())
                {
                    await RunPrerollAds();
                }
                else
                {
                    this.AllPrerollsArePlayed = true;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        this.VideoForAdsRowHeight.Height = 0;
                        this.videoPlayerForAds.HeightRequest = 0;
                        this.VideoContainerForAds.IsVisible = false;
                        this.VideoGrid.LowerChild(this.videoPlayerForAds);
                    });
                    this.ads.IsEnabled = true;
                    videoPlayer.Source = VideoSource.FromUri(original_source);
                    videoPlayer.Play();
                    videoPlayer.UpdateStatus -= VideoUpdateStatus;
                    videoPlayer.UpdateStatus += VideoUpdateStatus;
                    this.videoContainter.IsVisible = true;
                    this.videoContainter.IsEnabled = true;
                    midRollWatch.Start();
                }
            }
        }
        public async Task RunMidrollAds()
        {

            try
            {
                MidrollIsPlaying = true;

                report_data.ad_table_id = MidrollAds[MidrollIndex].ad_table_id;
                report_data.ad_type = MidrollAds[MidrollIndex].ad_type;
                report_data.skippable = MidrollAds[MidrollIndex].skippable;
                report_data.permalink = MidrollAds[MidrollIndex].permalink;
                report_data.ad_server_type = MidrollAds[MidrollIndex].ad_server_type;
                report_data.content_name = MidrollAds[MidrollIndex].content_name;
                JContainer JSONObj = (JContainer)JsonConvert.DeserializeObject(Xamarin.Essentials.Preferences.Get("UserData", "Empty"));
                report_data.email = JSONObj["Email"].ToString();
                report_data.provider_name = MidrollAds[MidrollIndex].provider_name;
                if (MidrollAds[MidrollIndex].ad_type == "midroll")
                {
                    if (MidrollAds[MidrollIndex].ad_server_type == "Google")
                    {
                        showingInterstitialAd = true;
                        GoogleAdIsPlaying = true;
                        midRollWatch.Stop();
                        Xamarin.Forms.DependencyService.Get<IAdInterstitial>().ShowAd();
                    }
                    else if (MidrollAds[MidrollIndex].ad_server_type == "Muvi" && MidrollAds[MidrollIndex].ad_source != "")
                    {                        
                        videoPlayer.Pause();
                        
                        midRollWatch.Stop();

                        LocalAdIsPlaying = true;

                        this.ads.IsEnabled = false;
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            this.VideoGrid.RaiseChild(this.videoPlayerForAds);
                            this.VideoForAdsRowHeight.Height = GridLength.Auto;
                            this.videoPlayerForAds.HeightRequest = this.videoPlayer.Height;

                            this.VideoContainerForAds.IsVisible = true;
                            this.videoPlayerForAds.IsVisible = true;
                            
                        });
                        videoPlayerForAds.Source = VideoSource.FromUri(MidrollAds[MidrollIndex].ad_source);                        
                        videoPlayerForAds.Play();
                        videoPlayerForAds.UpdateStatus -= VideoAdUpdateStatus;
                        videoPlayerForAds.UpdateStatus += VideoAdUpdateStatus;

                        if (MidrollAds[MidrollIndex].skippable == "1")
                        {
                            show_ads_button = true;
                        }
                        else if (MidrollAds[MidrollIndex].skippable == "0")
                        {
                            show_ads_button = false;
                        }
                        videoPlayButton.IsEnabled = false;
                        videoPlayButton.IsVisible = false;
                        videoControlButton.IsVisible = false;
                        ads_source = MidrollAds[MidrollIndex].ad_source;
                        report_data.action = "view";

                        if (MidrollAds[MidrollIndex].ad_url_link != "")
                        {
                            ad_redirection_link.Text = " Visit: " + MidrollAds[MidrollIndex].ad_url_link;
                            ads_redirection_url = MidrollAds[MidrollIndex].ad_url_link;
                            await Task.Delay(1500);
                            this.ad_link_label.IsVisible = true;
                        }
                        
                        ads_shown = false;
                        SaveReports(report_data);
                    }
                }
                
             
                this.MidrollIndex++;


            }
            catch (Exception e)
            {
                MidrollIsPlaying = false;
                this.MidrollIndex++;
            }
        }

        public async Task OriginalSourcePlay()
        {
            videoPlayer.Source = VideoSource.FromUri(original_source);
            videoPlayer.Pause();

        }
        private async void OnSkipButtonClicked(object sender, EventArgs args)
        {
            System.Console.WriteLine("BUtton skipped clicked");
            if (PrerollIsPlaying)
            {
                show_ads_button = false;
                this.skip_button.IsVisible = false;
                this.ad_link_label.IsVisible = false;
                PrerollIsPlaying = false;
                LocalAdIsPlaying = false;
                this.ad_redirection_link.Text = "";

                await Task.Delay(500);
                videoPlayerForAds.Source = VideoSource.FromResource("black_video.mp4");
                videoPlayerForAds.Source = VideoSource.FromUri("");
                await Task.Delay(1000);

                this.videoPlayButton.IsEnabled = true;
                this.videoPlayButton.IsVisible = true;
                this.videoControlButton.IsVisible = true;

                report_data.action = "skip";
                SaveReports(report_data);

                if(PrerollIndex < PrerollAds.Count())
                {
                    await RunPrerollAds();
                }
                else
                {
                    this.AllPrerollsArePlayed = true;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        this.VideoForAdsRowHeight.Height = 0;
                        this.videoPlayerForAds.HeightRequest = 0;
                        this.VideoContainerForAds.IsVisible = false;
                        this.VideoGrid.LowerChild(this.videoPlayerForAds);
                    });

                    this.ads.IsEnabled = true;
                    videoPlayer.Source = VideoSource.FromUri(original_source);
                    videoPlayer.Play();
                    videoPlayer.UpdateStatus -= VideoUpdateStatus;
                    videoPlayer.UpdateStatus += VideoUpdateStatus;
                    this.videoContainter.IsVisible = true;
                    this.videoContainter.IsEnabled = true;
                    midRollWatch.Start();
                }

            }
            if (MidrollIsPlaying)
            {
                
                show_ads_button = false;
                this.skip_button.IsVisible = false;
                this.ad_link_label.IsVisible = false;
                LocalAdIsPlaying = false;
                MidrollIsPlaying = false;
                this.ad_redirection_link.Text = "";

                await Task.Delay(500);
                videoPlayerForAds.Source = VideoSource.FromResource("black_video.mp4");
                videoPlayerForAds.Source = VideoSource.FromUri("");
                await Task.Delay(1000);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    this.VideoForAdsRowHeight.Height = 0;
                    this.videoPlayerForAds.HeightRequest = 0;
                    this.VideoContainerForAds.IsVisible = false;
                    this.VideoGrid.LowerChild(this.videoPlayerForAds);

                });

                await Task.Delay(1000);
                
                videoPlayButton.IsEnabled = true;
                videoPlayButton.IsVisible = true;
                videoControlButton.IsVisible = true;
                report_data.action = "skip";
                SaveReports(report_data);
                this.ads.IsEnabled = true;
                videoPlayer.Play();
                videoPlayer.UpdateStatus -= VideoUpdateStatus;
                videoPlayer.UpdateStatus += VideoUpdateStatus;
                this.midRollWatch.Start();
              


            }
        }

        public async void test_link(object sender, EventArgs e)
        {
            try
            {
                this.BrowserIsOpened = true;
                videoPlayerForAds.Pause();
                this.CurrentPositionofAds = videoPlayerForAds.Position;

                await Xamarin.Essentials.Browser.OpenAsync(ads_redirection_url, BrowserLaunchMode.SystemPreferred);
                report_data.action = "click";
                SaveReports(report_data);
                this.AdLinkIsClicked = true; 
            }
            catch (Exception ex)
            {

            }
        }
        public async void SaveReports(Report report_data)
        {
            try
            {
                StringContent requestContent = new StringContent(JsonConvert.SerializeObject(report_data));
                Uri uri = new Uri(App.apiLink + "/cms/add-report");
                HttpResponseMessage httpResponse = await App.hTTPClient.PostAsync(uri, requestContent);

                bool success_message = httpResponse.IsSuccessStatusCode;
            }
            catch (Exception e)
            {

            }
        }

        private async Task GetSelectedVideoDetails(string permalink)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
            try
            {
                string Name = permalink;
                var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-details?permalink=" + Name));

                if (response.IsSuccessStatusCode)
                {
                    string myJsonResponse = await response.Content.ReadAsStringAsync();
                    JObject content = JObject.Parse(myJsonResponse);
                    JContainer JSONObj = (JContainer)JsonConvert.DeserializeObject(myJsonResponse);
                     MovieId = content["data"]["id"].ToString();
                     StreamId = content["data"]["movie_stream_id"].ToString();
                }
            }
            catch (Exception e)
            {

            }

            }); 
        }
        public async Task GetUserBandwidth()
        {

            var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-image-download"));

            if (response.IsSuccessStatusCode)
            {
                string myJsonResponse = await response.Content.ReadAsStringAsync();
                JObject content = JObject.Parse(myJsonResponse);
                JContainer JSONObj = (JContainer)JsonConvert.DeserializeObject(myJsonResponse);
                await CheckConnectionSpeed(JSONObj["image_url"].ToString());

            }

        }
        public async Task CheckConnectionSpeed(string URL)
        {

            try
            {


                byte[] data;
                DateTime startTime;
                using (HttpClient client = new HttpClient())
                {
                    startTime = DateTime.Now;          // Start time of Test

                    data = await client.GetByteArrayAsync(URL);
                }
                DateTime endTime = DateTime.Now;            // End time of Test

                int totalBits = data.Length * 8;
                double timeTaken = (endTime - startTime).TotalSeconds;
                double speed_Kbps = totalBits / timeTaken / 1024;       // Speed in kbps
                double speed_Mbps = speed_Kbps / 1024;                  // Speed in Mbps
                string GA_TID = App.Current.Properties["GATrackingID"].ToString();
                DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Bandwidth", speed_Kbps.ToString(), chosenContent.LiveChannelName, GA_TID);

            }
            catch(Exception e)
            {

            }
        }
        private void VideoPlayer_FullScreenStatusChanged(object sender, bool value)
        {


            ShowNavBar = !value;
           
        }
        private void OnImageTapped(ViewLiveTv.LiveNowObject liveNowObject)
        {
          
        }

        public async Task PopMe()
        {
            await Navigation.PopAsync();
        }
    }
 }
