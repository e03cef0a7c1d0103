/*
 * Loads video-on-demand items into two content-partner rows, shows a showcase/share popup for a
 * tapped item, and drives a per-title purchase prompt. GetVODVideoList reads the "VODCache" entry
 * from Application.Current.Properties and uses it while it is under two hours old; otherwise it
 * calls RefreshVODData, which refetches the list, rewrites the cache and rebinds the rows. Both
 * paths parse the same item fields, filter by genre and shuffle. ContentPartnersVideoShare_Tapped
 * stores the tapped item in members that the popup handlers from GeneratePopupLayout read later.
 * openPremPrompt fills ads and the price text, and btnPremium_Clicked relies on that by reading
 * ads[0].
 */
using MileTro.Models;
using MileTro.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Syncfusion.ListView.XForms;
using Newtonsoft.Json.Linq;
using Plugin.InAppBilling;
using Newtonsoft.Json;
using FFImageLoading.Transformations;
using System.Globalization;
using Syncfusion.XForms.PopupLayout;

namespace MileTro.Views.TabletView
{
    public partial class TrailersTabletView : ContentView
    {
        public async Task GetVODVideoList()
        {
            IsLoading = true;

            // BeginInvokeOnMainThread only queues this lambda and is not awaited, so the final
            // IsLoading = false runs as soon as the work is queued, and errors inside the lambda
            // never reach the caller.
            Device.BeginInvokeOnMainThread(async () =>
            {
                string cacheName = "VODCache";
                // Cache this API call
                // Try to load from cache first, if cache is empty load from the API
                // Clear the collection first
                VODContentCollection.Clear();
                // All three collections are emptied before either branch runs, so a load that
                // fails leaves the bound rows empty.
                VODPilipinasHDObjects.Clear();
                VODIslandLivingObjects.Clear();

                if (Application.Current.Properties.ContainsKey(cacheName))
                {
                    try
                    {
                        //Load from cache
                        var retrievedCache = JsonConvert.DeserializeObject<JContainer>((string)Application.Current.Properties[cacheName]);
                        // The cache holds a serialized CacheObject whose Content is the raw
                        // response text, so it is decoded twice: once for the wrapper and once for
                        // Content.
                        var cachedContent = JsonConvert.DeserializeObject<JContainer>((string)retrievedCache["Content"]);
                        // Timestamp was written with DateTime.Now.ToString(), and DateTime.Parse
                        // reads it back using the current culture.
                        DateTime cachedTime = DateTime.Parse(retrievedCache["Timestamp"].ToString());

                        TimeSpan timeSpan = DateTime.Now - cachedTime;
                        // An entry written 3 hours ago gives TotalHours 3 and triggers a refetch;
                        // at 1.5 hours the cached list is used.
                        if (timeSpan.TotalHours > 2)
                        {
                            //Cache is more than 2 hours old - make another API call
                            IsLoading = true;
                            await RefreshVODData();
                            IsLoading = false;
                        }
                        else
                        {
                            int i = 0;

                            // Unlike the API paths, this loop keeps items whose first genre is
                            // Content-partner. A missing field, an empty genre array or a bad
                            // number throws, and the catch below falls back to RefreshVODData.
                            foreach (var content in cachedContent["data"])
                            {
                                string releaseDate = "2018-10-30";
                                // An empty release_date becomes today's date in yyyy-MM-dd, so
                                // ParseExact always receives that format.
                                if (string.IsNullOrEmpty(content["release_date"].ToString()))
                                {
                                    releaseDate = DateTime.Now.ToString("yyyy-MM-dd");
                                }
                                else
                                {
                                    releaseDate = content["release_date"].ToString();
                                }
                                DateTime releaseDated = DateTime.ParseExact(releaseDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                                // An empty viewcount maps to 0; any other value must parse as an
                                // int, so "42" gives 42.
                                int viewCo = content["viewStatus"]["viewcount"].ToString() == "" ? 0 : int.Parse(content["viewStatus"]["viewcount"].ToString());
                                // Only the exact string "0" means not pay-per-view; any other
                                // value, "1" or "" alike, counts as pay-per-view.
                                bool ppv = (content["is_ppv"].ToString() == "0") ? false : true;

                                // Genre keeps only the first genre entry, which the row filters
                                // and the tap handlers depend on; an empty story.ga becomes an
                                // empty tracking ID.
                                VODContentCollection.Add(new NewVideoOnDemandObject() { ImageUrl = content["allposters"]["thumb"].ToString(), Permalink = content["permalink"].ToString(), VideoTitle = content["name"].ToString(), DateUpload = releaseDated, ViewCount = viewCo, BorderColor = Color.Transparent, IsPpv = ppv, MuviID = content["movie_id"].ToString(), Genre = content["genre"][0].ToString(), VODGATrackingID = string.IsNullOrEmpty(content["story"]["ga"].ToString()) ?  "" : content["story"]["ga"].ToString() });
                                i += 1;
                            }

                            // Each row keeps the items whose genre contains its content-partner
                            // tag; these are new collection instances, so the rows are rebound
                            // below.
                            VODPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd")));
                            VODIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living")));

                            // Shuffle runs before binding, so whatever order it produces is the
                            // order the rows show.
                            VODPilipinasHDObjects.Shuffle();
                            VODIslandLivingObjects.Shuffle();

                            VODPilipinasHDRow.ItemsSource = VODPilipinasHDObjects;
                            VODIslandLivingRow.ItemsSource = VODIslandLivingObjects;

                            // This makes the view's own members the source for its bindings.
                            BindingContext = this;
                        }
                    }
                    catch (Exception e)
                    {
                        //Load from API again
                        await RefreshVODData();
                    }
                }
                else
                {
                    //Load from API again
                    try
                    {
                        // No cache entry exists on this path, so the list is fetched directly; a
                        // non-success status does nothing and any exception is swallowed, leaving
                        // the rows empty.
                        var getContentListResponse = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=movie"));
                        if (getContentListResponse.IsSuccessStatusCode)
                        {
                            string content = await getContentListResponse.Content.ReadAsStringAsync();
                            var cacheObject = new ViewLiveTv.CacheObject
                            {
                                Content = content,
                                Timestamp = DateTime.Now.ToString()
                            };

                            var cachedObject = JsonConvert.SerializeObject(cacheObject);
                            // Properties.Add throws on an existing key, so any old entry is
                            // removed first.
                            if (Application.Current.Properties.ContainsKey(cacheName))
                            {
                                Application.Current.Properties.Remove(cacheName);
                            }
                            // The raw response is cached before it is parsed, so if parsing fails
                            // below, the next call finds a fresh entry, fails the same way in the
                            // cache branch, and falls back to RefreshVODData.
                            Application.Current.Properties.Add(cacheName, cachedObject);

                            JObject vod = JObject.Parse(cacheObject.Content);
                            var bannerContent = JsonConvert.DeserializeObject<JContainer>(cacheObject.Content);

                            foreach (var content1 in vod["data"])
                            {
                                // Items whose first genre is exactly Content-partner are skipped.
                                if (content1["genre"][0].ToString() != "Content-partner")
                                {
                                    string releaseDate = "2018-10-30";
                                    if (string.IsNullOrEmpty(content1["release_date"].ToString()))
                                    {
                                        releaseDate = DateTime.Now.ToString("yyyy-MM-dd");
                                    }
                                    else
                                    {
                                        releaseDate = content1["release_date"].ToString();
                                    }
                                    DateTime releaseDated = DateTime.ParseExact(releaseDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                                    int viewCo = content1["viewStatus"]["viewcount"].ToString() == "" ? 0 : int.Parse(content1["viewStatus"]["viewcount"].ToString());

                                    bool ppv = (content1["is_ppv"].ToString() == "0") ? false : true;

                                    // IsPpv here uses Convert.ToInt32, so any nonzero number means
                                    // pay-per-view and a non-numeric value throws into the empty
                                    // catch.
                                    VODContentCollection.Add(new NewVideoOnDemandObject() { ImageUrl = content1["allposters"]["thumb"].ToString(), Permalink = content1["permalink"].ToString(), VideoTitle = content1["name"].ToString(), DateUpload = releaseDated, ViewCount = viewCo, BorderColor = Color.Transparent, IsPpv = Convert.ToInt32(content1["is_ppv"]) != 0 ? true : false, MuviID = content1["movie_id"].ToString(), Genre = content1["genre"][0].ToString(), VODGATrackingID = string.IsNullOrEmpty(content1["story"]["ga"].ToString()) ? "" : content1["story"]["ga"].ToString() });
                                }
                            }

                            VODPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd")));
                            VODIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living")));

                            VODPilipinasHDObjects.Shuffle();
                            VODIslandLivingObjects.Shuffle();

                            VODPilipinasHDRow.ItemsSource = VODPilipinasHDObjects;
                            VODIslandLivingRow.ItemsSource = VODIslandLivingObjects;
                            BindingContext = this;
                        }
                    }
                    catch
                    {
                    }
                }
            });

            IsLoading = false;
        }

        /// <summary>
        /// Waits one second, then queues the refetch on the main thread without awaiting it, so
        /// callers that await this Task wait only for the delay, not for the data.
        /// </summary>
        private async Task RefreshVODData()
        {
            await Task.Delay(1000);
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Reset the cache first
                    Application.Current.Properties.Remove("vodBannerCache");

                    var cacheName = "VODCache";
                    var getContentListResponse = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=movie"));
                    if (getContentListResponse.IsSuccessStatusCode)
                    {
                        string content = await getContentListResponse.Content.ReadAsStringAsync();
                        var cacheObject = new ViewLiveTv.CacheObject
                        {
                            Content = content,
                            Timestamp = DateTime.Now.ToString()
                        };

                        // The collections are cleared only after a successful response, so a
                        // failed request keeps the current rows.
                        VODContentCollection.Clear();
                        VODPilipinasHDObjects.Clear();
                        VODIslandLivingObjects.Clear();

                        JObject vod = JObject.Parse(cacheObject.Content);
                        var bannerContent = JsonConvert.DeserializeObject<JContainer>(cacheObject.Content);

                        foreach (var content1 in vod["data"])
                        {
                            if (content1["genre"][0].ToString() != "Content-partner")
                            {
                                string releaseDate = "2018-10-30";
                                if (string.IsNullOrEmpty(content1["release_date"].ToString()))
                                {
                                    releaseDate = DateTime.Now.ToString("yyyy-MM-dd");
                                }
                                else
                                {
                                    releaseDate = content1["release_date"].ToString();
                                }
                                DateTime releaseDated = DateTime.ParseExact(releaseDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                                int viewCo = content1["viewStatus"]["viewcount"].ToString() == "" ? 0 : int.Parse(content1["viewStatus"]["viewcount"].ToString());

                                bool ppv = (content1["is_ppv"].ToString() == "0") ? false : true;

                                // This builder does not set VODGATrackingID, while the two in
                                // GetVODVideoList do.
                                VODContentCollection.Add(new NewVideoOnDemandObject() { ImageUrl = content1["allposters"]["thumb"].ToString(), Permalink = content1["permalink"].ToString(), VideoTitle = content1["name"].ToString(), DateUpload = releaseDated, ViewCount = viewCo, BorderColor = Color.Transparent, IsPpv = ppv, MuviID = content1["movie_id"].ToString(), Genre = content1["genre"][0].ToString() });
                            }
                        }

                        // The cache is rewritten only after parsing succeeds, so a parse failure
                        // keeps the older entry, and the next call refreshes again.
                        var cachedObject = JsonConvert.SerializeObject(cacheObject);
                        if (Application.Current.Properties.ContainsKey(cacheName))
                        {
                            Application.Current.Properties.Remove(cacheName);
                        }

                        Application.Current.Properties.Add(cacheName, cachedObject);

                        VODPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd")));
                        VODIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living")));

                        VODPilipinasHDObjects.Shuffle();
                        VODIslandLivingObjects.Shuffle();

                        VODPilipinasHDRow.ItemsSource = VODPilipinasHDObjects;
                        VODIslandLivingRow.ItemsSource = VODIslandLivingObjects;

                        BindingContext = this;
                    }
                }
                catch
                {
                }
                finally
                {
                    // IsLoading is cleared after success, failure or a non-success status alike.
                    IsLoading = false;
                }
            });
            // This runs right after the work is queued, before the refetch ends.
            BindingContext = this;
        }

