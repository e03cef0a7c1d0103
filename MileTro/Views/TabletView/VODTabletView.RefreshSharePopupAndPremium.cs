using MileTro.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.InAppBilling;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
    public partial class VODTabletView : ContentView
    {
        #region Refresh on Pull
        private async Task RefreshVODData()
        {
            await Task.Delay(1000);
            //Refresh
            pullToRefresh.IsRefreshing = true;
            pullToRefresh.IsEnabled = false;
            LiveContent.IsEnabled = false;
            IsLoading = false;

            //Fetch Data
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    App.Current.Properties.Remove("vodBannerCache");
                    var cacheName = "VODCache";
                    var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=movie"));

                    if (response.IsSuccessStatusCode)
                    {
                        var responseString = await response.Content.ReadAsStringAsync();
                        var cacheObject = new ViewLiveTv.CacheObject() { Content = responseString, Timestamp = DateTime.Now.ToString() };

                        //Clear Collections
                        VODContentCollection.Clear();
                        VODPilipinasHDObjects.Clear();
                        VODIslandLivingObjects.Clear();

                        JObject jObject = JObject.Parse(cacheObject.Content);
                        var vodList = (JContainer)JsonConvert.DeserializeObject(cacheObject.Content);

                        foreach (JToken obj in jObject["data"])
                        {
                            // Display items in database 
                            if (obj["genre"][0].ToString() != "Content-partner")
                            {
                                var tempDate = "2018-10-30";
                                if (string.IsNullOrEmpty(obj["release_date"].ToString()))
                                {
                                    tempDate = DateTime.Now.ToString("yyyy-MM-dd");
                                }
                                else
                                {
                                    tempDate = obj["release_date"].ToString();
                                }

                                var dateUploaded = DateTime.ParseExact(tempDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                                var viewCount = obj["viewStatus"]["viewcount"].ToString() == "" ? 0 : int.Parse(obj["viewStatus"]["viewcount"].ToString());
                                var isPPV = obj["is_ppv"].ToString() == "0" ? false : true;

                                VODContentCollection.Add(new NewVideoOnDemandObject
                                {
                                    ImageUrl = obj["allposters"]["thumb"].ToString(),
                                    Permalink = obj["permalink"].ToString(),
                                    VideoTitle = obj["name"].ToString(),
                                    DateUpload = dateUploaded,
                                    ViewCount = viewCount,
                                    BorderColor = Color.Transparent,
                                    IsPpv = isPPV,
                                    MuviID = obj["movie_id"].ToString(),
                                    Genre = obj["genre"][0].ToString(),
                                    VODGATrackingID = string.IsNullOrEmpty(obj["story"]["ga"].ToString()) ? "" : obj["story"]["ga"].ToString(),
                                });
                            }
                        }

                        var liveArray2 = JsonConvert.SerializeObject(cacheObject);

                        if (App.Current.Properties.ContainsKey(cacheName))
                            App.Current.Properties.Remove(cacheName);
                        App.Current.Properties.Add(cacheName, liveArray2);

                        VODPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd")));
                        VODIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living")));

                        var pilipinasHDLatest = new ObservableCollection<NewVideoOnDemandObject>(VODPilipinasHDObjects.OrderByDescending(i => i.DateUpload).Take(7));
                        var islandLivingLatest = new ObservableCollection<NewVideoOnDemandObject>(VODIslandLivingObjects.OrderByDescending(i => i.DateUpload).Take(7));
                        var latestContent = new ObservableCollection<NewVideoOnDemandObject>(pilipinasHDLatest.Union(islandLivingLatest).OrderByDescending(i => i.DateUpload));

                        VODLatestRow.ItemsSource = latestContent;

                        var pilipinasHDMost = new ObservableCollection<NewVideoOnDemandObject>(VODPilipinasHDObjects.OrderByDescending(i => i.ViewCount).Take(10));
                        var islandLivingMost = new ObservableCollection<NewVideoOnDemandObject>(VODIslandLivingObjects.OrderByDescending(i => i.ViewCount).Take(10));
                        var mostViewed = new ObservableCollection<NewVideoOnDemandObject>(pilipinasHDMost.Union(islandLivingMost).OrderByDescending(i => i.ViewCount));

                        VODMostWatchedRow.ItemsSource = mostViewed;

                        var pilipinasHDLeast = new ObservableCollection<NewVideoOnDemandObject>(VODPilipinasHDObjects.OrderBy(i => i.ViewCount).Take(10));
                        var islandLivingLeast = new ObservableCollection<NewVideoOnDemandObject>(VODIslandLivingObjects.OrderBy(i => i.ViewCount).Take(10));
                        var leastViewed = new ObservableCollection<NewVideoOnDemandObject>(pilipinasHDLeast.Union(islandLivingLeast).OrderBy(i => i.ViewCount));

                        VODRecommendedRow.ItemsSource = leastViewed;

                        VODPilipinasHDObjects.Shuffle<NewVideoOnDemandObject>();
                        VODIslandLivingObjects.Shuffle<NewVideoOnDemandObject>();

                        VODPilipinasHDRow.ItemsSource = VODPilipinasHDObjects;
                        VODIslandLivingRow.ItemsSource = VODIslandLivingObjects;

                        this.BindingContext = this;
                    }
                    else
                    {
                        return;
                    }
                }
                catch (Exception x)
                {
                    await Application.Current.MainPage.DisplayAlert("Oppss", "Connection Error", "OK");
                    return;
                }
                finally
                {
                    pullToRefresh.IsRefreshing = false;
                    pullToRefresh.IsEnabled = true;
                    LiveContent.IsEnabled = true;
                    DimmedContentView.IsVisible = false;
                }
            });

            this.BindingContext = this;
        }
        #endregion

        #region Share
        public string ImageUrl { get; set; }
        public string CPPermalink { get; set; }
        public string ContentPartnerName { get; set; }

        //Share Event
        private void ContentPartnersVideoShare_Tapped(object sender, EventArgs e)
        {
            var tap = (TapGestureRecognizer)((Image)sender).GestureRecognizers[0];


            PopupPermalink = ((NewVideoOnDemandObject)tap.CommandParameter).Permalink;
            PopupVideoTitle = ((NewVideoOnDemandObject)tap.CommandParameter).VideoTitle;
            ImageUrl = ((NewVideoOnDemandObject)tap.CommandParameter).ImageUrl;
            CPPermalink = ((NewVideoOnDemandObject)tap.CommandParameter).Genre;
            var cpstripped = CPPermalink.Replace("Cp-", "");
            ContentPartnerName = cpstripped.Replace("-", " ").ToUpper();

            //IAP
            ThisIsPpv = ((NewVideoOnDemandObject)tap.CommandParameter).IsPpv;
            ThisIsMuviID = ((NewVideoOnDemandObject)tap.CommandParameter).MuviID;
            popupLayout.Show();
        }
        private void GeneratePopupLayout()
        {
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();

            TapGestureRecognizer watchNowPopup_Tapped = new TapGestureRecognizer();
            Label shareLabel = new Label();
            Label watchLabel = new Label();

            popupLayout.Opening += PopupLayout_Opening;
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
            popupLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            popupLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
#if OTHER_PROGRAM // another program's popup (VODTabletPlayerView, App_* preferences); this page's is in VODTabletView.SharePopupActions.cs
            popupLayout.PopupView.ContentTemplate = new DataTemplate(() =>
            {

                shareLabel.Text = "SHARE";
                shareLabel.TextColor = Color.FromHex("#15b3f9");
                shareLabel.FontSize = 24;
                shareLabel.FontAttributes = FontAttributes.Bold;
                shareLabel.VerticalTextAlignment = TextAlignment.Center;
                shareLabel.HorizontalTextAlignment = TextAlignment.Center;




                watchLabel.Text = "WATCH NOW";
                watchLabel.TextColor = Color.FromHex("#15b3f9");
                watchLabel.FontSize = 24;
                watchLabel.FontAttributes = FontAttributes.Bold;
                watchLabel.VerticalTextAlignment = TextAlignment.Center;
                watchLabel.HorizontalTextAlignment = TextAlignment.Center;



                var layout = new Grid
                {
                    RowDefinitions = {

                        new RowDefinition{Height = new GridLength(1, GridUnitType.Star) }},
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }},
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    Padding = new Thickness(0),
                    Margin = new Thickness(0, 10, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };
                Grid WatchNowContainer = new Grid()
                {
                    Padding = new Thickness(0),
                    Margin = 0,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HeightRequest = 40,
                    WidthRequest = 180,
                    BackgroundColor = Color.FromHex("#242c3e")
                };
                WatchNowContainer.Children.Add(watchLabel);

                Grid WatchNow_ContentView = new Grid()
                {
                    Padding = new Thickness(8, 0, 0, 0),
                    Margin = 0,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                WatchNow_ContentView.GestureRecognizers.Add(watchNowPopup_Tapped);
                WatchNow_ContentView.Children.Add(WatchNowContainer);
                layout.Children.Add(WatchNow_ContentView, 0, 0);

                return layout;
            });


            watchNowPopup_Tapped.Tapped += async (s, e) =>
            {
                if (ThisIsPpv)
                {
                    openPremPrompt(Preferences.Get("App_Email", ""),
                        Preferences.Get("App_Fullname", ""),
                        Preferences.Get("App_SubsName", "Free"),
                        ThisIsMuviID,
                        PopupVideoTitle);
                }
                else
                {
                    await Navigation.PushAsync(new VODTabletPlayerView(PopupPermalink), true);
                }

                popupLayout.Hide();
            };
#endif
            popupLayout.PopupView.ContentTemplate = new DataTemplate(CreatePopupContent);
            this.tapGestureRecognizer.Tapped += OnPopupImageClick;
            this.watchNowPopup_Tapped.Tapped += OnImageClick;
        }
        private void PopupLayout_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
        private void PopupLayout_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
        #endregion

        #region IAP Methods
        public async void openPremPrompt(string email, string name, string subsName, string muviID, string muviName)
        {
            if (Device.RuntimePlatform == "Android")
            {
                try
                {
                    premiumPrompt.IsVisible = true;

                    var imm = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/get/subscription-details"));
                    if (imm.IsSuccessStatusCode)
                    {
                        var responseStringd = await imm.Content.ReadAsStringAsync();

                        var SubscriptionStatus = (JContainer)JsonConvert.DeserializeObject(responseStringd);
                        var appStoreItemNumber = "";
                        foreach (JToken obj in SubscriptionStatus)
                        {
                            if (obj["name"].ToString() == "Alacarte")
                            {
                                appStoreItemNumber = obj["price"].ToString();
                            }
                        }
                        btnPremium.Text = "BUY NOW! PHP " + Math.Floor(Convert.ToDouble(appStoreItemNumber)).ToString();
                        ads.Clear();
                        ads.Add(new AlacarteDataStruct { Email = email, Name = name, SubsName = subsName, MuviID = muviID, MuviName = muviName });

                        premPromptLoader.IsVisible = false;
                        premPromptLoader.IsRunning = false;
                        btnPremium.IsVisible = true;
                    }
                }
                catch (Exception ex)
                {
                }
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                //In-App Purchase
                var billing = CrossInAppBilling.Current;

                string[] productIds = new[] {
                    "Alacarte",
                };
                try
                {

                    var connected = await billing.ConnectAsync(true);
                    if (connected)
                    {
                        IEnumerable<InAppBillingProduct> productInfo = await billing.GetProductInfoAsync(ItemType.Subscription, productIds);
                        foreach (var product in productInfo)
                        {
                            if (product.ProductId == "Alacarte")
                            {
                                btnPremium.Text = "BUY NOW! " + product.LocalizedPrice;
                                SubsPlan = product.ProductId;
				                char[] removeLetters = { '₱', '$' };
                                AlacartePrice = product.LocalizedPrice.Trim(removeLetters);
                            }
                        }
                        ads.Clear();
                        ads.Add(new AlacarteDataStruct { Email = email, Name = name, SubsName = subsName, MuviID = muviID, MuviName = muviName });

                        premPromptLoader.IsVisible = false;
                        premPromptLoader.IsRunning = false;
                        premiumPrompt.IsVisible = true;
                        btnPremium.IsVisible = true;
                    }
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
                    if (!string.IsNullOrWhiteSpace(message))
                    {

                    }
                }
                catch (Exception ex)
                {
                    // Something went wrong
                }
                finally
                {
                    await billing.DisconnectAsync();
                }
            }
        }

        public async void btnPremium_Clicked(object sender, System.EventArgs e)
        {


            if (Device.RuntimePlatform == "iOS")
            {
                //In-App Purchase
                var billing = CrossInAppBilling.Current;

                var httpClient = new System.Net.Http.HttpClient();
                try
                {
                    premiumPrompt.IsVisible = false;

                    var jsonObj = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty")); ;
                    var postData = new
                    {
                        fullName = jsonObj["Name"],
                        email = jsonObj["Email"],
                        subscription_plan = SubsPlan,
                        amount = AlacartePrice,
                        movieID = ads[0].MuviID,
                        movieName = ads[0].MuviName
                    };
                    var itemsToPost = new StringContent(JsonConvert.SerializeObject(postData));

                    var connected = await billing.ConnectAsync(true);
                    var simpleVerifyPurchase = DependencyService.Get<IInAppBillingVerifyPurchase>();

                    if (connected)
                    {

                        var purchased = await billing.PurchaseAsync(SubsPlan, ItemType.Subscription, null);
                        if (purchased != null)
                        {
                            var deeplinkUrl = await httpClient.PostAsync(App.apiLink + "/payment/alacarte-payment-inapp", itemsToPost);
                        }

                    }
                }
                catch (InAppBillingPurchaseException)
                {
                }
                catch (Exception ex)
                {
                    // Something went wrong
                }
                finally
                {
                    await billing.DisconnectAsync();
                }
            }
            else
            {
                var deeplinkURL = "https://www.streaming-payments.example/alacarte-payment/" + ads[0].Email + "/" + ads[0].Name + "/" + ads[0].SubsName + "/" + ads[0].MuviID + "/" + ads[0].MuviName;

                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new PaymentWebView(deeplinkURL));
            }


            premiumPrompt.IsVisible = false;
        }

        private void OnTapClose(object sender, EventArgs args)
        {
            premiumPrompt.IsVisible = false;
        }
        #endregion

        #region Grid Custom VOD
        public System.Windows.Input.ICommand PilipinasHDGridButtonClickedCommand { get; set; }
        private async void PilipinasHDGridButtonClicked()
        {
            var streamType = "PILIPINAS HD";
            await Application.Current.MainPage.Navigation.PushAsync(new VODTabletGridView(VODPilipinasHDObjects, false, streamType), true);
        }

        public System.Windows.Input.ICommand IslandLivingGridButtonClickedCommand { get; set; }
        private async void IslandLivingGridButtonClicked()
        {
            var streamType = "ISLAND LIVING";
            await Application.Current.MainPage.Navigation.PushAsync(new VODTabletGridView(VODIslandLivingObjects, false, streamType), true);
        }
        #endregion

    }
}
