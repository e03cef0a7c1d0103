/*
 * Runs a search screen that leads to live channels, on-demand videos and trailers. SearchData
 * sends the typed text to the content search endpoint. It turns each hit into a SearchDataObject,
 * taking its category name from the cached category list, and binds the result list. Tapping a hit
 * runs ChosenSearch_Live, which routes on the category value to a content page, to login (first
 * saving the choice in preferences), or to the purchase popup built by openPremPrompt. Separately,
 * PopulateSearchList fills liveChannels from the cached live banner, and ChosenSearch_Tapped
 * reorders that list before opening the live page. Login, subscription and purchase checks go
 * through AuthServices and the shared App HTTP client.
 */
using MileTro.Views.Account;
using FormsControls.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.Page;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Not assigned anywhere in this class; ChosenSearch_Tapped declares a local variable of
        /// the same name that hides it.
        /// </summary>
        public ViewLiveTv.LiveNowObject chosenContent { get; set; }
        /// <summary>
        /// Channel list that PopulateSearchList fills from the cached banner JSON.
        /// ChosenSearch_Tapped removes an entry from it and then replaces the whole collection with
        /// a reordered copy.
        /// </summary>
        ObservableCollection<ViewLiveTv.LiveNowObject> liveChannels;
        Services.AuthServices authServices;

        ObservableCollection<SearchDataObject> SearchDataList;

        /// <summary>
        /// Each of these three fields holds the most recent object built by ChosenSearch_Live for
        /// its kind of content, and is overwritten on every tap of that kind.
        /// </summary>
        LiveTvContentPage.LiveNowObjectFromSearch liveChosenContent;
        VODVideoPage.SelectedVideoObjectFromSearch vodChosenVideo;
        TrailersContentPage.TrailersObjectFromSearch trailerChosenContent;

        /// <summary>
        /// Get-only, so it can be assigned only in the constructor.
        /// </summary>
        public IPageAnimation PageAnimation { get; }

        /// <summary>
        /// Empty; the page does nothing when an animation starts.
        /// </summary>
        public void OnAnimationStarted(bool isPopAnimation)
        {
            // Called when the animation started (Forward/Pop Animation)
        }

        /// <summary>
        /// Empty; the page does nothing when an animation finishes.
        /// </summary>
        public void OnAnimationFinished(bool isPopAnimation)
        {
            // Called when the animation finished (Forward/Pop Animation)
        }

        /// <summary>
        /// Sets up the page's collections, services, animation and platform-specific search box.
        /// </summary>
        public SearchPage()
        {
            liveChannels = new ObservableCollection<ViewLiveTv.LiveNowObject>();
            authServices = new Services.AuthServices();

            SearchDataList = new ObservableCollection<SearchDataObject>();

            // A medium-length slide in from the bottom, used as this page's transition.
            var animation = new SlidePageAnimation { Duration = AnimationDuration.Medium, Subtype = AnimationSubtype.FromBottom };
            PageAnimation = animation;

            // Creates the XAML-named controls, so the visibility changes below must come after it.
            InitializeComponent();

            // iOS uses the SearchParameter box and every other platform uses SearchParameterDroid.
            // SearchData makes the same platform check when it chooses which box to read.
            if(Device.RuntimePlatform == "iOS")
            {
                SearchParameterDroid.IsVisible = false;
                SearchParameter.IsVisible = true;
                SearchParameter.BackgroundColor = Color.FromHex("#102541");
            }
            else
            {
                SearchParameter.IsVisible = false;
                SearchParameterDroid.IsVisible = true;
            }
        }

        /// <summary>
        /// Handles a tap on a live channel. A user who is not logged in goes to Login, and a
        /// logged-in user without a subscription goes to Subscription. Only a subscribed user
        /// reaches the live page, together with the reordered channel list.
        /// </summary>
        private async void ChosenSearch_Tapped(object sender, EventArgs e)
        {
            if ((authServices.CheckIfUserLoggedIn() == true))
            {
                if ((await authServices.CheckIfUserSubscribed() == true))
                {
                    // The tapped Grid's first gesture recognizer carries the channel as its
                    // CommandParameter; the cast assumes it is a ViewLiveTv.LiveNowObject.
                    var gesture = ((Grid)sender).GestureRecognizers[0] as TapGestureRecognizer;
                    var ImageUrl = ((ViewLiveTv.LiveNowObject)gesture.CommandParameter).ImageUrl;
                    var VideoUrl = ((ViewLiveTv.LiveNowObject)gesture.CommandParameter).VideoUrl;
                    var LiveChannelName = ((ViewLiveTv.LiveNowObject)gesture.CommandParameter).LiveChannelName;
                    var Permalink = ((ViewLiveTv.LiveNowObject)gesture.CommandParameter).Permalink;
                    var Description = ((ViewLiveTv.LiveNowObject)gesture.CommandParameter).Description;

                    // Builds a fresh copy of the tapped channel marked as being watched, with a
                    // red status colour in place of the grey LIVE CHANNEL colour set in
                    // PopulateSearchList.
                    var chosenContent = new ViewLiveTv.LiveNowObject
                    {
                        ImageUrl = ImageUrl,
                        VideoUrl = VideoUrl,
                        LiveChannelName = LiveChannelName,
                        Permalink = Permalink,
                        Description = Description,
                        ChannelStatus = "WATCHING NOW",
                        ColorStatus = "#ff4040",
                        OutlineColor = Color.FromHex("#ff4040")
                    };

                    // Single requires exactly one channel with that name, so PopulateSearchList
                    // must already have added it. No match, or two channels sharing the name,
                    // throws here.
                    liveChannels.Remove(liveChannels.Where(i => i.LiveChannelName == chosenContent.LiveChannelName).Single());
                    // The next steps move the chosen channel to the front. For example, [A,B,C]
                    // with B tapped becomes [A,C], is passed through Shuffle (say to [C,A]), gains
                    // the copy B' to give [C,A,B'], and is reversed to [B',A,C].
                    liveChannels.Shuffle();
                    liveChannels.Add(chosenContent);
                    // LINQ Reverse yields a new sequence, so the field now refers to a new
                    // collection and the next tap works on that list, which holds B' in place of
                    // B.
                    liveChannels = new ObservableCollection<ViewLiveTv.LiveNowObject>(liveChannels.Reverse());

                    var page = new LiveTvContentPage(chosenContent, liveChannels);
                    await Navigation.PushAsync(page);
                    var stackLayer = Navigation.ModalStack;
                }
                else
                {
                    await Navigation.PushAsync(new Subscription(false));
                }
            }
            else
            {
                await Navigation.PushAsync(new Account.Login());
            }
        }

        /// <summary>
        /// PopAsync is not awaited, so the handler returns while the animated pop is still running.
        /// </summary>
        public void BackCommand(object sender, EventArgs args)
        {
            Navigation.PopAsync(true);
        }

        /// <summary>
        /// Nothing is awaited here; the work is posted to the main thread and the method returns
        /// before the list is filled.
        /// </summary>
        public async Task PopulateSearchList()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Without the liveTvBannerCache key the list is left unchanged.
                    if (Application.Current.Properties.ContainsKey("liveTvBannerCache"))
                    {
                        try
                        {
                            // Expects the cached value to be a JSON string whose ContentItems
                            // array holds objects with allposters.thumb, feed_url, name, permalink
                            // and story. A missing field or bad JSON throws, and the empty catch
                            // then stops the loop, keeping the channels already added.
                            foreach (var jr in JsonConvert.DeserializeObject<JObject>((string)Application.Current.Properties["liveTvBannerCache"])["ContentItems"])
                            {
                                liveChannels.Add(new ViewLiveTv.LiveNowObject
                                {
                                    ImageUrl = (jr["allposters"]["thumb"]).ToString(),
                                    VideoUrl = (jr["feed_url"]).ToString(),
                                    LiveChannelName = (jr["name"]).ToString(),
                                    Permalink = (jr["permalink"]).ToString(),
                                    Description = (jr["story"]).ToString(),
                                    ChannelStatus = "LIVE CHANNEL",
                                    ColorStatus = "#b4b4b4",
                                });

                                // Runs once per channel; setting it again to the same page each
                                // time has no further effect.
                                BindingContext = this;
                            }
                        }
                        catch (Exception exception) { }
                    }
                }
                catch (Exception) { }
            });
        }

        /// <summary>
        /// Handler that runs the search. It reads the platform's search box, shows the busy
        /// indicator, queries the search endpoint and binds the results. The finally block always
        /// restores the indicator and the result view.
        /// </summary>
        private async void SearchData(object sender, EventArgs e)
        {
            string search_parameter = "";
            if(Device.RuntimePlatform == "iOS")
            {
                search_parameter = SearchParameter.Text;
            }
            else
            {
                search_parameter = SearchParameterDroid.Text;
            }

            // Posts everything to the main thread because it touches controls. The handler itself
            // returns at once.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy.IsVisible = true;
                    IsBusy.IsRunning = true;
                    // The results stay hidden while the request runs and are shown again in the
                    // finally block, including after an error or a failed status.
                    SearchResultView.IsVisible = false;

                    // The typed text is appended to the query string unchanged. A non-success
                    // status skips every step below except the finally block.
                    HttpResponseMessage userResponse = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/search-data?parameter=" + search_parameter));
                    if (userResponse.IsSuccessStatusCode)
                    {
                        string json = await userResponse.Content.ReadAsStringAsync();
                        JObject jObject = JObject.Parse(json);

                        dynamic results = JsonConvert.DeserializeObject(json);

                        // The count is compared as text, so only the exact string "0" counts as no
                        // results and leads to the alert.
                        if (results["Reponse"]["item_count"].ToString() != "0")
                        {
                            // The old results are cleared only when the new search has hits, so a
                            // search with no hits leaves the previous list on screen.
                            SearchDataList.Clear();

                            foreach (var obj in results["Reponse"]["search"])
                            {
                                // Reads the cached category list again for every hit. If the
                                // categoryListCache key is missing, the indexer throws, the empty
                                // catch swallows it, and the list stays cleared.
                                dynamic catResults = JsonConvert.DeserializeObject((string)Application.Current.Properties["categoryListCache"]);
                                string categoryName = "";
                                string categoryGenre = "";

                                // Scans every category and keeps the name of the last one whose id
                                // matches. If none match, the name stays empty.
                                foreach (var objCat in catResults["Reponse"]["category_list"])
                                {
                                    if (obj["content_category_value"].ToString() == objCat["category_id"].ToString())
                                    {
                                        categoryName = objCat["category_name"].ToString();
                                    }
                                }

                                // Takes the first genre only when the genres value has children;
                                // otherwise the genre stays empty.
                                if(obj["genres"].HasValues)
                                {
                                    categoryGenre = obj["genres"][0].ToString();
                                }

                                // Hits whose form id is "531" are dropped from the list.
                                if(obj["content_form_id"].ToString() != "531")
                                {
                                    // IsPpv is true whenever the ppv field is not an empty string,
                                    // so any value at all marks the item as pay-per-view.
                                    SearchDataList.Add(new SearchDataObject
                                    {
                                        ImageUrl = obj["poster_url"].ToString(),
                                        Title = obj["name"].ToString(),
                                        Permalink = obj["permalink"].ToString(),
                                        Category = categoryName,
                                        CategoryID = obj["content_category_value"].ToString(),
                                        ContentFormID = obj["content_form_id"].ToString(),
                                        Genre = categoryGenre,
                                        IsPpv = obj["ppv"].ToString() != "" ? true : false,
                                        MuviID = obj["movie_id"].ToString(),
                                        GATrackingID = ""
                                    });
                                }
                            }
                            // Setting the same collection again is harmless; later searches update
                            // it in place through Clear and Add.
                            SearchResultView.ItemsSource = SearchDataList;
                        }
                        else
                        {
                            await this.DisplayAlert("", "We couldn't find anything for " + search_parameter, "Ok");
                        }

                        BindingContext = this;
                    }

                }
                catch (Exception ex)
                { }
                finally
                {
                    IsBusy.IsRunning = false;
                    IsBusy.IsVisible = false;
                    SearchResultView.IsVisible = true;
                }
            });
        }

        /// <summary>
        /// Fetches the subscription price list and, on a success status, shows a zoom-animated
        /// popup with a Buy Now button. Callers cannot await it because it is async void, and a
        /// non-success status shows nothing.
        /// </summary>
        public static async void openPremPrompt(string email, string name, string subsName, string muviID, string muviName)
        {
            HttpResponseMessage subs = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/get/subscription-details"));
            if (subs.IsSuccessStatusCode)
            {
                dynamic subsResults = JsonConvert.DeserializeObject(await subs.Content.ReadAsStringAsync());

                var price = "";

                // Expects the response to be a JSON array. The price comes from the last item
                // named Alacarte and stays empty if there is none, so the button would read just
                // "BUY NOW! PHP ".
                foreach (var Item in subsResults)
                {
                    if (Item["name"].ToString() == "Alacarte") { price = Item["price"].ToString(); }
                }

                var p = new Syncfusion.XForms.PopupLayout.SfPopupLayout();      

                //Template
                var popupTemplate = new DataTemplate(() =>
                {
                    var frame = new Frame()
                    {
                        CornerRadius = 40,
                        BorderColor = Color.Yellow,
                        BackgroundColor = Color.FromHex("#03162D")
                    };

                    var stackLayer = new StackLayout()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        BackgroundColor = Color.FromHex("#03162D"),
                    };

                    Label popupContent = new Label()
                    {
                        TextColor = Color.White,
                        Text = "Premium Content",
                        FontAttributes = FontAttributes.None,
                        FontSize = 18,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                    };

                    // Platforms other than Android and iOS keep the default font.
                    switch (Xamarin.Forms.Device.RuntimePlatform)
                    {
                        case "Android":
                            popupContent.FontFamily = "CenturyGothic.ttf#Open Sans";
                            break;
                        case "iOS":
                            popupContent.FontFamily = "CenturyGothic";
                            break;
                    }

                    //Popup Payment Buttons
                    Xamarin.Forms.Grid popupPaymentButtons = new Xamarin.Forms.Grid();
                    popupPaymentButtons.ColumnSpacing = 10;
                    popupPaymentButtons.BackgroundColor = Color.FromHex("#102541");

                    //Popup Payment Buttons - Row Definition
                    popupPaymentButtons.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                    //Popup Payment Buttons - Column Definition
                    popupPaymentButtons.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                    //Popup Payment Buttons - Buy Now Button
                    Button btnBuyNow = new Button()
                    {
                        Text = "BUY NOW! PHP " + price,
                        Padding = new Thickness(0, 0, 0, 0),
                        FontSize = 12,
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.FromHex("#175BAD")
                    };

                    switch (Xamarin.Forms.Device.RuntimePlatform)
                    {
                        case "Android":
                            btnBuyNow.FontFamily = "CenturyGothic.ttf#Open Sans";
                            break;
                        case "iOS":
                            btnBuyNow.FontFamily = "CenturyGothic";
                            break;
                    }

                    //Buy Now Button - Event Handler
                    btnBuyNow.Clicked += async (sender, args) =>
                    {
                        // The payment address is built from the five arguments as path segments,
                        // in this order, with no encoding.
                        string URL = "https://www.payments.example/alacarte-payment/" + email + "/" + name + "/" + subsName + "/" + muviID + "/" + muviName;

                        // Closes the popup before pushing the payment page, so the popup does not
                        // stay on screen over it.
                        p.Dismiss();

                        // Pushes onto the application's main page, since this static method has no
                        // page of its own.
                        await Application.Current.MainPage.Navigation.PushAsync(new PaymentWebView(URL));
                    };

                   
                    //Popup Payment Buttons - Layout
                    popupPaymentButtons.Children.Add(btnBuyNow, 0, 0);
                    Grid.SetColumnSpan(btnBuyNow, 2);

                    stackLayer.Children.Add(popupContent);
                    stackLayer.Children.Add(popupPaymentButtons);

                    frame.Content = stackLayer;
                    return frame;
                });

                // The footer is kept but its accept button is made fully transparent, and the
                // close button is turned off. The Buy Now button is the only visible control on
                // the popup.
                p.PopupView.ShowHeader = false;
                p.PopupView.ShowFooter = true;
                p.PopupView.PopupStyle.BorderColor = Color.Transparent;
                p.PopupView.PopupStyle.FooterBackgroundColor = Color.Transparent;
                p.PopupView.PopupStyle.AcceptButtonBackgroundColor = Color.Transparent;
                p.PopupView.PopupStyle.AcceptButtonTextColor = Color.Transparent;
                p.PopupView.BackgroundColor = Color.Transparent;
                p.PopupView.PopupStyle.CornerRadius = 40;
                p.PopupView.AnimationMode = Syncfusion.XForms.PopupLayout.AnimationMode.Zoom;
                p.PopupView.ShowCloseButton = false;
                p.PopupView.ContentTemplate = popupTemplate;

                p.Show();
            }
        }

        /// <summary>
        /// Returns true exactly when the check endpoint answers with a success status; the response
        /// body is never read. Network errors are not caught, so they reach the caller.
        /// </summary>
        private async Task<bool> checkIfContentIsBought(string email, string muviID)
        {
            HttpResponseMessage paymentCheck = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/check/alacarte?email=" + email + "&muviID=" + muviID));

            if (paymentCheck.IsSuccessStatusCode) { return true; } else { return false; }
        }

        /// <summary>
        /// Handler for a tapped search result. It records the tracking id, then routes on the
        /// category value. "34049" goes to live, "34048" to on-demand or pay-per-view, and "35371"
        /// to trailers; any other value does nothing.
        /// </summary>
        private async void ChosenSearch_Live(object sender, EventArgs e)
        {
            // The CommandParameter must be a SearchDataObject. Title is reused as the channel,
            // partner or video name, depending on the branch below.
            var gesture = ((Grid)sender).GestureRecognizers[0] as TapGestureRecognizer;
            var ImageUrl = ((SearchDataObject)gesture.CommandParameter).ImageUrl;
            var LiveChannelName = ((SearchDataObject)gesture.CommandParameter).Title;
            var Permalink = ((SearchDataObject)gesture.CommandParameter).Permalink;
            var ContentCategoryValue = ((SearchDataObject)gesture.CommandParameter).CategoryID;
            var ContentFormID = ((SearchDataObject)gesture.CommandParameter).ContentFormID;
            var Genre = ((SearchDataObject)gesture.CommandParameter).Genre;
            var IsPpv = ((SearchDataObject)gesture.CommandParameter).IsPpv;
            var MuviID = ((SearchDataObject)gesture.CommandParameter).MuviID;
            var GATrackingID = ((SearchDataObject)gesture.CommandParameter).GATrackingID;

            // Application properties hold one value per key and Add throws on an existing key, so
            // the old value is removed first.
            if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
            {
                Application.Current.Properties.Remove("VODGATrackingID");
            }

            Application.Current.Properties.Add("VODGATrackingID", GATrackingID);

            // Read once and reused by every branch below.
            var userIsLoggedIn = authServices.CheckIfUserLoggedIn();

            switch(ContentCategoryValue)
            {
                case "34049":

                    liveChosenContent = new LiveTvContentPage.LiveNowObjectFromSearch
                    {
                        ImageUrl = ImageUrl,
                        LiveChannelName = LiveChannelName,
                        Permalink = Permalink,
                    };

                    // A guest is sent to Login. Before that, the chosen channel is saved as JSON
                    // under live_object_fromsearch, and from_search is set to true.
                    if ((userIsLoggedIn == true))
                    {
                        await Navigation.PushAsync(new LiveTvContentPage(liveChosenContent));
                    }
                    else
                    {
                        if (Xamarin.Essentials.Preferences.ContainsKey("live_object_fromsearch"))
                        {
                            Xamarin.Essentials.Preferences.Remove("live_object_fromsearch");
                            Xamarin.Essentials.Preferences.Set("live_object_fromsearch", JsonConvert.SerializeObject(liveChosenContent));
                        }
                        else
                        {
                            Xamarin.Essentials.Preferences.Set("live_object_fromsearch", JsonConvert.SerializeObject(liveChosenContent));
                        }
                            
                        Xamarin.Essentials.Preferences.Set("from_search", true);
                        await Navigation.PushAsync(new Account.Login());
                    }

                    break;

                case "34048":

                    // Any form id other than "10860" opens the on-demand content page directly,
                    // with no login or purchase check. Only form "10860" goes on to the
                    // pay-per-view checks.
                    if (ContentFormID != "10860")
                    {
                        await Navigation.PushAsync(new VideoOnDemandContentPage(new VideoOnDemandContentPage.VideoOnDemandObjectFromSearch { ImageUrl = ImageUrl, ContentPartnerName = LiveChannelName, Permalink = Permalink }));
                    }
                    else if (IsPpv && !userIsLoggedIn)
                    {
                        await Navigation.PushAsync(new Account.Login());
                    }
                    else if (IsPpv)
                    {
                        // Reads the stored user JSON. The code expects IsSubscribed, Email and
                        // Name fields in it.
                        var dataResult = Xamarin.Essentials.Preferences.Get("UserData", "Empty");
                        dynamic json = JsonConvert.DeserializeObject(dataResult);

                        // Compared as text, so only "0" counts as not subscribed. An unsubscribed
                        // user can still play the item if the purchase check succeeds.
                        if (((string)json["IsSubscribed"]).Equals("0"))
                        {
                            if ((await checkIfContentIsBought((string)json["Email"], MuviID)) == true)
                            {
                                vodChosenVideo = new VODVideoPage.SelectedVideoObjectFromSearch
                                {
                                    ImageUrl = ImageUrl,
                                    VideoTitle = LiveChannelName,
                                    Permalink = Permalink,
                                    Genre = Genre
                                };

                                // Replaces the stored video title, using the same remove-then-add
                                // step as the tracking id.
                                if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                {
                                    Application.Current.Properties.Remove("VODGAVideoTitle");
                                }

                                Application.Current.Properties.Add("VODGAVideoTitle", LiveChannelName);

                                if ((userIsLoggedIn == true))
                                {
                                    await Navigation.PushAsync(new VODVideoPage(vodChosenVideo));
                                }
                                else
                                {
                                    var strVOD = JsonConvert.SerializeObject(vodChosenVideo);

                                    if (Xamarin.Essentials.Preferences.ContainsKey("vod_object_fromsearch"))
                                    {
                                        Xamarin.Essentials.Preferences.Remove("vod_object_fromsearch");
                                        Xamarin.Essentials.Preferences.Set("vod_object_fromsearch", strVOD);
                                    }
                                    else
                                    {
                                        Xamarin.Essentials.Preferences.Set("vod_object_fromsearch", strVOD);
                                    }

                                    await Navigation.PushAsync(new Account.Login());
                                }
                            }
                            else
                            {
                                // The call is not awaited, so this handler finishes before the
                                // price request returns and the popup appears.
                                openPremPrompt((string)json["Email"], (string)json["Name"], "Alacarte", MuviID, LiveChannelName);
                            }
                        }
                        else// subscribed
                        {
                            // Subscribed users skip the purchase check and get the same
                            // play-or-login handling as free items.
                            vodChosenVideo = new VODVideoPage.SelectedVideoObjectFromSearch
                            {
                                ImageUrl = ImageUrl,
                                VideoTitle = LiveChannelName,
                                Permalink = Permalink,
                                Genre = Genre
                            };

                            if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                            {
                                Application.Current.Properties.Remove("VODGAVideoTitle");
                            }

                            Application.Current.Properties.Add("VODGAVideoTitle", LiveChannelName);

                            if ((userIsLoggedIn == true))
                            {
                                await Navigation.PushAsync(new VODVideoPage(vodChosenVideo));
                            }
                            else
                            {
                                var strVOD = JsonConvert.SerializeObject(vodChosenVideo);

                                if (Xamarin.Essentials.Preferences.ContainsKey("vod_object_fromsearch"))
                                {
                                    Xamarin.Essentials.Preferences.Remove("vod_object_fromsearch");
                                    Xamarin.Essentials.Preferences.Set("vod_object_fromsearch", strVOD);
                                }
                                else
                                {
                                    Xamarin.Essentials.Preferences.Set("vod_object_fromsearch", strVOD);
                                }

                                Xamarin.Essentials.Preferences.Set("from_search", true);

                                await Navigation.PushAsync(new Account.Login());
                            }
                        }
                    }
                    else
                    {
                        // Non-pay-per-view items of form "10860" play when logged in. Otherwise
                        // the video is saved under vod_object_fromsearch with from_search set, and
                        // the user is sent to Login.
                        vodChosenVideo = new VODVideoPage.SelectedVideoObjectFromSearch
                        {
                            ImageUrl = ImageUrl,
                            VideoTitle = LiveChannelName,
                            Permalink = Permalink,
                            Genre = Genre
                        };

                        if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                        {
                            Application.Current.Properties.Remove("VODGAVideoTitle");
                        }

                        Application.Current.Properties.Add("VODGAVideoTitle", LiveChannelName);

                        if ((userIsLoggedIn == true))
                        {
                            await Navigation.PushAsync(new VODVideoPage(vodChosenVideo));
                        }
                        else
                        {
                            var strVOD = JsonConvert.SerializeObject(vodChosenVideo);

                            if (Xamarin.Essentials.Preferences.ContainsKey("vod_object_fromsearch"))
                            {
                                Xamarin.Essentials.Preferences.Remove("vod_object_fromsearch");
                                Xamarin.Essentials.Preferences.Set("vod_object_fromsearch", strVOD);
                            }
                            else
                            {
                                Xamarin.Essentials.Preferences.Set("vod_object_fromsearch", strVOD);
                            }

                            Xamarin.Essentials.Preferences.Set("from_search", true);

                            await Navigation.PushAsync(new Account.Login());
                        }
                    }

                    break;

                case "35371":

                    // Trailers open with no login or subscription check.
                    trailerChosenContent = new TrailersContentPage.TrailersObjectFromSearch
                    {
                        ImageUrl = ImageUrl,
                        TrailerName = LiveChannelName,
                        Permalink = Permalink
                    };

                    await Navigation.PushAsync(new TrailersContentPage(trailerChosenContent));

                    break;
            }
        }

        /// <summary>
        /// A plain set of string fields that mirrors the channel fields used on this page, with the
        /// status colour kept as a hex string.
        /// </summary>
        public class LiveNowObject
        {
            public string ImageUrl { get; set; }
            public string VideoUrl { get; set; }
            public string LiveChannelName { get; set; }
            public string Permalink { get; set; }
            public string Description { get; set; }
            public string ChannelStatus { get; set; }
            public string ColorStatus { get; set; }
        }

        /// <summary>
        /// One search hit, built by SearchData and read back by ChosenSearch_Live through the tap's
        /// CommandParameter. The ids are kept as strings and compared as strings against literal
        /// values. IsPpv is set from whether the ppv field was non-empty.
        /// </summary>
        public class SearchDataObject
        {
            public string ImageUrl { get; set; }
            public string Title { get; set; }
            public string Permalink { get; set; }
            public string Category { get; set; }
            public string CategoryID { get; set; }
            public string ContentFormID { get; set; }
            public string Genre { get; set; }
            public bool IsPpv { get; set; }
            public string MuviID { get; set; }
            public string GATrackingID { get; set; }
        }
    }
}
