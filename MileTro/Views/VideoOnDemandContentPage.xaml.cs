/*
 * Shows one content partner's video-on-demand catalogue in three grids and sells single à la carte
 * access to a premium video. The constructors that take a partner from the list or from search set
 * the header, wire grid handlers through LoadDefaults and start GetVideoListAsync.
 * GetVideoListAsync fills ContentPartnersVideo from a cached API response that is under two hours
 * old, or from the content-list API, and then binds three sorted views of it: newest, most viewed
 * and least viewed. openPremPrompt fills the purchase prompt with a price and stores the buyer and
 * video in ads. btnPremium_Clicked reads ads[0], and on iOS also SubsPlan and AlacartePrice, so
 * openPremPrompt must run before it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Syncfusion.XForms.PopupLayout;
using MileTro.Services;
using static MileTro.Services.AuthServices;
using MileTro.ViewModels;
using MileTro.Models;
using Plugin.InAppBilling;
using Newtonsoft.Json.Linq;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoOnDemandContentPage : ContentPage
    {
        /// <summary>
        /// Carries a search result into the constructor below that takes it. Permalink serves there
        /// as the tracking path (with "cp-" removed), the cache key and the genre parameter of the
        /// content-list request.
        /// </summary>
        public class VideoOnDemandObjectFromSearch
        {
            public string ImageUrl { get; set; }
            public string ContentPartnerName { get; set; }
            public string Permalink { get; set; }
        }

        // VODVideoPage keeps a (so far unused) list of these
        public class VideoOnDemandObject
        {
        }

        private DRM drm = new DRM();
        private AuthServices authServices = new AuthServices();
        /// <summary>
        /// A flat copy of each loaded video's image, permalink, title, date and view count, filled
        /// alongside ContentPartnersVideo and exposed through VODListInfo.
        /// </summary>
        private ObservableCollection<VODListInfo> vodListInfo = new ObservableCollection<VODListInfo>();

        const int ParallaxSpeed = 5;
        /// <summary>
        /// The latest vertical offset recorded by VODParentContent_Scrolled.
        /// </summary>
        private double _lastScroll;
        private string PopupPermalink = "";
        private string PopupVideoTitle = "";
        SfPopupLayout popupLayout = new SfPopupLayout();
        
        private VideoOnDemandPage.VideoOnDemandObject videoOnDemandObject;
        private ViewVideoOnDemand.VideoOnDemandObject videoOnDemandObjectList;
        private bool ThisIsPpv = false;
        private string ThisIsMuviID;
        private bool androidOpeningLogin = false;
        /// <summary>
        /// The master list behind all three grids. GetVideoListAsync only appends to it, and each
        /// grid gets a sorted query over it rather than a copy.
        /// </summary>
        private ObservableCollection<NewVideoOnDemandObject> ContentPartnersVideo =
                new ObservableCollection<NewVideoOnDemandObject>();
        /// <summary>
        /// Set on iOS by openPremPrompt to the store product id. btnPremium_Clicked uses it both as
        /// the id to buy and as "product" in the payment payload.
        /// </summary>
        private string SubsPlan = null;
        /// <summary>
        /// The store's localized price with any leading or trailing ₱ or $ removed. For example,
        /// "₱149.00" becomes "149.00".
        /// </summary>
        private string AlacartePrice = null;
        /// <summary>
        /// openPremPrompt clears this list and then adds one record, so it holds at most one entry.
        /// btnPremium_Clicked reads that entry as ads[0].
        /// </summary>
        private List<AlacarteDataStruct> ads = new List<AlacarteDataStruct>();


        /// <summary>
        /// Created from the partner permalink by the list and search constructors only.
        /// </summary>
        public VODListViewModel ViewModel { get; set; }
        public ObservableCollection<VODListInfo> VODListInfo
        {
            get { return vodListInfo; }
            set { vodListInfo = value; }
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }
        /// <summary>
        /// Together with selected_list, records the last selection. selected_list is 1, 2 or 3 for
        /// the partner, most-watched or recommended grid. selected_index is the item's position in
        /// that grid's DisplayItems, or -1 when IndexOf does not find it.
        /// </summary>
        public int selected_index { get; set; }
        public int selected_list { get; set; }
        /// <summary>
        /// The partner permalink, stored by the list and search constructors.
        /// </summary>
        public string RefreshPermalink { get; set; }

        public string ContentPartnerImageUrl { get; set; }
        public string ContentPartnerName { get; set; }
        /// <summary>
        /// A bindable property, so XAML bound to NavTitle updates when a constructor assigns the
        /// partner name, which converts implicitly from string.
        /// </summary>
        public static readonly BindableProperty NavTitleProperty =
            BindableProperty.Create(nameof(NavTitle), typeof(FormattedString),

                typeof(VideoOnDemandContentPage), defaultValue: new FormattedString());

        public FormattedString NavTitle
        {
            get => (FormattedString)GetValue(NavTitleProperty);
            set => SetValue(NavTitleProperty, value);
        }

        /// <summary>
        /// Builds a new two-span title on every read. The setter discards whatever value it is
        /// given.
        /// </summary>
        public static FormattedString FormatedNavTitle
        {
            get
            {
                return new FormattedString
                {
                    Spans =
                    {
                        new Span {Text = "VIDEO ON DEMAND", TextColor = Color.White},
                        new Span {Text = "", TextColor = Color.FromHex("#ff4040")},
                    }
                };
            }
            set
            {

            }
        }

        /// <summary>
        /// Only hides the prompt; the record in ads and the loaded price stay for the next opening.
        /// </summary>
        void OnTapClose(object sender, EventArgs args)
        {
            premiumPrompt.IsVisible = false;
        }

        

        /// <summary>
        /// Prepares the premium prompt for one video. On Android the prompt appears at once with
        /// its loader, and the button shows only after the price arrives; a non-success status or
        /// any exception leaves the loader showing. On iOS the prompt appears only after the store
        /// connects and returns product info.
        /// </summary>
        public async void openPremPrompt(string email, string name, string subsName,
            string muviID, string muviName)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                try
				{
                    premiumPrompt.IsVisible = true;
                    // The response is expected to be a JSON array of plans, each with "name" and
                    // "price".
                    HttpResponseMessage response = await App.hTTPClient
                        .GetAsync(new Uri(App.apiLink + "/get/subscription-details"));
                    if (response.IsSuccessStatusCode)
                    {
                        JContainer subscriptions = (JContainer)JsonConvert.DeserializeObject(
                            await response.Content.ReadAsStringAsync());
                        string alacartePrice = "";
                        foreach (var subscription in subscriptions)
                        {
                            if (subscription["name"].ToString() == "Alacarte")
                            {
                                alacartePrice = subscription["price"].ToString();
                            }
                        }

                        // The price is floored before display. For example, "149.75" gives "BUY
                        // NOW! PHP 149".
                        btnPremium.Text = "BUY NOW! PHP " + Math.Floor(Convert.ToDouble(alacartePrice)).ToString();

                        // Replacing rather than appending keeps ads[0] pointing at the video this
                        // prompt was opened for.
                        ads.Clear();
                        ads.Add(new AlacarteDataStruct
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
            else if (Device.RuntimePlatform == Device.iOS)
            {
                var billing = CrossInAppBilling.Current;
                try
                {
                    string[] productIds = { "Alacarte" };
                    // ConnectAsync reports false rather than throwing when the store is
                    // unreachable. In that case the prompt never shows and the method falls
                    // through to the finally block.
                    var connected = await billing.ConnectAsync();
                    if (connected)
                    {
                        var items = await billing.GetProductInfoAsync(ItemType.InAppPurchaseConsumable, productIds);
                        char[] symbols = { '₱', '$' };
                        foreach (var item in items)
						{
                            // The button text uses the full localized string. AlacartePrice keeps
                            // only the trimmed number, which the payment payload sends as
                            // "amount".
                            if (item.ProductId == "Alacarte")
							{
                                btnPremium.Text = "BUY NOW! " + item.LocalizedPrice;
                                SubsPlan = item.ProductId;
                                // Trim removes these symbols only at the ends, so a price such as
                                // "$1,299.00" keeps its comma.
                                AlacartePrice = item.LocalizedPrice.Trim(symbols);
                            }
						};

                        ads.Clear();
                        ads.Add(new AlacarteDataStruct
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
                        // This return still runs the finally block below, so the store connection
                        // is closed on the success path too.
                        return;
                    }
                }
                catch (InAppBillingPurchaseException purchaseEx)
                {
                    //Billing Exception handle this based on the type
                    string message = string.Empty;

                    // Maps four purchase error kinds to text. Any other kind leaves the message
                    // empty, and the method ends after the finally block either way.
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
                        return;
                    }
                }
                catch (Exception ex)
                {
                    //Something else has gone wrong, log it
                    Debug.WriteLine("Issue connecting: " + ex);
                }
                finally
                {
                    // Runs on every exit from the try, including the return above and both
                    // catches.
                    await billing.DisconnectAsync();
                }
            }
        }
        /// <summary>
        /// Completes the purchase prompted by openPremPrompt. iOS buys the consumable through the
        /// store and then posts the buyer and video details to the in-app payment endpoint. Other
        /// platforms open PaymentWebView on a URL built from ads[0].
        /// </summary>
        public async void btnPremium_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                var billing = CrossInAppBilling.Current;
                HttpClient httpClient = new HttpClient();
                try
                {
                    premiumPrompt.IsVisible = false;
                    loadingIcon.IsVisible = true;
                    activityIndicator.IsRunning = true;
                    // The "UserData" preference must hold a JSON object with Name and Email. When
                    // it is missing, the "Empty" default is not valid JSON, and the resulting
                    // exception goes to the general catch.
                    JContainer userData = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
                    var InAppPurchaseItems = new
                    {
                        name = userData["Name"],
                        email = userData["Email"],
                        product = SubsPlan,
                        amount = AlacartePrice,
                        muviID = ads[0].MuviID,
                        muviName = ads[0].MuviName,
                    };
                    // Serialized before the purchase runs, so it captures SubsPlan and
                    // AlacartePrice as openPremPrompt left them. StringContent sends the body as
                    // text/plain in UTF-8.
                    var InAppPurchaseItemsToPost = new StringContent(JsonConvert.SerializeObject(InAppPurchaseItems));
                    var valid = await billing.ConnectAsync();
                    if (valid != true)
                    {
                        // Leaving here still runs the finally block, which hides the loading
                        // indicator and disconnects.
                        return;
                    }
                    IInAppBillingVerifyPurchase headers = DependencyService.Get<IInAppBillingVerifyPurchase>();
                    var result = await billing.PurchaseAsync(SubsPlan, ItemType.InAppPurchaseConsumable);

                    // The payment record is posted only when the store returns a purchase. The
                    // server response is not inspected.
                    if (result != null)
					{
                        var response = await httpClient.PostAsync(App.apiLink + "/payment/alacarte-payment-inapp", InAppPurchaseItemsToPost);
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
                    loadingIcon.IsVisible = false;
                    activityIndicator.IsRunning = false;
                    await billing.DisconnectAsync();
                }
            }
            else
            {
                // The five ads[0] fields become path segments in the order Email, Name, SubsName,
                // MuviID, MuviName, with no escaping applied.
                var URL = "https://www.streaming-provider.example/alacarte-payment/" + ads[0].Email + "/" + ads[0].Name + "/"
                    + ads[0].SubsName + "/" + ads[0].MuviID + "/" + ads[0].MuviName;
                await Application.Current.MainPage.Navigation.PushAsync(
                    new PaymentWebView(URL));
            }

            // Reached after the web-view push, and after the iOS path when it does not return
            // early. The iOS path has already hidden the prompt at its start.
            premiumPrompt.IsVisible = false;
        }

        /// <summary>
        /// Wires the selection tracking for the three grids and builds the popup. The list and
        /// search constructors each call it once; calling it again would subscribe the handlers
        /// twice.
        /// </summary>
        public void LoadDefaults()
        {
            MostWatchedVideoGridView.PropertyChanged += MostWatchedVideoGridView_PropertyChanged;
            RecommendedVideoGridView.PropertyChanged += RecommendedVideoGridView_PropertyChanged;
            this.ContentPartnersVideoGridView.SelectionChanged += ContentPartnersVideoGridView__SelectionChanged;
            GeneratePopupLayout();
        }

        /// <summary>
        /// Recommended grid selections are list 3. The index is taken from DisplayItems, so it
        /// follows the grid's sorted order, not the order of ContentPartnersVideo.
        /// </summary>
        private void RecommendedVideoGridView_PropertyChanged(
            object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedItem")
            {
                this.selected_list = 3;
                this.selected_index = RecommendedVideoGridView.DataSource.DisplayItems.IndexOf(RecommendedVideoGridView.SelectedItem);
            }
        }

        /// <summary>
        /// Most-watched grid selections are list 2, indexed in that grid's display order.
        /// </summary>
        private void MostWatchedVideoGridView_PropertyChanged(
            object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedItem")
            {
                this.selected_list = 2;
                this.selected_index = MostWatchedVideoGridView.DataSource.DisplayItems.IndexOf(MostWatchedVideoGridView.SelectedItem);
            }
        }

        /// <summary>
        /// Partner grid selections are list 1, indexed in that grid's display order.
        /// </summary>
        private void ContentPartnersVideoGridView_PropertyChanged(
            object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedItem")
            {
                this.selected_list = 1;
                this.selected_index = ContentPartnersVideoGridView.DataSource.DisplayItems.IndexOf(ContentPartnersVideoGridView.SelectedItem);
            }
        }
        /// <summary>
        /// Builds only the XAML. No partner, data or binding context is set.
        /// </summary>
        public VideoOnDemandContentPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Sets the header fields and binds the page to itself. It neither wires grid handlers nor
        /// loads any videos.
        /// </summary>
        public VideoOnDemandContentPage(VideoOnDemandPage.VideoOnDemandObject videoOnDemandObject)
        {
            InitializeComponent();
            this.videoOnDemandObject = videoOnDemandObject;

            ContentPartnerImageUrl = this.videoOnDemandObject.ImageUrl;
            ContentPartnerName = this.videoOnDemandObject.ContentPartnerName;
            NavTitle = ContentPartnerName;
            BindingContext = this;
        }

        public VideoOnDemandContentPage(ViewVideoOnDemand.VideoOnDemandObject videoOnDemandObject)
        {
            InitializeComponent();

            // The "VODGATrackingID" key must already be in Application.Current.Properties; this
            // indexer sits outside the try and throws when the key is absent.
            var TrackingID = Application.Current.Properties["VODGATrackingID"] as string;
            try
            {
                // Strips the "cp-" prefix to build the tracked path. For example, permalink
                // "cp-news" is tracked as "/vod/news". Tracking failures are swallowed, so they
                // never stop the page from loading.
                DependencyService.Get<App.IGAService>().Track_App_Page("/vod/" + videoOnDemandObject.Permalink.Replace("cp-", ""), "ALVOTIA | VOD > " + videoOnDemandObject.ContentPartnerName);
                DependencyService.Get<App.IGAService>().Track_Multi_App_Page("/vod/" + videoOnDemandObject.Permalink.Replace("cp-", ""), "ALVOTIA | VOD > " + videoOnDemandObject.ContentPartnerName, TrackingID);
            }
            catch (Exception gaex)
            {
            }

            this.videoOnDemandObjectList = videoOnDemandObject;

            ContentPartnerImageUrl = videoOnDemandObjectList.ImageUrl;
            ContentPartnerName = videoOnDemandObjectList.ContentPartnerName;
            RefreshPermalink = videoOnDemandObjectList.Permalink;
            NavTitle = ContentPartnerName;

            // The header label is set directly rather than through NavTitle.
            NaviBarText.Text = ContentPartnerName;

            LoadDefaults();
            // Not awaited: GetVideoListAsync only queues its work to the main thread, so the
            // constructor finishes and ViewModel is created before any videos arrive.
            GetVideoListAsync(videoOnDemandObjectList.Permalink);
            ViewModel = new VODListViewModel(videoOnDemandObjectList.Permalink);
            BindingContext = this;
        }
			
		/// <summary>
		/// Does the same as the list constructor for a search result. Here the tracking calls are
		/// not wrapped in a try, so a tracking exception propagates out of the constructor, and
		/// neither NaviBarText nor BindingContext is set.
		/// </summary>
		public VideoOnDemandContentPage(VideoOnDemandContentPage.VideoOnDemandObjectFromSearch videoOnDemandObjectFromSearch)
        {
            InitializeComponent();

            var TrackingID = Application.Current.Properties["VODGATrackingID"] as string;
            DependencyService.Get<App.IGAService>().Track_App_Page("/vod/" +
                videoOnDemandObjectFromSearch.Permalink.Replace("cp-", ""),
                "ALVOTIA | VOD > " +
                videoOnDemandObjectFromSearch.ContentPartnerName);
            DependencyService.Get<App.IGAService>().Track_Multi_App_Page("/vod/" +
                videoOnDemandObjectFromSearch.Permalink.Replace("cp-", ""),
                "ALVOTIA | VOD > " +
                videoOnDemandObjectFromSearch.ContentPartnerName,
                TrackingID);

            ContentPartnerImageUrl = videoOnDemandObjectFromSearch.ImageUrl;
            ContentPartnerName = videoOnDemandObjectFromSearch.ContentPartnerName;
            RefreshPermalink = videoOnDemandObjectFromSearch.Permalink;
            NavTitle = ContentPartnerName;

            LoadDefaults();
            GetVideoListAsync(videoOnDemandObjectFromSearch.Permalink);
            ViewModel = new VODListViewModel(videoOnDemandObjectFromSearch.Permalink);
        }

        private void VODParentContent_Scrolled(object sender, ScrolledEventArgs e)
        {
            _lastScroll = e.ScrollY;
        }

        /// <summary>
        /// All the work runs in a lambda queued with BeginInvokeOnMainThread, so the returned Task
        /// completes before any data loads. A cached response less than two hours old is used
        /// directly. An older or unreadable cache is handed to RefreshData. With no cache, the list
        /// is fetched from the API and cached. Every path ends in the finally block, which hides
        /// the busy indicator and shows the content.
        /// </summary>
        public async Task GetVideoListAsync(string Permalink)
        {
            Device.BeginInvokeOnMainThread(async () => 
            {
                try 
                {
                    // One cache entry per partner. For example, permalink "cp-news" uses the key
                    // "VODcp-newsCache".
                    var cacheName = "VOD" + Permalink + "Cache";
                    if (Application.Current.Properties.ContainsKey(cacheName))
                    {

                        try
                        {
                            // The cached value wraps the raw API response: "Content" holds the
                            // response text, and "Timestamp" holds when it was stored.
                            JContainer ResponseObject = (JContainer)JsonConvert.DeserializeObject((string)Application.Current.Properties[cacheName]);
                            JContainer ContentResult = (JContainer)JsonConvert.DeserializeObject((string)ResponseObject["Content"]);
                            // Parsed with the current culture, which matches the
                            // DateTime.Now.ToString() that wrote it during the network fetch
                            // below.
                            DateTime timestmp = DateTime.Parse(ResponseObject["Timestamp"].ToString());
                            // For example, an entry stored at 10:00 and read at 12:30 is 2.5 hours
                            // old, which is over 2, so RefreshData is called instead of showing
                            // the cache.
                            TimeSpan difference = DateTime.Now - timestmp;

                            //refresh only if the time difference is > 2 hours
                            if (difference.TotalHours > 2)
                            {
                                RefreshData();
                                return;
                            }

                            foreach (var item in ContentResult["data"])
                            {
                                // The default value is overwritten in both branches. An empty
                                // release_date becomes today's date.
                                string DateUploaded = "2018-10-30";
                                if (string.IsNullOrEmpty(item["release_date"].ToString()))
                                {
                                    DateUploaded = DateTime.Now.ToString("yyyy-MM-dd");
                                }
                                else
                                {
                                    DateUploaded = item["release_date"].ToString();
                                }

                                // Only exact "yyyy-MM-dd" text such as "2019-03-07" parses.
                                // Anything else throws, and on this cached path the catch below
                                // hands over to RefreshData.
                                DateTime dateUpload = DateTime.ParseExact(DateUploaded, "yyyy-MM-dd", CultureInfo.InvariantCulture);

                                // An empty viewcount counts as 0. Any other non-numeric text makes
                                // int.Parse throw.
                                int ViewCount = item["viewStatus"]["viewcount"].ToString() == "" ? 0 : int.Parse(item["viewStatus"]["viewcount"].ToString());

                                // Every is_ppv value other than "0" marks the video as PPV,
                                // including an empty one.
                                bool IsPpv = item["is_ppv"].ToString() == "0" ? false : true;

                                // Each item must have every nested field read here, and at least
                                // one genre, because only genre[0] is taken. A missing key makes
                                // this block throw.
                                ContentPartnersVideo.Add(new NewVideoOnDemandObject
                                {
                                    ImageUrl = item["allposters"]["thumb"].ToString(),
                                    Permalink = item["permalink"].ToString(),
                                    VideoTitle = item["name"].ToString(),
                                    DateUpload = dateUpload,
                                    ViewCount = ViewCount,
                                    BorderColor = Color.Transparent,
                                    IsPpv = IsPpv,
                                    MuviID = item["movie_id"].ToString(),
                                    Genre = item["genre"][0].ToString(),
                                    Name = item["name"].ToString(),
                                    Description = item["story"]["desc"].ToString(),
                                    Director = item["custom_meta_data"]["director1"].ToString(),
                                    Cast = item["custom_meta_data"]["cast1"].ToString(),
                                    EpisodeGenre = item["custom_meta_data"]["episode_genre"].ToString(),
                                    VODGATrackingID = item["story"]["ga"].ToString(),
                                    MuviUniqueID = item["muvi_uniq_id"].ToString(),
                                    MovieStreamUniqueID = item["movie_stream_uniq_id"].ToString()
                                });

                                // A reduced copy of the same item for the VODListInfo collection.
                                VODListInfo obj = new VODListInfo();
                                obj.ImageUrl = item["allposters"]["thumb"].ToString();
                                obj.Permalink = item["permalink"].ToString();
                                obj.VideoTitle = item["name"].ToString();
                                obj.DateUpload = dateUpload;
                                obj.ViewCount = ViewCount;
                                vodListInfo.Add(obj);
                            }

                            // The three queries are deferred LINQ over ContentPartnersVideo,
                            // evaluated when each grid enumerates them. Most watched takes the 12
                            // highest view counts; recommended takes the 12 lowest, in ascending
                            // order.
                            ContentPartnersVideoGridView.ItemsSource = ContentPartnersVideo.OrderByDescending(i => i.DateUpload);
                            MostWatchedVideoGridView.ItemsSource = ContentPartnersVideo.OrderByDescending(i => i.ViewCount).Take(12);
                            RecommendedVideoGridView.ItemsSource = ContentPartnersVideo.OrderBy(i => i.ViewCount).Take(12);
                            // Re-assigning the binding context makes bindings on this page re-read
                            // the newly set properties.
                            BindingContext = this;
                            return;
                        }
                        catch (Exception ex)
                        {
                            // Any failure reading or parsing the cache is treated like an expired
                            // cache.
                            RefreshData();
                            return;
                        }
                    }

                    try
                    {
                        // The partner permalink is sent as the genre filter, with the permalink
                        // parameter fixed to "movie".
                        HttpResponseMessage response = await App.hTTPClient
                            .GetAsync(new Uri(
                                App.apiLink + 
                                "/content/get-content-list?permalink=movie&genre=" +
                                Permalink));
                        if (response.IsSuccessStatusCode)
                        {
                            string ResponseContent = await response.Content.ReadAsStringAsync();

                            // Builds the same Content and Timestamp shape that the cache path
                            // above reads back.
                            ViewLiveTv.CacheObject cache = new ViewLiveTv.CacheObject()
                            {
                                Content = ResponseContent,
                                Timestamp = DateTime.Now.ToString()
                            };
                            string WatchVODCacheContent = JsonConvert.SerializeObject(cache);

                            // The entry is added only when the key is absent; an existing entry is
                            // not overwritten here.
                            if (!Application.Current.Properties.ContainsKey(cacheName))
                            {
                                Application.Current.Properties.Add(cacheName, WatchVODCacheContent);
                            }

                            // Parses the same raw text that was just cached, so both paths read
                            // identical data.
                            JObject jObjectResult = JObject.Parse(cache.Content);

                            // Field mapping identical to the cache path above; the two loops must
                            // change together.
                            foreach (var item in jObjectResult["data"])
                            {
                                string DateUploaded = "2018-10-30";
                                if (string.IsNullOrEmpty(item["release_date"].ToString()))
                                {
                                    DateUploaded = DateTime.Now.ToString("yyyy-MM-dd");
                                }
                                else
                                {
                                    DateUploaded = item["release_date"].ToString();
                                }

                                DateTime dateUpload = DateTime.ParseExact(DateUploaded, "yyyy-MM-dd", CultureInfo.InvariantCulture);

                                int ViewCount = item["viewStatus"]["viewcount"].ToString() == "" ? 0 : int.Parse(item["viewStatus"]["viewcount"].ToString());

                                bool IsPpv = item["is_ppv"].ToString() == "0" ? false : true;

                                ContentPartnersVideo.Add(new NewVideoOnDemandObject
                                {
                                    ImageUrl = item["allposters"]["thumb"].ToString(),
                                    Permalink = item["permalink"].ToString(),
                                    VideoTitle = item["name"].ToString(),
                                    DateUpload = dateUpload,
                                    ViewCount = ViewCount,
                                    BorderColor = Color.Transparent,
                                    IsPpv = IsPpv,
                                    MuviID = item["movie_id"].ToString(),
                                    Genre = item["genre"][0].ToString(),
                                    Name = item["name"].ToString(),
                                    Description = item["story"]["desc"].ToString(),
                                    Director = item["custom_meta_data"]["director1"].ToString(),
                                    Cast = item["custom_meta_data"]["cast1"].ToString(),
                                    EpisodeGenre = item["custom_meta_data"]["episode_genre"].ToString(),
                                    VODGATrackingID = item["story"]["ga"].ToString(),
                                    MuviUniqueID = item["muvi_uniq_id"].ToString(),
                                    MovieStreamUniqueID = item["movie_stream_uniq_id"].ToString()
                                });

                                VODListInfo obj = new VODListInfo();
                                obj.ImageUrl = item["allposters"]["thumb"].ToString();
                                obj.Permalink = item["permalink"].ToString();
                                obj.VideoTitle = item["name"].ToString();
                                obj.DateUpload = dateUpload;
                                obj.ViewCount = ViewCount;
                                vodListInfo.Add(obj);
                            }

                            ContentPartnersVideoGridView.ItemsSource = ContentPartnersVideo.OrderByDescending(i => i.DateUpload);
                            MostWatchedVideoGridView.ItemsSource = ContentPartnersVideo.OrderByDescending(i => i.ViewCount).Take(12);
                            RecommendedVideoGridView.ItemsSource = ContentPartnersVideo.OrderBy(i => i.ViewCount).Take(12);
                            BindingContext = this;
                        }
                        // Reached after a success and after a non-success status; a non-success
                        // status adds nothing and shows no alert.
                        return;
                    }
                    catch (Exception)
                    {
                        // Any request or parse failure on the network path ends in this alert, and
                        // the finally block still reveals the page.
                        await DisplayAlert("Oppss", "Connection Error", "OK");
                    }
                }
                catch (Exception CacheException)
                {
                }
                finally
                {
                    // Runs after every path in the queued lambda, including the early returns that
                    // hand over to RefreshData.
                    IsBusy.IsRunning = false;
                    IsBusy.IsVisible = false;
                    VODParentContent.IsVisible = true;
                    VODParentContent.IsEnabled = true;
                }
            });
        }
    }
}
