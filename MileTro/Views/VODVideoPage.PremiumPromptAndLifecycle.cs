using System;
using System.Threading.Tasks;
using System.Net.Http;
using System.ComponentModel;

using Xamarin.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FormsVideoLibrary;
using Plugin.InAppBilling;

using MileTro;
using MileTro.Views;
using FormsControls.Base;

namespace MileTro.Views
{
    public partial class VODVideoPage : ContentPage, INotifyPropertyChanged, IAnimationPage
    {
#if ORIGINAL_DUPLICATE // one class for this: MileTro.Models.AlacarteDataStruct
        private struct alacarteDataStruct
        {
            public string Email;
            public string Name;
            public string SubsName;
            public string MuviID;
            public string MuviName;
        }
#endif

        public async void openPremPrompt(string email, string name, string subsName, string muviID, string muviName)
        {
            if (Device.RuntimePlatform == "Android")
            {
                try
                {
                    premiumPrompt.IsVisible = true;

                    var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/get/subscription-details"));
                    if (response.IsSuccessStatusCode)
                    {
                        JContainer details = (JContainer)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                        string alaCarte = "";
                        foreach (JToken sub in details)
                        {
                            if (sub["name"].ToString() == "Alacarte")
                            {
                                alaCarte = sub["price"].ToString();
                            }
                        }
                        //Prompt to shop stuff
                        btnPremium.Text = "BUY NOW! PHP " + Math.Floor(Convert.ToDouble(alaCarte)).ToString();
                        
                        adsList.Clear();
                        adsList.Add(new Models.AlacarteDataStruct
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
                catch (Exception ex)
                { }
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                IInAppBilling billing = CrossInAppBilling.Current;
                try
                {
                    string[] productIds = new string[] { "Alacarte" };
                    var connected = await billing.ConnectAsync(true);

                    if (!connected)
                    {
                        //couldnt connect
                        return;
                    }

                    var productss = await billing.GetProductInfoAsync(ItemType.Subscription, productIds);
                    char[] MyCharsToTrim = new char[] { '₱', '$' };
                    foreach (var item in productss)
                    {
                        if (item.ProductId == "Alacarte")
                        {
                            btnPremium.Text = "BUY NOW! " + item.LocalizedPrice;
                            SubsPlan = item.ProductId;
                            AlacartePrice = item.LocalizedPrice.Trim(MyCharsToTrim);
                        }
                    }

                    adsList.Clear();
                    adsList.Add(new Models.AlacarteDataStruct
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
                catch (InAppBillingPurchaseException ex)
                {
                    string message = string.Empty;

                    switch (ex.PurchaseError)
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

                    if (!string.IsNullOrWhiteSpace(message))
                    {
                        return;
                    }
                }
                catch (Exception ex)
                { }
                finally
                {
                    await billing.DisconnectAsync();
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            androidOpeningLogin = false;
            toSubscription = false;

            App.currentOpenView = "VODVideoPage";
            if (!isPortrait)
            {
                if (GoogleAdIsPlaying)
                {
                    MessagingCenter.Send(this, "allowMidrollLandScapePortrait");
                }
                GoogleAdIsPlaying = false;
            }
            else
            {
                MessagingCenter.Send(this, "allowLandScapePortrait");
            }

            var currentPage = Application.Current.MainPage;

            videoViewIsActive = true;

            if (videoPlayer.Status == VideoStatus.Playing)
            {
                videoPlayer.UpdateStatus += VideoUpdateStatus;
            }
            else if (videoPlayerForAds.Status == VideoStatus.Playing)
            {
                videoPlayerForAds.UpdateStatus += VideoAdUpdateStatus;
            }

            if (BannerAdIsClicked) //Back the ads is clicked
            {
                if (videoPlayerIsActive)
                {
                    videoPlayer.Position = CurrentPosition + new TimeSpan(0, 0, 3);
                    videoPlayer.Play();
                    videoPlayer.UpdateStatus += VideoUpdateStatus;
                }
                else if (videoPlayerForAdsIsActive)
                {
                    videoPlayerForAds.Position = CurrentPositionofAds + new TimeSpan(0, 0, 3);
                    videoPlayerForAds.Play();
                    videoPlayerForAds.UpdateStatus += VideoAdUpdateStatus;
                }
                BannerAdIsClicked = false;
            }

            if (SearchIsOpened)
            {
                videoPlayer.Play();
                SearchIsOpened = false;
            }

            if (BrowserIsOpened)
            {
                videoPlayer.Position = CurrentPosition + new TimeSpan(0, 0, 3);
                videoPlayerForAds.Position = CurrentPositionofAds + new TimeSpan(0, 0, 3);
                videoPlayerForAds.Play();

                videoPlayerForAds.UpdateStatus += VideoAdUpdateStatus;

                BrowserIsOpened = false;
            }

            if (showingInterstitialAd)
            {
                videoPlayer.Play();
            }

            Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {
                if (closing)
                {
                    return false; // True = Repeat again, False = Stop the timer
                }
                else
                    return true; // True = Repeat again, False = Stop the timer
            });

            if (Device.RuntimePlatform == Device.iOS)
            {
                Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                {
                    if (recordAccumalation && !noAds)
                    {
                        secs = secs + 1;
                        accumulateWatchTimeForSubs();
                    }

                    if (closing)
                    {
                        recordAccumalation = false;

                        if (!noAds)
                        {
                            int totalAcc = secs + beam.getAccumulatedSecs();
                            bool writeToDb = beam.saveData(beam.SECOND(), totalAcc, "none");
                            if (writeToDb)
                            {
                                secs = 0;
                            }
                        }
                        return false; // True = Repeat again, False = Stop the timer
                    }
                    else
                        return true; // True = Repeat again, False = Stop the timer
                });
            }
            else
            {
                Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                {
                    if (recordAccumalation && !noAds)
                    {
                        secs = secs + 1;
                        accumulateWatchTimeForSubs();
                    }

                    if (closing)
                    {
                        recordAccumalation = false;

                        if (!noAds)
                        {

                            int totalAcc = secs + beam.getAccumulatedSecs();
                            bool writeToDb = beam.saveData(beam.SECOND(), totalAcc, "none");
                            if (writeToDb)
                            {
                                secs = 0;
                            }
                        }

                        return false; // True = Repeat again, False = Stop the timer
                    }
                    else
                        return true; // True = Repeat again, False = Stop the timer
                });
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                overlayBlackScreen = true;
                Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
                {
                    if (videoPlayer.Status == VideoStatus.Playing)
                    {
                        var service = DependencyService.Get<ScreenRecord>();
                        if (service.IsRecording())
                        {
                            overLay.IsVisible = true;
                            return overlayBlackScreen; // True = Repeat again, False = Stop the timer
                        }
                        else
                        {
                            overLay.IsVisible = false;
                            return overlayBlackScreen; // True = Repeat again, False = Stop the timer
                        }

                    }
                    else
                        return overlayBlackScreen; // True = Repeat again, False = Stop the timer
                });
            }
        }

        public async void accumulateWatchTimeForSubs()
        {
            if (App.subsNowMustOpen && !noAds)
            {
                try
                {
                    int totalAcc = beam.getAccumulatedSecs();
                    if (totalAcc + secs >= 120)
                    {
                        if (MidrollIsPlaying)
                        {
                            if (videoPlayerForAds.TimeToEnd < new TimeSpan(0, 0, 1))
                            {
                                await Task.Delay(500);
                                videoPlayer.Pause();
                                popupLoadingView.IsVisible = true;
                                beam.saveData(beam.SECOND(), totalAcc + secs, "none");
                                App.subsNowMustOpen = false;
                            }
                        }
                        else
                        {
                            videoPlayer.Pause();
                            popupLoadingView.IsVisible = true;
                            beam.saveData(beam.SECOND(), totalAcc + secs, "none");

                            App.subsNowMustOpen = false;
                        }
                    }

                }
                catch (Exception ex)
                { }
            }
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (videoPlayerForAdsIsActive && AdLinkIsClicked)
            {
                MessagingCenter.Send(this, "allowLandScapePortrait");
                AdLinkIsClicked = false;
            }
            else if (MidrollIsPlaying && showingInterstitialAd)
            {
                if (!isPortrait)
                {
                    MessagingCenter.Send(this, "allowMidrollLandScapePortrait");
                }
            }
            else
            {
                MessagingCenter.Send(this, "preventLandScape");
            }

            overlayBlackScreen = false;

            if (BrowserIsOpened)
            {
                if (videoPlayerForAds.Status == VideoStatus.Playing)
                {
                    BrowserIsOpened = true;
                    CurrentPosition = videoPlayer.Position;
                    CurrentPositionofAds = videoPlayerForAds.Position;
                }
            }

            if (BannerAdIsClicked)
            {
                if (videoPlayerForAdsIsActive)
                {
                    BannerAdIsClicked = true;
                }
            }



            if (showingInterstitialAd == false && toSubscription == false && SearchIsOpened == false && BrowserIsOpened == false && BannerAdIsClicked == false)
            {
                closing = true;
                videoPlayer.Stop();
                if (videoPlayer.Status == VideoStatus.Playing)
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
                catch (Exception ex)
                { }
                videoPlayer.UpdateStatus -= VideoUpdateStatus;

                isPortrait = true;
            }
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

            toSubscription = true;
            await Navigation.PushModalAsync(new Subscription(false));
            App.mustOpen = false;
        }

        private void btnNotNow_Clicked(object sender, EventArgs e)
        {
            popupLoadingView.IsVisible = false;
            videoPlayer.Play();
        }

        private async Task HidePlayerButtons()
        {
            await Task.Delay(2000);
            videoPlayButton.FadeTo(0, 1000);
            videoPlayButton2.FadeTo(0, 1000);
            videoControlButton.FadeTo(0, 1000);
            videoFullscreenButton.FadeTo(0, 1000);
        }
    }
}