        /// <summary>
        /// Popup state: ContentPartnersVideoShare_Tapped writes these members and the popup's
        /// showcase handler reads them when it is tapped.
        /// </summary>
        public string ImageUrl { get; set; }
        public string CPPermalink { get; set; }
        public string ContentPartner { get; set; }
        public string ContentPartnerName { get; set; }

        async private void ContentPartnersVideoGridView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            try
            {
                // ItemData must be a NewVideoOnDemandObject; a failed cast or a navigation error
                // is swallowed by the empty catch.
                NewVideoOnDemandObject passedData = (NewVideoOnDemandObject)e.ItemData;

                // Tapping a pay-per-view item does nothing. Other items open the player with a
                // display name built from the genre, for example "Cp-news-hd" becomes "news-hd"
                // and then "NEWS HD".
                if (!passedData.IsPpv)
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(passedData.Permalink, passedData.Genre, passedData.ImageUrl, passedData.Genre.Replace("Cp-", "").Replace("-", " ").ToUpper()));
                }
            }
            catch (Exception)
            {
            }
        }

        private void ContentPartnersVideoShare_Tapped(object sender, EventArgs e)
        {
            // The sender must be an Image whose first gesture recognizer is a TapGestureRecognizer
            // carrying the item as CommandParameter; otherwise a cast throws.
            Image sent = (Image)sender;
            var tempSent = (TapGestureRecognizer)sent.GestureRecognizers[0];

            PopupPermalink = ((NewVideoOnDemandObject)tempSent.CommandParameter).Permalink;
            PopupVideoTitle = ((NewVideoOnDemandObject)tempSent.CommandParameter).VideoTitle;
            ImageUrl = ((NewVideoOnDemandObject)tempSent.CommandParameter).ImageUrl;
            CPPermalink = ((NewVideoOnDemandObject)tempSent.CommandParameter).Genre;
            ContentPartner = CPPermalink.Replace("Cp-", "");
            ContentPartnerName = ContentPartner.Replace("-", " ").ToUpper();
            ThisIsPpv = ((NewVideoOnDemandObject)tempSent.CommandParameter).IsPpv;
            ThisIsMuviID = ((NewVideoOnDemandObject)tempSent.CommandParameter).MuviID;
            // All popup state is stored before Show, so the popup handlers act on the tapped item.
            popupLayout.Show();
        }

        private void GeneratePopupLayout()
        {
            // The recognizers and labels are created once, outside the template, so every view the
            // template builds shares these instances and their handlers.
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            TapGestureRecognizer watchNowPopup_Tapped = new TapGestureRecognizer();
            Label shareLabel = new Label();
            Label watchLabel = new Label();

            // Set the opening and closing event for the popup
            popupLayout.Opening += PopupLayout_Opening;
            // Both handlers are empty, and each call to this method adds one more subscription.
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
            // The template stacks two gradient buttons: SHOWCASE on top, which opens the player,
            // and SHARE below, which shares a link.
            popupLayout.PopupView.ContentTemplate = new DataTemplate(() =>
            {
                // Create a popup template
                StackLayout mainLayout1 = new StackLayout { BackgroundColor = Color.Transparent, Spacing = 0 };

                // Watch Now Button
                Grid buttonGrid1 = new Grid { BackgroundColor = Color.FromHex("#94278f"), WidthRequest = 80, HeightRequest = 40 };
                buttonGrid1.HorizontalOptions = LayoutOptions.StartAndExpand;
                buttonGrid1.VerticalOptions = LayoutOptions.CenterAndExpand;
                buttonGrid1.Background = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0.1),
                    EndPoint = new Point(1, 1),
                    GradientStops = new GradientStopCollection { new GradientStop { Color = Color.FromHex("#0E94A6"), Offset = 0.0f }, new GradientStop { Color = Color.FromHex("#0FB085"), Offset = 1f } }
                };
                Grid.SetColumn(buttonGrid1, 0);
                Grid.SetRow(buttonGrid1, 0);
                watchLabel.Text = "SHOWCASE";
                watchLabel.FontSize = 10;
                watchLabel.TextColor = Color.White;
                watchLabel.FontFamily = "OpenSans-Bold";
                watchLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
                watchLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                watchLabel.VerticalTextAlignment = TextAlignment.Center;
                watchLabel.WidthRequest = 80;
                watchLabel.HeightRequest = 40;
                Grid.SetColumn(watchLabel, 0);
                Grid.SetRow(watchLabel, 0);
                buttonGrid1.GestureRecognizers.Add(watchNowPopup_Tapped);
                buttonGrid1.Children.Add(watchLabel);

                Grid buttonGrid = new Grid { BackgroundColor = Color.FromHex("#94278f"), WidthRequest = 80, HeightRequest = 40 };
                buttonGrid.HorizontalOptions = LayoutOptions.StartAndExpand;
                buttonGrid.VerticalOptions = LayoutOptions.CenterAndExpand;
                buttonGrid.Background = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0.1),
                    EndPoint = new Point(1, 1),
                    GradientStops = new GradientStopCollection { new GradientStop { Color = Color.FromHex("#0E94A6"), Offset = 0.0f }, new GradientStop { Color = Color.FromHex("#0FB085"), Offset = 1f } }
                };
                Grid.SetColumn(buttonGrid, 0);
                Grid.SetRow(buttonGrid, 1);
                shareLabel.Text = "SHARE";
                shareLabel.FontSize = 10;
                shareLabel.TextColor = Color.White;
                shareLabel.FontFamily = "OpenSans-Bold";
                shareLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
                shareLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                shareLabel.VerticalTextAlignment = TextAlignment.Center;
                shareLabel.WidthRequest = 80;
                shareLabel.HeightRequest = 40;
                Grid.SetColumn(shareLabel, 0);
                Grid.SetRow(shareLabel, 1);
                buttonGrid.GestureRecognizers.Add(tapGestureRecognizer);
                buttonGrid.Children.Add(shareLabel);

                mainLayout1.Children.Add(buttonGrid1);
                mainLayout1.Children.Add(buttonGrid);

                return mainLayout1;
            });

            // Add the share
            tapGestureRecognizer.Tapped += async (s3, e3) =>
            {
                // PopupPermalink is read at tap time; the popup closes only after the share
                // request returns.
                await Share.RequestAsync(new ShareTextRequest
                {
                    Uri = $"{App.shareUrl}?type=moviedetails&permalink={PopupPermalink}",
                    Title = "Share Web Link"
                });
                popupLayout.IsOpen = false;
            };
            watchNowPopup_Tapped.Tapped += (s, e) =>
            {
                // PlayVODTabletView takes the plain permalink (no "ppv:" prefix).

                popupLayout.IsOpen = false;
                // Uses the values saved by the last share tap; PushAsync is not awaited, so
                // navigation errors are not observed here.
                Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(PopupPermalink, CPPermalink, ImageUrl, ContentPartnerName));
            };
        }

        private void PopupLayout_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void PopupLayout_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        #region Premium Prompt

        /// <summary>
        /// Returns true for any success status from the alacarte check without reading the body; a
        /// network exception propagates to the caller.
        /// </summary>
        private async Task<Boolean> checkIfContentIsBought(string email, string muviID)
        {
            var checkAlacarteResponse = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/check/alacarte?email=" + email + "&muviID=" + muviID));
            if (checkAlacarteResponse.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public async void openPremPrompt(string email, string name, string subsName, string muviID, string muviName)
        {
            // Android reads the price from the server's plan list, iOS asks the store through
            // CrossInAppBilling, and other platforms do nothing.
            if (Device.RuntimePlatform == "Android")
            {
                try
                {
                    // The prompt is shown before the request, and the loader is hidden only on
                    // success, so after a failure the prompt stays up with the loader still shown.
                    premiumPrompt.IsVisible = true;
                    var subscriptionResponse = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/get/subscription-details"));
                    if (subscriptionResponse.IsSuccessStatusCode)
                    {
                        var planDetails = JsonConvert.DeserializeObject<JContainer>(await subscriptionResponse.Content.ReadAsStringAsync());

                        var price = "";
                        foreach (var plan in planDetails)
                        {
                            if (plan["name"].ToString() == "Alacarte")
                            {
                                price = plan["price"].ToString();
                            }
                        }

                        // Math.Floor drops the fraction, so a price of 199.50 shows as "BUY NOW!
                        // PHP 199".
                        btnPremium.Text = "BUY NOW! PHP " + Math.Floor(Convert.ToDouble(price));

                        // ads is reset to hold exactly this one purchase request;
                        // btnPremium_Clicked reads ads[0], so this method must run first.
                        ads.Clear();
                        ads.Add(new AlacarteDataStruct { Email = email, Name = name, SubsName = subsName, MuviID = muviID, MuviName = muviName });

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

                    // If the store connection fails the method returns early, and the finally
                    // block still disconnects.
                    var connected = await billing.ConnectAsync();
                    if (!connected)
                    {
                        return;
                    }

                    // Product info is requested as a subscription item for the single product ID.
                    var items = await billing.GetProductInfoAsync(Plugin.InAppBilling.ItemType.Subscription, productIds);
                    foreach (var item in items)
                    {
                        if (item.ProductId == "Alacarte")
                        {
                            char[] charToTrim = { '₱', '$' };
                            btnPremium.Text = "BUY NOW! " + item.LocalizedPrice;
                            SubsPlan = item.ProductId;
                            // Trim removes currency symbols from both ends, so "$1.99" becomes
                            // "1.99", which btnPremium_Clicked posts as the amount.
                            AlacartePrice = item.LocalizedPrice.Trim(charToTrim);
                        }
                    }

                    ads.Clear();
                    ads.Add(new AlacarteDataStruct { Email = email, Name = name, SubsName = subsName, MuviID = muviID, MuviName = muviName });

                    premPromptLoader.IsVisible = false;
                    premPromptLoader.IsRunning = false;

                    // On iOS the prompt appears only after the price is known.
                    premiumPrompt.IsVisible = true;
                    btnPremium.IsVisible = true;
                }
                catch (InAppBillingPurchaseException purchaseEx)
                {
                    string message = string.Empty;

                    // Switch error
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

                    // The message only decides whether to return; it is never shown.
                    if (string.IsNullOrWhiteSpace(message))
                        return;
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Runs on every exit, including the early return when the connection fails.
                    await billing.DisconnectAsync();
                }
            }
        }

        public async void btnPremium_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == "iOS")
            {
                var billing = CrossInAppBilling.Current;
                HttpClient httpClient = new HttpClient();
                try
                {
                    premiumPrompt.IsVisible = false;
                    // UserData is stored JSON with Name and Email; if it is missing, the default
                    // "Empty" fails to parse and the empty catch ends the purchase.
                    var retrievedObjects = JsonConvert.DeserializeObject<JContainer>(Preferences.Get("UserData", "Empty"));

                    // The request body is built before buying, from the SubsPlan and AlacartePrice
                    // set by openPremPrompt and the title stored in ads[0].
                    var InAppPurchaseItemsToPost = new StringContent(JsonConvert.SerializeObject(new { fullname = retrievedObjects["Name"], email = retrievedObjects["Email"], plan = SubsPlan, amount = AlacartePrice, muviID = ads[0].MuviID, muviName = ads[0].MuviName }));

                    var connected = await billing.ConnectAsync();
                    if (connected)
                    {
                        var paymentProcessor = DependencyService.Get<IInAppBillingVerifyPurchase>();

                        // Buy
                        var purchase = await billing.PurchaseAsync(SubsPlan, Plugin.InAppBilling.ItemType.Subscription);

                        //Possibility that a null here is that the loading indicator is running forever
                        if (purchase != null)
                        {
                            // The payment record is posted only when the store returns a purchase,
                            // and the response is not inspected.
                            HttpResponseMessage paymentResponse = await httpClient.PostAsync(App.apiLink + "/payment/alacarte-payment-inapp", InAppPurchaseItemsToPost);
                        }
                    }
                }
                catch (InAppBillingPurchaseException purchaseEx)
                {

                }
                catch (Exception)
                {
                }
                finally
                {
                    await billing.DisconnectAsync();
                }
            }
            else
            {
                // Non-iOS platforms pay through a web page whose path is built from the five
                // values stored in ads[0].
                var dataToPay = "https://www.streaming.example/alacarte-payment/" + ads[0].Email + "/" + ads[0].Name + "/" + ads[0].SubsName + "/" + ads[0].MuviID + "/" + ads[0].MuviName;
                await Application.Current.MainPage.Navigation.PushAsync(new PaymentWebView(dataToPay));
            }
            // Runs after either branch, including after the payment page has been pushed.
            premiumPrompt.IsVisible = false;
        }

        void OnTapClose(object sender, EventArgs args)
        {
            // Hides only the premium prompt.
            premiumPrompt.IsVisible = false;
        }

        #endregion
    }
}
