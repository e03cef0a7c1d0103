using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FormsControls.Base;
using FormsVideoLibrary;
using FFImageLoading.Forms;

using MileTro.Models;
using MileTro.ViewModels;

using CarouselView.FormsPlugin.Abstractions;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using System.Net.Http;
using System.Net.Http.Headers;
using Syncfusion.ListView.XForms;

namespace MileTro.Views
{
#if ORIGINAL_DUPLICATE // the class carries this attribute once, in its main piece
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class VODVideoPage : ContentPage, INotifyPropertyChanged, IAnimationPage
    {
        private async void VODLatestListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            videoPlayer.Stop();
            videoPlayerForAds.Stop();

            show_ads_button = false;
            skip_button.IsVisible = false;
            ad_redirection_link.Text = "";
            ad_link_label.IsVisible = false;

            videoPlayer.Source = VideoSource.FromResource("black_video.mp4");
            videoPlayerForAds.Source = VideoSource.FromResource("black_video.mp4");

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
            videoPlayer.Source = VideoSource.FromUri("");
            videoPlayerForAds.Source = VideoSource.FromUri("");

            ads.IsEnabled = true;

            recordAccumalation = false;

            if (!noAds)
            {
                var num = secs + beam.getAccumulatedSecs();
                bool isSaved = beam.saveData(beam.SECOND(), num, "none");

                if (isSaved == true)
                    secs = 0;
            }

            VideoGrid.IsEnabled = false;
            IsBusy.IsRunning = true;
            IsBusy.IsVisible = true;

            if (CrossConnectivity.Current.IsConnected)
            {
                object info = (object)e.ItemData;
                NewVideoOnDemandObject model = info as NewVideoOnDemandObject;

                SelectedContent.Clear();

                SelectedContent.Add(new NewVideoOnDemandObject
                {
                    ImageUrl = model.ImageUrl,
                    Permalink = model.Permalink,
                    VideoTitle = model.VideoTitle,
                    MuviID = model.MuviID,
                    VODGATrackingID = model.VODGATrackingID,
                    Name = model.Name,
                    Description = model.Description,
                    Genre = model.Genre,
                    Director = model.Director,
                    Cast = model.Cast,
                    EpisodeGenre = model.EpisodeGenre,
                    MuviUniqueID = model.MuviUniqueID,
                    MovieStreamUniqueID = model.MovieStreamUniqueID
                });

                ContentPermalink = model.Permalink;

                var genre = model.Genre.Replace("Cp-", "").Replace("-", " ").ToUpper();

                NaviBarText.Text = genre;

                if (model.VideoTitle == "SOON")
                {
                    VideoGrid.IsEnabled = true;
                    IsBusy.IsRunning = false;
                    IsBusy.IsVisible = false;
                    return;
                }

                string userData = Xamarin.Essentials.Preferences.Get("UserData", "Empty");
                var data_container = JsonConvert.DeserializeObject(userData) as JContainer;

                if (model.IsPpv == true)
                {
                    if (data_container["IsSubscribed"].ToString().Equals("0"))
                    {
                        VideoGrid.IsEnabled = false;
                        IsBusy.IsRunning = true;
                        IsBusy.IsVisible = true;

                        if (await checkIfContentIsBought(data_container["Email"].ToString(), model.MuviID) == true)
                        {
                            bool drmStatus = await drm.checkDrmStatus();

                            VideoGrid.IsVisible = true;
                            VideoGrid.IsEnabled = true;
                            IsBusy.IsRunning = false;
                            IsBusy.IsVisible = false;

                            if (drmStatus == true)
                            {
                                drm.openGenericPrompt(true, true);
                            }
                            else
                            {
                                videoPlayer.Stop();
                                videoPlayer.Source = VideoSource.FromUri("");
                                videoViewIsActive = false;
                                videoPlayer.UpdateStatus -= VideoUpdateStatus;

                                if (Application.Current.Properties.ContainsKey("VODGAVideoTitle")) Application.Current.Properties.Remove("VODGAVideoTitle");
                                Application.Current.Properties.Add("VODGAVideoTitle", model.VideoTitle);

                                LoadVideo(model.Permalink);
                                isUpdated = false;
                                UpdateViewLogs();
                                if (fromSearch == true)
                                {
                                    VODLatestListView.SelectedItem = VODLatest.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                                    VODMostWatchedListView.SelectedItem = VODMostWatched.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                                    VODRecommendedListView.SelectedItem = VODRecommended.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                                    VODPilipinasHDListView.SelectedItem = VODPilipinasHDObjects.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                                    VODIslandLivingListView.SelectedItem = VODIslandLivingObjects.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                                }
                                else
                                {
                                    VODLatestListView.SelectedItem = VODLatest.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                                    VODMostWatchedListView.SelectedItem = VODMostWatched.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                                    VODRecommendedListView.SelectedItem = VODRecommended.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                                    VODPilipinasHDListView.SelectedItem = VODPilipinasHDObjects.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                                    VODIslandLivingListView.SelectedItem = VODIslandLivingObjects.Where(p => p.Permalink == model.Permalink).FirstOrDefault();

                                }
                            }

                        }
                        else
                        {
                            VideoGrid.IsVisible = true;
                            VideoGrid.IsEnabled = true;
                            IsBusy.IsRunning = false;
                            IsBusy.IsVisible = false;
                            openPremPrompt(data_container["Email"].ToString(), data_container["Name"].ToString(), "Alacarte", model.MuviID, model.VideoTitle);
                        }
                    }
                    else
                    {
                        VideoGrid.IsEnabled = false;
                        IsBusy.IsRunning = true;
                        IsBusy.IsVisible = true;

                        bool drmStatus2 = await drm.checkDrmStatus();

                        VideoGrid.IsVisible = true;
                        VideoGrid.IsEnabled = true;
                        IsBusy.IsRunning = false;
                        IsBusy.IsVisible = false;

                        if (drmStatus2 == true)
                        {
                            drm.openGenericPrompt(true, true);
                        }
                        else
                        {
                            videoPlayer.Stop();
                            videoPlayer.Source = VideoSource.FromUri("");
                            videoViewIsActive = false;
                            videoPlayer.UpdateStatus -= VideoUpdateStatus;

                            if (Application.Current.Properties.ContainsKey("VODGAVideoTitle")) Application.Current.Properties.Remove("VODGAVideoTitle");
                            Application.Current.Properties.Add("VODGAVideoTitle", model.VideoTitle);

                            LoadVideo(model.Permalink);
                            isUpdated = false;
                            UpdateViewLogs();
                            if (fromSearch == true)
                            {
                                VODLatestListView.SelectedItem = VODLatest.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                                VODMostWatchedListView.SelectedItem = VODMostWatched.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                                VODRecommendedListView.SelectedItem = VODRecommended.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                                VODPilipinasHDListView.SelectedItem = VODPilipinasHDObjects.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                                VODIslandLivingListView.SelectedItem = VODIslandLivingObjects.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                            }
                            else
                            {
                                VODLatestListView.SelectedItem = VODLatest.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                                VODMostWatchedListView.SelectedItem = VODMostWatched.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                                VODRecommendedListView.SelectedItem = VODRecommended.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                                VODPilipinasHDListView.SelectedItem = VODPilipinasHDObjects.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                                VODIslandLivingListView.SelectedItem = VODIslandLivingObjects.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                            }
                        }
                    }
                }
                else
                {
                    IsBusy.IsRunning = true;
                    IsBusy.IsVisible = true;

                    bool drmStatus3 = await drm.checkDrmStatus();

                    VideoGrid.IsVisible = true;
                    VideoGrid.IsEnabled = true;
                    IsBusy.IsRunning = false;
                    IsBusy.IsVisible = false;

                    if (drmStatus3 == true)
                    {
                        drm.openGenericPrompt(true, true);
                    }
                    else
                    {
                        videoPlayer.Source = VideoSource.FromUri("");
                        videoViewIsActive = false;

                        try
                        {
                            drm.s.Change(Timeout.Infinite, Timeout.Infinite);
                            drm.stop = true;
                            sessionOnGoing = false;
                        }
                        catch (Exception) { }

                        if (Application.Current.Properties.ContainsKey("VODGAVideoTitle")) Application.Current.Properties.Remove("VODGAVideoTitle");
                        Application.Current.Properties.Add("VODGAVideoTitle", model.VideoTitle);

                        LoadVideo(model.Permalink);
                        isUpdated = false;
                        UpdateViewLogs();
                        if (fromSearch == true)
                        {
                            VODLatestListView.SelectedItem = VODLatest.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                            VODMostWatchedListView.SelectedItem = VODMostWatched.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                            VODRecommendedListView.SelectedItem = VODRecommended.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                            VODPilipinasHDListView.SelectedItem = VODPilipinasHDObjects.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                            VODIslandLivingListView.SelectedItem = VODIslandLivingObjects.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                        }
                        else
                        {
                            VODLatestListView.SelectedItem = VODLatest.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                            VODMostWatchedListView.SelectedItem = VODMostWatched.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                            VODRecommendedListView.SelectedItem = VODRecommended.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                            VODPilipinasHDListView.SelectedItem = VODPilipinasHDObjects.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                            VODIslandLivingListView.SelectedItem = VODIslandLivingObjects.Where(p => p.Permalink == model.Permalink).FirstOrDefault();
                        }
                    }
                }
            }
            else
            {
                await App.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
            }
        }

