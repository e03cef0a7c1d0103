using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.Timers;


using Syncfusion.SfRating.XForms;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DeviceInfo = Xamarin.Essentials.DeviceInfo;

using Syncfusion.XForms.PopupLayout;

using Xamarin.Forms.Shapes;

using FormsVideoLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using FFImageLoading.Forms;
using FFImageLoading.Transformations;

using MileTro.ViewModels;
using Syncfusion.XForms.Buttons;
using MileTro.Models;


namespace MileTro.Views
{
    public partial class VODVideoPage : ContentPage, INotifyPropertyChanged, FormsControls.Base.IAnimationPage
    {
        private async Task<string> GetSelectedVideoUrl()
        {
            try
            {
                HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-video-details?content_uniq_id="+ (SelectedContent[0].MuviUniqueID) + "&stream_uniq_id=" + (SelectedContent[0].MovieStreamUniqueID)));
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    var stuff = JObject.Parse(content);
                    var dynObj = (JContainer)JsonConvert.DeserializeObject(content);
                    video_url = stuff["videoUrl"].ToString();
                    video_resolution = "240";

                    VideoProfiling = new ObservableCollection<VideoProfile>();
                    foreach (JObject e2 in ((dynObj))["videoDetails"])
                    {
                        string label = e2["resolution"].ToString();
                        if (e2["resolution"].ToString() == "BEST" && ((JContainer)((dynObj))["videoDetails"]).Count > 1)
                        {
                            if (((dynObj))["videoDetails"][1]["resolution"].ToString() == "720")
                            {
                                label = "1080";
                            }
                            else if (((dynObj))["videoDetails"][1]["resolution"].ToString() == "480")
                            {
                                label = "720";
                            }
                            else if (((dynObj))["videoDetails"][1]["resolution"].ToString() == "360")
                            {
                                label = "480";
                            }
                            else if (((dynObj))["videoDetails"][1]["resolution"].ToString() == "240")
                            {
                                label = "360";
                            }
                            else if (((dynObj))["videoDetails"][1]["resolution"].ToString() == "144")
                            {
                                label = "240";
                            }
                        }
                        VideoProfiling.Add(new VideoProfile { VideoLabel = label, VideoUrl = e2["url"].ToString() });
                        if (stuff["videoUrl"].ToString() == e2["url"].ToString())
                        {
                            video_resolution = e2["resolution"].ToString();
                        }
                    }


                    string GATrackingVODId = Xamarin.Forms.Application.Current.Properties["VODGATrackingID"] as string;
                    JContainer UserData = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));

                    string GATrackingTVId = (string)Xamarin.Forms.Application.Current.Properties["GATrackingID"].ToString();
                    DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Video Resolution", videoName, video_resolution, GATrackingTVId);

