using FormsVideoLibrary;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration;
using static MileTro.Views.LiveTvContentPage;
using Xamarin.Auth;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MileTro.Views
{
    public partial class LiveTvContentPage : ContentPage, FormsControls.Base.IAnimationPage
    {
        private async void OnShareVideoLink(object sender, EventArgs e)
        {
            try
            {
                videoPlayer.Pause();
                SearchIsOpened = true;
                var request = new ShareTextRequest
                {
                    Text = "You should check out our Mobile App in Google Playstore and Appstore!",
                    Uri = App.beamlink + "/channel/" + ContentPermalink,
                    Title = "MileTro"
                };

                await Share.RequestAsync(request);
                JContainer obj = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
                DependencyService.Get<App.IGAService>().Track_App_Event("Share", SharedContentChannelName, obj["Email"].ToString());
                DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Share", SharedContentChannelName, obj["Email"].ToString(), SharedContentTrackingID);

            }
            catch (Exception ex)
            {

            }
            finally
            {
                videoPlayButton.IsEnabled = true;
                videoPlayButton2.IsEnabled = true;
            }

        }
        public async void OpenSearch(object sender, EventArgs args)
        {
            Application.Current.MainPage.Navigation.PopAsync();
            await Application.Current.MainPage.Navigation.PushAsync(new SearchPage());

        }
        async void videoPlayerFocus(object sender, EventArgs ee)
        {
            videoPlayButton.Opacity = 1;
            videoPlayButton2.Opacity = 1;
            videoControlButton.Opacity = 1;
            videoFullscreenButton.Opacity = 1;
            await HidePlayerButtons();
        }
        void OnSkip(object sender, EventArgs args)
        {
            if (videoPlayer.Status == VideoStatus.Playing)
            {
                videoPlayer.Position += TimeSpan.FromSeconds(10);
            }
        }
        void OnPlayPauseButtonClicked(object sender, EventArgs args)
        {
            if (videoPlayer.Status == VideoStatus.Playing)
            {
                isUserPaused = true;
                videoPlayer.Pause();
            }
            else if (videoPlayer.Status == VideoStatus.Paused)
            {
                isUserPaused
= false;
                videoPlayer.Play();

            }
        }
        void OnStopButtonClicked(object sender, EventArgs args)
        {
            videoPlayer.Stop();
        }
        void ChangeScreenOrientation(object sender, EventArgs args)
        {
            Task.Delay(500);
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
        async void SelectProfiling(object sender, EventArgs args)
        {
        }
        public async void UpdateViewLogs()
        {
            Device.StartTimer(TimeSpan.FromSeconds(10), () =>
            {
                if (!videoViewIsActive)
                {
                    return false;
                }
                else
                {
                    UVL();
                    return true; // True = Repeat again, False = Stop the timer
                }
            });

        }
        public async void UVL()
        {
            if (!isUpdated)
            {

                try
                {
                    
                    if (videoPlayer.Status == VideoStatus.Playing)
                    {
                        String User = Preferences.Get("UserData", "Empty");

                        JContainer obj = (JContainer)JsonConvert.DeserializeObject(User);
                        var payload = new
                        {
                            contentId = MovieId,
                            streamId = StreamId,
                            currentPosition = videoPlayer.Position,
                            totalDuration = videoPlayer.Duration,
                            videoViewStatus = "complete"
                        };

                        var stringPayload = JsonConvert.SerializeObject(payload);
                        var httpContent = new StringContent(stringPayload);
                        var Logs = await App.hTTPClient.PostAsync(App.apiLink+"/content/update-view-logs", httpContent);
                        if (Logs.IsSuccessStatusCode)
                        {
                            isUpdated = true;
                        }
                        var payload2 = new
                        {
                            contentId = MovieId,
                            dateaccessed = DateTime.Now.ToString("yyyy-MM-dd"),
                            consumerEmail = obj["Email"].ToString()
                        };
                        var stringPayload2 = JsonConvert.SerializeObject(payload2);
                        var httpContent2 = new StringContent(stringPayload2);
                        var WatchHistory = await App.hTTPClient.PostAsync(App.apiLink+"/content/update-watch-history", httpContent2);
                        if (WatchHistory.IsSuccessStatusCode)
                        {

                        }
                    }

                }
                catch (Exception e)
                {

                }
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            overlayBlackScreen = false;
            if (videoPlayerForAdsIsActive && AdLinkIsClicked)
            {
                MessagingCenter.Send(this, "allowLandScapePortrait");
                AdLinkIsClicked = false;
            }
            else
            if (MidrollIsPlaying && showingInterstitialAd)
            {
                if (!isPortrait)
                {
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        MessagingCenter.Send(this, "allowMidrollLandScapePortrait");
                    }
                    else
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        MessagingCenter.Send(this, "allowLandScapePortrait");
                    }
                }
            }
            else
            {
                MessagingCenter.Send(this, "preventLandScape");
            }

            if(!showingInterstitialAd && !toSubscription && !SearchIsOpened&& !BrowserIsOpened && !BannerAdIsClicked )
            {
                closing = true;
                // Stopped here, so the watch timer's last tick saves the seconds without counting one more
                // (which could raise the subscribe prompt on the page being left).
                recordAccumalation = false;
              
              videoPlayer.Stop();
            if (videoPlayer.Status == VideoStatus.Playing)
            {
                videoPlayer.Stop();
            }
            if (videoPlayer.Status == VideoStatus.Paused)
            {
                videoPlayer.Stop();
            }
            if (videoPlayerForAds.Status == VideoStatus.Playing|| videoPlayerForAds.Status == VideoStatus.Paused)
            {
                videoPlayerForAds.Stop();
            }
         
            videoViewIsActive = false;
            try
            {
                drm.s.Change(-1, -1);
                drm.stop = true;
                sessionOnGoing = false;
            }
            catch (Exception e)
            {

            }
            videoPlayer.UpdateStatus -= VideoUpdateStatus;
            isPortrait = true;
            }

        }
      

        public async void accumulateWatchTimeForSubs()
        {
            if (App.subsNowMustOpen && !noAds)
            {
                try
                {
                    int accumulated = beam.getAccumulatedSecs();
                    if (accumulated + secs >= 120)
                    {
                        if (MidrollIsPlaying)
                        {
                            if (videoPlayerForAds.TimeToEnd < new TimeSpan(0, 0, 1))
                            {
                                await Task.Delay(500);
                                videoPlayer.Pause();
                                midRollWatch.Stop();
                                popupLoadingView.IsVisible = true;
                                beam.saveData(beam.SECOND(), accumulated + secs, "none");
                                App.subsNowMustOpen = false;
                            }
                        }
                        else
                        {
                            
                                videoPlayer.Pause();
                                midRollWatch.Stop();
                                popupLoadingView.IsVisible = true;
                                beam.saveData(beam.SECOND(), accumulated + secs, "none");
                                App.subsNowMustOpen = false;
                            
                        }
                    }
                }
                catch (Exception e)
                {
                }
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            toSubscription = false;
            videoViewIsActive = true;
            if (GoogleAdIsPlaying)
            {
                if (!isPortrait)
                {
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        MessagingCenter.Send(this, "allowMidrollLandScapePortrait");
                    }
                    else
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        MessagingCenter.Send(this, "allowLandScapePortrait");
                    }
                }

                GoogleAdIsPlaying = false;
            }
            else
            {
                MessagingCenter.Send(this, "allowLandScapePortrait");
            }




            App.currentOpenView = "LiveTVContentPage";
            if (BannerAdIsClicked)
            {
                if (videoPlayerIsActive)
                {
                    videoPlayer.Source = VideoSource.FromUri(ChosenVideoUrl);
                    videoPlayer.Play();
                    videoPlayer.UpdateStatus -= VideoUpdateStatus;
                    videoPlayer.UpdateStatus += VideoUpdateStatus;
                }
                else if (videoPlayerForAdsIsActive)
                {
                    videoPlayerForAds.Position = CurrentPositionofAds + new TimeSpan(0, 0, 3);
                    videoPlayerForAds.Play();
                    videoPlayerForAds.UpdateStatus -= VideoAdUpdateStatus;
                    videoPlayerForAds.UpdateStatus += VideoAdUpdateStatus;
                }
                BannerAdIsClicked = false;
            }
            if (SearchIsOpened)
            {
                videoPlayer.Play();
                videoPlayer.UpdateStatus -= VideoUpdateStatus;
                videoPlayer.UpdateStatus += VideoUpdateStatus;
                SearchIsOpened = false;
            }
            if (BrowserIsOpened)
            {
                videoPlayerForAds.Position = CurrentPositionofAds + new TimeSpan(0, 0, 3);
                videoPlayerForAds.Play();
                videoPlayerForAds.UpdateStatus -= VideoAdUpdateStatus;
                videoPlayerForAds.UpdateStatus += VideoAdUpdateStatus;
                BrowserIsOpened = false;
            }
            Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {
                if (closing)
                {
                    return false;
                }
                else
                {
                    return true; // True = Repeat again, False = Stop the timer
                }
            });
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (videoPlayer.Status == VideoStatus.Playing)
                {
                    ChannelListView.Focus();
                    return false;
                }
                else
                {
                    return true; // True = Repeat again, False = Stop the timer
                }
            });
            if (Device.RuntimePlatform == Device.iOS)
            {
                Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                {
                    if (recordAccumalation)
                    {
                        if (!noAds)
                        {
                            secs++;
                            accumulateWatchTimeForSubs();
                        }

                    }
                    if (closing)
                    {
                        recordAccumalation = false;
                        if (!noAds)
                        {
                            int accumulated = secs + beam.getAccumulatedSecs();
                            Debug.WriteLine("Total Number of Secs Accumulated: " + accumulated);
                            if (beam.saveData(beam.SECOND(), accumulated, "none"))
                            {
                                secs = 0;
                            }
                        }

                        return false;
                    }
                    else
                    {
                        return true; // True = Repeat again, False = Stop the timer
                    }
                });
            }
            else
            {
                Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                {
                    if (recordAccumalation)
                    {

                        if (!noAds)
                        {
                            secs++;
                            accumulateWatchTimeForSubs();
                        }
                    }
                    if (closing)
                    {
                        recordAccumalation = false;
                        if (!noAds)
                        {
                            int accumulated = secs + beam.getAccumulatedSecs();
                            Debug.WriteLine("Total Number of Secs Accumulated: " + accumulated);
                            if (beam.saveData(beam.SECOND(), accumulated, "none"))
                            {
                                secs = 0;
                            }
                        }

                        return false;
                    }
                    else
                    {
                        return true; // True = Repeat again, False = Stop the timer
                    }
                });
            }
            if (Device.RuntimePlatform == Device.iOS)
            {
                overlayBlackScreen = true;
                Device.StartTimer(new TimeSpan(0, 0, 1), () =>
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


        }

        async Task HidePlayerButtons()
        {
            await Task.Delay(2000);
            videoPlayButton.FadeTo(0, 1000);
            videoPlayButton2.FadeTo(0, 1000);
            videoControlButton.FadeTo(0, 1000);
            videoFullscreenButton.FadeTo(0, 1000);
        }
        private async void btnSubNow_Clicked(object sender, EventArgs e)
        {
            
            videoPlayer.Pause();
            popupLoadingView.IsVisible = false;
            if (!isPortrait)
            {
                DependencyService.Get<IOrientationService>().Portrait();
                await Task.Delay(2000);
            }
            toSubscription =true;
            await Navigation.PushModalAsync(new Subscription(false));
            App.mustOpen = false;
        }

        private void btnNotNow_Clicked(object sender, EventArgs e)
        {
            popupLoadingView.IsVisible = false;
            midRollWatch.Start();
            videoPlayer.Play();
        }
#if ORIGINAL_DUPLICATE // SeeMoreIsClicked is the notifying property of the main piece
        bool SeeMoreIsClicked = false;
#endif
        private async void SeeMoreClicked()
        {
            if (!SeeMoreIsClicked)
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
        public async Task GetContentDetails()
        {

            DescriptionIcon.Source = ImageSource.FromFile("description_yellow.png");
            ScheduleIcon.Source = ImageSource.FromFile("schedule_white.png");
            DescriptionTab.IsVisible = true;
            ScheduleTab.IsVisible = false;
            MonSchedList.IsVisible = false;
            TueSchedList.IsVisible = false;
            WedSchedList.IsVisible = false;
            ThuSchedList.IsVisible = false;
            FriSchedList.IsVisible = false;
            SatSchedList.IsVisible = false;
            SunSchedList.IsVisible = false;
            MonLabel.BackgroundColor = Color.White;
            TueLabel.BackgroundColor = Color.White;
            WedLabel.BackgroundColor = Color.White;
            ThuLabel.BackgroundColor = Color.White;
            FriLabel.BackgroundColor = Color.White;
            SatLabel.BackgroundColor = Color.White;
            SunLabel.BackgroundColor = Color.White;
            await Task.Delay(100);
            try
            {
                foreach (var data in liveChannelsItems)
                {

                    if (data.Permalink == ContentPermalink)
                    {
                        JObject json = JObject.Parse(data.Description);
                        ContentTitle.Text = data.LiveChannelName;
                        ContentDescription.Text = json["desc"].ToString();
                        ShowMoreOrLessButton = json["desc"].ToString() == "" ? false : true;
                        monSchedList.Clear();
                        tueSchedList.Clear();
                        wedSchedList.Clear();
                        thuSchedList.Clear();
                        friSchedList.Clear();
                        satSchedList.Clear();
                        sunSchedList.Clear();
                        if (json["mon"] != null)
                        {
                            MonSchedList.ItemsSource = null;
                            monSchedList.Clear();
                            foreach (JToken row in json["mon"])
                            {
                                var row1 = row.ToString().Split('|');
                                monSchedList.Add(new ScheduleObject { Time = row1[0], ProgramName = row1[1] });
                            }
                            MonSchedList.ItemsSource = monSchedList;
                        }
                        if (json["tue"] != null)
                        {
                            TueSchedList.ItemsSource = null;
                            tueSchedList.Clear();
                            foreach (JToken row in json["tue"])
                            {
                                var row1 = row.ToString().Split('|');
                                tueSchedList.Add(new ScheduleObject { Time = row1[0], ProgramName = row1[1] });
                            }
                            TueSchedList.ItemsSource = tueSchedList;
                        }
                        if (json["wed"] != null)
                        {
                            WedSchedList.ItemsSource = null;
                            wedSchedList.Clear();
                            foreach (JToken row in json["wed"])
                            {
                                var row1 = row.ToString().Split('|');
                                wedSchedList.Add(new ScheduleObject { Time = row1[0], ProgramName = row1[1] });
                            }
                            WedSchedList.ItemsSource = wedSchedList;
                        }
                        if (json["thu"] != null)
                        {
                            ThuSchedList.ItemsSource = null;
                            thuSchedList.Clear();
                            foreach (JToken row in json["thu"])
                            {
                                var row1 = row.ToString().Split('|');
                                thuSchedList.Add(new ScheduleObject { Time = row1[0], ProgramName = row1[1] });
                            }
                            ThuSchedList.ItemsSource = thuSchedList;
                        }
                        if (json["fri"] != null)
                        {
                            FriSchedList.ItemsSource = null;
                            friSchedList.Clear();
                            foreach (JToken row in json["fri"])
                            {
                                var row1 = row.ToString().Split('|');
                                friSchedList.Add(new ScheduleObject { Time = row1[0], ProgramName = row1[1] });
                            }
                            FriSchedList.ItemsSource = friSchedList;
                        }
                        if (json["sat"] != null)
                        {
                            SatSchedList.ItemsSource = null;
                            satSchedList.Clear();
                            foreach (JToken row in json["sat"])
                            {
                                var row1 = row.ToString().Split('|');
                                satSchedList.Add(new ScheduleObject { Time = row1[0], ProgramName = row1[1] });
                            }
                            SatSchedList.ItemsSource = satSchedList;
                        }
                        if (json["sun"] != null)
                        {
                            SunSchedList.ItemsSource = null;
                            sunSchedList.Clear();
                            foreach (JToken row in json["sun"])
                            {
                                var row1 = row.ToString().Split('|');
                                sunSchedList.Add(new ScheduleObject { Time = row1[0], ProgramName = row1[1] });
                            }
                            SunSchedList.ItemsSource = sunSchedList;
                        }

                    }
                }
                var thisDay = (int)DateTime.Now.DayOfWeek;
                switch (thisDay)
                {
                    case 0:
                        SunSchedList.IsVisible = true;
                        SunLabel.BackgroundColor = Color.FromHex("#e91d5a");
                        SunSchedList.HeightRequest = (sunSchedList.Count() * SunSchedList.RowHeight);
                        break;
                    case 1:
                        MonSchedList.IsVisible = true;
                        MonLabel.BackgroundColor = Color.FromHex("#e91d5a");
                        MonSchedList.HeightRequest = (monSchedList.Count() * MonSchedList.RowHeight);
                        break;
                    case 2:
                        TueSchedList.IsVisible = true;
                        TueLabel.BackgroundColor = Color.FromHex("#e91d5a");
                        TueSchedList.HeightRequest = (tueSchedList.Count() * TueSchedList.RowHeight);
                        break;
                    case 3:
                        WedSchedList.IsVisible = true;
                        WedLabel.BackgroundColor = Color.FromHex("#e91d5a");
                        WedSchedList.HeightRequest = (wedSchedList.Count() * WedSchedList.RowHeight);
                        break;
                    case 4:
                        ThuSchedList.IsVisible = true;
                        ThuLabel.BackgroundColor = Color.FromHex("#e91d5a");
                        ThuSchedList.HeightRequest = (thuSchedList.Count() * ThuSchedList.RowHeight);
                        break;
                    case 5:
                        FriSchedList.IsVisible = true;
                        FriLabel.BackgroundColor = Color.FromHex("#e91d5a");
                        FriSchedList.HeightRequest = (friSchedList.Count() * FriSchedList.RowHeight);

                        break;
                    case 6:
                        SatSchedList.IsVisible = true;
                        SatLabel.BackgroundColor = Color.FromHex("#e91d5a");
                        SatSchedList.HeightRequest = (satSchedList.Count() * SatSchedList.RowHeight);

                        break;
                    default:
                        MonSchedList.IsVisible = true;
                        MonLabel.BackgroundColor = Color.FromHex("#e91d5a");
                        MonSchedList.HeightRequest = (monSchedList.Count() * MonSchedList.RowHeight);
                        break;
                }
            }
            catch (Exception e)
            {

            }
        }
    }
}
