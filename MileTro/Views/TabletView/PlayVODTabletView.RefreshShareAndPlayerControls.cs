using MileTro.Models;
using FormsVideoLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.InAppBilling;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MileTro.Views.Tablet;
using static MileTro.Views.TrailersContentPage;

namespace MileTro.Views.TabletView
{
    public partial class PlayVODTabletView : ContentPage, FormsControls.Base.IAnimationPage
    {
        async Task RefreshVODData()
        {
            await Task.Delay(1000);
         
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    Application.Current.Properties.Remove("vodBannerCache");
                    var cacheName = "VODCache";
                    var content = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=movie"));

                    if (content.IsSuccessStatusCode)
                    {
                        var cacheContent = await content.Content.ReadAsStringAsync();
                        ViewLiveTv.CacheObject json = new ViewLiveTv.CacheObject { Content = cacheContent, Timestamp = DateTime.Now.ToString() };



                        VODContentCollection.Clear();
                        VODPilipinasHDObjects.Clear();
                        VODIslandLivingObjects.Clear();

                        var obj = JObject.Parse(json.Content);
                        var items = JsonConvert.DeserializeObject(json.Content) as Newtonsoft.Json.Linq.JContainer;
                        foreach (var I in obj["data"])
                        {
                            if (I["genre"][0].ToString() != "Content-partner")
                            {

                                string releaseDate;
                                if (string.IsNullOrEmpty(I["release_date"].ToString()))
                                {
                                    releaseDate = DateTime.Now.ToString("yyyy-MM-dd");
                                }
                                else
                                {
                                    releaseDate = I["release_date"].ToString();
                                }
                                
                                DateTime releaseDateTime = DateTime.ParseExact(releaseDate,
                                                 "yyyy-MM-dd",
                                                  System.Globalization.CultureInfo.InvariantCulture);
                                var arg = I["viewStatus"]["viewcount"].ToString() == "" ? 0 : int.Parse(I["viewStatus"]["viewcount"].ToString());
                                int ispaystatus = I["is_ppv"].ToString() == "0" ? 0 : 1;
                                var ispaystatusbool = ispaystatus != 0;
                                VODContentCollection.Add(new NewVideoOnDemandObject
                                {
                                    ImageUrl = I["allposters"]["thumb"].ToString(),
                                    Permalink = I["permalink"].ToString(),
                                    VideoTitle = I["name"].ToString(),
                                    DateUpload = releaseDateTime,
                                    ViewCount = arg,
                                    BorderColor = Color.Transparent,
                                    IsPpv = ispaystatusbool,
                                    MuviID = I["movie_id"].ToString(),
                                    Genre = I["genre"][0].ToString(),
                                    VODGATrackingID = string.IsNullOrEmpty(I["story"]["ga"].ToString()) ? "" : I["story"]["ga"].ToString()

                                });

                            }

                        }




                        string json2 = Newtonsoft.Json.JsonConvert.SerializeObject(json);
                        if (Application.Current.Properties.ContainsKey(cacheName))
                        {
                            Application.Current.Properties.Remove(cacheName);
                        }
                        Application.Current.Properties.Add(cacheName, json2);

                        //HOME
                        var cpRow = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd")));
                        var ilRow = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living")));

                        //LATEST
                        var LatestPH = new ObservableCollection<NewVideoOnDemandObject>(cpRow.OrderByDescending(i => i.DateUpload).Take(7));
                        var LatestIL = new ObservableCollection<NewVideoOnDemandObject>(ilRow.OrderByDescending(i => i.DateUpload).Take(7));
                        var LatestUnion = new ObservableCollection<NewVideoOnDemandObject>(LatestPH.Union(LatestIL).OrderByDescending(i => i.DateUpload));
                        VODLatestRow.ItemsSource = LatestUnion;


                        //MOSTVIEWED
                        var tenVODPH = new ObservableCollection<NewVideoOnDemandObject>(cpRow.OrderByDescending(i => i.ViewCount).Take(10));
                        var tenVODIL = new ObservableCollection<NewVideoOnDemandObject>(ilRow.OrderByDescending(i => i.ViewCount).Take(10));
                        var tenVODUnion = new ObservableCollection<NewVideoOnDemandObject>(tenVODPH.Union(tenVODIL).OrderByDescending(i => i.ViewCount));
                        VODMostWatchedRow.ItemsSource = tenVODUnion;



                        //RECOMMENDED
                        var tenVODPH2 = new ObservableCollection<NewVideoOnDemandObject>(cpRow.OrderBy(i => i.ViewCount).Take(10));
                        var tenVODIL2 = new ObservableCollection<NewVideoOnDemandObject>(ilRow.OrderBy(i => i.ViewCount).Take(10));
                        var tenVODUnion2 = new ObservableCollection<NewVideoOnDemandObject>(tenVODPH2.Union(tenVODIL2).OrderBy(i => i.ViewCount));

                        VODRecommendedRow.ItemsSource = tenVODUnion2;

                        //AllVOD
                        cpRow.Shuffle();
                        ilRow.Shuffle();

                        VODPilipinasHDRow.ItemsSource = cpRow;
                        VODIslandLivingRow.ItemsSource = ilRow;

                        VODPilipinasHDObjects = cpRow;
                        VODIslandLivingObjects = ilRow;
                        BindingContext = this;
                    }
                }
                catch (Exception ex)
                {

                }

            });
            BindingContext = this;
        }
        // the video chosen in the popup, and the popup's Share and Watch Now rows
        string Permalink, VideoTitle;
        StackLayout shareLayout = new StackLayout(), watchLayout = new StackLayout();
        HttpResponseMessage httpStatusCode;
        bool IsUserLoggedIn => authServices.CheckIfUserLoggedIn();

        void ContentPartnersVideoShare_Tapped(object sender, EventArgs e)
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            var watchNowPopup_Tapped = new TapGestureRecognizer();
            var shareLabel = new Label();
            var watchLabel = new Label();
            Image img = (Image)sender;
            var value = (TapGestureRecognizer)img.GestureRecognizers[0];

            Permalink = ((NewVideoOnDemandObject)value.CommandParameter).Permalink;
            VideoTitle = ((NewVideoOnDemandObject)value.CommandParameter).VideoTitle;
            this.ThisIsPpv = ((NewVideoOnDemandObject)value.CommandParameter).IsPpv;
            this.ThisIsMuviID = ((NewVideoOnDemandObject)value.CommandParameter).MuviID;

            popupLayout = new Syncfusion.XForms.PopupLayout.SfPopupLayout { };
            popupLayout.Closing += PopupLayout_Closing;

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

            popupLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            popupLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            popupLayout.PopupView.ContentTemplate = new DataTemplate(() =>
            {
                shareLayout.Padding = new Thickness(10, 0, 10, 0);
                shareLayout.Children.Clear();
                shareLabel.Text = "Share";
                shareLabel.FontSize = 25;

                shareLabel.HorizontalTextAlignment = TextAlignment.Center;
                shareLayout.Children.Add(shareLabel);
                shareLabel.GestureRecognizers.Add(tapGestureRecognizer);
#if ORIGINAL_DUPLICATE // the tap is the label's: its handler reads the tapped Label
                shareLayout.GestureRecognizers.Add(tapGestureRecognizer);
#endif

                watchLayout.Padding = new Thickness(10, 0, 10, 0);
                watchLayout.Children.Clear();
                watchLabel.Text = "Watch Now";
                watchLabel.FontSize = 25;
                shareLabel.TextColor = Color.White;
                watchLabel.TextColor = Color.White;
                watchLabel.HorizontalTextAlignment = TextAlignment.Center;
                watchLayout.Children.Add(watchLabel);
                watchLabel.GestureRecognizers.Add(watchNowPopup_Tapped);
#if ORIGINAL_DUPLICATE // the tap is the label's: its handler reads the tapped Label
                watchLayout.GestureRecognizers.Add(watchNowPopup_Tapped);
#endif

                return new StackLayout { Children = { shareLayout, watchLayout } };
            });

            popupLayout.Show();

            tapGestureRecognizer.Tapped += async (s, ee) =>
            {

                shareLabel.TextColor = Color.Yellow;
                var popupView = s as Label;
                popupView.TextColor = Color.White;
                watchLabel.TextColor = Color.White;

                NewVideoOnDemandObject SelectedVideo = (NewVideoOnDemandObject)(value).CommandParameter;
                this.chosenVideoPermalink = SelectedVideo.Permalink;
                popupLayout.Dismiss();
                OnShareVideoLink(s, ee);
            };
            watchNowPopup_Tapped.Tapped += async (s, ee) =>
            {

                shareLabel.TextColor = Color.White;

                watchLabel.TextColor = Color.Yellow;
                var popupView = s as Label;
                popupView.TextColor = Color.White;

                NewVideoOnDemandObject SelectedVideo = (NewVideoOnDemandObject)(value).CommandParameter;
                this.chosenVideoPermalink = SelectedVideo.Permalink;
#if OTHER_PROGRAM // the touch-effect buttons of another design
                Xamarin.CommunityToolkit.Effects.TouchEffect.SetColor(shareBtnCP, Color.Transparent);
                Xamarin.CommunityToolkit.Effects.TouchEffect.SetColor(watchNowID, Color.Transparent);
#endif
                IsBusy.IsRunning = true;
                IsBusy.IsVisible = true;
                this.Content.IsEnabled = false;
                try
                {

                    var items = JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty")) as Newtonsoft.Json.Linq.JContainer;
                    var getOrderUrl = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-order-status?muviID=" + ((NewVideoOnDemandObject)value.CommandParameter).MuviID + "&email=" + items["Email"].ToString()));
                    httpStatusCode = getOrderUrl;
                    if (getOrderUrl.StatusCode.ToString() == "OK")
                    {

                        var orderUrlResult = await getOrderUrl.Content.ReadAsStringAsync();
                        JObject obj = JObject.Parse(orderUrlResult);
                    }
                    popupLayout.Dismiss();
                    if (IsUserLoggedIn)
                    {
                        videoPlayer.Source = VideoSource.FromUri(App.apiLink + "/play/movie/" + ((NewVideoOnDemandObject)value.CommandParameter).Permalink + "/" + App.apiKey + "/" + App.secretKey + "/Mobile");
                        videoPlayer.Play();

                    }
                    else
                    {
                        Application.Current.MainPage.Navigation.PushAsync(new LogInSignUp(0));
                    }
                }
                catch (Exception exce)
                {
                    Device.InvokeOnMainThreadAsync(async () =>
                    {
                        await Task.Delay(1);
                    });
                    Application.Current.MainPage.Navigation.PushAsync(new LogInSignUp(0));

                }
                finally
                {
                    IsBusy.IsRunning = false;
                    IsBusy.IsVisible = false;
                    this.Content.IsEnabled = true;


                }
            };
        }
        private void PopupLayout_Closing(object sender, CancelEventArgs e)
        {
        }
        async void OnShareVideoLink(object sender, EventArgs e)
        {
            IsBusy.IsRunning = true;
            IsBusy.IsVisible = true;
            this.Content.IsEnabled = false;
            ShareTextRequest click = new ShareTextRequest()
            {
                PresentationSourceBounds = new System.Drawing.Rectangle((int)Xamarin.Forms.Application.Current.MainPage.Width / 2 - 200, (int)Xamarin.Forms.Application.Current.MainPage.Height / 2, 0, 0),
                Text = "You should check out our Mobile App in Google Playstore and Appstore!",
                Uri = App.beamlink + "/vod/" + this.vodListPermalink + "/" + this.chosenVideoPermalink,
                Title = "MileTro",
            };
            await Share.RequestAsync(click);


            var checkperma = JsonConvert.DeserializeObject(Preferences.Get("UserData", "{}")) as Newtonsoft.Json.Linq.JContainer;
            DependencyService.Get<App.IGAService>().Track_App_Event("Share", videoName, checkperma["Email"]?.ToString() ?? string.Empty);
            IsBusy.IsRunning = false;
            IsBusy.IsVisible = false;
            this.Content.IsEnabled = true;
        }
        async void videoPlayerFocus(object sender, EventArgs ee)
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
        void OnSkip(object sender, EventArgs args)
        {
            if (videoPlayer.Status == VideoStatus.Playing)
            {
                videoPlayer.Position = videoPlayer.Position + TimeSpan.FromSeconds(10);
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
                isUserPaused = false;
                videoPlayer.Play();
            }
        }
        void OnStopButtonClicked(object sender, EventArgs args)
        {
            videoPlayer.Stop();
        }
        void ChangeScreenOrientation(object sender, EventArgs args)
        {
            changeOrientation();
        }
        void changeOrientation()
        {
            if (!isFullscreen)
            {
                Navibar.IsVisible = false;
                LowerGrid.IsVisible = false;
                SideContent.IsVisible = false;
                DependencyService.Get<IStatusBar>().HideStatusBar();
                videoContainter.SetValue(Grid.ColumnSpanProperty, 2);
                VideoContainerForAds.SetValue(Grid.ColumnSpanProperty, 2);
                UpperGrid.SetValue(Grid.RowSpanProperty, 2);
                Content.SetValue(Grid.RowProperty, 0);
                Content.SetValue(Grid.RowSpanProperty, 3);

                videoPlayer.HeightRequest = (float)Application.Current.MainPage.Width;
                isFullscreen = true;
            }
            else
            {
                Navibar.IsVisible = true;
                LowerGrid.IsVisible = true;
                SideContent.IsVisible = true;
                DependencyService.Get<IStatusBar>().ShowStatusBar();
                videoContainter.SetValue(Grid.ColumnSpanProperty, 1);
                VideoContainerForAds.SetValue(Grid.ColumnSpanProperty, 1);
                UpperGrid.SetValue(Grid.RowSpanProperty, 1);
                Content.SetValue(Grid.RowProperty, 2);
                Content.SetValue(Grid.RowSpanProperty, 1);
                videoPlayer.HeightRequest = 375;
                isFullscreen = false;
            }
            VideoGrid.ForceLayout();
        }
        bool CheckIfUserLoggedIn()
        {
            if (Preferences.ContainsKey("UserData"))
            {
                LoginSignupGrid.IsVisible = false;
                Searcher.IsVisible = true;
                return true;
            }
            else
            {

                LoginSignupGrid.IsVisible = true;
                Searcher.IsVisible = false;
                return false;
            }
        }
        async void SelectProfiling(object sender, EventArgs args)
        {
            try
            {
                this.VideoPositionHolder = videoPlayer.Position;
                List<string> profileChoices = new List<string>();

                foreach (var choice in VideoProfiling)
                {
                    var ProfileTitle = choice.VideoLabel;
                    if (video_resolution == choice.VideoLabel)
                    {
                        ProfileTitle = "✔ " + choice.VideoLabel;

                    }
                    profileChoices.Add(ProfileTitle);
                }

                string action = await DisplayActionSheet("Choose Quality", "Cancel", null, profileChoices.ToArray());
                if (!action.Contains("✔") && action != "Cancel")
                {
                    foreach (TrailersContentPage.VideoProfile video in this.VideoProfiling)
                    {
                        if (action == video.VideoLabel)
                        {
                            POSITION = videoPlayer.Position;
                            this.VideoPositionHolder = videoPlayer.Position;
                            videoPlayer.Stop();

                            if (Device.RuntimePlatform == "iOS")
                            {
                                videoPlayer.Source = VideoSource.FromUri("");
                            }
                            videoPlayer.Source = VideoSource.FromUri(video.VideoUrl);

                            video_resolution = video.VideoLabel;

                            if (video.VideoLabel == "BEST")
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

                            if (Xamarin.Forms.Device.RuntimePlatform == "Android")
                            {
                                setPosition();
                            }

                            var video_GA = Application.Current.Properties["GATrackingID"].ToString();
                            DependencyService.Get<App.IGAService>().Track_Multi_App_Event("Video Resolution", videoName, video_resolution, video_GA);
                        }
                    }
                }
            }

            catch (Exception e)
            {

            }
        }

        void setPosition()
        {
            if (videoPlayer.Status == VideoStatus.Playing)
            {
                videoPlayer.Position = new TimeSpan(0);
                videoPlayer.Position += POSITION;
                POSITION = new TimeSpan(0);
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
        public async void UpdateViewLogs()
        {
            Device.StartTimer(TimeSpan.FromSeconds(10), () =>
            {
                if (!videoViewIsActive)
                    return false;

                UVL();
                return true;
            });

        }

        public async void UVL()
        {
            if (!isUpdated)
            {
                try
                {
                    
                    if (videoPlayer.Status == FormsVideoLibrary.VideoStatus.Playing)
                    {
                        string value = Preferences.Get("UserData", "Empty");
                        var items = JsonConvert.DeserializeObject(value) as Newtonsoft.Json.Linq.JContainer;
                        var updateVideoLog = new StringContent(
                            JsonConvert.SerializeObject(new
                            {
                                muviID = this.MovieId,
                                streamID = this.StreamId,
                                position = videoPlayer.Position,
                                currentPlaybackTime = videoPlayer.Duration,
                                videoStatus = "complete"
                            })
                        );
                        var res = await App.hTTPClient.PostAsync(App.apiLink + "/content/update-view-logs", updateVideoLog);
                        if (res.IsSuccessStatusCode)
                        {
                            isUpdated = true;
                        }
                        var updateWatchHistory = new StringContent(
                            JsonConvert.SerializeObject(new
                            {
                                muviID = this.MovieId,
                                viewdDate = DateTime.Now.ToString("yyyy-MM-dd"),
                                userEmail = items["Email"].ToString()
                            })
                        );
                        var updateWatchHistoryResponse = await App.hTTPClient.PostAsync(App.apiLink + "/content/update-watch-history", updateWatchHistory);
                    }

                }
                catch (Exception rr)
                {

                }
            }
        }

        public void OnTappedGenre(object sender, EventArgs args)
        {
            _genre.IsVisible = true;
            _desc.IsVisible = false;
            genre.Source = ImageSource.FromFile("genre_yellow.png");
            description.Source = ImageSource.FromFile("description_white.png");
        }
        public void OnTappedDescription(object sender, EventArgs args)
        {
            _genre.IsVisible = false;
            _desc.IsVisible = true;

            description.Source = ImageSource.FromFile("description_yellow.png");
            genre.Source = ImageSource.FromFile("genre_white.png");
        }

        public void OpenSearchCommand(object sender, EventArgs args)
        {

            Navigation.PushAsync(new MileTro.Views.Tablet.Search(SearchValue.Text));

        }

        private void Login_Pressed(object sender, EventArgs e)
        {
            Navigation.PushAsync(new MileTro.Views.Tablet.LogInSignUp(0));
        }

        private void Signup_Pressed(object sender, EventArgs e)
        {
            Navigation.PushAsync(new MileTro.Views.Tablet.LogInSignUp(1));
        }

        private async System.Threading.Tasks.Task<bool> checkIfContentIsBought(string email, string muviID)
        {

            var content2 = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/check/alacarte?email=" + email + "&muviID=" + muviID));

            if (content2.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
