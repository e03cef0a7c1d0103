/*
 * Runs a search screen. Typed text is sent to the backend search endpoint, and each returned item
 * becomes a SearchDataObject whose category name is looked up in a cached category list. Tapping a
 * result routes by its category ID (and sometimes its content form ID) to a live, on-demand, video
 * or trailer page. Cached live-channel JSON is loaded into liveChannels by PopulateSearchList, and
 * ChosenSearch_Tapped reorders that list and hands it to LiveTvContentPage. Both tap handlers
 * require a logged-in user and otherwise open the Login page modally, and UI-touching work is
 * queued onto the main thread.
 */
using MileTro.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion;
using Syncfusion.SfRating.XForms;
using MileTro.Models;
using Xamarin.Essentials;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchView : ContentView, FormsControls.Base.IAnimationPage
    {
        AuthServices authServices;
        public ViewLiveTv.LiveNowObject chosenContent { get; set; }
        /// <summary>
        /// Filled by PopulateSearchList and read by ChosenSearch_Tapped, which replaces the field
        /// with a new reordered collection rather than editing it in place.
        /// </summary>
        private ObservableCollection<ViewLiveTv.LiveNowObject> liveChannels;
        /// <summary>
        /// The same instance is cleared and refilled on each successful search and handed to
        /// SearchResultView as its ItemsSource.
        /// </summary>
        private ObservableCollection<SearchDataObject> SearchDataList;

        public SearchView()
        {
            authServices = new AuthServices();
            liveChannels = new ObservableCollection<ViewLiveTv.LiveNowObject>();
            SearchDataList = new ObservableCollection<SearchDataObject>();

            // The slide-from-bottom animation is exposed through IAnimationPage; the get-only
            // property can only be assigned here in the constructor.
            PageAnimation = new FormsControls.Base.SlidePageAnimation
            {
                Duration = FormsControls.Base.AnimationDuration.Medium,
                Subtype = FormsControls.Base.AnimationSubtype.FromBottom
            };
            InitializeComponent();
            // The search field gets a dark background on iOS only; other platforms keep the XAML
            // colour.
            if (Device.RuntimePlatform == Device.iOS) { SearchParameter.BackgroundColor = Color.FromHex("#102541"); }
        }

        public FormsControls.Base.IPageAnimation PageAnimation { get; }

        /// <summary>
        /// Both animation callbacks exist only to satisfy IAnimationPage and do nothing.
        /// </summary>
        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        private async void ChosenSearch_Tapped(object sender, EventArgs e)
        {
            if (authServices.CheckIfUserLoggedIn())
            {
                await authServices.CheckIfUserSubscribed();

                // The tapped Grid must carry a TapGestureRecognizer as its first recognizer, with
                // the channel in CommandParameter; otherwise the cast throws.
                var recognizer = (TapGestureRecognizer)((Grid)sender).GestureRecognizers[0];
                string imageToLoad = ((ViewLiveTv.LiveNowObject)recognizer.CommandParameter).ImageUrl;
                string videoToLoad = ((ViewLiveTv.LiveNowObject)recognizer.CommandParameter).VideoUrl;
                string titleToLoad = ((ViewLiveTv.LiveNowObject)recognizer.CommandParameter).LiveChannelName;
                string linkToLoad = ((ViewLiveTv.LiveNowObject)recognizer.CommandParameter).Permalink;
                string descToLoad = ((ViewLiveTv.LiveNowObject)recognizer.CommandParameter).Description;
                // This local hides the chosenContent property, which stays unchanged. The copy is
                // marked "WATCHING NOW" in red to set it apart from the grey "LIVE CHANNEL"
                // entries.
                ViewLiveTv.LiveNowObject chosenContent = new ViewLiveTv.LiveNowObject
                {
                    ImageUrl = imageToLoad,
                    VideoUrl = videoToLoad,
                    LiveChannelName = titleToLoad,
                    Permalink = linkToLoad,
                    Description = descToLoad,
                    ChannelStatus = "WATCHING NOW",
                    ColorStatus = "#ff4040",
                    OutlineColor = Color.FromHex("#ff4040")
                };
                // Single throws if no channel or more than one channel has this name, so the
                // tapped channel must appear exactly once in liveChannels.
                liveChannels.Remove(liveChannels.Where(i => i.LiveChannelName == chosenContent.LiveChannelName).Single());
                liveChannels.Shuffle();
                liveChannels.Add(chosenContent);
                // Appending and then reversing puts the chosen channel first. For example, [B, C]
                // plus A gives [B, C, A], which reverses to [A, C, B].
                liveChannels = new ObservableCollection<ViewLiveTv.LiveNowObject>(liveChannels.Reverse());
                LiveTvContentPage NewContentPage = new LiveTvContentPage(chosenContent, liveChannels);
                await Navigation.PushAsync(NewContentPage);
                var Count = Navigation.ModalStack;
            }
            else
            {
                // Without a login, no content page is opened.
                await Navigation.PushModalAsync(new MileTro.Views.Account.Login());
            }
        }

        public void BackCommand(object sender, System.EventArgs args)
        {
            // The pop is not awaited, so the handler returns before the animation ends.
            Navigation.PopAsync(true);
        }

        public async Task PopulateSearchList()
        {
            // BeginInvokeOnMainThread only queues the work. The returned Task completes before
            // liveChannels is filled, so awaiting this method does not guarantee the list is
            // ready.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // With no cached banner JSON, liveChannels is left as it was. Entries are
                    // appended without clearing, so each call adds every channel again.
                    if (Application.Current.Properties.ContainsKey("liveTvBannerCache"))
                    {
                        try
                        {
                            // The cache holds a JSON string with a ContentItems array. An item
                            // missing allposters.thumb, feed_url, name, permalink or story throws
                            // inside the loop; the empty catch ends the loop, and channels already
                            // added are kept.
                            var getLiveData = (JToken)(JContainer)JsonConvert.DeserializeObject((string)Application.Current.Properties["liveTvBannerCache"]);
                            foreach (var i in getLiveData["ContentItems"])
                            {
                                liveChannels.Add(new ViewLiveTv.LiveNowObject
                                {
                                    ImageUrl = i["allposters"]["thumb"].ToString(),
                                    VideoUrl = i["feed_url"].ToString(),
                                    LiveChannelName = i["name"].ToString(),
                                    Permalink = i["permalink"].ToString(),
                                    Description = i["story"].ToString(),
                                    ChannelStatus = "LIVE CHANNEL",
                                    ColorStatus = "#b4b4b4"
                                });

                                // Change binding context
                                BindingContext = this;
                            }

                        }
                        catch (Exception) { }
                    }
                }
                catch (Exception) { }
            });

        }

        private async void SearchData(object sender, EventArgs e)
        {

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // The spinner is shown and the results are hidden while the request runs; the
                    // finally block reverses both on every path.
                    IsBusy.IsVisible = true;
                    IsBusy.IsRunning = true;
                    SearchResultView.IsVisible = false;


                    // A null search text becomes an empty parameter, and the text is URL-escaped,
                    // so "star wars" is sent as "star%20wars".
                    HttpResponseMessage searchResult = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/search-data?parameter=" + Uri.EscapeDataString(SearchParameter.Text ?? string.Empty)));
                    // A non-success status changes nothing and shows no alert, and the previous
                    // results are shown again by the finally block.
                    if (searchResult.IsSuccessStatusCode)
                    {
                        string jsonSearch = await searchResult.Content.ReadAsStringAsync();
                        var objDataFront = JObject.Parse(jsonSearch);
                        var searchReady = (JToken)(JContainer)JsonConvert.DeserializeObject(jsonSearch);
                        // item_count is compared as text. A count of "0" skips clearing, so the
                        // results of the last search stay on screen.
                        if (searchReady["Reponse"]["item_count"].ToString() != "0")
                        {
                            SearchDataList.Clear();
                            foreach (var i in searchReady["Reponse"]["search"])
                            {
                                // The category cache is parsed again for every result. If the
                                // categoryListCache key is missing, the lookup throws, and the
                                // catch clears the list and shows the alert.
                                var getCategory = (JToken)(JContainer)JsonConvert.DeserializeObject((string)Application.Current.Properties["categoryListCache"]);
                                string getContentType = string.Empty;
                                string getGenre = string.Empty;

                                // This is a linear scan. When several categories share an id, the
                                // last match wins; with no match, Category stays empty.
                                foreach (var getCategoryName in getCategory["Reponse"]["category_list"])
                                {
                                    if (i["content_category_value"].ToString() == getCategoryName["category_id"].ToString())
                                    {
                                        getContentType = getCategoryName["category_name"].ToString();

                                    }
                                }

                                // Only the first genre is kept, and an empty genres array leaves
                                // Genre as an empty string.
                                if (i["genres"].HasValues)
                                {
                                    getGenre = i["genres"][0].ToString();
                                }
                                
                                SearchDataList.Add
                                    (new SearchDataObject
                                    {
                                        ImageUrl = i["poster_url"].ToString(),
                                        Title = i["name"].ToString(),
                                        Permalink = i["permalink"].ToString(),
                                        Category = getContentType,
                                        CategoryID = i["content_category_value"].ToString(),
                                        ContentFormID = i["content_form_id"].ToString(),
                                        Genre = getGenre
                                    });

                            }
                            // The same collection instance is reassigned each time, so the list
                            // view reads its latest contents.
                            SearchResultView.ItemsSource = SearchDataList;
                        }
                        BindingContext = this;
                    }
                }
                catch (Exception)
                {
                    // Any parse or network exception discards partial results, and the finally
                    // block still restores the spinner and list visibility.
                    SearchDataList.Clear();
                    await Application.Current.MainPage.DisplayAlert("Search", "Search could not be completed. Please try again.", "OK");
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
        /// The user's login status is checked, then the tapped result is routed by its CategoryID.
        /// An ID that matches no case does nothing after the subscription check.
        /// </summary>
        private async void ChosenSearch_Live(object sender, EventArgs e)
        {
            if (authServices.CheckIfUserLoggedIn())
            {
                await authServices.CheckIfUserSubscribed();

                // The same layout rule as in ChosenSearch_Tapped applies: the first recognizer
                // must be a TapGestureRecognizer whose CommandParameter is a SearchDataObject.
                var recognizer = (TapGestureRecognizer)((Grid)sender).GestureRecognizers[0];
                string imageToLoad = ((SearchDataObject)recognizer.CommandParameter).ImageUrl;
                string titleToLoad = ((SearchDataObject)recognizer.CommandParameter).Title;
                string linkToLoad = ((SearchDataObject)recognizer.CommandParameter).Permalink;
                string getContentTypeID = ((SearchDataObject)recognizer.CommandParameter).CategoryID;
                string contentFormId = ((SearchDataObject)recognizer.CommandParameter).ContentFormID;
                string getGenre = ((SearchDataObject)recognizer.CommandParameter).Genre;

                switch (getContentTypeID)
                {
                    case ("34049"):
                        LiveTvContentPage.LiveNowObjectFromSearch chosenLiveContent = new LiveTvContentPage.LiveNowObjectFromSearch
                        {
                            ImageUrl = imageToLoad,
                            LiveChannelName = titleToLoad,
                            Permalink = linkToLoad
                        };
                        LiveTvContentPage NewContentPage = new LiveTvContentPage(chosenLiveContent);
                        // Popping to root first places the new page directly above the root of
                        // MainPage's navigation stack.
                        await Application.Current.MainPage.Navigation.PopToRootAsync();
                        await Application.Current.MainPage.Navigation.PushAsync(NewContentPage);

                        break;
                    case ("34048"):
                        // For category 34048, ContentFormID 10860 opens a single-video page
                        // modally; any other form opens VideoOnDemandContentPage.
                        if (contentFormId != "10860")
                        {
                            VideoOnDemandContentPage.VideoOnDemandObjectFromSearch chosenVODontent = new VideoOnDemandContentPage.VideoOnDemandObjectFromSearch
                            {
                                ImageUrl = imageToLoad,
                                ContentPartnerName = titleToLoad,
                                Permalink = linkToLoad
                            };
                            VideoOnDemandContentPage VODContentPage = new VideoOnDemandContentPage(chosenVODontent);
                            await Application.Current.MainPage.Navigation.PopToRootAsync();
                            await Application.Current.MainPage.Navigation.PushAsync(VODContentPage);
                            // Clearing the local has no effect on the page, which is still held by
                            // the navigation stack.
                            VODContentPage = null;
                        }
                        else
                        {
                            VODVideoPage.SelectedVideoObjectFromSearch chosenVideoDetail = new VODVideoPage.SelectedVideoObjectFromSearch
                            {
                                ImageUrl = imageToLoad,
                                VideoTitle = titleToLoad,
                                Permalink = linkToLoad,
                                Genre = getGenre
                            };

                            VODVideoPage videoPage = new VODVideoPage(chosenVideoDetail);

                            // The modal page is shown first, and the navigation stack beneath it
                            // is then reset to its root.
                            await Application.Current.MainPage.Navigation.PushModalAsync(videoPage);
                            await Application.Current.MainPage.Navigation.PopToRootAsync();
                        }

                        break;
                    case ("35371"):
                        TrailersContentPage.TrailersObjectFromSearch chosenMovieContent = new TrailersContentPage.TrailersObjectFromSearch
                        {
                            ImageUrl = imageToLoad,
                            TrailerName = titleToLoad,
                            Permalink = linkToLoad
                        };
                        TrailersContentPage TrailerContentPage = new TrailersContentPage(chosenMovieContent);
                        // Unlike the other branches, this one pops the top modal page instead of
                        // resetting to root before pushing.
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                        await Application.Current.MainPage.Navigation.PushAsync(TrailerContentPage);

                        break;
                }
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new MileTro.Views.Account.Login());
            }
        }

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
        /// Holds one search result row. CategoryID and ContentFormID decide routing in
        /// ChosenSearch_Live, while Category holds the display name resolved from the category
        /// cache.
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
        }


    }
}
