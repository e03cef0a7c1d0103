/*
 * xUnit tests for the trailer tabs, trailer pages and search on phone and tablet, driven through
 * AppHost and checked against the shared BeamApi.Server that AppHost.Api exposes. Helpers at the
 * end compose the common paths: PhoneSearch and TabletSearch start a home and run a query;
 * OpenTrailer and OpenTabletTrailer tap a trailer tile; EndTrailer moves the video to its end; and
 * LearnMoreAsGuest follows the end prompt to a login page. DRM session holders on the server carry
 * over between tests, so the helpers and Dispose call FreeSessions. Cache tests age
 * trailerListCache with StaleTrailerList and swap App.hTTPClient for a handler that fails one
 * detail request, putting the original client back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using FormsVideoLibrary;
using MileTro.Views;
using MileTro.Views.Account;
using MileTro.Views.TabletView;
using Newtonsoft.Json.Linq;
using Android.App;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MileTro.Tests
{
    /// <summary>
    /// Implements IDisposable so that xUnit calls Dispose after every test, freeing the sessions
    /// even when a test fails partway through.
    /// </summary>
    public class TrailerSearchTests : IDisposable
    {
        /// <summary>
        /// One server is shared by every test, so request counts below are compared against a
        /// snapshot rather than absolute numbers.
        /// </summary>
        static readonly BeamApi.Server Api = AppHost.Api;

        public void Dispose() => FreeSessions();

        [Fact]
        public void TrailerGridLoadsAndATapOpensTheTrailerPage()
        {
            var page = OpenTrailer("paid.viewer@mail.example", 0);
            // Only the suffix of the playing HLS address is checked, so the host part may vary.
            Assert.True(MainLoop.WaitUntil(() => PlayingUrl(page).EndsWith("/media/vod/harbor-sunrise-trailer/480.m3u8"), AppHost.Wait));
            Assert.Equal("Harbor Sunrise Trailer", MainLoop.Invoke(() => page.FindByName<Label>("ContentTitle").Text));
            // Opening a trailer must also leave a trailerListCache3 entry in
            // Application.Current.Properties.
            Assert.True(MainLoop.Invoke(() => Xamarin.Forms.Application.Current.Properties.ContainsKey("trailerListCache3")));
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void TheGridComesFromTheCacheOnTheNextLaunchAndAPullFetchesItAgain()
        {
            var list = TrailerGrid(AppHost.Start("phone"));
            ActivityThread.FinishAll();
            MainLoop.Drain();
            // The first launch fills the cache; this snapshot counts the trailer-list requests
            // made up to the point where every activity is closed.
            int fetched = ListRequests();

            ActivityThread.Launch(typeof(MileTro.Droid.MainActivity));
            Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage is HomeSFNavigationDrawer, AppHost.Wait));
            list = TrailerGrid(Platform.CurrentPage);
            // Right after the relaunch, the third tile's video must already be present and the
            // request count unchanged, which shows the grid was read from the cache.
            Assert.EndsWith("/media/vod/reef-garden-trailer/480.m3u8", MainLoop.Invoke(() => Items<ViewTrailers.TrailersObject>(list)[2].VideoUrl));
            Assert.Equal(fetched, ListRequests());

            // The SfPullToRefresh sits three logical parents above the list.
            var pull = MainLoop.Invoke(() => ((Element)list).Parent.Parent.Parent as SfPullToRefresh);
            MainLoop.Invoke(() => pull.Pull());
            // A pull must add exactly one trailer-list request and then stop refreshing; the grid
            // still holds three tiles afterwards.
            Assert.True(MainLoop.WaitUntil(() => ListRequests() == fetched + 1 && !MainLoop.Invoke(() => pull.IsRefreshing), AppHost.Wait));
            Assert.Equal(3, MainLoop.Invoke(() => Items<ViewTrailers.TrailersObject>(list).Count));
        }

        [Fact]
        public void ATapWhileTheAccountPlaysOnAnotherDeviceShowsTheDrmPromptInstead()
        {
            FreeSessions();
            var home = AppHost.Start("phone", "paid.viewer@mail.example");
            var list = TrailerGrid(home);
            // The session moves to another device only after the grid has loaded, so the conflict
            // is met by the tap itself.
            Api.SetSessionHolder("paid.viewer@mail.example", "another-device");
            MainLoop.Invoke(() => list.TapItem(Items<ViewTrailers.TrailersObject>(list)[0]));
            // The DRM prompt appears as an open popup, and the home stays the current page instead
            // of navigating.
            Assert.True(MainLoop.WaitUntil(() => SfPopupLayout.OpenPopups.Count > 0, AppHost.Wait));
            Assert.Same(home, Platform.CurrentPage);
        }

        [Fact]
        public void ARelatedTrailerPlaysInPlaceAndPlayingTrailersAreLogged()
        {
            var page = OpenTrailer("free.viewer@mail.example", 0);
            // The related tile switches the trailer in place: the same page instance gets a new
            // title and a new source.
            TapRelated(page, "reef-garden-trailer");
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => page.FindByName<Label>("ContentTitle").Text) == "Reef Garden Trailer", AppHost.Wait));
            Assert.EndsWith("/media/vod/reef-garden-trailer/480.m3u8", PlayingUrl(page));
            // Both the view log and the watch history must gain an entry whose Item1 is 2003 for
            // the related trailer.
            Assert.True(MainLoop.WaitUntil(() => Api.ViewLogs.Any(l => (string)l["Item1"] == "2003") && Api.WatchHistory.Any(h => (string)h["Item1"] == "2003"), AppHost.Wait));
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void GuestAtTheTrailersEndLearnsMoreAndIsSentToLoginWithTheRedirectSaved()
        {
            // A guest (null email) opens the first tile; LearnMoreAsGuest returns the Full Video
            // preference parsed as JSON.
            var saved = LearnMoreAsGuest<Login>(OpenTrailer(null, 0));
            Assert.Equal("cp-pilipinas-hd", (string)saved["PermalinkCP"]);
            Assert.Equal("harbor-sunrise", (string)saved["RedirectTitle"]);
            Assert.Equal("Harbor Sunrise Trailer", (string)saved["TrailerTitle"]);
            Assert.Empty(MainLoop.Errors);
        }

        [Theory]
        [InlineData("paid.viewer@mail.example", 1, "old-town-market")]  // PPV title, subscribed
        [InlineData("free.viewer@mail.example", 0, "harbor-sunrise")]   // free title
        public void LoggedInLearnMoreOpensTheFullVideo(string email, int index, string fullVideo)
        {
            var page = OpenTrailer(null, index);
            EndTrailer(page);
            Preferences.Set("UserData", AppHost.UserData(email));   // logged in while the prompt shows
            // btnOk is the end prompt's LEARN MORE button; with user data now present it must open
            // VODVideoPage and record the full video's title under VODGAVideoTitle.
            MainLoop.Invoke(() => page.FindByName<Button>("btnOk").SendClicked());
            AppHost.WaitFor(() => Platform.CurrentPage as VODVideoPage);
            Assert.Equal(fullVideo, MainLoop.Invoke(() => Xamarin.Forms.Application.Current.Properties["VODGAVideoTitle"]));
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void LearnMoreOnAPayPerViewTitleOffersItForSaleToAnUnsubscribedUser()
        {
            var page = OpenTrailer(null, 1);
            EndTrailer(page);
            // An unsubscribed user on the pay-per-view title at index 1 stays on the trailer page,
            // where btnPremium must become visible showing the price.
            Preferences.Set("UserData", AppHost.UserData("free.viewer@mail.example"));
            MainLoop.Invoke(() => page.FindByName<Button>("btnOk").SendClicked());
            var buy = MainLoop.Invoke(() => page.FindByName<Button>("btnPremium"));
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => buy.IsVisible && buy.Text == "BUY NOW! PHP 49"), AppHost.Wait));
            Assert.Same(page, Platform.CurrentPage);
        }

        [Fact]
        public void TabletTrailerTabOpensTheTabletPlayerWhichSwitchesTrailersInPlace()
        {
            var player = OpenTabletTrailer("paid.viewer@mail.example", 0);
            var related = MainLoop.Invoke(() => player.FindByName<SfListView>("TrailerList"));
            // The tablet player's related list must hold all three trailers before one of them is
            // tapped.
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => Items<PlayTrailersTabletView.TrailersObject>(related).Count) == 3, AppHost.Wait));
            // Tapping index 1 switches the player in place: its source and the
            // SelectedVideoProduction span change without navigating.
            MainLoop.Invoke(() => related.TapItem(Items<PlayTrailersTabletView.TrailersObject>(related)[1]));
            Assert.True(MainLoop.WaitUntil(() => PlayingUrl(player).EndsWith("/media/vod/old-town-market-trailer/480.m3u8"), AppHost.Wait));
            Assert.Equal("PILIPINAS HD", MainLoop.Invoke(() => player.FindByName<Span>("SelectedVideoProduction").Text));
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void TabletGuestAtTheTrailersEndIsSentToLoginWithTheRedirectSaved()
        {
            // On tablet the guest lands on LogInSignUp; index 2 is the third tile.
            var saved = LearnMoreAsGuest<MileTro.Views.Tablet.LogInSignUp>(OpenTabletTrailer(null, 2));
            Assert.Equal("cp-island-living", (string)saved["PermalinkCP"]);
            Assert.Equal("reef-garden", (string)saved["RedirectTitle"]);
        }

        // A tablet tab's pull, or a player opened from it on a stale list, fetches the trailers while the second
        // trailer's details fail; on the next launch the trailers come from the cache, each with its own video.
        [Theory]
        [InlineData(typeof(LiveTvTabletView), false)]
        [InlineData(typeof(TrailersTabletView), false)]
        [InlineData(typeof(LiveTvTabletView), true)]    // a channel opens the live player
        [InlineData(typeof(TrailersTabletView), true)]  // a trailer opens the trailer player
        public void TabletTrailersFromTheCacheKeepTheirOwnVideosAfterADetailRequestFailed(Type tab, bool player)
        {
            FreeSessions();
            var home = AppHost.Start("tablet", "paid.viewer@mail.example");
            // The true argument marks the user data as subscribed, the same flag that PhoneSearch
            // passes on; then the chosen tab's TrailerList must reach three items.
            Preferences.Set("UserData", AppHost.UserData("paid.viewer@mail.example", true));
            var view = AppHost.WaitFor(() => Find<ContentView>(home, v => v.GetType() == tab));
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => Items<object>(view.FindByName<SfListView>("TrailerList")).Count) == 3, AppHost.Wait));
            WithSecondTrailersDetailsFailing(() =>
            {
                if (player)
                {
                    // The cache is aged before the tap, so the player opened from it fetches the
                    // trailer list while the detail request is failing.
                    StaleTrailerList();
                    // The live tab's list is ChannelListView1, while the trailer tab's list is
                    // TrailerList.
                    var list = MainLoop.Invoke(() => view.FindByName<SfListView>(tab == typeof(LiveTvTabletView) ? "ChannelListView1" : "TrailerList"));
                    MainLoop.Invoke(() => list.TapItem(Items<object>(list)[0]));
                    var page = AppHost.WaitFor(() => Platform.CurrentPage as PlayLiveTvTabletView ?? (Page)(Platform.CurrentPage as PlayTrailersTabletView));
                    // With the second trailer's details failing, the player's related list must
                    // settle at two items.
                    Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => Items<object>(page.FindByName<SfListView>("TrailerList")).Count) == 2, AppHost.Wait));
                    // return leaves only the lambda; the client is restored and the relaunch below
                    // runs for both branches.
                    return;
                }
                var pull = MainLoop.Invoke(() => view.FindByName<SfPullToRefresh>("pullToRefresh"));
                MainLoop.Invoke(() => pull.Pull());
                Assert.True(MainLoop.WaitUntil(() => !MainLoop.Invoke(() => pull.IsRefreshing), AppHost.Wait));
            });
            // Once the normal client is back, a fresh launch reads the list that was cached while
            // the detail request failed.
            ActivityThread.FinishAll();
            MainLoop.Drain();
            ActivityThread.Launch(typeof(MileTro.Droid.MainActivity));
            var trailers = AppHost.WaitFor(() => Find<TrailersTabletView>(Platform.CurrentPage)?.FindByName<SfListView>("TrailerList"));
            // The second cached trailer must still carry its own URL; the ?? "" keeps EndsWith
            // from throwing while the list has fewer than two items.
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => Items<TrailersTabletView.TrailersObject>(trailers).Select(t => t.VideoUrl).ElementAtOrDefault(1) ?? "").EndsWith("/media/vod/old-town-market-trailer/480.m3u8"), AppHost.Wait));
            Assert.Empty(MainLoop.Errors);
        }

        // The trailer page from search fetches a stale list while the second trailer's details fail; opened again,
        // its related list comes from the cache with each trailer's own video.
        [Fact]
        public void TheTrailerPagesCachedListKeepsEachTrailersVideoAfterADetailRequestFailed()
        {
            // Searches first, then ages the cache, so the trailer page opened inside the failing
            // step fetches the list again.
            var search = PhoneSearch(null, "harbor sunrise trailer");
            StaleTrailerList();
            WithSecondTrailersDetailsFailing(() =>
            {
                TapResult(search, "harbor sunrise trailer");
                var first = AppHost.WaitFor(() => Platform.CurrentPage as TrailersContentPage);
                Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => Items<ViewTrailers.TrailersObject>(first.FindByName<SfListView>("TESTTEST")).Count) == 2, AppHost.Wait));
            });
            // Pops back to the search page without animation and opens the same result a second
            // time.
            MainLoop.Invoke(() => search.Navigation.PopAsync(false));
            TapResult(search, "harbor sunrise trailer");
            var page = AppHost.WaitFor(() => Platform.CurrentPage as TrailersContentPage);
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => Items<ViewTrailers.TrailersObject>(page.FindByName<SfListView>("TESTTEST")).Select(t => t.VideoUrl).ElementAtOrDefault(1) ?? "").EndsWith("/media/vod/old-town-market-trailer/480.m3u8"), AppHost.Wait));
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void AKeywordListsTheMatchesByCategory()
        {
            var search = PhoneSearch(null, "harbor");
            // Each result becomes "Category: Title", in the list's own order.
            var found = MainLoop.Invoke(() => Results(search).Select(r => r.Category + ": " + r.Title).ToList());
            // The order is part of the expectation: Live TV, then Video On Demand, then Trailers.
            Assert.Equal(new[] { "Live TV: Harbor Sports", "Video On Demand: Harbor Sunrise", "Trailers: Harbor Sunrise Trailer" }, found);
        }

        [Fact]
        public void NothingFoundShowsTheAppsAlert()
        {
            PhoneSearch(null, "zebra");
            Assert.True(MainLoop.WaitUntil(() => Platform.Alerts.Any(a => a.Message == "We couldn't find anything for zebra"), AppHost.Wait));
        }

        [Theory]
        [InlineData("harbor sports", "live_object_fromsearch")]
        [InlineData("harbor sunrise", "vod_object_fromsearch")]
        [InlineData("old town market", null)]   // pay-per-view: the purchase rule runs once logged in
        public void AGuestTappingALiveOrVideoResultIsSentToLogin(string title, string saved)
        {
            var search = PhoneSearch(null, title);
            TapResult(search, title);
            AppHost.WaitFor(() => Platform.CurrentPage as Login);
            // When a preference key is given, the value saved there must contain the title's
            // second word, ignoring case; for example, harbor sports must save text containing
            // sports.
            if (saved != null)
                Assert.Contains(title.Split(' ')[1], Preferences.Get(saved, ""), StringComparison.OrdinalIgnoreCase);
            Assert.Empty(MainLoop.Errors);
        }

        [Theory]
        [InlineData("paid.viewer@mail.example", true, "old town market")]
        [InlineData("free.viewer@mail.example", false, "harbor sunrise")]
        public void ALoggedInUserTappingAVideoResultWatchesIt(string email, bool subscribed, string title)
        {
            var search = PhoneSearch(email, title, subscribed);
            TapResult(search, title);
            AppHost.WaitFor(() => Platform.CurrentPage as VODVideoPage);
        }

        [Fact]
        public void AnUnsubscribedUserTappingAPayPerViewResultIsOfferedToBuyIt()
        {
            var search = PhoneSearch("free.viewer@mail.example", "old town market");
            TapResult(search, "old town market");
            // The purchase offer appears as an open popup, and the search page stays current.
            Assert.True(MainLoop.WaitUntil(() => SfPopupLayout.OpenPopups.Count > 0, AppHost.Wait));
            Assert.Same(search, Platform.CurrentPage);
        }

        [Fact]
        public void TappingALiveOrTrailerResultOpensItsPage()
        {
            // A subscribed paid viewer searches harbor, which matches both the live channel and
            // the trailer tapped below.
            var search = PhoneSearch("paid.viewer@mail.example", "harbor", true);
            TapResult(search, "harbor sports");
            AppHost.WaitFor(() => Platform.CurrentPage as LiveTvContentPage);
            MainLoop.Invoke(() => search.Navigation.PopAsync(false));
            TapResult(search, "harbor sunrise trailer");
            var trailer = AppHost.WaitFor(() => Platform.CurrentPage as TrailersContentPage);
            Assert.True(MainLoop.WaitUntil(() => PlayingUrl(trailer).EndsWith("/media/vod/harbor-sunrise-trailer/480.m3u8"), AppHost.Wait));
            // The ads view is hidden for this subscriber.
            Assert.False(MainLoop.Invoke(() => trailer.FindByName<View>("ads").IsVisible));   // a subscriber sees no ads
        }

        [Fact]
        public void AGuestsTrailerFromSearchLearnsMoreAndSwitchesToARelatedTrailer()
        {
            var search = PhoneSearch(null, "reef");
            TapResult(search, "reef garden trailer");
            var page = AppHost.WaitFor(() => Platform.CurrentPage as TrailersContentPage);
            Assert.True(MainLoop.WaitUntil(() => PlayingUrl(page).EndsWith("/media/vod/reef-garden-trailer/480.m3u8"), AppHost.Wait));
            // LearnMoreAsGuest ends the trailer, taps LEARN MORE and waits for Login, returning
            // the saved redirect details.
            var saved = LearnMoreAsGuest<Login>(page);
            Assert.Equal("cp-island-living", (string)saved["PermalinkCP"]);
            Assert.Equal("reef-garden", (string)saved["RedirectTitle"]);

            // Popping from the login page returns to the trailer page, whose related tile then
            // switches the trailer.
            MainLoop.Invoke(() => Platform.CurrentPage.Navigation.PopAsync(false));
            TapRelated(page, "harbor-sunrise-trailer");
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => page.FindByName<Label>("ContentTitle").Text) == "Harbor Sunrise Trailer", AppHost.Wait));
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void TabletSearchListsTheMatchesAndATrailerOpensTheTabletPlayer()
        {
            var search = TabletSearch("reef");
            Assert.Equal(new[] { "Video On Demand: Reef Garden", "Trailers: Reef Garden Trailer" },
                MainLoop.Invoke(() => TabletResults(search).Select(r => r.Category + ": " + r.Title)));
            // The second result, the trailer, must open the tablet trailer player.
            MainLoop.Invoke(() => search.FindByName<SfListView>("SearchResultView").TapItem(TabletResults(search)[1]));
            var player = AppHost.WaitFor(() => Platform.CurrentPage as PlayTrailersTabletView);
            Assert.True(MainLoop.WaitUntil(() => PlayingUrl(player).EndsWith("/media/vod/reef-garden-trailer/480.m3u8"), AppHost.Wait));
        }

        [Theory]
        [InlineData("harbor sports", typeof(PlayLiveTvTabletView))]
        [InlineData("beach kitchen", typeof(PlayVODTabletView))]
        [InlineData("coastal living", typeof(VODListTabletView))]   // a content partner
        public void TabletSearchRoutesLiveAndVideoResultsToTheirPlayers(string title, Type player)
        {
            var search = TabletSearch(title);
            // The first result for each keyword is tapped; the inline data names the page type
            // that must follow.
            MainLoop.Invoke(() => search.FindByName<SfListView>("SearchResultView").TapItem(TabletResults(search)[0]));
            Assert.True(MainLoop.WaitUntil(() => player.IsInstanceOfType(Platform.CurrentPage), AppHost.Wait));
        }

        [Fact]
        public void TabletSearchWithNoMatchShowsTheAppsAlert()
        {
            TabletSearch("walrus");
            // No wait is needed here, because TabletSearch already waited for either the alert or
            // a visible list.
            Assert.Contains(Platform.Alerts, a => a.Message == "We couldn't find anything for walrus");
        }

        // The tablet home's search box (shown to a logged-in user): the keyword, then the keyboard's search key.
        static MileTro.Views.Tablet.Search TabletSearch(string keyword)
        {
            FreeSessions();
            var home = AppHost.Start("tablet", "paid.viewer@mail.example");
            // The search starts only after categoryListCache exists in Properties.
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => Xamarin.Forms.Application.Current.Properties.ContainsKey("categoryListCache")), AppHost.Wait));
            MainLoop.Invoke(() =>
            {
                var box = home.FindByName<Entry>("SearchValue");
                Assert.True(((VisualElement)box.Parent).IsVisible);
                box.Text = keyword;
                box.SendCompleted();
            });
            var search = AppHost.WaitFor(() => Platform.CurrentPage as MileTro.Views.Tablet.Search);
            // Returns as soon as either outcome shows, the no-match alert or a visible result
            // list; the callers then assert which one happened.
            Assert.True(MainLoop.WaitUntil(() => Platform.Alerts.Any(a => a.Message == "We couldn't find anything for " + keyword) || MainLoop.Invoke(() => search.FindByName<SfListView>("SearchResultView").IsVisible), AppHost.Wait));
            return search;
        }

        static List<MileTro.Views.Tablet.Search.SearchDataObject> TabletResults(MileTro.Views.Tablet.Search search) =>
            Items<MileTro.Views.Tablet.Search.SearchDataObject>(search.FindByName<SfListView>("SearchResultView"));

        // Opens the phone search from the home's search icon and searches for keyword.
        internal static SearchPage PhoneSearch(string userEmail, string keyword, bool subscribed = false)
        {
            FreeSessions();
            var home = AppHost.Start("phone");
            // User data is stored after AppHost.Start and before the search icon is tapped; a null
            // email leaves the search to a guest.
            if (userEmail != null)
                Preferences.Set("UserData", AppHost.UserData(userEmail, subscribed));
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => Xamarin.Forms.Application.Current.Properties.ContainsKey("categoryListCache")), AppHost.Wait));
            // search2.png is the home's search icon, and search.png on the search page submits the
            // keyword.
            MainLoop.Invoke(() => TapImage(home, "search2.png"));
            var search = AppHost.WaitFor(() => Platform.CurrentPage as SearchPage);
            MainLoop.Invoke(() =>
            {
                search.FindByName<Entry>("SearchParameterDroid").Text = keyword;
                TapImage(search, "search.png");
            });
            Assert.True(MainLoop.WaitUntil(() => Platform.Alerts.Any(a => a.Message == "We couldn't find anything for " + keyword) || MainLoop.Invoke(() => search.FindByName<Xamarin.Forms.ListView>("SearchResultView").IsVisible), AppHost.Wait));
            return search;
        }

        /// <summary>
        /// Returns an empty list when ItemsSource is unset or not a sequence of SearchDataObject.
        /// </summary>
        static List<SearchPage.SearchDataObject> Results(SearchPage search) =>
            (search.FindByName<Xamarin.Forms.ListView>("SearchResultView").ItemsSource as IEnumerable<SearchPage.SearchDataObject>)?.ToList() ?? new List<SearchPage.SearchDataObject>();

        // Taps the result row whose title is title (any case), through the row's own template.
        internal static void TapResult(SearchPage search, string title) => MainLoop.Invoke(() =>
        {
            var list = search.FindByName<Xamarin.Forms.ListView>("SearchResultView");
            // A title with no match leaves index at -1.
            int index = Results(search).FindIndex(r => string.Equals(r.Title, title, StringComparison.OrdinalIgnoreCase));
            // Goes through the row's own templated Grid, so the tap runs the same recognizer that
            // a user's tap would.
            var row = (Grid)((ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[index]).View;
            ((TapGestureRecognizer)row.GestureRecognizers[0]).SendTapped(row);
        });

        static void TapImage(Element root, string file)
        {
            // The image is matched by its file name, and its first tap recognizer is invoked.
            var image = Find<Image>(root, i => (i.Source as FileImageSource)?.File == file);
            ((TapGestureRecognizer)image.GestureRecognizers[0]).SendTapped(image);
        }

        // Opens the phone home (userEmail logged in, or a guest), waits for the trailer grid and taps its index-th tile.
        static TrailersContentPage OpenTrailer(string userEmail, int index)
        {
            FreeSessions();
            var list = TrailerGrid(AppHost.Start("phone", userEmail));
            MainLoop.Invoke(() => list.TapItem(Items<ViewTrailers.TrailersObject>(list)[index]));
            var page = AppHost.WaitFor(() => Platform.CurrentPage as TrailersContentPage);
            // Waits until ContentTitle has text, then drains the loop so the page's own loading
            // has settled before the caller acts on it.
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => page.FindByName<Label>("ContentTitle").Text) != null, AppHost.Wait));
            MainLoop.Drain();
            return page;
        }

        // The home's trailer tab, once its three tiles are in.
        static SfListView TrailerGrid(Page home)
        {
            // With no match given, Find returns the first ViewTrailers; the grid's SfListView is
            // named TESTTEST.
            var grid = AppHost.WaitFor(() => Find<ViewTrailers>(home));
            var list = MainLoop.Invoke(() => grid.FindByName<SfListView>("TESTTEST"));
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => Items<ViewTrailers.TrailersObject>(list).Count == 3), AppHost.Wait));
            return list;
        }

        /// <summary>
        /// Counts every trailer-list request the server has seen in all tests so far, which is why
        /// callers compare it with an earlier count.
        /// </summary>
        static int ListRequests() => Api.Requests.Count(r => r.Contains("/content/get-trailer-list"));

        // Opens the tablet home, waits for its trailer tab and taps its index-th tile.
        static PlayTrailersTabletView OpenTabletTrailer(string userEmail, int index)
        {
            FreeSessions();
            var home = AppHost.Start("tablet", userEmail);
            var tab = AppHost.WaitFor(() => Find<TrailersTabletView>(home));
            var list = MainLoop.Invoke(() => tab.FindByName<SfListView>("TrailerList"));
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => Items<TrailersTabletView.TrailersObject>(list).Count) == 3, AppHost.Wait));
            MainLoop.Invoke(() => list.TapItem(Items<TrailersTabletView.TrailersObject>(list)[index]));
            var player = AppHost.WaitFor(() => Platform.CurrentPage as PlayTrailersTabletView);
            // The expected address is built from the tapped item's Permalink; for example,
            // reef-garden-trailer gives a URL ending in /media/vod/reef-garden-trailer/480.m3u8.
            string link = MainLoop.Invoke(() => Items<TrailersTabletView.TrailersObject>(list)[index].Permalink);
            Assert.True(MainLoop.WaitUntil(() => PlayingUrl(player).EndsWith("/media/vod/" + link + "/480.m3u8"), AppHost.Wait));
            return player;
        }

        /// <summary>
        /// Yields an empty string when the source is not a UriVideoSource, so the EndsWith checks
        /// simply fail instead of throwing.
        /// </summary>
        static string PlayingUrl(Page page) => MainLoop.Invoke(() => (page.FindByName<VideoPlayer>("videoPlayer").Source as UriVideoSource)?.Uri ?? "");

        // The trailer plays to its end: the player reports the last position and pauses.
        static void EndTrailer(Page page)
        {
            MainLoop.Invoke(() =>
            {
                var player = page.FindByName<VideoPlayer>("videoPlayer");
                ((IVideoPlayerController)player).Duration = TimeSpan.FromSeconds(105);
                player.Position = TimeSpan.FromSeconds(105);
                player.Pause();
            });
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => page.FindByName<ContentView>("fullVideoView").IsVisible), AppHost.Wait));
        }

        // At the trailer's end a guest taps LEARN MORE: the login page opens; returns the "Full Video" it saved.
        static JObject LearnMoreAsGuest<TLogin>(Page page) where TLogin : Page
        {
            EndTrailer(page);
            MainLoop.Invoke(() => page.FindByName<Button>("btnOk").SendClicked());
            AppHost.WaitFor(() => Platform.CurrentPage as TLogin);
            // "{}" yields an empty JObject when nothing was saved, so the callers' lookups give
            // null instead of failing to parse.
            return JObject.Parse(Preferences.Get("Full Video", "{}"));
        }

        // Taps the related trailer's tile on the phone trailer page.
        static void TapRelated(Page page, string permalink) => MainLoop.Invoke(() =>
        {
            // The tile is found through its binding context's Permalink rather than by its
            // position in the list.
            var tile = Find<CachedImage>(page.FindByName<SfListView>("TESTTEST"), i => i.BindingContext is ViewTrailers.TrailersObject t && t.Permalink == permalink);
            ((TapGestureRecognizer)tile.GestureRecognizers[0]).SendTapped(tile);
        });

        // Earlier tests leave users' DRM sessions held by other device ids: free them.
        static void FreeSessions()
        {
            // Covers both test accounts; a null holder leaves the account's session free.
            foreach (var email in new[] { "paid.viewer@mail.example", "free.viewer@mail.example" })
                Api.SetSessionHolder(email, null);
        }

        // Dates the cached trailer list three hours back, past its two-hour life.
        static void StaleTrailerList() => MainLoop.Invoke(() =>
        {
            // The cache entry is a JSON string in which only Timestamp is rewritten; at 15:00, for
            // example, it becomes 12:00 the same day, formatted by DateTime.ToString in the
            // current culture.
            var cache = JObject.Parse((string)Xamarin.Forms.Application.Current.Properties["trailerListCache"]);
            cache["Timestamp"] = DateTime.Now.AddHours(-3).ToString();
            Xamarin.Forms.Application.Current.Properties["trailerListCache"] = cache.ToString();
        });

        // Runs step while the API answers the second trailer's (Old Town Market Trailer's) detail request with an error.
        static void WithSecondTrailersDetailsFailing(Action step)
        {
            // The original client is put back in finally, so later steps and tests get the normal
            // handler even if step throws.
            var client = App.hTTPClient;
            App.hTTPClient = new HttpClient(new FailingDetails());
            try { step(); }
            finally { App.hTTPClient = client; }
        }

        /// <summary>
        /// Answers 500 to any request whose query contains content_uniq_id=mu2002 and passes every
        /// other request to a new HttpClientHandler.
        /// </summary>
        sealed class FailingDetails : DelegatingHandler
        {
            public FailingDetails() : base(new HttpClientHandler()) { }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token) =>
                request.RequestUri.Query.Contains("content_uniq_id=mu2002") ? Task.FromResult(new HttpResponseMessage(HttpStatusCode.InternalServerError)) : base.SendAsync(request, token);
        }

        /// <summary>
        /// Returns an empty list when ItemsSource is unset or is not a sequence of T.
        /// </summary>
        static List<T> Items<T>(SfListView list) => (list.ItemsSource as IEnumerable<T>)?.ToList() ?? new List<T>();

        /// <summary>
        /// The same depth-first search as in StartTests, except that match may be left out to take
        /// the first element of type T.
        /// </summary>
        static T Find<T>(Element root, Func<T, bool> match = null) where T : Element
        {
            if (root is T hit && (match == null || match(hit))) return hit;
            foreach (var child in ((IElementController)root).LogicalChildren)
                if (Find(child, match) is T found) return found;
            return null;
        }
    }
}
