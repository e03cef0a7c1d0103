using Syncfusion.SfRating.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Input;
using MileTro.Models;
using MileTro.Services;
using FormsControls.Base;
using FormsVideoLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Plugin.InAppBilling;
using Syncfusion.ListView.XForms;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
    public partial class PlayVODTabletView : ContentPage, IAnimationPage
    {
        //premium Prompt

        public async void btnPremium_Clicked(object sender, EventArgs e)
        {
            videoPlayer.Pause();

            if (Device.RuntimePlatform == "iOS")
            {
                var billing = CrossInAppBilling.Current;
                var client = new HttpClient();

                try
                {
                    premiumPrompt.IsVisible = false;

                    var userData = JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty")) as JContainer;
                    var InAppPurchaseItemsToPost = new StringContent(JsonConvert.SerializeObject(new
                    {
                        name = userData["Name"],
                        email = userData["Email"],
                        subscription_id = SubsPlan,
                        price = AlacartePrice,
                        muvi_id = adsListStruct[0].MuviID,
                        muvi_name = adsListStruct[0].MuviName
                    }));

                    var connected = await billing.ConnectAsync();
                    if (!connected)
                    {
                        //Couldn't connect
                        return;
                    }
                    InAppBillingPurchase IABPurchase = null;
                    var iABverify = DependencyService.Get<IInAppBillingVerifyPurchase>();
                    IABPurchase = await billing.PurchaseAsync(SubsPlan, ItemType.Subscription, null);

                    //Nothing set, purchase canceled by user
                    if (IABPurchase == null)
                    {
                    }
                    else
                    {
                        await client.PostAsync(App.apiLink + "/payment/alacarte-payment-inapp", InAppPurchaseItemsToPost);
                    }
                }
                catch (InAppBillingPurchaseException)
                {
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    await billing.DisconnectAsync();
                }
            }
            else
            {
                var webviewLink = "https://www.vodshop.example/alacarte-payment/" + adsListStruct[0].Email + "/" + adsListStruct[0].Name + "/" + adsListStruct[0].SubsName + "/" + adsListStruct[0].MuviID + "/" + adsListStruct[0].MuviName;
                await Application.Current.MainPage.Navigation.PushAsync(new PaymentWebView(webviewLink));
            }

            premiumPrompt.IsVisible = false;
        }

        private void OnTapClose(object sender, EventArgs args)
        {
            premiumPrompt.IsVisible = false;
        }

        public async void openPremPrompt(string email, string name, string subsName, string muviID, string muviName)
        {
            if (Device.RuntimePlatform == "Android")
            {
                try
                {
                    premiumPrompt.IsVisible = true;


                    HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/get/subscription-details"));

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        var subsDetails = JsonConvert.DeserializeObject(content) as JContainer;
                        string subsAlacartePrice = "";
                        foreach (var subs in subsDetails)
                        {
                            if (subs["name"].ToString() == "Alacarte")
                            {
                                subsAlacartePrice = subs["price"].ToString();
                            }
                        }


                        btnPremium.Text = "BUY NOW! PHP " + Math.Floor(Convert.ToDouble(subsAlacartePrice)).ToString();

                        adsListStruct.Clear();

                        adsListStruct.Add(new Models.AlacarteDataStruct
                        {
                            Email = email,
                            Name = name,
                            SubsName = subsName,
                            MuviID = muviID,
                            MuviName = muviName
                        });

                        premPromptLoader.IsVisible = false;
                        premPromptLoader.IsRunning = false;
                        btnPremium.IsVisible = true;

                    }



                }
                catch (Exception)
                {
                }
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                var billing = CrossInAppBilling.Current;

                try
                {
                    var productIds = new[] { "Alacarte" };

                    var connected = await billing.ConnectAsync();
                    if (!connected)
                    {
                        //Couldn't connect
                        return;
                    }

                    var items = await billing.GetProductInfoAsync(ItemType.Subscription, productIds);

                    char[] numbers = new char[] { '₱', '$' };

                    foreach (var item in items)
                    {
                        if (item.ProductId == "Alacarte")
                        {
                            btnPremium.Text = "BUY NOW! " + item.LocalizedPrice;
                            SubsPlan = item.ProductId;
                            AlacartePrice = item.LocalizedPrice.Trim(numbers);
                        }
                    }

                    adsListStruct.Clear();

                    adsListStruct.Add(new Models.AlacarteDataStruct
                    {
                        Email = email,
                        Name = name,
                        SubsName = subsName,
                        MuviID = muviID,
                        MuviName = muviName
                    });

                    premPromptLoader.IsVisible = false;
                    premPromptLoader.IsRunning = false;
                    premiumPrompt.IsVisible = true;
                    btnPremium.IsVisible = true;


                }
                catch (InAppBillingPurchaseException purchaseEx)
                {
                    string message = string.Empty;
                    switch (purchaseEx.PurchaseError)
                    {
                        case PurchaseError.AppStoreUnavailable:
                            message = "Currently the app store seems to be unavailable. Try again later.";
                            break;
                        case PurchaseError.BillingUnavailable:
                            message = "Billing seems to be unavailable, please try again later.";
                            break;
                        case PurchaseError.PaymentInvalid:
                            message = "Payment seems to be invalid, please try again.";
                            break;
                        case PurchaseError.PaymentNotAllowed:
                            message = "Payment does not seem to be enabled/allowed, please try again.";
                            break;
                    }
                }
                catch (Exception ex)
                {

                }
                finally
                {
                    await billing.DisconnectAsync();
                }
            }
        }

        async void ContentPartnersVideoGridView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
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

            videoPlayer.Pause();

            _desc.IsVisible = true;
            _genre.IsVisible = false;

            description.Source = ImageSource.FromFile("description_red.png");
            genre.Source = ImageSource.FromFile("genre_gray.png");

            ContentPartnersVideo.IndexOf(ContentPartnersVideo.Where(p => p.Permalink == (e.ItemData as NewVideoOnDemandObject).Permalink).FirstOrDefault());

            string permalink = (e.ItemData as NewVideoOnDemandObject).Permalink;
            string Title = (e.ItemData as NewVideoOnDemandObject).Permalink.Replace("-", " ").ToUpper();
            string cp = (e.ItemData as NewVideoOnDemandObject).Genre.Replace("Cp-", "");
            chosenVideoPermalink = (e.ItemData as NewVideoOnDemandObject).Permalink;
            vodListPermalink = (e.ItemData as NewVideoOnDemandObject).Genre.Replace("Cp-", "");

            title.Text = Title;
            Production.Text = cp.Replace("-", " ").ToUpper();

            VODLatestRow.SelectedItem = VODLatest.Where(p => p.Permalink == permalink).FirstOrDefault();
            VODMostWatchedRow.SelectedItem = VODMostWatched.Where(p => p.Permalink == permalink).FirstOrDefault();
            VODRecommendedRow.SelectedItem = VODRecommended.Where(p => p.Permalink == permalink).FirstOrDefault();
            VODPilipinasHDRow.SelectedItem = VODPilipinasHDObjects.Where(p => p.Permalink == permalink).FirstOrDefault();

            VODIslandLivingRow.SelectedItem = VODIslandLivingObjects.Where(p => p.Permalink == permalink).FirstOrDefault();

            var _result = Preferences.Get("UserData", "Empty");
            var userdata = _result == "Empty" ? null : JsonConvert.DeserializeObject(_result) as JContainer;

            if ((e.ItemData as NewVideoOnDemandObject).IsPpv == true)
            {
                if (userdata == null)
                {
                    return;
                }
                if (userdata["IsSubscribed"].ToString().Equals("0"))
                {
                    if (await checkIfContentIsBought(userdata["Email"].ToString(), (e.ItemData as NewVideoOnDemandObject).MuviID) == true)
                    {
                        //permit user to watch because user bought
                        if (await drm.checkDrmStatus() == true)
                        {
                            drm.openGenericPrompt(true, false);
                        }
                        else
                        {
                            await GetContentDetails((e.ItemData as NewVideoOnDemandObject).Permalink);
                            isUpdated = false;
                            UpdateViewLogs();
                        }
                    }
                    else
                    {
                        openPremPrompt(userdata["Email"].ToString(), userdata["Name"].ToString(), "Alacarte", (e.ItemData as NewVideoOnDemandObject).MuviID, (e.ItemData as NewVideoOnDemandObject).VideoTitle);
                    }
                }
                else
                {
                    if (await drm.checkDrmStatus() == true)
                    {
                        drm.openGenericPrompt(true, false);
                    }
                    else
                    {
                        await GetContentDetails((e.ItemData as NewVideoOnDemandObject).Permalink);
                        isUpdated = false;
                        UpdateViewLogs();
                    }
                }
            }
            else
            {
                if (await drm.checkDrmStatus() == true)
                {
                    drm.openGenericPrompt(true, false);
                }
                else
                {
                    await GetContentDetails((e.ItemData as NewVideoOnDemandObject).Permalink);
                    isUpdated = false;
                    UpdateViewLogs();
                }
            }


            recordAccumalation = false;

            if (!userIsSubscribed)
            {
                var accumulatedSecs = secs + beam.getAccumulatedSecs();
                if (beam.saveData(beam.SECOND(), accumulatedSecs, "none"))
                {
                    secs = 0;
                }
            }
        }

        async void VODListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            if ((e.ItemData as VideoOnDemandObject).ContentPartnerName == "SOON")
            {
                return;
            }
            else if(CrossConnectivity.Current.IsConnected)
            {
                //FOR GOOGLE ANALYTICS PHASE 2
                if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
                {
                    Application.Current.Properties.Remove("VODGATrackingID");
                }
                Application.Current.Properties.Add("VODGATrackingID", (e.ItemData as VideoOnDemandObject).GATrackingId);

                await Application.Current.MainPage.Navigation.PushAsync(new VODListTabletView(new VODTabletView.VideoOnDemandObject()
                {
                    ImageUrl = (e.ItemData as VideoOnDemandObject).ImageUrl,
                    ContentPartnerName = (e.ItemData as VideoOnDemandObject).ContentPartnerName,
                    Permalink = (e.ItemData as VideoOnDemandObject).Permalink,
                    GATrackingId = (e.ItemData as VideoOnDemandObject).GATrackingId
                }));

                recordAccumalation = false;

                if (!userIsSubscribed)
                {
                    var accumulatedSecs = secs + beam.getAccumulatedSecs();
                    if (beam.saveData(beam.SECOND(), accumulatedSecs, "none"))
                    {
                        secs = 0;
                    }
                }
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
            }

            
        }


        async void TrailerList_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            if (string.IsNullOrEmpty((e.ItemData as TrailersObject).VideoUrl))
            {
                return;
            }
            else
            {
                beam.resetData(beam.FULLVID());

                if (CrossConnectivity.Current.IsConnected)
                {
                    videoPlayer.Pause();
                    page.BackgroundColor = Color.FromHex("#212121");

                    IsBusy.IsRunning = true;
                    IsBusy.IsVisible = true;
                    Content.IsEnabled = false;

                    var check = authServices.CheckIfUserLoggedIn();

                    if (check.Equals(true))
                    {
                        if (await drm.checkDrmStatus() == true)
                        {
                            IsBusy.IsRunning = false;
                            IsBusy.IsVisible = false;
                            Content.IsEnabled = true;
                            Navibar.BackgroundColor = Color.FromHex("#102541");
                            drm.openGenericPrompt(false, false);
                        }
                        else
                        {
                            videoPlayer.Stop();

                            var trailers = new TrailersTabletView.TrailersObject()
                            {
                                ImageUrl = (e.ItemData as TrailersObject).ImageUrl,
                                VideoName = (e.ItemData as TrailersObject).VideoName,
                                VideoDuration = (e.ItemData as TrailersObject).VideoDuration,
                                Permalink = (e.ItemData as TrailersObject).Permalink,
                                VideoUrl = (e.ItemData as TrailersObject).VideoUrl,
                                FullVideoPermalink = (e.ItemData as TrailersObject).FullVideoPermalink,
                                Genre = (e.ItemData as TrailersObject).Genre
                            };

                            await Application.Current.MainPage.Navigation.PushAsync(new PlayTrailersTabletView(trailers), true);
                            IsBusy.IsRunning = false;
                            IsBusy.IsVisible = false;
                            Content.IsEnabled = true;
                            Navibar.BackgroundColor = Color.FromHex("#102541");
                        }
                    }
                    else
                    {
                        videoPlayer.Stop();
                        var trailers = new TrailersTabletView.TrailersObject()
                        {
                            ImageUrl = (e.ItemData as TrailersObject).ImageUrl,
                            VideoName = (e.ItemData as TrailersObject).VideoName,
                            VideoDuration = (e.ItemData as TrailersObject).VideoDuration,
                            Permalink = (e.ItemData as TrailersObject).Permalink,
                            VideoUrl = (e.ItemData as TrailersObject).VideoUrl,
                            FullVideoPermalink = (e.ItemData as TrailersObject).FullVideoPermalink,
                            Genre = (e.ItemData as TrailersObject).Genre
                        };

                        await Application.Current.MainPage.Navigation.PushAsync(new PlayTrailersTabletView(trailers), true);
                        IsBusy.IsRunning = false;
                        IsBusy.IsVisible = false;
                        Content.IsEnabled = true;
                        Navibar.BackgroundColor = Color.FromHex("#102541");
                    }

                recordAccumalation = false;

                if (!userIsSubscribed)
                {
                    var accumulatedSecs = secs + beam.getAccumulatedSecs();
                    if (beam.saveData(beam.SECOND(), accumulatedSecs, "none"))
                    {
                        secs = 0;
                    }
                }
            }
                else
                {
                    await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
                }
            }

        }


        async void btnSubNow_Clicked(object sender, EventArgs e)
        {
            videoPlayer.Pause();
            popupLoadingView.IsVisible = false;

            if (isFullscreen)
            {
                changeOrientation();
            }

            toSubscription = true;
            await Navigation.PushModalAsync(new Subscription(false));

            App.mustOpen = false;
        }
        void btnNotNow_Clicked(object sender, EventArgs e)
        {
            popupLoadingView.IsVisible = false;
            videoPlayer.Play();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            videoViewIsActive = true;
            toSubscription = false;
            App.currentOpenView = "PlayVODTabletView";
            videoPlayer.UpdateStatus -= VideoUpdateStatus;
            videoPlayer.UpdateStatus += VideoUpdateStatus;
            closing = false;


            if (videoViewIsActive)
            {
                HidePlayerButtons();
            }

            if (videoPlayer.Status == VideoStatus.Playing)
            {
                videoPlayer.UpdateStatus -= VideoUpdateStatus;
                videoPlayer.UpdateStatus += VideoUpdateStatus;
            }
            else if (videoPlayerForAds.Status == VideoStatus.Playing)
            {
                videoPlayerForAds.UpdateStatus -= VideoAdUpdateStatus;
                videoPlayerForAds.UpdateStatus += VideoAdUpdateStatus;
            }

            if (BannerAdIsClicked == true)
            {
                if (videoPlayerIsActive == true)
                {
                    videoPlayer.Position = CurrentPosition + new TimeSpan(0, 0, 3);
                    videoPlayer.Play();
                    videoPlayer.UpdateStatus -= VideoUpdateStatus;
                    videoPlayer.UpdateStatus += VideoUpdateStatus;

                }
                else if (videoPlayerForAdsIsActive == true)
                {
                    videoPlayerForAds.Position = CurrentPositionofAds + new TimeSpan(0, 0, 3);
                    videoPlayerForAds.Play();
                    videoPlayerForAds.UpdateStatus -= VideoAdUpdateStatus;
                    videoPlayerForAds.UpdateStatus += VideoAdUpdateStatus;
                }
                BannerAdIsClicked = false;
            }

            if (SearchIsOpened == true)
            {
                videoPlayer.Play();
                SearchIsOpened = false;
            }

            if (BrowserIsOpened == true)
            {
                videoPlayer.Position = CurrentPosition + new TimeSpan(0, 0, 3);
                videoPlayerForAds.Position = CurrentPositionofAds + new TimeSpan(0, 0, 3);
                videoPlayerForAds.Play();
                videoPlayerForAds.UpdateStatus -= VideoAdUpdateStatus;
                videoPlayerForAds.UpdateStatus += VideoAdUpdateStatus;
                BrowserIsOpened = false;
            }

            if (showingInterstitialAd == true)
            {
                videoPlayer.Play();
            }

            Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {
                if (closing == true)
                {
                    return false;
                }
                return true;
            });

            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (recordAccumalation == true && !userIsSubscribed)
                {
                    secs++;
                    accumulateWatchTimeForSubs();
                }

                //update saved data
                if (closing == true)
                {
                    recordAccumalation = false;
                    if (!userIsSubscribed)
                    {
                        var accumulatedSecs = secs + beam.getAccumulatedSecs();
                        if (beam.saveData(beam.SECOND(), accumulatedSecs, "none"))
                        {
                            secs = 0;
                        }
                    }
                    return false;
                }

                return true;
            });

            if (Device.RuntimePlatform == "iOS")
            {
                overlayBlackScreen = true;
                Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
                {
                    if (videoPlayer.Status == VideoStatus.Playing)
                    {
                        var isScreenCaptured = DependencyService.Get<ScreenRecord>().IsRecording();

                        if (isScreenCaptured == true)
                            overLay.IsVisible = true;
                        else
                            overLay.IsVisible = false;
                        return overlayBlackScreen;
                    }
                    else
                    {
                        return overlayBlackScreen;
                    }
                });
            }

        }

        public void accumulateWatchTimeForSubs()
        {
            if (App.subsNowMustOpen == true && userIsSubscribed == false)
            {
                try
                {
                    var accumulatedSecs = beam.getAccumulatedSecs();
                    if ((accumulatedSecs + secs) >= 120)
                    {
                        //show subs prompt
                        videoPlayer.Pause();
                        popupLoadingView.IsVisible = true;
                        beam.saveData(beam.SECOND(), accumulatedSecs + secs, "none");
                        App.subsNowMustOpen = false;
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            overlayBlackScreen = false;
            if (showingInterstitialAd == false && toSubscription == false && SearchIsOpened == false && BrowserIsOpened == false && BannerAdIsClicked == false)
            {
                closing = true;
                videoPlayer.Stop();
                if (videoPlayer.Status == VideoStatus.Playing)
                {
                    videoPlayer.Stop();
                }
                if (videoPlayer.Status == VideoStatus.Paused)
                {
                    videoPlayer.Stop();
                }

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
                isFullscreen = false;




            }

        }


#if ORIGINAL_DUPLICATE // declared in PlayVODTabletView.xaml.cs
        public ICommand PilipinasHDGridButtonClickedCommand { get; set; }
        public ICommand IslandLivingGridButtonClickedCommand { get; set; }
#endif

        async void PilipinasHDGridButtonClicked()
        {
            string title = "PILIPINAS HD";

            MessagingCenter.Unsubscribe<VODTabletGridView, VODTabletGridView.VODDetail>(this, "VODDetail");

            MessagingCenter.Subscribe<VODTabletGridView, VODTabletGridView.VODDetail>(this, "VODDetail", async (sender, values) =>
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

                await PlayVODTabletView2(values.Permalink, values.CPPermalink, values.ImageUrl, values.ContentPartnerName);

                MessagingCenter.Unsubscribe<VODTabletGridView, VODTabletGridView.VODDetail>(this, "VODDetail");
            });

            await Application.Current.MainPage.Navigation.PushAsync(new VODTabletGridView(VODPilipinasHDObjects, true, title, chosenVideoPermalink), true);
        }
    }
}
