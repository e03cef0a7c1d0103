/*
 * Tablet search results page: the constructor starts a single search request, turns each hit into
 * a SearchDataObject, and binds the list to SearchResultView. Each hit's category name is looked
 * up in a category list cached as JSON in Application.Current.Properties under
 * "categoryListCache". Tapping a result routes on its CategoryID. The tap handler opens tablet
 * player or list pages, sometimes after fetching content details first. ChosenSearch_Live checks
 * login and subscription before it routes. Both handlers and the search share the IsBusy indicator
 * and write tracking values into application properties.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FormsControls.Base;
using Plugin.Connectivity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using MileTro.Services;
using MileTro.Views.TabletView;
using System.Collections.ObjectModel;
using Syncfusion.DataSource;
using static MileTro.Views.MainPage;
using static MileTro.Views.TabletView.TrailersTabletView;
using Syncfusion.XForms.PopupLayout;

namespace MileTro.Views.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Search : ContentPage, IAnimationPage
    {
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
        /// Collection of ViewLiveTv.LiveNowObject items; nothing in this page adds to it or reads
        /// from it.
        /// </summary>
        ObservableCollection<ViewLiveTv.LiveNowObject> liveChannels = new ObservableCollection<ViewLiveTv.LiveNowObject>();

        /// <summary>
        /// One row in the search results. All fields are strings copied from the search response,
        /// apart from Category and Genre, which SearchData derives.
        /// </summary>
        public class SearchDataObject
        {
            public string ImageUrl { get; set; }
            public string Title { get; set; }
            public string Permalink { get; set; }
            public string Category { get; set; }
            /// <summary>
            /// Raw "content_category_value" from the response. Both tap handlers switch on this
            /// string to choose the destination page.
            /// </summary>
            public string CategoryID { get; set; }
            /// <summary>
            /// Compared with "10860" in the 34048 branches to pick between a list page and a direct
            /// video page.
            /// </summary>
            public string ContentFormID { get; set; }

            /// <summary>
            /// The first entry of the item's "genres" array, or "" when that array is empty. In the
            /// 10860 tap path it is used as a permalink for a second details request.
            /// </summary>
            public string Genre { get; set; }   
        }

        /// <summary>
        /// Filled by SearchData and used as SearchResultView's ItemsSource; the tap handlers
        /// receive its elements as ItemData.
        /// </summary>
        ObservableCollection<SearchDataObject> SearchDataList = new ObservableCollection<SearchDataObject>();

        /// <summary>
        /// Read by the page-transition library; set once in the constructor to a short slide in
        /// from the right.
        /// </summary>
        public IPageAnimation PageAnimation { get; }
        public void OnAnimationStarted(bool isPopAnimation)
        {

        }

        public void OnAnimationFinished(bool isPopAnimation)
        {

        }

        /// <summary>
        /// Public settable property; nothing in this page reads or writes it.
        /// </summary>
        public ViewLiveTv.LiveNowObject chosenContent { get; set; }

        #region "Initialization"
        /// <summary>
        /// The page is usable as soon as the constructor returns. The search is async void and
        /// queued on the main thread, so results arrive later and the constructor never sees
        /// request errors.
        /// </summary>
        public Search(string searchValue)
        {
            PageAnimation = new SlidePageAnimation { Duration = AnimationDuration.Short, Subtype = AnimationSubtype.FromRight };
            InitializeComponent();

            // Runs after InitializeComponent because SearchData touches IsBusy and
            // SearchResultView, which the XAML creates.
            SearchData(searchValue);
        }

        public void BackCommand(object sender, EventArgs args)
        {
            Navigation.PopAsync(true);
        }

        async void SearchData(string searchValue)
        {
            // All work, including the awaited HTTP call, runs inside a main-thread delegate, so
            // every view update in it happens on the UI thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy.IsVisible = true;
                    IsBusy.IsRunning = true;
                    // The list stays hidden while loading. The finally block shows it again
                    // whatever the outcome, so after a failed or empty search the list appears
                    // empty.
                    SearchResultView.IsVisible = false;

                    // A null searchValue becomes an empty parameter. Escaping keeps spaces, '&' or
                    // '?' in the query from splitting the URL; for example "a&b" is sent as
                    // "a%26b".
                    string getLiveChannelCategoryURL = App.apiLink + "/content/search-data?parameter=" + Uri.EscapeDataString(searchValue ?? "");

                    HttpResponseMessage response = await App.hTTPClient.GetAsync(getLiveChannelCategoryURL);
                    // A non-success status skips parsing and shows no alert; the finally block
                    // then just hides the spinner and shows the empty list.
                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        var json = JObject.Parse(content);
                        dynamic dynObj = JsonConvert.DeserializeObject(content);

                        // item_count is compared as text, so only the exact string "0" counts as
                        // no results. A missing "Reponse" or "item_count" key throws and ends in
                        // the generic error alert.
                        if (dynObj["Reponse"]["item_count"].ToString() != "0")
                        {
                            SearchDataList.Clear();
                            foreach (var item in dynObj["Reponse"]["search"])
                            {
                                // If "categoryListCache" is not present in Properties, the indexer
                                // throws and the whole search falls into the catch, so that cache
                                // must be filled before this page is opened.
                                dynamic categories = JsonConvert.DeserializeObject(Application.Current.Properties["categoryListCache"].ToString());
                                string categoryName = "";
                                string categoryGenre = "";
                                // The loop has no break, so if several categories share the id,
                                // the last match wins. If none match, Category stays "".
                                foreach (var category in categories["Reponse"]["category_list"])
                                {
                                    if (item["content_category_value"].ToString() == category["category_id"].ToString())
                                    {
                                        categoryName = category["category_name"].ToString();
                                    }
                                }

                                // HasValues is false for an empty array, so hits without genres
                                // keep Genre as "".
                                if (item["genres"].HasValues)
                                {
                                    categoryGenre = item["genres"][0].ToString();
                                }


                                SearchDataList.Add(new SearchDataObject()
                                {
                                    ImageUrl = item["poster_url"].ToString(),
                                    Title = item["name"].ToString(),
                                    Permalink = item["permalink"].ToString(),
                                    Category = categoryName,
                                    CategoryID = item["content_category_value"].ToString(),
                                    ContentFormID = item["content_form_id"].ToString(),
                                    Genre = categoryGenre,
                                });

                            }
                            // Set only after every item is added; a malformed item throws partway
                            // through and leaves the list unassigned.
                            SearchResultView.ItemsSource = SearchDataList;
                        }
                        else
                        {
                            await DisplayAlert("", "We couldn't find anything for " + searchValue, "Ok");
                        }
                        // Set on both the results and no-results paths, but only for a successful
                        // HTTP response.
                        BindingContext = this;
                    }
                }
                catch (Exception e)
                {
                    await DisplayAlert("", "Something went wrong while searching. Please try again.", "Ok");
                }
                finally
                {
                    IsBusy.IsRunning = false;
                    IsBusy.IsVisible = false;
                    SearchResultView.IsVisible = true;
                }
            });

        }

        /// <summary>
        /// Alternative tap handler that reads its item from the first gesture recognizer's
        /// CommandParameter on the tapped Grid. It requires a login and then an active
        /// subscription, and otherwise opens Login or the subscription modal instead.
        /// </summary>
        async void ChosenSearch_Live(System.Object sender, System.EventArgs e)
        {
            AuthServices authManager = new AuthServices();
            if (authManager.CheckIfUserLoggedIn())
            {
                if (await authManager.CheckIfUserSubscribed())
                {
                    // Assumes the sender is a Grid whose first recognizer is a
                    // TapGestureRecognizer carrying a SearchDataObject; anything else throws an
                    // invalid cast here.
                    TapGestureRecognizer tapGestureRecognizer = (TapGestureRecognizer)((Grid)sender).GestureRecognizers[0];
                    string ImageUrl = ((SearchDataObject)tapGestureRecognizer.CommandParameter).ImageUrl;
                    string LiveChannelName = ((SearchDataObject)tapGestureRecognizer.CommandParameter).Title;
                    string _Permalink = ((SearchDataObject)tapGestureRecognizer.CommandParameter).Permalink;

                    string contentCategory = ((SearchDataObject)tapGestureRecognizer.CommandParameter).CategoryID;
                    string contentFormID = ((SearchDataObject)tapGestureRecognizer.CommandParameter).ContentFormID;
                    string genre = ((SearchDataObject)tapGestureRecognizer.CommandParameter).Genre;

                    // An id matching none of the three cases does nothing, so the tap is silently
                    // ignored.
                    switch (contentCategory)
                    {
                        case "34049":
                            LiveTvContentPage ObjectLiveNow = new LiveTvContentPage(new LiveTvContentPage.LiveNowObjectFromSearch { ImageUrl = ImageUrl, LiveChannelName = LiveChannelName, Permalink = _Permalink });
                            await Navigation.PushAsync(ObjectLiveNow);
                            break;
                        case "34048":
                            if (contentFormID != "10860")
                            {
                                VideoOnDemandContentPage SelectedVOD = new VideoOnDemandContentPage(new VideoOnDemandContentPage.VideoOnDemandObjectFromSearch { ImageUrl = ImageUrl, ContentPartnerName = LiveChannelName, Permalink = _Permalink });
                                await Navigation.PushAsync(SelectedVOD);
                                break;
                            }
                            else
                            {
                                // Form id 10860 opens the video page directly as a modal instead
                                // of pushing the content page.
                                VODVideoPage.SelectedVideoObjectFromSearch selectedVideo = new VODVideoPage.SelectedVideoObjectFromSearch();
                                selectedVideo.ImageUrl = ImageUrl;
                                selectedVideo.VideoTitle = LiveChannelName;
                                selectedVideo.Permalink = _Permalink;
                                selectedVideo.Genre = genre;

                                // Properties.Add throws on an existing key, so the old title is
                                // removed first; the net effect is an overwrite.
                                if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                {
                                    Application.Current.Properties.Remove("VODGAVideoTitle");
                                }
                                Application.Current.Properties.Add("VODGAVideoTitle", LiveChannelName);

                                VODVideoPage videoPage = new VODVideoPage(selectedVideo);
                                await Navigation.PushModalAsync(videoPage);
                            }
                            break;

                        case "35371":
                            TrailersContentPage SelectedTrailer = new TrailersContentPage(new TrailersContentPage.TrailersObjectFromSearch { ImageUrl = ImageUrl, TrailerName = LiveChannelName, Permalink = _Permalink });
                            await Navigation.PushAsync(SelectedTrailer);
                            break;
                    }
                }
                else
                {
                    // The false argument is passed straight to the Subscription page; its meaning
                    // is not visible here.
                    await Navigation.PushModalAsync(new Views.Subscription(false));
                }
            }
            else
            {

                await Navigation.PushAsync(new Views.Account.Login());
            }
        }




        /// <summary>
        /// Main tap handler. It shows the spinner and disables the list until navigation finishes,
        /// so a second tap cannot start another request or push while one is in progress. Any
        /// exception becomes a generic alert, and the finally block re-enables the list.
        /// </summary>
        async void SearchResultView_ItemTapped(System.Object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            IsBusy.IsVisible = true;
            IsBusy.IsRunning = true;
            SearchResultView.IsEnabled = false;

            try
            {
            string contentCategory = (e.ItemData as SearchDataObject).CategoryID;

            switch (contentCategory)
            {
                case "34049":
                    // Live items need no extra request; the permalink alone is handed to the
                    // tablet player.
                    PlayLiveTvTabletView liveNowView = new PlayLiveTvTabletView((e.ItemData as SearchDataObject).Permalink);
                    // Pushes on the application's MainPage navigation, not this page's own
                    // Navigation, so the new page lands on the root stack.
                    await Application.Current.MainPage.Navigation.PushAsync(liveNowView);
                    break;
                case "34048":
                    // The details request for the tapped permalink supplies the "ga" value stored
                    // for later pages; the permalink is appended without escaping.
                    string getLiveNowURL = App.apiLink + "/content/get-content-details?permalink=" + (e.ItemData as SearchDataObject).Permalink;

                    HttpResponseMessage response = await App.hTTPClient.GetAsync(getLiveNowURL);
                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        var json = JObject.Parse(content);
                        dynamic dynObj = JsonConvert.DeserializeObject(content);

                        // Any form id other than 10860 goes to the list page; 10860 goes straight
                        // to playback after a second lookup.
                        if ((e.ItemData as SearchDataObject).ContentFormID != "10860")
                        {
                            if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
                            {
                                Application.Current.Properties.Remove("VODGATrackingID");
                            }
                            // Remove-then-Add because Add throws on a duplicate key; the same "ga"
                            // string is also passed in GATrackingId.
                            Application.Current.Properties.Add("VODGATrackingID", dynObj["data"]["story"]["ga"].ToString());

                            await Application.Current.MainPage.Navigation.PushAsync(new Views.TabletView.VODListTabletView(new Views.TabletView.VODTabletView.VideoOnDemandObject
                            {
                                ImageUrl = (e.ItemData as SearchDataObject).ImageUrl,
                                ContentPartnerName = (e.ItemData as SearchDataObject).Title,
                                Permalink = (e.ItemData as SearchDataObject).Permalink,
                                GATrackingId = dynObj["data"]["story"]["ga"].ToString()
                            }));
                        }
                        else
                        {
                            // Genre holds a permalink here. Its details supply the parent
                            // permalink, thumbnail poster and name that PlayVODTabletView needs
                            // beside the item's own permalink.
                            var getGenreURL = App.apiLink + "/content/get-content-details?permalink=" + (e.ItemData as SearchDataObject).Genre;

                            HttpResponseMessage responseGenre = await App.hTTPClient.GetAsync(getGenreURL);
                            // If this second request fails, nothing is pushed and the handler just
                            // clears the busy state.
                            if (responseGenre.IsSuccessStatusCode)
                            {
                                var contentGenre = await responseGenre.Content.ReadAsStringAsync();
                                var jsonGenre = JObject.Parse(contentGenre);
                                dynamic dynObjGenre = JsonConvert.DeserializeObject(contentGenre);

                                await Application.Current.MainPage.Navigation.PushAsync(new Views.TabletView.PlayVODTabletView((e.ItemData as SearchDataObject).Permalink, dynObjGenre["data"]["permalink"].ToString(), dynObjGenre["data"]["allposters"]["thumb"].ToString(), dynObjGenre["data"]["name"].ToString()));
                            }
                        }

                    }

                    break;
                case "35371":
                    // Trailers need no request; the image, permalink and genre are copied straight
                    // from the tapped row.
                    TrailersObject trailersObj = new TrailersObject
                    {ImageUrl = (e.ItemData as SearchDataObject).ImageUrl, Permalink = (e.ItemData as SearchDataObject).Permalink, Genre = (e.ItemData as SearchDataObject).Genre
                    };

                    await Application.Current.MainPage.Navigation.PushAsync(new Views.TabletView.PlayTrailersTabletView(trailersObj), true);

                    break;
            }
            }
            catch (Exception)
            {
                // Covers failed casts, network errors and missing JSON keys in any branch alike.
                await DisplayAlert("", "Something went wrong. Please try again.", "Ok");
            }
            finally
            {
            IsBusy.IsVisible = false;
            IsBusy.IsRunning = false;
            SearchResultView.IsEnabled = true;
            }
        }
        #endregion
    }
}