                    DependencyService.Get<App.IGAService>().Track_App_Event("Play Video On Demand", videoName, (UserData["Email"]).ToString());
                    DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Play Video On Demand", videoName, (UserData["Email"]).ToString(), GATrackingVODId);
                }
                return video_url;
            }
            catch (Exception e)
            {
                return video_url;
            }
        }

        void OnTappedSchedule(object sender, EventArgs e)
        {
            ContentGenre.IsVisible = false;
            ContentDescription.IsVisible = true;

            GenreIcon.Source = "genre_gray.png";
            DescriptionIcon.Source = "description_red.png";
        }
        void OnTappedGenre(object sender, EventArgs e)
        {
            ContentGenre.IsVisible = true;
            ContentDescriptionTab.IsVisible = false;

            GenreIcon.Source = "genre_yellow.png";
            DescriptionIcon.Source = "description_white.png";
        }
        void OnTappedDescription(object sender, EventArgs e)
        {
            ContentGenre.IsVisible = false;
            ContentDescriptionTab.IsVisible = true;
            GenreIcon.Source = "genre_white.png";
            DescriptionIcon.Source = "description_yellow.png";
        }

        public async Task GetUserBandwidth()
        {
            try
            {
                HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-image-download"));
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    var stuff = JObject.Parse(content);
                    var dynObj = (JContainer)JsonConvert.DeserializeObject(content);

                    await CheckConnectionSpeed((dynObj)["image_url"].ToString());
                }
            }
            catch (Exception e)
            {
            }
        }
        public async Task CheckConnectionSpeed(string URL)
        {
            try
            {
                HttpClient client = new HttpClient();
                DateTime startTime = DateTime.Now;

                byte[] contents;
                using (client)
                {
                    contents = await client.GetByteArrayAsync(URL);
                }

                DateTime endTime = DateTime.Now;
                int size = contents.Length;
                double time = (endTime - startTime).TotalSeconds;

                double DownloadSpeedToMB = (((size * 8) / (time) / 1024.0));
                double DownloadSpeedInKB = DownloadSpeedToMB / 1024;

                string GATrackingId = (string)Xamarin.Forms.Application.Current.Properties["GATrackingID"].ToString();

                DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Bandwidth", DownloadSpeedToMB.ToString(), videoName, GATrackingId);
            }
            catch (Exception)
            {

            }
        }

        void OnTappedCloseSchedule(object sender, EventArgs e)
        {

        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;

                if (width > height)
                {
                    NaviBar.IsVisible = false;
                    Xamarin.Forms.DependencyService.Get<IStatusBar>().HideStatusBar();

                    this.GridHeight = (double)(500d);
                    Grid.SetRowSpan(videoContainter, 2);
                    Grid.SetRowSpan(VideoContainerForAds, 2);
                    videoPlayer.HeightRequest = (float)Xamarin.Forms.Application.Current.MainPage.Height;
                    videoPlayerForAds.HeightRequest = (float)Xamarin.Forms.Application.Current.MainPage.Height;

                    navigationDrawer.IsVisible = false;
                    VideoGrid.ForceLayout();
                }
                else
                {
                    NaviBar.IsVisible = true;
                    Xamarin.Forms.DependencyService.Get<IStatusBar>().ShowStatusBar();

                    this.GridHeight =(double)(250d);
                    Grid.SetRowSpan(videoContainter, 1);
                    Grid.SetRowSpan(VideoContainerForAds, 1);
                    videoPlayer.HeightRequest = 250d;
                    videoPlayerForAds.HeightRequest = 250d;

                    navigationDrawer.IsVisible = true;
                    VideoGrid.ForceLayout();
                }
            }
        }

        public async void BackCommand(object sender, EventArgs args)
        {
            if (Device.RuntimePlatform == "Android")
            {
                MessagingCenter.Send(this, "d");
            }

            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync(true);
        }


        private void ContentPartnersVideoShare_Tapped(Object sender, EventArgs e)
        {
            MileTro.Models.NewVideoOnDemandObject ContentToBeShared;

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            var image = (Image)sender;
            TapGestureRecognizer value = (TapGestureRecognizer)image.GestureRecognizers[0];
            TapGestureRecognizer watchNowPopup_Tapped = new TapGestureRecognizer();

            ContentToBeShared = (MileTro.Models.NewVideoOnDemandObject)value.CommandParameter;

            Permalink = ((MileTro.Models.NewVideoOnDemandObject)value.CommandParameter).Permalink;
            title = ((MileTro.Models.NewVideoOnDemandObject)value.CommandParameter).VideoTitle;
            ThisIsPPV = ((MileTro.Models.NewVideoOnDemandObject)value.CommandParameter).IsPpv;
            ThisIsMuviID = ((MileTro.Models.NewVideoOnDemandObject)value.CommandParameter).MuviID;

            SelectedContent.Clear();
            SelectedContent.Add(new MileTro.Models.NewVideoOnDemandObject
            {
                ImageUrl = ContentToBeShared.ImageUrl,
                Permalink = ContentToBeShared.Permalink,
                VideoTitle = ContentToBeShared.VideoTitle,
                MuviID = ContentToBeShared.MuviID,
                VODGATrackingID = ContentToBeShared.VODGATrackingID,
                Name = ContentToBeShared.Name,
                Description = ContentToBeShared.Description,
                Genre = ContentToBeShared.Genre,
                Director = ContentToBeShared.Director,
                Cast = ContentToBeShared.Cast,
                EpisodeGenre = ContentToBeShared.EpisodeGenre,
                MuviUniqueID = ContentToBeShared.MuviUniqueID,
                MovieStreamUniqueID = ContentToBeShared.MovieStreamUniqueID
            });
            Label shareLabel = new Label();
            Label watchLabel = new Label();

            popupLayout.PopupView.ShowCloseButton = false;
            popupLayout.PopupView.ShowHeader = false;
            popupLayout.PopupView.ShowFooter = false;
            popupLayout.PopupView.HeightRequest = 150;
            popupLayout.PopupView.WidthRequest = 200;
            popupLayout.PopupView.PopupStyle.BorderColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.FooterBackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonBackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonTextColor = Color.Transparent;

            popupLayout.PopupView.BackgroundColor = Color.Transparent;
            popupLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            popupLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            popupLayout.PopupView.ContentTemplate = new DataTemplate(() =>
            {
                var parentGrid = new Grid()
                {
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 8,
                    ColumnSpacing = 8,
                };

                var frame = new Frame()
                {
                    BackgroundColor = Color.FromHex("#5000aa"),
                    CornerRadius = 16,
                    WidthRequest = 150,
                    HasShadow = true,
                };
                var stacklayout = new StackLayout()
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 12,
                };

                var gestureRecognizer = new TapGestureRecognizer();

                var watchStackLayout = new StackLayout()
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };

                Label lblPPVMessage = new Label
                {
                    Text = "You did not share this video",
                    FontSize = 12,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                watchLabel.FontSize = 12;
                watchLabel.TextColor = Color.White;
                watchLabel.VerticalTextAlignment = TextAlignment.Start;
                watchLabel.HorizontalTextAlignment = TextAlignment.Center;
                watchLabel.LineBreakMode = LineBreakMode.WordWrap;
                watchLabel.Text = "Watch Now";
                var watchFrame = new Frame()
                {
                    CornerRadius = 8,
                    HeightRequest = 30,
                    WidthRequest = 98,
                    HasShadow = true,
                    Padding = new Thickness(0, 1, 10, 0),
                    HorizontalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.FromHex("#f5c71b")
                };
                Image ShareIcon = new Image()
                {
                    Source = "play_white.png",
                    WidthRequest = 10,
                    HeightRequest = 10,
                    Margin = new Thickness(1, 5, 0, 0),
                    HorizontalOptions = LayoutOptions.Start,
                };
                watchStackLayout.Children.Add(ShareIcon);
                watchStackLayout.Children.Add(watchLabel);
                watchFrame.Content = watchStackLayout;

                gestureRecognizer.Tapped += (s, ea) =>
                {
                    popupLayout_CloseWatchNow();

#if ORIGINAL_DUPLICATE // popupLayout_CloseWatchNow plays the chosen video here, with the PPV and DRM gates
                    MessagingCenter.Send<VODVideoPage>(this, "vod");

                    App.Current.MainPage.Navigation.PushAsync(new VODVideoPage(SelectedContent, VODGATrackingID));
#endif
                };
                watchFrame.GestureRecognizers.Add(gestureRecognizer);

                var ShareStackLayout = new StackLayout()
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0,-10,0,0),
                };

                shareLabel.FontSize = 12;
                shareLabel.TextColor = Color.White;
                shareLabel.VerticalTextAlignment = TextAlignment.Start;
                shareLabel.HorizontalTextAlignment = TextAlignment.Center;
                shareLabel.LineBreakMode = LineBreakMode.WordWrap;
                shareLabel.Text = "Share";
                var ShareFrame = new Frame()
                {
                    CornerRadius = 8,
                    HeightRequest = 30,
                    WidthRequest = 98,
                    HasShadow = true,
                    Padding = new Thickness(0, 1, 10, 0),
                    HorizontalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.FromHex("#b197fc")
                };

                Image ShareIconWatch = new Image()
                {
                    Source = "share_default.png",
                    Margin = new Thickness(1, 5, 0, 0),
                    WidthRequest = 10,
                    HeightRequest = 10,
                    HorizontalOptions = LayoutOptions.Start,
                };
                ShareStackLayout.Children.Add(ShareIconWatch);
                ShareStackLayout.Children.Add(shareLabel);
                ShareFrame.Content = ShareStackLayout;

                TapGestureRecognizer ShareTapped = new TapGestureRecognizer();

                ShareTapped.Tapped += (s, ea) =>
                {
                    Clicked(value, Permalink)(shareLabel, ea);
                };
                ShareFrame.GestureRecognizers.Add(ShareTapped);
                
                Label lblPPV = new Label();
                lblPPV.HorizontalTextAlignment = TextAlignment.Center;
                lblPPV.HorizontalOptions = LayoutOptions.CenterAndExpand;
                lblPPV.FontFamily = "baloo_tamma_font.ttf#baloo_tamma_font";
                lblPPV.FontSize = 38;
                lblPPV.TextColor = Color.White;
                lblPPV.Text = "SHARE VIDEO";

                Label lblPPVMessage2 = new Label
                {
                    Text = "Share video with your friends",
                    FontSize = 12,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                stacklayout.Children.Add(ShareFrame);
                stacklayout.Children.Add(watchFrame);

                frame.Content = stacklayout;

                parentGrid.Children.Add(frame, 1, 1);

                return parentGrid;
            });
            popupLayout.Show();
            tapGestureRecognizer.Tapped += (s, eb) =>
            {
                popupLayout.Show();
            };
            watchNowPopup_Tapped.Tapped += (s, ea) =>
            {
                popupLayout_CloseWatchNow();
            };
        }

        private void PopupLayout_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            VODLatestListView.SelectedItem = ViewModel.VODListInfo[INDEX];
            VODMostWatchedListView.SelectedItem = ViewModel.VODListInfo[INDEX];
            VODRecommendedListView.SelectedItem = ViewModel.VODListInfo[INDEX];
        }
        private void PopupLayout_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        //search functionality
        public bool SearchIsOpened { get; set; } = false;
        public async void OpenSearch(object sender, EventArgs args)
        {
            Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new SearchPage());
        }

        private async void videoPlayerFocus(object sender, EventArgs ee)
        {
            videoPlayButton.Opacity = 1;
            videoPlayButton2.Opacity = 1;
            videoControlButton.Opacity = 1;
            videoFullscreenButton.Opacity = 1;
            await HidePlayerButtons();
        }

        //controls and functionalities
        private void OnSkip(object sender, EventArgs args)
        {
            if (videoPlayer.Status == VideoStatus.Playing)
            {
                videoPlayer.Position = videoPlayer.Position + TimeSpan.FromSeconds(10);
            }
        }
        private void OnPlayPauseButtonClicked(object sender, EventArgs args)
        {
            if (videoViewIsActive)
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
        }
        private void OnStopButtonClicked(object sender, EventArgs args)
        {
            videoPlayer.Stop();
        }
        private void ChangeScreenOrientation(object sender, EventArgs args)
        {
            if (isPortrait)
            {
                Xamarin.Forms.DependencyService.Get<IOrientationService>().Landscape();
                isPortrait = false;

            }
            else if (isPortrait == false)
            {
                Xamarin.Forms.DependencyService.Get<IOrientationService>().Portrait();
                isPortrait = true;

            }
        }
        private async void SelectProfiling(object sender, EventArgs args)
        {
            try
            {
                TimeSpan CURRENT_POSITION = videoPlayer.Position;
                List<string> sizerList = new List<string>();
                foreach (var item in VideoProfiling)
                {

                    string label = item.VideoLabel;
                    if (video_resolution == item.VideoLabel)
                    {
                        label = "✔ " + item.VideoLabel;
                    }



                    sizerList.Add(label);
                }
                string result = await DisplayActionSheet("Choose Quality", "Cancel", null, sizerList.ToArray());

                if (result.Contains("✔") || result == "Cancel")
                {
                    return;
                }
                else
                {
                    foreach (var item in VideoProfiling)
                    {
                        if (result == item.VideoLabel)
                        {
                            POSITION = videoPlayer.Position;
                            CURRENT_POSITION = videoPlayer.Position;
                            videoPlayer.Stop();
                            videoPlayer.Source = VideoSource.FromUri(item.VideoUrl);
                            video_resolution = item.VideoLabel;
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
                            if (Device.RuntimePlatform == "Android")
                            {
                                setPosition();
                            }


                            string GATrackingId = (string)Xamarin.Forms.Application.Current.Properties["GATrackingID"].ToString();
                            DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Video Resolution", videoName, video_resolution, GATrackingId);
                        }
                    }
                }

            }
            catch (Exception ee)
            {
            }
        }
        private void setPosition()
        {
            if (videoPlayer.Status == VideoStatus.Playing)
            {
                videoPlayer.Position = TimeSpan.FromSeconds(0);
                videoPlayer.Position += POSITION;
                POSITION = TimeSpan.FromSeconds(0);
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

        //Update View Log using timer
        async void UVL()
        {
            if (isUpdated == false)
            {
                try
                {
                    if (videoPlayer.Status == VideoStatus.Playing)
                    {
                        var Usr_Preferences = Preferences.Get("UserData", "Empty");
                        JContainer UserData = (JContainer)JsonConvert.DeserializeObject(Usr_Preferences);

                        HttpContent content = new StringContent(JsonConvert.SerializeObject(new { content_uniq_id = MovieId, stream_uniq_id = StreamId, duration = videoPlayer.Position, play_duration = videoPlayer.Duration, status = "complete" }));

                        HttpResponseMessage response = await App.hTTPClient.PostAsync(App.apiLink + "/content/update-view-logs", content);

                        if (response.IsSuccessStatusCode)
                        {
                            isUpdated = true;
                        }

                        HttpContent wcontent = new StringContent(JsonConvert.SerializeObject(new { content_uniq_id = MovieId, Date = DateTime.Now.ToString("yyyy-MM-dd"), Email = (UserData["Email"]).ToString() }));
                        HttpResponseMessage wresponse = await App.hTTPClient.PostAsync(App.apiLink + "/content/update-watch-history", wcontent);
                    }
                }
                catch (Exception e)
                {
                }
            }
        }
        public async void UpdateViewLogs()
        {
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(10), () =>
            {
                if (videoViewIsActive == false)
                {
                    return false; // True = Repeat again, False = Stop the timer
                }
                else
                {
                    UVL();
                    return true; // True = Repeat again, False = Stop the timer
                }
            });
        }
    }
}
