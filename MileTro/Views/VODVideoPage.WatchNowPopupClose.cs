using MileTro.Models;
using MileTro.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Syncfusion.ListView.XForms;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
#if ORIGINAL_DUPLICATE // the class carries this attribute once, in its main piece
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class VODVideoPage : ContentPage, INotifyPropertyChanged, FormsControls.Base.IAnimationPage
    {
        // the video chosen in the share popup (ContentPartnersVideoShare_Tapped sets them)
        string Permalink;
        string title;
        bool ThisIsPPV;
        string ThisIsMuviID;

        public async void popupLayout_CloseWatchNow()
        {
            popupLayout.Dismiss();

            videoPlayer.Stop();
            videoPlayerForAds.Stop();
            show_ads_button = false;
            skip_button.IsVisible = false;
            ad_redirection_link.Text = "";
            ad_link_label.IsVisible = false;

            videoPlayer.Source = FormsVideoLibrary.VideoSource.FromResource("black_video.mp4");
            videoPlayerForAds.Source = FormsVideoLibrary.VideoSource.FromResource("black_video.mp4");

            LocalAdIsPlaying = false;
            PrerollIsPlaying = false;
            MidrollIsPlaying = false;
            await Task.Delay(500);

            Device.BeginInvokeOnMainThread(async () =>
            {
                VideoForAdsRowHeight.Height = 0;
                videoPlayerForAds.HeightRequest = 0;
                VideoContainerForAds.IsVisible = false;
            });
            videoPlayer.Stop();
            videoPlayerForAds.Stop();
            ads.IsEnabled = true;
            if (CrossConnectivity.Current.IsConnected)
            {
                if(title != "SOON")
                {
                    videoPlayer.Pause();
                    var user = Preferences.Get("UserData", "Empty");
                    dynamic data = JsonConvert.DeserializeObject(user);
                    if (ThisIsPPV)
                    {
                        if ((data["IsSubscribed"].ToString()).Equals("0"))
                        {
                            VideoGrid.IsEnabled = false;
                            IsBusy.IsRunning = true;
                            IsBusy.IsVisible = true;

                            if (await checkIfContentIsBought(data["Email"].ToString(), ThisIsMuviID))
                            {
                                bool drmBlocked = await drm.checkDrmStatus();
                                VideoGrid.IsVisible = true;
                                VideoGrid.IsEnabled = true;
                                IsBusy.IsRunning = false;
                                IsBusy.IsVisible = false;
                                if (drmBlocked)
                                {
                                    drm.openGenericPrompt(true, true);
                                }
                                else
                                {
                                    videoPlayer.Stop();
                                    videoPlayer.Source = FormsVideoLibrary.VideoSource.FromUri("");
                                    videoViewIsActive = false;
                                    
                                    videoPlayer.UpdateStatus -= VideoUpdateStatus;

                                    if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                    {
                                        Application.Current.Properties.Remove("VODGAVideoTitle");
                                    }
                                    Application.Current.Properties.Add("VODGAVideoTitle", title);


                                    LoadVideo(Permalink);
                                    isUpdated = false;
                                    UpdateViewLogs();
                                    if (fromSearch)
                                    {
                                        VODLatestListView.SelectedItem = VODLatest.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                        VODMostWatchedListView.SelectedItem = VODMostWatched.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                        VODRecommendedListView.SelectedItem = VODRecommended.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                        VODPilipinasHDListView.SelectedItem = VODPilipinasHDObjects.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                        VODIslandLivingListView.SelectedItem = VODIslandLivingObjects.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                    }
                                    else
                                    {
                                        VODLatestListView.SelectedItem = VODLatest.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                        VODMostWatchedListView.SelectedItem = VODMostWatched.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                        VODRecommendedListView.SelectedItem = VODRecommended.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                        VODPilipinasHDListView.SelectedItem = VODPilipinasHDObjects.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                        VODIslandLivingListView.SelectedItem = VODIslandLivingObjects.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                    }
                                    
                                   
                                }
                            }
                            else
                            {
                                VideoGrid.IsVisible = true;
                                VideoGrid.IsEnabled = true;
                                IsBusy.IsRunning = false;
                                IsBusy.IsVisible = false;
                                openPremPrompt(data["Email"].ToString(), data["Name"].ToString(), "Alacarte", ThisIsMuviID, title);
                            }
                        }
                        else
                        {
                            VideoGrid.IsEnabled = false;
                            IsBusy.IsRunning = true;
                            IsBusy.IsVisible = true;
                            bool drmBlocked = await drm.checkDrmStatus();
                            VideoGrid.IsVisible = true;
                            VideoGrid.IsEnabled = true;
                            IsBusy.IsRunning = false;
                            IsBusy.IsVisible = false;
                            if (drmBlocked)
                            {
                                drm.openGenericPrompt(true, true);
                            }
                            else
                            {
                                videoPlayer.Stop();
                                videoPlayer.Source = FormsVideoLibrary.VideoSource.FromUri("");
                                videoViewIsActive = false;
                                
                                videoPlayer.UpdateStatus -= VideoUpdateStatus;
                            
                                if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                {
                                    Application.Current.Properties.Remove("VODGAVideoTitle");
                                }
                                Application.Current.Properties.Add("VODGAVideoTitle", title);

                                LoadVideo(Permalink);
                                isUpdated = false;
                                UpdateViewLogs();
                                if (fromSearch)
                                {
                                    VODLatestListView.SelectedItem = VODLatest.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                    VODMostWatchedListView.SelectedItem = VODMostWatched.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                    VODRecommendedListView.SelectedItem = VODRecommended.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                    VODPilipinasHDListView.SelectedItem = VODPilipinasHDObjects.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                    VODIslandLivingListView.SelectedItem = VODIslandLivingObjects.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                }
                                else
                                {
                                    VODLatestListView.SelectedItem = VODLatest.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                    VODMostWatchedListView.SelectedItem = VODMostWatched.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                    VODRecommendedListView.SelectedItem = VODRecommended.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                    VODPilipinasHDListView.SelectedItem = VODPilipinasHDObjects.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                    VODIslandLivingListView.SelectedItem = VODIslandLivingObjects.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                }
                            
                                
                            }
                        }

                    }
                    else
                    {
                        VideoGrid.IsEnabled = false;
                        IsBusy.IsRunning = true;
                        IsBusy.IsVisible = true;
                        bool drmBlocked = await drm.checkDrmStatus();
                        VideoGrid.IsVisible = true;
                        VideoGrid.IsEnabled = true;
                        IsBusy.IsRunning = false;
                        IsBusy.IsVisible = false;
                        if (drmBlocked)
                        {
                            drm.openGenericPrompt(true, true);
                        }
                        else
                        {
                            videoPlayer.Stop();
                            videoPlayer.Source = FormsVideoLibrary.VideoSource.FromUri("");
                            videoViewIsActive = false;

                            try
                            {
                                drm.s.Change(-1, -1);
                                drm.stop = true;

                                sessionOnGoing = false;

                            }
                            catch (Exception)
                            {

                            }
            
                            videoPlayer.UpdateStatus -= VideoUpdateStatus;
                            
                            if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                            {
                                Application.Current.Properties.Remove("VODGAVideoTitle");
                            }
                            Application.Current.Properties.Add("VODGAVideoTitle", title);

                            LoadVideo(Permalink);
                            isUpdated = false;

                            UpdateViewLogs();
                            if (fromSearch)
                            {
                                VODLatestListView.SelectedItem = VODLatest.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                VODMostWatchedListView.SelectedItem = VODMostWatched.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                VODRecommendedListView.SelectedItem = VODRecommended.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                VODPilipinasHDListView.SelectedItem = VODPilipinasHDObjects.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                VODIslandLivingListView.SelectedItem = VODIslandLivingObjects.Where(p => p.Permalink == Permalink).FirstOrDefault();
                            }
                            else
                            {
                                VODLatestListView.SelectedItem = VODLatest.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                VODMostWatchedListView.SelectedItem = VODMostWatched.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                VODRecommendedListView.SelectedItem = VODRecommended.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                VODPilipinasHDListView.SelectedItem = VODPilipinasHDObjects.Where(p => p.Permalink == Permalink).FirstOrDefault();
                                VODIslandLivingListView.SelectedItem = VODIslandLivingObjects.Where(p => p.Permalink == Permalink).FirstOrDefault();
                            }
                            
                        }
                    }
                    data = null;

                    
                }
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
            }


        }
    }
}
