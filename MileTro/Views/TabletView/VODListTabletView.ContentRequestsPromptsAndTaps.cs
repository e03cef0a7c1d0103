/*
 * Loads the trailer and video-on-demand partner grids from cached JSON in the application
 * properties, or requests fresh data when the cache is missing, stale or unreadable, and sizes
 * each grid to four items per 260-unit row. It also runs the à la carte purchase prompt:
 * openPremPrompt loads the price and stores the selected title in ads, SubsPlan and AlacartePrice,
 * and btnPremium_Clicked reads those values to buy through the store on iOS or to open a payment
 * web page elsewhere. The remaining handlers build the share popup, react to taps on partners and
 * trailers, and open the search, login, signup and subscription pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Plugin.InAppBilling;
using System.Net.Http;
using Newtonsoft.Json;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
using Plugin.LatestVersion;
using Plugin.LatestVersion.Abstractions;
using Xamarin.Essentials;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using MileTro.Services;
using MileTro.Views.Tablet;
using FFImageLoading.Forms;
using System.Threading.Tasks;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace MileTro.Views.TabletView
{
    public partial class VODListTabletView : ContentPage
    {
        /// <summary>
        /// The loading work is posted to the main thread and the method contains no await, so the
        /// returned task completes before the cache is read. Callers cannot await it to know the
        /// trailer list is filled.
        /// </summary>
        public async Task GetTrailersContentListAsync()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {

                try
                {
                    // The cache entry is a JSON string holding a Timestamp and a Content field,
                    // and Content is itself a JSON string that must be parsed a second time.
                    if (Application.Current.Properties.ContainsKey("trailerListCache"))
                    {
                        try
                        {
                            JContainer json = (JContainer)JsonConvert.DeserializeObject((string)Application.Current.Properties["trailerListCache"]);
                            JContainer Jsoncontent = (JContainer)JsonConvert.DeserializeObject((string)json["Content"]);
                            // Any missing field or parse failure here jumps to the catch below,
                            // which falls back to a fresh request.
                            DateTime Timestamp = DateTime.Parse(json["Timestamp"].ToString());

                            //Cache refreshed every 2 hrs
                            if ((DateTime.Now - Timestamp).TotalHours > 2)
                            {
                                // Entries older than two hours are not shown; the fresh request is
                                // relied on to fill the list instead.
                                await RequestTrailersContentDetails();
                                return;
                            }

                            // Each trailer's video URL is stored under its own key,
                            // "trailerListCache1", "trailerListCache2" and so on, in the same
                            // order as the data array. The counter starts at 1 so that the first
                            // item reads key 1.
                            int x = 1;

                            foreach (var item in Jsoncontent["data"])
                            {
                                string tempgenre = "";
                                // Only the first genre is kept; a trailer with an empty genre
                                // array gets an empty string.
                                if (item["genre"].Count()  > 0)
                                {
                                    tempgenre = item["genre"][0].ToString();
                                }
                                // If any per-item URL key is missing, the indexer throws and the
                                // whole cache is dropped in favour of a new request. The items are
                                // added to whatever ContentPartnersTrailer already holds.
                                ContentPartnersTrailer.Add(new LiveTvTabletView.TrailersObject { ImageUrl = item["allposters"]["thumb"].ToString(), VideoName = item["name"].ToString(), VideoUrl = Application.Current.Properties["trailerListCache" + x++.ToString()].ToString(), VideoDuration = item["video_duration"].ToString(), Permalink = item["permalink"].ToString(), FullVideoPermalink = item["custom_meta_data"]["full_video_permalink"].ToString(), Genre = tempgenre });
                            }

                            TrailerList.ItemsSource = ContentPartnersTrailer;
                            // Four items fit in each row, so the height is the rounded-up row
                            // count times 260. For example, 9 trailers give 2.25, which rounds up
                            // to 3 rows, so the height is 780.
                            var rowsTrailer = ContentPartnersTrailer.Count / 4d;
                            TrailerList.HeightRequest = (Math.Ceiling((double)rowsTrailer) * 260);

                            BindingContext = this;

                            return;
                        }
                        catch (Exception e)
                        {
                            // An unreadable cache is treated like a missing one, so the list is
                            // always filled from the network in that case.
                            await RequestTrailersContentDetails();
                            return;
                        }
                    }
                    await RequestTrailersContentDetails();
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e);
                }
            });
        }



        /// <summary>
        /// Like the trailer loader, this posts its work to the main thread and returns before the
        /// cache is read. It uses the same two-level cache layout under "vodContentCache".
        /// </summary>
        public async Task GetVODContentAsync()
        {

            Device.BeginInvokeOnMainThread(async () =>
            {

                try
                {
                    if (Application.Current.Properties.ContainsKey("vodContentCache"))
                    {
                        try
                        {
                            JContainer json = (JContainer)JsonConvert.DeserializeObject((string)Application.Current.Properties["vodContentCache"]);
                            JContainer Jsoncontent = (JContainer)JsonConvert.DeserializeObject((string)json["Content"]);
                            DateTime Timestamp = DateTime.Parse(json["Timestamp"].ToString());

                            //Cache refreshed every 2 hrs
                            if ((DateTime.Now - Timestamp).TotalHours > 2)
                            {
                                await RequestVODContentDetails();
                                return;
                            }

                            // The list is cleared before it is refilled, so reading the cache
                            // again does not duplicate partners.
                            ContentPartnersVOD.Clear();

                            foreach (var item in Jsoncontent["data"])
                            {
                                // Each partner's Google Analytics id comes from story.ga and falls
                                // back to an empty string. A missing story object throws and sends
                                // the load to the fresh request.
                                ContentPartnersVOD.Add(new VideoOnDemandListObject { ImageUrl = item["allposters"]["thumb"].ToString(), ContentPartnerName = item["name"].ToString(), Permalink = item["permalink"].ToString(), GATrackingId = String.IsNullOrEmpty(item["story"]["ga"].ToString())?"": item["story"]["ga"].ToString() });
                            }

                            VODListView.ItemsSource = ContentPartnersVOD;
                            // The grid is sized the same way as the trailers, at four per row and
                            // 260 per row. For example, 5 partners give 2 rows and a height of
                            // 520.
                            var rowsRowsVOD = ContentPartnersVOD.Count / 4d;
                            VODListView.HeightRequest = (Math.Ceiling((double)rowsRowsVOD) * 260);

                            BindingContext = this;

                        }
                        catch (Exception e)
                        {
                            await RequestVODContentDetails();
                            return;
                        }
                    }
                    else
                    {
                        await RequestVODContentDetails();
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e);
                }
            });
        }

        /// <summary>
        /// This returns true only when the backend answers the à la carte check with a success
        /// status. The email and id are added to the query string as they are given.
        /// </summary>
        async Task<bool> checkIfContentIsBought(string email, string muviID)
        {
            if ((await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/check/alacarte?email=" + email + "&muviID=" + muviID))).IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// On iOS this buys through the store; on other platforms it opens a payment page. Both
        /// paths read ads[0], and iOS also reads SubsPlan and AlacartePrice, so openPremPrompt must
        /// have filled them first.
        /// </summary>
        public async void btnPremium_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == "iOS")
            {
                var billing = CrossInAppBilling.Current;
                var httpClient = new HttpClient();
                try
                {
                    premiumPrompt.IsVisible = false;
                    // The stored user record supplies the buyer's name and email. If no record
                    // exists, the "Empty" default cannot be parsed and the purchase is abandoned
                    // through the general catch.
                    JContainer tempuserData = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
                    var InAppPurchaseItems = new
                    {
                        name = tempuserData["Name"],
                        email = tempuserData["Email"],
                        subsPlan = SubsPlan,
                        amount = AlacartePrice,
                        muviID = ads[0].MuviID,
                        muviName = ads[0].MuviName
                    };

                    // The payload is serialized before the store dialog opens, so it holds the
                    // prompt values as they were at the time of the tap.
                    var InAppPurchaseItemsToPost = new StringContent(JsonConvert.SerializeObject(InAppPurchaseItems));

                    // If the store connection fails, the method leaves early. The finally block
                    // still runs and disconnects.
                    var connected = await billing.ConnectAsync(true);
                    if (!connected) return;

                    var verifyPurchase = DependencyService.Get<IInAppBillingVerifyPurchase>();

                    // The product is bought as a subscription under the id that openPremPrompt
                    // stored in SubsPlan.
                    var purchase = await billing.PurchaseAsync(SubsPlan, ItemType.Subscription);

                    if (purchase != null)
                    {

                        // The backend is told about the purchase only when the store returns a
                        // purchase object; a cancelled or failed purchase posts nothing.
                        HttpResponseMessage response = await httpClient.PostAsync(App.apiLink + "/payment/alacarte-payment-inapp", InAppPurchaseItemsToPost);
                    }

                }
                catch (InAppBillingPurchaseException purchaseEx)
                {
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    // The billing connection is closed on every exit from the try, including the
                    // early return and the exceptions.
                    await billing.DisconnectAsync();
                }
            }
            else
            {
                // Outside iOS, the buyer and title details are carried to the payment page as path
                // segments of the URL, taken from ads[0].
                var NavTo = "https://www.streaming.example/alacarte-payment/" + ads[0].Email + "/" + ads[0].Name + "/" + ads[0].SubsName + "/" + ads[0].MuviID + "/" + ads[0].MuviName;
                await Application.Current.MainPage.Navigation.PushAsync(new PaymentWebView(NavTo));
            }

            // The prompt is hidden again here because the iOS path hides it only inside its try
            // block.
            premiumPrompt.IsVisible = false;
            return;
        }

        void OnTapClose(object sender, EventArgs args)
        {
            premiumPrompt.IsVisible = false;
        }

        /// <summary>
        /// Fills and shows the purchase prompt for one title. Android reads the price from the
        /// backend, iOS reads it from the store, and other platforms do nothing. Both branches
        /// replace ads with a single entry for this title, which btnPremium_Clicked reads.
        /// </summary>
        public async void openPremPrompt(string email, string name, string subsName, string muviID, string muviName)
        {

            if (Device.RuntimePlatform == "Android")
            {
                try
                {
                    // On Android the prompt appears at once, with the loader still running, while
                    // the price is fetched.
                    premiumPrompt.IsVisible = true;

                    var subsValue = "";

                    HttpResponseMessage getSubsList = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/get/subscription-details"));

                    if (getSubsList.IsSuccessStatusCode)
                    {

                        JContainer contentListSubsVal = (JContainer)JsonConvert.DeserializeObject(await getSubsList.Content.ReadAsStringAsync());

                        foreach (var data in contentListSubsVal)
                        {

                            // The last entry named "Alacarte" wins if there are several.
                            if (data["name"].ToString() == "Alacarte")
                            {

                                subsValue = data["price"].ToString();

                            }
                        }

                        // The price is floored for display; for example, "149.50" is shown as "BUY
                        // NOW! PHP 149". If no Alacarte entry was found, subsValue stays empty,
                        // the conversion throws, and the prompt stays open with its loader running
                        // and the button hidden.
                        btnPremium.Text = "BUY NOW! PHP " + Math.Floor(Convert.ToDouble(subsValue)).ToString();

                        ads.Clear();
                        ads.Add(new Models.AlacarteDataStruct
                        {
                            Email = email,
                            Name = name,
                            SubsName = subsName,
                            MuviID = muviID,
                            MuviName = muviName
                        });

                        // The loader is hidden and the buy button shown only after a successful
                        // response; a failed status leaves the loader in place.
                        premPromptLoader.IsVisible = false;
                        premPromptLoader.IsRunning = false;
                        btnPremium.IsVisible = true;
                    }

                }
                catch (Exception e)
                {
                    Debug.WriteLine(e);
                }
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                var billing = CrossInAppBilling.Current;

                try
                {
                    string[] productIds = { "Alacarte" };

                    // No prompt is shown on iOS unless the store connects, because on this
                    // platform premiumPrompt becomes visible only at the end of the try block.
                    var connected = await billing.ConnectAsync(true);


                    if (!connected)
                    {
                        return;
                    }
                    //check purchases
                    var items = await billing.GetProductInfoAsync(ItemType.Subscription, productIds);

                    // The store's localized price keeps its text for display, but the currency
                    // symbol is trimmed for the amount sent with the purchase. For example,
                    // "₱149.00" gives the button text "BUY NOW! ₱149.00" and the AlacartePrice
                    // "149.00".
                    char[] trimChars = { '₱', '$' };

                    foreach (var item in items)
                    {
                        if (item.ProductId == "Alacarte")
                        {
                            btnPremium.Text = "BUY NOW! " + item.LocalizedPrice;
                            SubsPlan = item.ProductId;

                            AlacartePrice = item.LocalizedPrice.Trim(trimChars);
                        }
                    }

                    ads.Clear();
                    ads.Add(new Models.AlacarteDataStruct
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
                    // The error is matched to a message, but the method returns without showing
                    // the prompt.
                    string msg = string.Empty;

                    switch (purchaseEx.PurchaseError)
                    {
                        case PurchaseError.AppStoreUnavailable:
                            msg = "Currently the app store seems to be unavailable. Try again later.";
                            break;
                        case PurchaseError.BillingUnavailable:
                            msg = "Billing seems to be unavailable, please try again later.";
                            break;
                        case PurchaseError.PaymentInvalid:
                            msg = "Payment seems to be invalid, please try again.";
                            break;
                        case PurchaseError.PaymentNotAllowed:
                            msg = "Payment does not seem to be enabled/allowed, please try again.";
                            break;
                    }

                    return;
                }
                catch (Exception ex)
                {
                    return;
                }
                finally
                {
                    // The store connection is closed on every path out of the iOS branch.
                    await billing.DisconnectAsync();
                }
            }
            return;
        }


        /// <summary>
        /// Sets up the share and watch popup once: it hides the header, footer and close button and
        /// makes every surface transparent, so only the two white panels built in the template
        /// remain visible.
        /// </summary>
        private void GeneratePopupLayout()

        {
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

            // The recognizers and labels are created once, outside the template, so every view the
            // template builds shares these same instances and the handlers attached below.
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            TapGestureRecognizer watchNowPopup_Tapped = new TapGestureRecognizer();
            Label shareLabel = new Label();
            Label watchLabel = new Label();

            popupLayout.PopupView.ContentTemplate = new DataTemplate(() =>
            {

                shareLabel.Text = "Share This";
                shareLabel.FontSize = 15;
                shareLabel.TextColor = Color.White;
                shareLabel.FontAttributes = FontAttributes.Bold;

                watchLabel.Text = "Watch Now";
                watchLabel.FontAttributes = FontAttributes.Bold;
                watchLabel.FontSize = 15;
                watchLabel.TextColor = Color.White;

                var popupAlaCartePage = new Grid
                {

                    ColumnDefinitions =
                        {new ColumnDefinition {Width = new GridLength(5, GridUnitType.Star)},},
                    RowDefinitions =
                        {new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},},

                    Children = { new Grid
                    {
                        // The three rows hold the Share panel (40 high), a 2-unit black divider,
                        // and the Watch panel (60 high).
                        ColumnDefinitions =
                            { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },},
                        RowDefinitions =
                            { new RowDefinition {Height = new GridLength (40, GridUnitType.Absolute)},
                              new RowDefinition {Height = new GridLength (2, GridUnitType.Absolute)},
                              new RowDefinition {Height = new GridLength (60, GridUnitType.Absolute)},
                            },

                        Children =
                         {
                            new Grid
                                  {
                                      BackgroundColor = Color.White,
                                      Children = {shareLabel}
                                  },
                             new Grid
                                 {
                                     BackgroundColor = Color.Black,
                                     Children = {}
                                 },
                             new Grid
                             {
                                 BackgroundColor = Color.White,
                                 Children = {watchLabel}
                             },
                         }
                    }
                  }

                };
                // The children are added without row numbers, so the divider and the Watch panel
                // are moved to rows 1 and 2 here; the Share panel keeps the default row 0.
                var innerPopupGrid = (Grid)popupAlaCartePage.Children[0];
                Grid.SetRow(innerPopupGrid.Children[1], 1);
                Grid.SetRow(innerPopupGrid.Children[2], 2);
                // The Watch recognizer sits on the whole inner grid, while the Share recognizer
                // sits only on the Share label.
                popupAlaCartePage.Children[0].GestureRecognizers.Add(watchNowPopup_Tapped);
                shareLabel.GestureRecognizers.Add(tapGestureRecognizer);

                return popupAlaCartePage;
            });

            tapGestureRecognizer.Tapped += (s, e) =>
            {
                // The shared text is the store listing for the current platform. The popup is
                // dismissed after the share sheet's task finishes, and this is marshalled back to
                // the main thread because the continuation may run elsewhere.
                Share.RequestAsync(new ShareTextRequest
                {
                    Text = Device.RuntimePlatform == Device.iOS ? ("https://itunes.apple.com/app/apple-store/idAPP_STORE_ID?pt=PROVIDER_TOKEN&ct=App-Share&mt=8") : ("https://play.google.com/store/apps/details?id=PLAY_STORE_APP_ID&referrer=utm_source%3DApp-Share"),
                    Title = "Share this Content"
                }).ContinueWith(t => Device.BeginInvokeOnMainThread(() => popupLayout.Dismiss()));
            };

            watchNowPopup_Tapped.Tapped += async (s, e) =>
                {
                    // Watch Now only closes the popup; no playback starts from here.
                    popupLayout.Dismiss();
                };
        }

        /// <summary>
        /// The tapped image's first gesture recognizer must carry a VideoOnDemandObject as its
        /// CommandParameter, or the casts throw. The item's permalink, title, pay-per-view flag and
        /// id are stored on the page before the popup opens, so that later code can read them.
        /// </summary>
        void ContentPartnersVideoShare_Tapped(object sender, EventArgs e)
        {
            var GestureRecognizerClass = (TapGestureRecognizer)((Image)sender).GestureRecognizers[0];
            PopupPermalink = ((VideoOnDemandObject)GestureRecognizerClass.CommandParameter).Permalink;
            PopupVideoTitle = ((VideoOnDemandObject)GestureRecognizerClass.CommandParameter).VideoTitle;
            ThisIsPpv = ((VideoOnDemandObject)GestureRecognizerClass.CommandParameter).IsPpv;
            ThisIsMuviID = ((VideoOnDemandObject)GestureRecognizerClass.CommandParameter).MuviID;

            popupLayout.Show();
        }

        private void PopupLayout_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        private void PopupLayout_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void MostWatchedVideoGridView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        private void RecommendedVideoGridView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }


        /// <summary>
        /// Opens the search page seeded with the current text of the search box.
        /// </summary>
        public void OpenSearchCommand(System.Object sender, System.EventArgs args)
        {
            Search newPage = new Search(SearchValue.Text);
            Navigation.PushAsync(newPage);
        }

        void Login_Pressed(Object sender, EventArgs e)
        {
            // The argument chooses the page's starting mode: 0 from Login and 1 from Signup.
            Navigation.PushAsync(new LogInSignUp(0));
        }

        void Signup_Pressed(Object sender, EventArgs e)
        {
            Navigation.PushAsync(new LogInSignUp(1));
        }

        /// <summary>
        /// Treats any stored UserData record as a logged-in user: it hides the login and signup
        /// buttons and shows the search bar, or does the opposite when there is no record.
        /// </summary>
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

        private async void VODListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Placeholder tiles named "SOON" do nothing when tapped.
            if ((e.ItemData as VideoOnDemandListObject).ContentPartnerName == "SOON")
            {
                return;
            }

            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // The page is dimmed, shows a spinner and has scrolling disabled until the pushed
                // page's navigation task finishes, which stops a second tap from pushing twice.
                page.BackgroundColor = Color.FromHex("#212121");

                IsBusy.IsVisible = true;
                IsBusy.IsRunning = true;
                scrollContent.IsEnabled = false;

                // The key is removed first because Add on the properties dictionary throws when
                // the key already exists.
                if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
                {
                    Application.Current.Properties.Remove("VODGATrackingID");
                }

                Application.Current.Properties.Add("VODGATrackingID", (e.ItemData as VideoOnDemandListObject).GATrackingId);

                // The selected partner opens in a new instance of this same page type, built from
                // a VODTabletView.VideoOnDemandObject copy of the tile's fields.
                await App.Current.MainPage.Navigation.PushAsync(new VODListTabletView(new VODTabletView.VideoOnDemandObject
                {
                    ImageUrl = (e.ItemData as VideoOnDemandListObject).ImageUrl,
                    ContentPartnerName = (e.ItemData as VideoOnDemandListObject).ContentPartnerName,
                    Permalink = (e.ItemData as VideoOnDemandListObject).Permalink,
                    GATrackingId = (e.ItemData as VideoOnDemandListObject).GATrackingId
                }));

                IsBusy.IsVisible = false;
                IsBusy.IsRunning = false;
                scrollContent.IsEnabled = true;

                page.BackgroundColor = Color.FromHex("#102541");
            }
            else
            {
                // When the device is offline, the no-connection page is shown modally and nothing
                // else changes.
                await App.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
            }
        }

        private async void TrailerList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Trailers with no cached video URL are ignored.
            if (String.IsNullOrEmpty((e.ItemData as LiveTvTabletView.TrailersObject).VideoUrl))
            {
                return;
            }

            // The beam data is reset with beam.FULLVID() on every playable tap, before the
            // connection check.
            beam.resetData(beam.FULLVID());

            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // Only logged-in users go through the drm check; guests go straight to the player
                // in the else branch.
                if (authServices.CheckIfUserLoggedIn())
                {
                    page.BackgroundColor = Color.FromHex("#212121");

                    IsBusy.IsVisible = true;
                    IsBusy.IsRunning = true;
                    scrollContent.IsEnabled = false;

                    // When checkDrmStatus reports true, the trailer is not opened and the generic
                    // prompt is shown instead, after the busy state is cleared.
                    if (await drm.checkDrmStatus())
                    {
                        IsBusy.IsVisible = false;
                        IsBusy.IsRunning = false;
                        scrollContent.IsEnabled = true;
                        page.BackgroundColor = Color.FromHex("#102541");

                        drm.openGenericPrompt(false, false);
                    }
                    else
                    {
                        // The player takes a TrailersTabletView.TrailersObject, so the fields of
                        // the tapped LiveTvTabletView.TrailersObject are copied one by one into
                        // the new type.
                        TrailersTabletView.TrailersObject AssignValues = new TrailersTabletView.TrailersObject
                        {
                            ImageUrl = (e.ItemData as LiveTvTabletView.TrailersObject).ImageUrl,
                            VideoName = (e.ItemData as LiveTvTabletView.TrailersObject).VideoName,
                            VideoDuration = (e.ItemData as LiveTvTabletView.TrailersObject).VideoDuration,
                            Permalink = (e.ItemData as LiveTvTabletView.TrailersObject).Permalink,
                            VideoUrl = (e.ItemData as LiveTvTabletView.TrailersObject).VideoUrl,
                            FullVideoPermalink = (e.ItemData as LiveTvTabletView.TrailersObject).FullVideoPermalink,
                            Genre = (e.ItemData as LiveTvTabletView.TrailersObject).Genre
                        };


                        await App.Current.MainPage.Navigation.PushAsync(new PlayTrailersTabletView(AssignValues), true);

                        // The busy state is cleared only after the push completes.
                        IsBusy.IsVisible = false;
                        IsBusy.IsRunning = false;
                        scrollContent.IsEnabled = true;
                        page.BackgroundColor = Color.FromHex("#102541");
                    }

                }
                else
                {
                    TrailersTabletView.TrailersObject AssignValues = new TrailersTabletView.TrailersObject
                    {
                        ImageUrl = (e.ItemData as LiveTvTabletView.TrailersObject).ImageUrl,
                        VideoName = (e.ItemData as LiveTvTabletView.TrailersObject).VideoName,
                        VideoDuration = (e.ItemData as LiveTvTabletView.TrailersObject).VideoDuration,
                        Permalink = (e.ItemData as LiveTvTabletView.TrailersObject).Permalink,
                        VideoUrl = (e.ItemData as LiveTvTabletView.TrailersObject).VideoUrl,
                        FullVideoPermalink = (e.ItemData as LiveTvTabletView.TrailersObject).FullVideoPermalink,
                        Genre = (e.ItemData as LiveTvTabletView.TrailersObject).Genre
                    };


                    await App.Current.MainPage.Navigation.PushAsync(new PlayTrailersTabletView(AssignValues), true);

                    IsBusy.IsVisible = false;
                    IsBusy.IsRunning = false;
                    scrollContent.IsEnabled = true;

                    page.BackgroundColor = Color.FromHex("#102541");
                }

            }
            else
            {
                await App.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Records this page as the current view in App.currentOpenView each time it appears.
            App.currentOpenView = "VODListTabletView";
        }


        /// <summary>
        /// Hides the loading popup and opens the platform's subscription page modally. App.mustOpen
        /// is cleared only after the modal push completes.
        /// </summary>
        async void btnSubNow_Clicked(object sender, EventArgs e)
        {
            popupLoadingView.IsVisible = false;
            if (Device.RuntimePlatform == "iOS")
            {
                await Navigation.PushModalAsync(new TempSubUITab());
            }
            else
            {
                await Navigation.PushModalAsync(new Subscription(false));
            }
            App.mustOpen = false;
        }

        void btnNotNow_Clicked(object sender, EventArgs e)
        {
            // Hides the popup without opening anything.
            popupLoadingView.IsVisible = false;
        }


    }
}
