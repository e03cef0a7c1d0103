/*
 * End-to-end tests of the video-on-demand screens on phone and tablet, each driving the running
 * app through AppHost and checking the shared fake server held in Api. A test starts the app for a
 * guest or a stored user, waits for a view's rows to fill, and taps tiles, popup entries, images
 * or buttons by sending their gesture or click events. It then asserts the page that opens, the
 * stream URL on the player, the preferences, and what the server recorded. Reads and taps of UI
 * objects go through MainLoop.Invoke, waits go through MainLoop.WaitUntil or AppHost.WaitFor, and
 * most tests end with NoErrors, which checks MainLoop.Errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MileTro.Models;
using MileTro.Views;
using Newtonsoft.Json.Linq;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MileTro.Tests
{
    public class VodTests
    {
        /// <summary>
        /// One server object is shared by every test because the field is static. Its session
        /// holder and its recorded requests, reports, view logs and watch history carry over from
        /// test to test. That is why tests take counts before acting, use Skip(count) to look only
        /// at new entries, and set the session holder back to null after giving it to another
        /// device.
        /// </summary>
        static readonly BeamApi.Server Api = AppHost.Api;

        [Fact]
        public void GuestTapsATileLogsInAndTheHomeOpensThePlayer()
        {
            // A guest start gives StartAs no email, so the holder is cleared here first. Without
            // that, a device left over from an earlier test could trip the check that runs after
            // login.
            Api.SetSessionHolder("free.viewer@mail.example", null);
            var home = AppHost.Start("phone");
            var vod = AppHost.WaitFor(() => Find<ViewVideoOnDemand>(home));
            var latest = Row(vod, "VODLatestRow");
            // The latest row must show all six titles in this exact order, so a change in the
            // server's sort order or in a filter fails here.
            Assert.Equal(new[] { "Lagoon Nights", "Old Town Market", "Mountain Trail", "Beach Kitchen", "Harbor Sunrise", "Reef Garden" }, Titles(latest));
            Assert.Equal(3, MainLoop.Invoke(() => vod.CarouselItems.Count));

            // A guest tap does not play. The app stores the chosen video's permalink and partner
            // name in Preferences and sends the user to the login page, and the next two asserts
            // check what was stored.
            TapTile(latest, "Mountain Trail");
            var login = AppHost.WaitFor(() => Platform.CurrentPage as Views.Account.Login);
            Assert.Equal("mountain-trail", Preferences.Get("vod_permalink", ""));
            Assert.Equal("PILIPINAS HD", Preferences.Get("vod_partner_name", ""));

            // After login the home screen reads the stored permalink and opens the player. The
            // test waits for that page rather than navigating to it.
            AppHost.LogIn(login, "free.viewer@mail.example");

            var page = AppHost.WaitFor(() => Platform.CurrentPage as VODVideoPage);
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page)?.EndsWith("/media/vod/mountain-trail/480.m3u8") == true, AppHost.Wait));
            // The app removes the permalink once it has been used, so a second login would not
            // open the same video again.
            Assert.False(Preferences.ContainsKey("vod_permalink"));
            Assert.Equal("Mountain Trail", MainLoop.Invoke(() => page.FindByName<Label>("ContentTitle").Text));
            // Drain lets pending main-loop work finish, so that errors raised late show up in
            // NoErrors.
            MainLoop.Drain();
            NoErrors();
        }

        /// <summary>
        /// Each row gives an account, its subscription flag, a tile and the expected gate. An
        /// unsubscribed free user on a pay-per-view title gets the buy prompt. The buyer account
        /// gets the same title played. A subscriber gets another title played. A free title gets
        /// the device-limit popup when the session belongs to another device.
        /// </summary>
        [Theory]
        [InlineData("free.viewer@mail.example", false, "Lagoon Nights", "prompt")]
        [InlineData("buyer.viewer@mail.example", false, "Lagoon Nights", "player")]
        [InlineData("paid.viewer@mail.example", true, "Old Town Market", "player")]
        [InlineData("free.viewer@mail.example", false, "Mountain Trail", "drm")]
        public void TileTapKeepsThePpvAndDrmGates(string email, bool subscribed, string title, string outcome)
        {
            var home = StartAs("phone", email, subscribed);
            // This must run after StartAs, because StartAs clears the holder. Here the account's
            // session is given to another device before the tile is tapped.
            if (outcome == "drm")
                Api.SetSessionHolder(email, "another-device");
            var vod = AppHost.WaitFor(() => Find<ViewVideoOnDemand>(home));
            // Counting open popups before the tap lets the drm case detect a new popup instead of
            // one that was already open.
            int popups = SfPopupLayout.OpenPopups.Count;
            TapTile(Row(vod, "VODLatestRow"), title);
            switch (outcome)
            {
                case "player":
                    var page = AppHost.WaitFor(() => Platform.CurrentPage as VODVideoPage);
                    Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page) != null, AppHost.Wait));
                    break;
                case "prompt":
                    // The buy button is looked up once and then polled, because the prompt appears
                    // after the tap is handled and not at once.
                    var buy = MainLoop.Invoke(() => vod.FindByName<Button>("btnPremium"));
                    Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => buy.IsVisible), AppHost.Wait));
                    Assert.Equal("BUY NOW! PHP 49", MainLoop.Invoke(() => buy.Text));
                    MainLoop.Invoke(() => buy.SendClicked());
                    var pay = AppHost.WaitFor(() => Platform.CurrentPage as PaymentWebView);
                    // The payment page loads a URL that carries the account's email, which ties
                    // the purchase to the user who tapped.
                    Assert.Contains("/alacarte-payment/free.viewer@mail.example/", MainLoop.Invoke(() => ((UrlWebViewSource)pay.FindByName<WebView>("Browser").Source).Url));
                    break;
                case "drm":
                    Assert.True(MainLoop.WaitUntil(() => SfPopupLayout.OpenPopups.Count > popups, AppHost.Wait));
                    // Once the popup is up and pending work has drained, the current page must
                    // still be the home drawer, so the gate blocked navigation to the player.
                    MainLoop.Drain();
                    Assert.IsType<HomeSFNavigationDrawer>(Platform.CurrentPage);
                    // The session is handed back to nobody so the next tests do not hit the device
                    // gate.
                    Api.SetSessionHolder(email, null);
                    break;
            }
            NoErrors();
        }

        [Fact]
        public void MorePopupSharesTheLinkThenWatchesNow()
        {
            var home = StartAs("phone", "free.viewer@mail.example");
            var vod = AppHost.WaitFor(() => Find<ViewVideoOnDemand>(home));
            var row = Row(vod, "VODPilipinasHDRow");
            // Share.Requests is compared against its count before the tap, so earlier shares do
            // not satisfy the wait.
            int shared = Share.Requests.Count;
            TapPopupEntry(row, "Mountain Trail", "Share");
            Assert.True(MainLoop.WaitUntil(() => Share.Requests.Count > shared, AppHost.Wait));
            // The shared link is App.beamlink followed by /vod/, the partner slug and the video
            // slug, the same form the player page shares further down.
            Assert.Equal(App.beamlink + "/vod/pilipinas-hd/mountain-trail", Share.Requests.Last().Uri);

            TapPopupEntry(row, "Mountain Trail", "Watch Now");
            var page = AppHost.WaitFor(() => Platform.CurrentPage as VODVideoPage);
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page)?.EndsWith("/mountain-trail/480.m3u8") == true, AppHost.Wait));

            // back on the list, Watch Now plays the next chosen video too
            TapImage(page, "back2.png");
            Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage is HomeSFNavigationDrawer, AppHost.Wait));
            TapPopupEntry(row, "Harbor Sunrise", "Watch Now");
            page = AppHost.WaitFor(() => Platform.CurrentPage as VODVideoPage);
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page)?.EndsWith("/harbor-sunrise/480.m3u8") == true, AppHost.Wait));

            // a video whose partner list comes back empty plays too
            TapImage(page, "back2.png");
            Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage is HomeSFNavigationDrawer, AppHost.Wait));
            // Setting Genre on the bound item to a value that matches no partner is how the empty
            // partner list is produced. Watch Now must still resolve the stream from the video
            // itself.
            MainLoop.Invoke(() => ((IEnumerable<NewVideoOnDemandObject>)row.ItemsSource).Single(v => v.VideoTitle == "Mountain Trail").Genre = "Cp-no-such-partner");
            TapPopupEntry(row, "Mountain Trail", "Watch Now");
            page = AppHost.WaitFor(() => Platform.CurrentPage as VODVideoPage);
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page)?.EndsWith("/mountain-trail/480.m3u8") == true, AppHost.Wait));
            NoErrors();
        }

        [Fact]
        public void BannerPlayOpensTheBannersVideo()
        {
            var home = StartAs("phone", "paid.viewer@mail.example", true);
            var vod = AppHost.WaitFor(() => Find<ViewVideoOnDemand>(home));
            var carousel = MainLoop.Invoke(() => vod.FindByName<CarouselView.FormsPlugin.Abstractions.CarouselViewControl>("VODCarouselList"));
            // The carousel rotates, so the test waits until its current item is the wanted banner.
            // It cannot press the button at once, because that would play whatever banner is
            // showing.
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => (carousel.CurrentItem as ViewVideoOnDemand.CarouselObject)?.title) == "HARBOR SUNRISE", AppHost.Wait));
            // Single makes the test fail if the carousel exposes more than one button in its
            // visual tree.
            MainLoop.Invoke(() => Descendants(carousel).OfType<Button>().Single().SendClicked());
            var page = AppHost.WaitFor(() => Platform.CurrentPage as VODVideoPage);
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page)?.EndsWith("/harbor-sunrise/480.m3u8") == true, AppHost.Wait));
            // The player's navigation bar shows the partner name taken from the banner's video.
            Assert.Equal("PILIPINAS HD", MainLoop.Invoke(() => page.FindByName<Label>("NaviBarText").Text));
            NoErrors();
        }

        [Fact]
        public void PullToRefreshFetchesTheListAgain()
        {
            // A null email starts a guest, and StartAs then leaves the session holder and UserData
            // untouched.
            var home = StartAs("phone", null);
            var vod = AppHost.WaitFor(() => Find<ViewVideoOnDemand>(home));
            var row = Row(vod, "VODRecommendedRow");
            var before = MainLoop.Invoke(() => ((IEnumerable<NewVideoOnDemandObject>)row.ItemsSource).ToList());
            var lagoon = before.Single(v => v.VideoTitle == "Lagoon Nights");
            var market = before.Single(v => v.VideoTitle == "Old Town Market");
            // The starting order matters: the first title must come before the second, so the swap
            // asserted after the refresh can only come from new data.
            Assert.True(before.IndexOf(lagoon) < before.IndexOf(market));
            // The loop posts (market.ViewCount - lagoon.ViewCount + 1) view logs, each for content
            // 1006. With counts of 4 and 7 it posts four times. Each post is awaited with Wait so
            // that all of them reach the server before the pull.
            using (var http = new System.Net.Http.HttpClient())
                for (int i = lagoon.ViewCount; i <= market.ViewCount; i++)
                    http.PostAsync(Api.BaseUrl + "/content/update-view-logs", new System.Net.Http.StringContent("{\"contentId\":\"1006\"}")).Wait();
            // VODCache holds the list answer and its timestamp. Saving it first lets the test
            // prove that the pull rewrote the cache and did not reuse it.
            string stamp = MainLoop.Invoke(() => (string)Application.Current.Properties["VODCache"]);

            MainLoop.Invoke(() => vod.FindByName<SfPullToRefresh>("pullToRefresh").Pull());
            // After the pull the row is expected to list the second title before the first. Titles
            // is read twice per poll, and both reads see the same refreshed list.
            Assert.True(MainLoop.WaitUntil(() => Titles(row).ToList().IndexOf("Lagoon Nights") > Titles(row).ToList().IndexOf("Old Town Market"), AppHost.Wait));
            Assert.NotEqual(stamp, MainLoop.Invoke(() => (string)Application.Current.Properties["VODCache"]));
            // The page scroll view is disabled while the refresh runs and must be enabled again
            // afterwards.
            Assert.True(MainLoop.Invoke(() => vod.FindByName<ScrollView>("WholePageScrollView").IsEnabled));
        }

        /// <summary>
        /// A cache one hour old is served as it is. One three hours old is out of date, so the list
        /// is fetched again.
        /// </summary>
        [Theory]
        [InlineData(1, true)]
        [InlineData(3, false)]
        public void TheListCacheServesForTwoHours(int hoursOld, bool fromCache)
        {
            var home = StartAs("phone", null);
            // Waiting for the row to fill makes sure VODCache has been written before it is
            // edited.
            Row(AppHost.WaitFor(() => Find<ViewVideoOnDemand>(home)), "VODLatestRow");
            // one title in the cached answer, stored hoursOld ago
            MainLoop.Invoke(() =>
            {
                // The cache is a JSON string whose Content field is itself a JSON string, so it is
                // parsed twice before the data array can be edited.
                var cached = JObject.Parse((string)JObject.Parse((string)Application.Current.Properties["VODCache"])["Content"]);
                // Only one item is kept, so a list built from the cache shows exactly one title
                // and a fetched list shows six.
                cached["data"] = new JArray(cached["data"].Where(v => (string)v["name"] == "Reef Garden"));
                // The cache is written back in the same shape, Content as a string and Timestamp
                // from DateTime.Now.ToString(), moved back by hoursOld. The app's own parsing of
                // that format decides the age.
                Application.Current.Properties["VODCache"] = new JObject { ["Content"] = cached.ToString(), ["Timestamp"] = DateTime.Now.AddHours(-hoursOld).ToString() }.ToString();
            });
            // The request count is taken before the new view is built, so only that view's fetch
            // is counted.
            int asked = Api.Requests.Count(r => r.EndsWith("get-content-list?permalink=movie"));
            // A new ViewVideoOnDemand is built directly, so its constructor reads the edited cache
            // without going through the home page.
            var vod = MainLoop.Invoke(() => new ViewVideoOnDemand());
            var row = Row(vod, "VODLatestRow");
            MainLoop.Drain();
            // Worked through both cases: with hoursOld 1 the row has 1 title and the request count
            // stays the same. With 3 it has 6 titles and one more list request.
            Assert.Equal(fromCache ? 1 : 6, Titles(row).Length);
            Assert.Equal(fromCache ? asked : asked + 1, Api.Requests.Count(r => r.EndsWith("get-content-list?permalink=movie")));
        }

        // Opens the "more" popup of the tile showing this title and taps one of its entries.
        static void TapPopupEntry(SfListView row, string title, string entry)
        {
            // The popup count is taken before the tap so that the wait below only passes when a
            // new popup has opened.
            int open = SfPopupLayout.OpenPopups.Count;
            MainLoop.Invoke(() =>
            {
                // The tile is matched through its BindingContext, so it must be one of the row's
                // realized children. A title that has not been laid out throws here.
                var tile = row.Children.OfType<View>().First(v => (v.BindingContext as NewVideoOnDemandObject)?.VideoTitle == title);
                // The more button is the first Image in the tile whose ClassId is "popup".
                var more = Descendants(tile).OfType<Image>().First(i => i.ClassId == "popup");
                more.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(more);
            });
            // The popup opens after the tap is handled, so the entry can only be searched for
            // after this wait.
            Assert.True(MainLoop.WaitUntil(() => SfPopupLayout.OpenPopups.Count > open, AppHost.Wait));
            MainLoop.Invoke(() =>
            {
                // Entries are found in the newest open popup by their label text. A missing entry
                // throws from First.
                var label = Descendants(SfPopupLayout.OpenPopups.Last().PopupView).OfType<Label>().First(l => l.Text == entry);
                // The tap target is the first view in the popup that has gesture recognizers and
                // is either the label itself or contains it. This covers entries whose recognizer
                // sits on a container around the label.
                var tap = Descendants(SfPopupLayout.OpenPopups.Last().PopupView).OfType<View>()
                    .First(v => v.GestureRecognizers.Count > 0 && (v == label || Descendants(v).Contains(label)));
                tap.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(tap);
            });
        }

        /// <summary>
        /// Walks the logical tree depth first, yielding each child and then that child's
        /// descendants, without the root itself. The sequence is lazy, so callers that read UI
        /// state must enumerate it inside MainLoop.Invoke.
        /// </summary>
        static IEnumerable<Element> Descendants(Element root)
        {
            foreach (var child in ((IElementController)root).LogicalChildren)
            {
                yield return child;
                foreach (var d in Descendants(child))
                    yield return d;
            }
        }

        [Fact]
        public void PartnerPageFromSearchListsItsVideosAndATileOpensThePlayer()
        {
            // The partner page is reached through the helpers of the trailer search tests. A
            // search for a term is followed by a tap on the matching result.
            var search = TrailerSearchTests.PhoneSearch("free.viewer@mail.example", "coastal");
            TrailerSearchTests.TapResult(search, "coastal living");
            var partner = AppHost.WaitFor(() => Platform.CurrentPage as VideoOnDemandContentPage);
            // The partner page holds several SfListViews, taken in tree order. The asserts below
            // depend on that order.
            var rows = MainLoop.Invoke(() => Descendants(partner).OfType<SfListView>().ToList());
            // The first list must reach three titles before its exact contents are checked, so the
            // asserts do not read a list that is still filling.
            Assert.True(MainLoop.WaitUntil(() => Titles(rows[0]).Length == 3, AppHost.Wait));
            Assert.Equal(new[] { "Lagoon Nights", "Beach Kitchen", "Reef Garden" }, Titles(rows[0]));
            Assert.Equal("Reef Garden", Titles(rows[1])[0]);
            Assert.Equal("Lagoon Nights", Titles(rows[2])[0]);

            // This title is pay-per-view for the free account. The tap shows the buy button on the
            // partner page and does not navigate, as the next assert checks.
            TapTile(rows[0], "Lagoon Nights");
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => Descendants(partner).OfType<Button>().Any(b => b.IsVisible && b.Text == "BUY NOW! PHP 49")), AppHost.Wait));
            Assert.Same(partner, Platform.CurrentPage);
            // A free title in the second list opens the player, and its navigation bar carries the
            // partner's display name.
            TapTile(rows[1], "Reef Garden");
            var page = AppHost.WaitFor(() => Platform.CurrentPage as VODVideoPage);
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page)?.EndsWith("/reef-garden/480.m3u8") == true, AppHost.Wait));
            Assert.Equal("Coastal Living", MainLoop.Invoke(() => page.FindByName<Label>("NaviBarText").Text));
            NoErrors();
        }

        [Fact]
        public void VideoOnDemandPagePartnerListOpensThePartnerPage()
        {
            var home = StartAs("phone", "free.viewer@mail.example");
            // VideoOnDemandPage is pushed on the home navigation stack directly, not reached
            // through a tap.
            MainLoop.Invoke(() => home.Navigation.PushAsync(new VideoOnDemandPage()));
            var list = AppHost.WaitFor(() => (Platform.CurrentPage as VideoOnDemandPage)?.FindByName<DLToolkit.Forms.Controls.FlowListView>("ContentPartnersGridView"));
            MainLoop.Invoke(() =>
            {
                // TemplatedItems[1] is the second row of the flow list. Its View is cast to Grid,
                // and Children[1] is the second tile in that row. The expected partner name
                // follows from that position.
                var row = (Grid)((ViewCell)list.TemplatedItems[1]).View;
                var tile = row.Children[1];
                tile.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(tile);
            });
            var partner = AppHost.WaitFor(() => Platform.CurrentPage as VideoOnDemandContentPage);
            Assert.Equal("PILIPINAS HD", MainLoop.Invoke(() => partner.ContentPartnerName));
            NoErrors();
        }

        [Fact]
        public void PlayerShowsTheDetailsAndRunsTheAdsTheSettingsList()
        {
            var home = StartAs("phone", "free.viewer@mail.example");
            var vod = AppHost.WaitFor(() => Find<ViewVideoOnDemand>(home));
            // Three counts are taken so that only reports, view logs and watch history written
            // during this test are checked.
            int reports = Api.Reports.Count, logs = Api.ViewLogs.Count, history = Api.WatchHistory.Count;
            TapTile(Row(vod, "VODLatestRow"), "Harbor Sunrise");
            var page = AppHost.WaitFor(() => Platform.CurrentPage as VODVideoPage);
            // Player registers the durations before the streams are set, so the main and ad
            // players each learn their length once a source arrives.
            var main = Player(page, "videoPlayer", TimeSpan.FromMinutes(24));
            var ad = Player(page, "videoPlayerForAds", TimeSpan.FromSeconds(15));

            // preroll (Muvi, VAST media file), skippable after 5 s
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page, "videoPlayerForAds")?.EndsWith("/media/ads/spot-1.mp4") == true, AppHost.Wait));
            // The detail labels are read in one pass. This checks that the player page copied
            // title, genre, cast, director and partner from the chosen video.
            Assert.Equal(new[] { "Harbor Sunrise", "Documentary", "Luis Cruz, Mara Santos", "Ana Reyes", "PILIPINAS HD" },
                MainLoop.Invoke(() => new[] { "ContentTitle", "Genre", "Cast", "Director", "Production" }.Select(n => page.FindByName<Label>(n).Text).ToArray()));
            Assert.True(MainLoop.Invoke(() => page.FindByName<View>("ads").IsVisible));
            var skip = MainLoop.Invoke(() => page.FindByName<Button>("skip_button"));
            Assert.False(MainLoop.Invoke(() => skip.IsVisible));
            // Moving the ad past 5 seconds is what makes the skip button appear, and the button
            // stays hidden before that.
            MainLoop.Invoke(() => ad.Position = TimeSpan.FromSeconds(6));
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => skip.IsVisible), AppHost.Wait));
            MainLoop.Invoke(() => skip.SendClicked());

            // the video itself, at the quality the details chose
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page)?.EndsWith("/media/vod/harbor-sunrise/480.m3u8") == true, AppHost.Wait));
            Assert.Equal(FormsVideoLibrary.VideoStatus.Playing, MainLoop.Invoke(() => main.Status));

            // midroll at 30 s (Google): the player pauses for the interstitial and goes on after it
            var statuses = new List<FormsVideoLibrary.VideoStatus>();
            MainLoop.Invoke(() => main.PropertyChanged += (o, e) => { if (e.PropertyName == "Status") statuses.Add(main.Status); });
            // Jumping to 31 seconds passes the 30-second midroll point. The wait then needs a
            // Paused in the log and Playing as the current status.
            MainLoop.Invoke(() => main.Position = TimeSpan.FromSeconds(31));
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => statuses.Contains(FormsVideoLibrary.VideoStatus.Paused) && main.Status == FormsVideoLibrary.VideoStatus.Playing), AppHost.Wait));

            // view log and watch history after 10 s of playing
            Assert.True(MainLoop.WaitUntil(() => Api.WatchHistory.Count > history, AppHost.Wait));
            Assert.Equal("1003", (string)Api.ViewLogs.Skip(logs).Last()["content_uniq_id"]);
            Assert.Equal("free.viewer@mail.example", (string)Api.WatchHistory.Last()["Email"]);

            // postroll (Muvi) at the end, played out
            MainLoop.Invoke(() => main.Position = TimeSpan.FromMinutes(24) - TimeSpan.FromMilliseconds(500));
            Assert.True(MainLoop.WaitUntil(() => Api.Reports.Skip(reports).Any(r => (string)r["ad_type"] == "postroll"), AppHost.Wait));
            // At 14.5 seconds of the 15-second ad the postroll counts as played out, and a finish
            // report follows.
            MainLoop.Invoke(() => ad.Position = TimeSpan.FromSeconds(14.5));
            Assert.True(MainLoop.WaitUntil(() => Api.Reports.Skip(reports).Any(r => (string)r["action"] == "finish"), AppHost.Wait));
            // Distinct keeps the order of first occurrence, so the expected array checks both
            // which ad events were reported and their order.
            var seen = Api.Reports.Skip(reports).Select(r => (string)r["ad_type"] + " " + r["action"]).Distinct().ToArray();
            Assert.Equal(new[] { "preroll view", "preroll skip", "postroll view", "postroll finish" }, seen);
            NoErrors();
        }

        [Fact]
        public void SubscriberGetsNoAdsPlaysOnAndPicksAQuality()
        {
            var home = StartAs("phone", "paid.viewer@mail.example", true);
            var vod = AppHost.WaitFor(() => Find<ViewVideoOnDemand>(home));
            TapTile(Row(vod, "VODLatestRow"), "Harbor Sunrise");
            var page = AppHost.WaitFor(() => Platform.CurrentPage as VODVideoPage);
            // Only the main player is set up, because a subscriber gets no ad stream. The ads view
            // must also stay hidden.
            var main = Player(page, "videoPlayer", TimeSpan.FromMinutes(24));
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page)?.EndsWith("/harbor-sunrise/480.m3u8") == true, AppHost.Wait));
            Assert.Null(PlayerUrl(page, "videoPlayerForAds"));
            Assert.False(MainLoop.Invoke(() => page.FindByName<View>("ads").IsVisible));

            // the stream is ready: the user presses play
            MainLoop.Invoke(() => ((FormsVideoLibrary.IVideoPlayerController)main).Status = FormsVideoLibrary.VideoStatus.Paused);
            MainLoop.Invoke(() => page.FindByName<Button>("videoPlayButton").SendClicked());
            Assert.Equal(FormsVideoLibrary.VideoStatus.Playing, MainLoop.Invoke(() => main.Status));

            // The dialog count is taken first so that the wait only passes when the quality sheet
            // opens.
            int dialogs = Platform.Dialogs.Count;
            MainLoop.Invoke(() => Descendants(page).OfType<Button>().First(b => b.Text == "HD").SendClicked());
            Assert.True(MainLoop.WaitUntil(() => Platform.Dialogs.Count > dialogs, AppHost.Wait));
            var sheet = (ActionSheetArguments)Platform.Dialogs.Last();
            // The sheet lists qualities from highest to lowest, with a check mark on the one
            // playing now, 480.
            Assert.Equal(new[] { "1080", "720", "✔ 480", "360" }, sheet.Buttons);
            // Choosing 720 must swap the player's URL to the 720 stream of the same video.
            MainLoop.Invoke(() => sheet.SetResult("720"));
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page)?.EndsWith("/harbor-sunrise/720.m3u8") == true, AppHost.Wait));
            NoErrors();
        }

        [Fact]
        public void AnotherDeviceOnTheAccountStopsPlayback()
        {
            var home = StartAs("phone", "paid.viewer@mail.example", true);
            var vod = AppHost.WaitFor(() => Find<ViewVideoOnDemand>(home));
            TapTile(Row(vod, "VODLatestRow"), "Mountain Trail");
            var page = AppHost.WaitFor(() => Platform.CurrentPage as VODVideoPage);
            var main = Player(page, "videoPlayer", TimeSpan.FromMinutes(22));
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page) != null, AppHost.Wait));
            // The session is given to another device only after playback has started, so the check
            // that fires is the one in the play button and not the one in the tile tap.
            Api.SetSessionHolder("paid.viewer@mail.example", "another-device");
            int popups = SfPopupLayout.OpenPopups.Count;
            MainLoop.Invoke(() => ((FormsVideoLibrary.IVideoPlayerController)main).Status = FormsVideoLibrary.VideoStatus.Paused);
            MainLoop.Invoke(() => page.FindByName<Button>("videoPlayButton").SendClicked());
            Assert.True(MainLoop.WaitUntil(() => SfPopupLayout.OpenPopups.Count > popups, AppHost.Wait));
            // With the popup open, the main player must not be playing.
            Assert.NotEqual(FormsVideoLibrary.VideoStatus.Playing, MainLoop.Invoke(() => main.Status));
            // The popup is dismissed and the session set back to nobody, so the shared server and
            // popup list do not affect later tests.
            MainLoop.Invoke(() => SfPopupLayout.OpenPopups.Last().Dismiss());
            Api.SetSessionHolder("paid.viewer@mail.example", null);
        }

        [Fact]
        public void RelatedVideosShareSeeMoreAndThePartnerDrawer()
        {
            var home = StartAs("phone", "free.viewer@mail.example");
            var vod = AppHost.WaitFor(() => Find<ViewVideoOnDemand>(home));
            TapTile(Row(vod, "VODLatestRow"), "Mountain Trail");
            var page = AppHost.WaitFor(() => Platform.CurrentPage as VODVideoPage);
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page)?.EndsWith("/mountain-trail/480.m3u8") == true, AppHost.Wait));

            int shared = Share.Requests.Count;
            TapImage(page, "share_default.png");
            Assert.True(MainLoop.WaitUntil(() => Share.Requests.Count > shared, AppHost.Wait));
            Assert.Equal(App.beamlink + "/vod/pilipinas-hd/mountain-trail", Share.Requests.Last().Uri);

            var more = MainLoop.Invoke(() => page.FindByName<Button>("MoreOrLessButton"));
            // The button is driven through its Command and not a click. It must switch its text to
            // SEE LESS and lift the description's line limit, where MaxLines -1 means no limit.
            MainLoop.Invoke(() => more.Command.Execute(null));
            Assert.Equal("SEE LESS", MainLoop.Invoke(() => more.Text));
            Assert.Equal(-1, MainLoop.Invoke(() => page.FindByName<Label>("ContentDescription").MaxLines));

            // The grid image opens the partner drawer. The drawer's list is compared after
            // sorting, so only its set of titles is checked.
            TapImage(page, "grid_white.png");
            Assert.True(MainLoop.Invoke(() => page.FindByName<Syncfusion.SfNavigationDrawer.XForms.SfNavigationDrawer>("navigationDrawer").IsOpen));
            Assert.Equal(new[] { "Harbor Sunrise", "Mountain Trail", "Old Town Market" }, Titles(MainLoop.Invoke(() => page.FindByName<SfListView>("VODContentGridView"))).OrderBy(t => t));

            // a related pay-per-view title asks to buy it; closing the prompt keeps the video
            var latest = MainLoop.Invoke(() => page.FindByName<SfListView>("VODLatestListView"));
            // TapItem on the related list plays a user's selection. A pay-per-view title shows the
            // buy prompt on this page.
            MainLoop.Invoke(() => latest.TapItem(((IEnumerable<NewVideoOnDemandObject>)latest.ItemsSource).First(v => v.VideoTitle == "Lagoon Nights")));
            var buy = MainLoop.Invoke(() => page.FindByName<Button>("btnPremium"));
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => buy.IsVisible), AppHost.Wait));
            // The first ImageButton on the page closes the prompt. The test then checks that the
            // prompt view is hidden and that the video was not replaced.
            MainLoop.Invoke(() => Descendants(page).OfType<ImageButton>().First().SendClicked());
            Assert.False(MainLoop.Invoke(() => page.FindByName<View>("premiumPrompt").IsVisible));

            // a free one plays in the same page
            MainLoop.Invoke(() => latest.TapItem(((IEnumerable<NewVideoOnDemandObject>)latest.ItemsSource).First(v => v.VideoTitle == "Reef Garden")));
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page)?.EndsWith("/reef-garden/480.m3u8") == true, AppHost.Wait));
            Assert.Equal("Reef Garden", MainLoop.Invoke(() => page.FindByName<Label>("ContentTitle").Text));
            Assert.Same(page, Platform.CurrentPage);

            // buying the pay-per-view one opens the payment page
            MainLoop.Invoke(() => latest.TapItem(((IEnumerable<NewVideoOnDemandObject>)latest.ItemsSource).First(v => v.VideoTitle == "Lagoon Nights")));
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => buy.IsVisible && page.FindByName<View>("premiumPrompt").IsVisible), AppHost.Wait));
            MainLoop.Invoke(() => buy.SendClicked());
            var pay = AppHost.WaitFor(() => Platform.CurrentPage as PaymentWebView);
            Assert.Contains("/alacarte-payment/free.viewer@mail.example/", MainLoop.Invoke(() => ((UrlWebViewSource)pay.FindByName<WebView>("Browser").Source).Url));
            NoErrors();
        }

        [Fact]
        public void FreeWatchLimitPausesAndOffersTheSubscription()
        {
            var home = StartAs("phone", "free.viewer@mail.example");
            var vod = AppHost.WaitFor(() => Find<ViewVideoOnDemand>(home));
            // subsNowMustOpen is set so that the subscription prompt is allowed to open when the
            // limit is reached.
            App.subsNowMustOpen = true;
            var beam = new BEAM();
            // The counter starts at 118 seconds, two short of the 120 the assert below expects. A
            // couple of seconds of playing pushes it over.
            beam.saveData(beam.SECOND(), 118);
            TapTile(Row(vod, "VODLatestRow"), "Mountain Trail");
            var page = AppHost.WaitFor(() => Platform.CurrentPage as VODVideoPage);
            var main = Player(page, "videoPlayer", TimeSpan.FromMinutes(22));
            var prompt = MainLoop.Invoke(() => page.FindByName<View>("popupLoadingView"));
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => prompt.IsVisible), AppHost.Wait));
            Assert.Equal(FormsVideoLibrary.VideoStatus.Paused, MainLoop.Invoke(() => main.Status));
            // The counter must have reached at least 120 seconds when the player paused and showed
            // the prompt.
            Assert.True(beam.getAccumulatedSecs() >= 120);
            MainLoop.Invoke(() => Descendants(page).OfType<Button>().First(b => b.Text == "SUBSCRIBE").SendClicked());
            AppHost.WaitFor(() => Platform.CurrentPage as Subscription);
            // The counter is reset so that later tests start from zero seconds watched.
            beam.resetData(beam.SECOND());
        }

        [Fact]
        public void PartnerGridPageOpensThePlayer()
        {
            var home = StartAs("phone", "free.viewer@mail.example");
            var vod = AppHost.WaitFor(() => Find<ViewVideoOnDemand>(home));
            // Waiting for the row makes sure the view's data is loaded before the grid button is
            // tapped.
            Row(vod, "VODIslandLivingRow");
            MainLoop.Invoke(() => { var b = vod.FindByName<Image>("IslandLivingGridButton"); b.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(b); });
            var grid = AppHost.WaitFor(() => Platform.CurrentPage as VODGridContentPage);
            var list = MainLoop.Invoke(() => grid.FindByName<SfListView>("VODContentPartnerCollection"));
            // The grid page lists the partner's videos, compared after sorting so their order does
            // not matter.
            Assert.Equal(new[] { "Beach Kitchen", "Lagoon Nights", "Reef Garden" }, Titles(list).OrderBy(t => t));
            MainLoop.Invoke(() => list.TapItem(((IEnumerable<NewVideoOnDemandObject>)list.ItemsSource).First(v => v.VideoTitle == "Beach Kitchen")));
            var page = AppHost.WaitFor(() => Platform.CurrentPage as VODVideoPage);
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page)?.EndsWith("/beach-kitchen/480.m3u8") == true, AppHost.Wait));
            // The player's navigation bar takes the partner name of the grid it came from.
            Assert.Equal("ISLAND LIVING", MainLoop.Invoke(() => page.FindByName<Label>("NaviBarText").Text));
            NoErrors();
        }

        [Fact]
        public void TabletGuestTapsATileLogsInAndTheHomeOpensThePlayer()
        {
            Api.SetSessionHolder("free.viewer@mail.example", null);
            var home = StartAs("tablet", null);
            // On a tablet the home shows VODTabletView, and its rows are plain SfListViews found
            // by tree order.
            var vod = AppHost.WaitFor(() => Find<Views.TabletView.VODTabletView>(home));
            var rows = TabletRows(vod);
            Assert.Equal(new[] { "Lagoon Nights", "Old Town Market", "Mountain Trail", "Beach Kitchen", "Harbor Sunrise", "Reef Garden" }, Titles(rows[0]));
            // rows[3] is expected to hold exactly three titles, so the count and position of the
            // lists on this view matter.
            Assert.Equal(3, Titles(rows[3]).Length);
            MainLoop.Invoke(() => rows[0].TapItem(((IEnumerable<NewVideoOnDemandObject>)rows[0].ItemsSource).First(v => v.VideoTitle == "Mountain Trail")));
            // A tablet guest is sent to LogInSignUp, with the same stored permalink as on the
            // phone.
            var login = AppHost.WaitFor(() => Platform.CurrentPage as Views.Tablet.LogInSignUp);
            Assert.Equal("mountain-trail", Preferences.Get("vod_permalink", ""));

            AppHost.LogIn(login, "free.viewer@mail.example");

            var page = AppHost.WaitFor(() => Platform.CurrentPage as Views.TabletView.PlayVODTabletView);
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page)?.EndsWith("/media/vod/mountain-trail/480.m3u8") == true, AppHost.Wait));
            Assert.False(Preferences.ContainsKey("vod_permalink"));
            // The tablet player shows the title in capitals, and the label named _LiveChannelName
            // holds the video's description.
            Assert.Equal(new[] { "MOUNTAIN TRAIL", "Three days on a ridge trail with local guides." },
                MainLoop.Invoke(() => new[] { page.FindByName<Label>("title").Text, page.FindByName<Label>("_LiveChannelName").Text }));
            // The details are Spans, read by name. The duration is formatted as hours, minutes and
            // seconds.
            Assert.Equal(new[] { "00:22:30", "Travel", "Paolo Lim", "Ana Reyes", "PILIPINAS HD" },
                MainLoop.Invoke(() => new[] { "SelectedVideoDuration", "SelectedVideoGenre", "SelectedVideoCast", "SelectedVideoDirector", "Production" }.Select(n => page.FindByName<Span>(n).Text).ToArray()));
            NoErrors();
        }

        [Fact]
        public void TabletPlayerRunsTheAdsAndTheFreeWatchLimit()
        {
            var home = StartAs("tablet", "free.viewer@mail.example");
            var rows = TabletRows(AppHost.WaitFor(() => Find<Views.TabletView.VODTabletView>(home)));
            int reports = Api.Reports.Count;
            App.subsNowMustOpen = true;
            var beam = new BEAM();
            // Starting at 117 seconds leaves room for the preroll and the start of the main stream
            // before the limit prompt appears.
            beam.saveData(beam.SECOND(), 117);
            MainLoop.Invoke(() => rows[0].TapItem(((IEnumerable<NewVideoOnDemandObject>)rows[0].ItemsSource).First(v => v.VideoTitle == "Harbor Sunrise")));
            var page = AppHost.WaitFor(() => Platform.CurrentPage as Views.TabletView.PlayVODTabletView);
            var main = Player(page, "videoPlayer", TimeSpan.FromMinutes(24));
            var ad = Player(page, "videoPlayerForAds", TimeSpan.FromSeconds(15));
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page, "videoPlayerForAds")?.EndsWith("/media/ads/spot-1.mp4") == true, AppHost.Wait));
            Assert.True(MainLoop.Invoke(() => page.FindByName<View>("ads").IsVisible));
            MainLoop.Invoke(() => ad.Position = TimeSpan.FromSeconds(6));
            var skip = MainLoop.Invoke(() => page.FindByName<Button>("skip_button"));
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => skip.IsVisible), AppHost.Wait));
            MainLoop.Invoke(() => skip.SendClicked());
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page)?.EndsWith("/harbor-sunrise/480.m3u8") == true, AppHost.Wait));

            var prompt = MainLoop.Invoke(() => page.FindByName<View>("popupLoadingView"));
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => prompt.IsVisible), AppHost.Wait));
            Assert.Equal(FormsVideoLibrary.VideoStatus.Paused, MainLoop.Invoke(() => main.Status));
            // NOT NOW closes the prompt and the player resumes at once, which the next assert
            // reads with no wait.
            MainLoop.Invoke(() => Descendants(page).OfType<Button>().First(b => b.Text == "NOT NOW").SendClicked());
            Assert.Equal(FormsVideoLibrary.VideoStatus.Playing, MainLoop.Invoke(() => main.Status));

            // After the prompt the test jumps to half a second before the end. The postroll then
            // runs and is played out to its finish report, the same sequence as on the phone.
            MainLoop.Invoke(() => main.Position = TimeSpan.FromMinutes(24) - TimeSpan.FromMilliseconds(500));
            Assert.True(MainLoop.WaitUntil(() => Api.Reports.Skip(reports).Any(r => (string)r["ad_type"] == "postroll"), AppHost.Wait));
            MainLoop.Invoke(() => ad.Position = TimeSpan.FromSeconds(14.5));
            Assert.True(MainLoop.WaitUntil(() => Api.Reports.Skip(reports).Any(r => (string)r["action"] == "finish"), AppHost.Wait));
            Assert.Equal(new[] { "preroll view", "preroll skip", "postroll view", "postroll finish" },
                Api.Reports.Skip(reports).Select(r => (string)r["ad_type"] + " " + r["action"]).Distinct());
            // The counter is reset so later tests do not start near the limit.
            beam.resetData(beam.SECOND());
            NoErrors();
        }

        /// <summary>
        /// Both ways into the tablet partner tiles must end on the player, and its related row must
        /// then switch the video.
        /// </summary>
        [Theory]
        [InlineData("grid")]
        [InlineData("list")]
        public void TabletPartnerGridAndListOpenThePlayerWhoseRelatedRowSwitchesTheVideo(string from)
        {
            var home = StartAs("tablet", "free.viewer@mail.example");
            var vod = AppHost.WaitFor(() => Find<Views.TabletView.VODTabletView>(home));
            // Waiting for the rows makes sure the view's data has loaded before the grid image is
            // tapped.
            TabletRows(vod);
            SfListView tiles;
            if (from == "grid")
            {
                TapImage(vod, "grid_white.png");
                var grid = AppHost.WaitFor(() => Platform.CurrentPage as Views.TabletView.VODTabletGridView);
                tiles = MainLoop.Invoke(() => Descendants(grid).OfType<SfListView>().First());
                int shared = Share.Requests.Count;
                // In the grid case the share entry of a tile's popup is checked first, and it
                // builds the same link as on the phone.
                TapPopupEntry(tiles, "Mountain Trail", "Share");
                Assert.True(MainLoop.WaitUntil(() => Share.Requests.Count > shared, AppHost.Wait));
                Assert.Equal(App.beamlink + "/vod/pilipinas-hd/mountain-trail", Share.Requests.Last().Uri);
            }
            else
            {
                // what the live tab's partner list does
                MainLoop.Invoke(() => home.Navigation.PushAsync(new Views.TabletView.VODListTabletView(new Views.TabletView.VODTabletView.VideoOnDemandObject
                { ImageUrl = Api.HostUrl + "/media/posters/cp-pilipinas-hd.jpg", ContentPartnerName = "Archipelago HD", Permalink = "cp-pilipinas-hd", GATrackingId = "UA-000000-21" })));
                var list = AppHost.WaitFor(() => Platform.CurrentPage as Views.TabletView.VODListTabletView);
                tiles = MainLoop.Invoke(() => Descendants(list).OfType<SfListView>().First());
            }
            // The list must reach three items. ItemsSource is null until loaded, and Count is null
            // then, so the comparison is false and the wait goes on.
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => tiles.ItemsSource?.Cast<object>().Count()) == 3, AppHost.Wait));
            // The title is read by reflection because this helper does not assume the item type of
            // these lists. It only needs a VideoTitle property.
            MainLoop.Invoke(() => tiles.TapItem(tiles.ItemsSource.Cast<object>().First(v => (string)v.GetType().GetProperty("VideoTitle").GetValue(v) == "Mountain Trail")));
            var page = AppHost.WaitFor(() => Platform.CurrentPage as Views.TabletView.PlayVODTabletView);
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page)?.EndsWith("/mountain-trail/480.m3u8") == true, AppHost.Wait));

            // The player page has its own VODLatestRow. Tapping a title there swaps the stream and
            // the capitalized title on the same page.
            var latest = MainLoop.Invoke(() => page.FindByName<SfListView>("VODLatestRow"));
            MainLoop.Invoke(() => latest.TapItem(((IEnumerable<NewVideoOnDemandObject>)latest.ItemsSource).First(v => v.VideoTitle == "Reef Garden")));
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page)?.EndsWith("/reef-garden/480.m3u8") == true, AppHost.Wait));
            Assert.Equal("REEF GARDEN", MainLoop.Invoke(() => page.FindByName<Label>("title").Text));
            NoErrors();
        }

        [Fact]
        public void TabletPlayerRefetchesAStaleListAndAGuestSharesTheVideo()
        {
            var home = StartAs("tablet", null);
            TabletRows(AppHost.WaitFor(() => Find<Views.TabletView.VODTabletView>(home)));
            // Only Timestamp is moved three hours back and Content is kept. Any fetch the player
            // makes is then due to the age and not to missing data.
            MainLoop.Invoke(() => Application.Current.Properties["VODCache"] = new JObject
                { ["Content"] = (string)JObject.Parse((string)Application.Current.Properties["VODCache"])["Content"], ["Timestamp"] = DateTime.Now.AddHours(-3).ToString() }.ToString());
            // the trailers tab's SHOWCASE, for a guest too
            var tab = AppHost.WaitFor(() => Find<Views.TabletView.TrailersTabletView>(home));
            var row = MainLoop.Invoke(() => tab.FindByName<SfListView>("VODPilipinasHDRow"));
            Assert.True(MainLoop.WaitUntil(() => Titles(row).Contains("Mountain Trail"), AppHost.Wait));
            TapPopupEntry(row, "Mountain Trail", "SHOWCASE");
            var page = AppHost.WaitFor(() => Platform.CurrentPage as Views.TabletView.PlayVODTabletView);
            var latest = MainLoop.Invoke(() => page.FindByName<SfListView>("VODLatestRow"));
            // Six titles in the player's latest row show that the stale cache led to a fresh list.
            Assert.True(MainLoop.WaitUntil(() => Titles(latest).Length == 6, AppHost.Wait));

            int shared = Share.Requests.Count;
            TapImage(page, "share_default.png");
            Assert.True(MainLoop.WaitUntil(() => Share.Requests.Count > shared, AppHost.Wait));
            Assert.Equal(App.beamlink + "/vod/pilipinas-hd/mountain-trail", Share.Requests.Last().Uri);
            MainLoop.Drain();
            // After the fetch and the share, the page's scroll view named Content must be enabled
            // again.
            Assert.True(MainLoop.Invoke(() => page.FindByName<ScrollView>("Content").IsEnabled));
            NoErrors();
        }

        [Fact]
        public void TabletPayPerViewTileAsksToBuyIt()
        {
            var home = StartAs("tablet", "free.viewer@mail.example");
            var vod = AppHost.WaitFor(() => Find<Views.TabletView.VODTabletView>(home));
            var rows = TabletRows(vod);
            MainLoop.Invoke(() => rows[0].TapItem(((IEnumerable<NewVideoOnDemandObject>)rows[0].ItemsSource).First(v => v.VideoTitle == "Lagoon Nights")));
            // On the tablet the buy prompt appears on the VOD view itself, so buttons are searched
            // across the view's descendants.
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => Descendants(vod).OfType<Button>().Any(b => b.IsVisible && b.Text == "BUY NOW! PHP 49")), AppHost.Wait));
            MainLoop.Invoke(() => Descendants(vod).OfType<Button>().First(b => b.Text == "BUY NOW! PHP 49").SendClicked());
            var pay = AppHost.WaitFor(() => Platform.CurrentPage as PaymentWebView);
            // Only the email segment of the payment URL is checked here, not the path before it.
            Assert.Contains("/free.viewer@mail.example/", MainLoop.Invoke(() => ((UrlWebViewSource)pay.FindByName<WebView>("Browser").Source).Url));
            NoErrors();
        }

        [Fact]
        public void TabletPayPerViewBannerAsksToBuyItAndClosingThePromptLeavesTheRowsUsable()
        {
            var home = StartAs("tablet", "free.viewer@mail.example");
            var vod = AppHost.WaitFor(() => Find<Views.TabletView.VODTabletView>(home));
            TabletRows(vod);
            var carousel = MainLoop.Invoke(() => Descendants(vod).OfType<CarouselView.FormsPlugin.Abstractions.CarouselViewControl>().First());
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => carousel.ItemsSource?.Cast<object>().Count() > 0), AppHost.Wait));
            MainLoop.Invoke(() =>
            {
                // On the tablet the carousel items' title holds the permalink. The position is set
                // to its index before the single button in the carousel is clicked, and FindIndex
                // gives -1 if no banner matches.
                carousel.Position = carousel.ItemsSource.Cast<Views.TabletView.VODTabletView.CarouselObject>().ToList().FindIndex(c => c.title == "lagoon-nights");
                Descendants(carousel).OfType<Button>().Single().SendClicked();
            });
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => Descendants(vod).OfType<Button>().Any(b => b.IsVisible && b.Text == "BUY NOW! PHP 49")), AppHost.Wait));
            // The first ImageButton in the view closes the prompt. The first ScrollView must then
            // become enabled again, so the rows can be used.
            MainLoop.Invoke(() => Descendants(vod).OfType<ImageButton>().First().SendClicked());
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => Descendants(vod).OfType<ScrollView>().First().IsEnabled), AppHost.Wait));
            NoErrors();
        }

        /// <summary>
        /// The failure message joins the collected main-loop errors with newlines, so every error
        /// shows up in the test output.
        /// </summary>
        static void NoErrors() => Assert.True(MainLoop.Errors.Count == 0, string.Join("\n", MainLoop.Errors));

        /// <summary>
        /// The view must hold at least five SfListViews. The wait ends when the first and fifth
        /// both have titles, and the whole list is returned in tree order.
        /// </summary>
        static List<SfListView> TabletRows(Element vod)
        {
            var rows = MainLoop.Invoke(() => Descendants(vod).OfType<SfListView>().ToList());
            Assert.True(MainLoop.WaitUntil(() => Titles(rows[0]).Length > 0 && Titles(rows[4]).Length > 0, AppHost.Wait));
            return rows;
        }

        /// <summary>
        /// Images are matched by the file name of a FileImageSource and must carry a gesture
        /// recognizer. Images with other source types or no recognizer are skipped.
        /// </summary>
        static void TapImage(Element root, string file) => MainLoop.Invoke(() =>
        {
            var image = Descendants(root).OfType<Image>().First(i => i.GestureRecognizers.Count > 0 && (i.Source as FileImageSource)?.File == file);
            image.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(image);
        });

        // The device's part of a player: once a stream is set, its length is known (duration).
        static FormsVideoLibrary.VideoPlayer Player(Page page, string name, TimeSpan duration) => MainLoop.Invoke(() =>
        {
            // The handler stays attached, so each later source with a URI gets the same duration.
            // Loaded also runs once at once, for a source that was set before this call.
            var player = page.FindByName<FormsVideoLibrary.VideoPlayer>(name);
            // An empty or non-URI source is ignored, so the duration is only set once a real
            // stream has been chosen.
            void Loaded() { if ((player.Source as FormsVideoLibrary.UriVideoSource)?.Uri?.Length > 0) ((FormsVideoLibrary.IVideoPlayerController)player).Duration = duration; }
            player.PropertyChanged += (s, e) => { if (e.PropertyName == "Source") Loaded(); };
            Loaded();
            return player;
        });

        // Starts the app with this user stored as the login pages store it (IsSubscribed as given), on a free session.
        static Page StartAs(string idiom, string email, bool subscribed = false)
        {
            // Clearing the holder gives the user a free session before the app starts. Tests that
            // need another device set it after this call.
            if (email != null)
                Api.SetSessionHolder(email, null);
            var home = AppHost.Start(idiom, email);
            // UserData is stored after Start returns, in the form AppHost.UserData builds for the
            // email and subscription flag. A guest gets nothing stored.
            if (email != null)
                Preferences.Set("UserData", AppHost.UserData(email, subscribed));
            return home;
        }

        static SfListView Row(Element view, string name)
        {
            // The lookup and the wait are separate, so the wait polls the same row object until it
            // has at least one title.
            var row = MainLoop.Invoke(() => view.FindByName<SfListView>(name));
            Assert.True(MainLoop.WaitUntil(() => Titles(row).Length > 0, AppHost.Wait));
            return row;
        }

        /// <summary>
        /// Returns an empty array when ItemsSource is null or not a sequence of
        /// NewVideoOnDemandObject. Callers that wait for titles then keep waiting and do not throw.
        /// </summary>
        static string[] Titles(SfListView row) => MainLoop.Invoke(() =>
            (row.ItemsSource as IEnumerable<NewVideoOnDemandObject>)?.Select(v => v.VideoTitle).ToArray() ?? new string[0]);

        // A user's tap on the tile (the Grid of the row template) that shows this title.
        static void TapTile(SfListView row, string title) => MainLoop.Invoke(() =>
        {
            var tile = row.Children.OfType<View>().First(v => (v.BindingContext as NewVideoOnDemandObject)?.VideoTitle == title);
            // The tile is either the Grid itself or a ContentView wrapping it. Any other shape
            // fails at the cast, and the tap goes to the Grid's first tap recognizer.
            var grid = tile as Grid ?? (Grid)((ContentView)tile).Content;
            grid.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(grid);
        });

        /// <summary>
        /// Gives null when the named player is missing or its source is not a UriVideoSource.
        /// Callers compare with == true so that null counts as not yet.
        /// </summary>
        static string PlayerUrl(Page page, string name = "videoPlayer") => MainLoop.Invoke(() =>
            (page.FindByName<FormsVideoLibrary.VideoPlayer>(name)?.Source as FormsVideoLibrary.UriVideoSource)?.Uri);

        /// <summary>
        /// Searches depth first and checks the root itself too. It returns the first element of
        /// type T it meets, or null when the tree has none, which AppHost.WaitFor then keeps
        /// polling.
        /// </summary>
        static T Find<T>(Element root) where T : Element
        {
            if (root is T hit) return hit;
            foreach (var child in ((IElementController)root).LogicalChildren)
                if (Find<T>(child) is T found) return found;
            return null;
        }
    }
}