        private async Task<bool> checkIfContentIsBought(string email, string muviID)
        {
            var url = App.apiLink + "/check/alacarte?email=" + email + "&muviID=" + muviID;

            var response = await App.hTTPClient.GetAsync(new Uri(url));

            if (response.IsSuccessStatusCode == true)
            {
                return true;
            }

            return false;
        }

        public async void btnPremium_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == "iOS")
            {
                var billing = CrossInAppBilling.Current;
                var httpClient = new HttpClient();

                try
                {
                    premiumPrompt.IsVisible = false;

                    JContainer tempo = JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty")) as JContainer;
                    var objData = new { Username = tempo["Name"], Email = tempo["Email"], SubsPlan = SubsPlan, Price = AlacartePrice, MuviUniqueID = adsList[0].MuviID, MuviName = adsList[0].MuviName };
                    var InAppPurchaseItemsToPost = new StringContent(JsonConvert.SerializeObject(objData));

                    var connected = await billing.ConnectAsync(true);
                    if (connected)
                    {
                        var iiabvp = DependencyService.Get<IInAppBillingVerifyPurchase>();

                        var purchase = await billing.PurchaseAsync(SubsPlan, Plugin.InAppBilling.ItemType.Subscription, verifyPurchase: iiabvp);

                        if (purchase == null)
                        {
                            premiumPrompt.IsVisible = false;
                            InAppPurchaseItemsToPost = null;
                            return;
                        }
                        else
                        {
                            //add to database
                            var isSuccessful = await httpClient.PostAsync(App.apiLink + "/payment/alacarte-payment-inapp", InAppPurchaseItemsToPost);

                            if (isSuccessful != null)
                            {
                                if (isSuccessful.IsSuccessStatusCode)
                                {
                                    premiumPrompt.IsVisible = false;
                                    InAppPurchaseItemsToPost = null;

                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        premiumPrompt.IsVisible = false;
                        InAppPurchaseItemsToPost = null;
                        return;
                    }
                }
                catch (InAppBillingPurchaseException)
                {
                    premiumPrompt.IsVisible = false;
                }
                catch (Exception)
                {
                    premiumPrompt.IsVisible = false;
                }
                finally
                {
                    await billing.DisconnectAsync();
                }
            }
            else
            {
                string link = "https://www.streaming-payments.example/alacarte-payment/" + adsList[0].Email + "/" + adsList[0].Name + "/" + adsList[0].SubsName + "/" + adsList[0].MuviID + "/" + adsList[0].MuviName;

                // the player is modal only when the tablet search opened it
                if (App.Current.MainPage.Navigation.ModalStack.Count > 0)
                    await App.Current.MainPage.Navigation.PopModalAsync();
                await App.Current.MainPage.Navigation.PushAsync(new PaymentWebView(link));
            }

            premiumPrompt.IsVisible = false;
        }

        private void OnTapClose(object sender, EventArgs args)
        {
            premiumPrompt.IsVisible = false;
            VideoGrid.IsEnabled = true;

            VODLatestListView.SelectedItem = ViewModel.VODListInfo[INDEX];
            VODMostWatchedListView.SelectedItem = ViewModel.VODListInfo[INDEX];
            VODRecommendedListView.SelectedItem = ViewModel.VODListInfo[INDEX];
        }

    }
}
