/*
 * Drives the app's Live TV screens end to end on its UI loop, against a shared fake server that
 * records requests, ad reports, view logs, watch history and which device holds each account's
 * session. Each test starts the app as a guest or as an account, reaches the phone channel list,
 * the phone player, the tablet tab or the tablet player through the helpers at the bottom, then
 * taps controls or sets player state and polls with Until until the screen or the server shows the
 * result. The server's lists, the popup list and the share list outlive a single test, so tests
 * read their counts first and inspect only later entries with Skip. Static "today" fields of the
 * player types and the off-air window fields are rewritten by reflection, and Dispose puts the
 * static ones back after every test. Most tests end by asserting that the UI loop logged no
 * errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using FormsVideoLibrary;
using MileTro.Models;
using MileTro.Views;
using Newtonsoft.Json.Linq;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MileTro.Tests
{
    // Live TV: the channel list (ViewLiveTv), the phone player (LiveTvContentPage), the tablet pages and LiveTvPage.
    // The player plays nothing by itself: tests tell it what the device would (ad duration, position, status).
    // Off-air hours are moved through the fields holding the window; the free-watch limit through BEAM's stored seconds.
    public class LiveTvTests : IDisposable
    {
        /// <summary>
        /// One server instance serves every test. Its Requests, Reports, ViewLogs and WatchHistory
        /// keep growing across tests, which is why tests compare against counts taken at their
        /// start.
        /// </summary>
        static readonly BeamApi.Server Api = AppHost.Api;
        /// <summary>
        /// AdLengthKnown sets this as the ad player's Duration, and tests set Position to it to
        /// make the page treat the ad as finished.
        /// </summary>
        static readonly TimeSpan AdLength = TimeSpan.FromSeconds(15);   // the stand-in VAST spot's <Duration>

        // The players' off-air day back to what their type initializers take.
        public void Dispose()
        {
            // xUnit builds a new instance per test and calls Dispose after each one. ChannelList
            // and TabletPlayer move these statics two days back, so without this reset that shift
            // would carry over into the next test.
            SetStatic(typeof(LiveTvContentPage), "today", DateTime.Today);
            SetStatic(typeof(Views.TabletView.PlayLiveTvTabletView), "today", DateTime.Now);
        }

        [Fact]
        public void ChannelListLoadsAndATapPlaysTheChannel()
        {
            // OpenChannel waits for all three rows, moves the off-air windows away from now and
            // taps the row. The stream URL is the server host plus /media/live/ plus the permalink
            // plus .m3u8.
            var page = OpenChannel("free.viewer@mail.example", "harbor-sports");
            var video = Player(page, "videoPlayer");
            Assert.True(Until(() => video.Status == VideoStatus.Playing && Uri(video) == Api.HostUrl + "/media/live/harbor-sports.m3u8"));
            Assert.True(Until(() => page.FindByName<Label>("ContentTitle").Text == "Harbor Sports"));
            // Each recorded request is a space-separated string whose second token is the path, so
            // only the path is compared.
            Assert.True(Until(() => Api.Requests.Any(r => r.Split(' ')[1] == "/api/v1/auth/create_user_session")));
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void FreeViewerGetsBannerAndPrerollThenTheStreamWithViewLogs()
        {
            // Both lists already hold entries from earlier tests, so only those after these counts
            // belong to this run.
            int reports = Api.Reports.Count, logs = Api.ViewLogs.Count;
            var page = OpenChannel("free.viewer@mail.example", "daybreak-news");
            Assert.True(Until(() => page.FindByName<Label>("ContentDescription").Text == "News, weather and traffic from early morning to late night."));
            // The free account gets the banner area shown on the player page.
            Assert.True(Until(() => page.FindByName<View>("ads").IsVisible));

            var ad = Player(page, "videoPlayerForAds");
            var video = Player(page, "videoPlayer");
            // The preroll is on the separate ad player, and a "view" report is sent for it with
            // the ad type and the viewer's email.
            Assert.True(Until(() => ad.Status == VideoStatus.Playing && Uri(ad) == Api.HostUrl + "/media/ads/spot-1.mp4"));
            Assert.True(Until(() => Api.Reports.Skip(reports).Any(r => (string)r["action"] == "view" && (string)r["ad_type"] == "preroll" && (string)r["email"] == "free.viewer@mail.example")));
            // Status is read on the UI loop. The live stream must not play while the preroll runs.
            Assert.NotEqual(VideoStatus.Playing, MainLoop.Invoke(() => video.Status));

            // Position reaching the Duration set by AdLengthKnown (15 s = 15 s) is what ends the
            // ad. A "finish" report follows, then the live stream starts on the main player.
            MainLoop.Invoke(() => ad.Position = AdLength);
            Assert.True(Until(() => Api.Reports.Skip(reports).Any(r => (string)r["action"] == "finish")));
            Assert.True(Until(() => video.Status == VideoStatus.Playing && Uri(video) == Api.HostUrl + "/media/live/daybreak-news.m3u8"));

            // View logs get their own 15 s limit instead of AppHost.Wait. The watch history entry
            // for the same content is checked after that.
            Assert.True(MainLoop.WaitUntil(() => Api.ViewLogs.Skip(logs).Any(l => (string)l["contentId"] == "901"), TimeSpan.FromSeconds(15)));
            Assert.True(Until(() => Api.WatchHistory.Any(h => (string)h["consumerEmail"] == "free.viewer@mail.example" && (string)h["contentId"] == "901")));
            Assert.Empty(MainLoop.Errors);
        }

        /// <summary>
        /// Which obstacle a gate theory sets up before the tap. None is used only by the tablet
        /// theory.
        /// </summary>
        public enum Gate { None, Guest, SecondDevice, OffAir }

        [Theory]
        [InlineData(Gate.Guest)]
        [InlineData(Gate.SecondDevice)]
        [InlineData(Gate.OffAir)]
        public void TapGatesKeepThePlayerClosed(Gate gate)
        {
            // A guest starts with a null email, so ChannelList leaves the session holder alone.
            var list = ChannelList(gate == Gate.Guest ? null : "free.viewer@mail.example");
            int popups = SfPopupLayout.OpenPopups.Count;
            if (gate == Gate.SecondDevice)
                Api.SetSessionHolder("free.viewer@mail.example", "another-device");
            if (gate == Gate.OffAir)
                OffAir(list, true);
            Tap(list, "family-hour");
            switch (gate)
            {
                case Gate.Guest:
                    // A guest tap goes to Login. It first stores the tapped channel as JSON with
                    // its Permalink, and all three rows as a JSON array.
                    AppHost.WaitFor(() => Platform.CurrentPage as Views.Account.Login);
                    Assert.Equal("family-hour", (string)JObject.Parse(Preferences.Get("live_object", "{}"))["Permalink"]);
                    Assert.Equal(3, JArray.Parse(Preferences.Get("live_channels", "[]")).Count);
                    break;
                case Gate.SecondDevice:
                    // A new popup is detected by the open-popup count rising above the count taken
                    // before the tap.
                    Assert.True(Until(() => SfPopupLayout.OpenPopups.Count > popups));
                    var text = MainLoop.Invoke(() => Find<Label>(SfPopupLayout.OpenPopups.Last().PopupView.Content).Text);
                    Assert.Equal("Your account is in use on another device. Please try again later.", text);
                    // The holder is unchanged, so the refused tap did not take the session over.
                    Assert.Equal("another-device", Api.SessionHolder("free.viewer@mail.example"));
                    break;
                case Gate.OffAir:
                    Assert.True(Until(() => list.FindByName<View>("notBroadcastingPrompt").IsVisible));
                    // The prompt's only button closes it.
                    MainLoop.Invoke(() => Find<Button>(list.FindByName<View>("notBroadcastingPrompt")).SendClicked());
                    Assert.False(MainLoop.Invoke(() => list.FindByName<View>("notBroadcastingPrompt").IsVisible));
                    break;
            }
            // Pending UI work is run first, so a late push of the player would be visible before
            // CurrentPage is checked.
            MainLoop.Drain();
            Assert.IsNotType<LiveTvContentPage>(Platform.CurrentPage);
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void ListComesFromTheCacheUntilStaleAndPullToRefreshReloadsIt()
        {
            var list = ChannelList("free.viewer@mail.example");
            // The cache entry is a JSON string with Content (the list response, itself a JSON
            // string) and Timestamp (DateTime.ToString in the current culture).
            string Cache() => MainLoop.Invoke(() => (string)Application.Current.Properties["liveTvBannerCache"]);
            var cached = JObject.Parse(Cache());
            // Removing index 2 before index 1 keeps the indexes valid on the three-row list and
            // leaves only the first channel. That makes a cached read (1 row) easy to tell from a
            // network read (3 rows).
            var oneChannel = JObject.Parse((string)cached["Content"]);
            ((JArray)oneChannel["data"]).RemoveAt(2);
            ((JArray)oneChannel["data"]).RemoveAt(1);

            // A fresh cache is read as it is; one older than two hours is fetched again.
            MainLoop.Invoke(() => Application.Current.Properties["liveTvBannerCache"] = new JObject { ["Content"] = oneChannel.ToString(), ["Timestamp"] = DateTime.Now.AddMinutes(-5).ToString() }.ToString());
            // A newly constructed list reads the cache in its own constructor. At five minutes old
            // the edited one-row content is used.
            var fromCache = MainLoop.Invoke(() => new ViewLiveTv());
            Assert.True(Until(() => Rows(fromCache).Count == 1));
            // Three hours is past the two-hour limit, so the list fetches again and shows all
            // three rows.
            MainLoop.Invoke(() => Application.Current.Properties["liveTvBannerCache"] = new JObject { ["Content"] = oneChannel.ToString(), ["Timestamp"] = DateTime.Now.AddHours(-3).ToString() }.ToString());
            var stale = MainLoop.Invoke(() => new ViewLiveTv());
            Assert.True(Until(() => Rows(stale).Count == 3));

            // Pulling reloads from the network and stamps the cache anew.
            MainLoop.Invoke(() => Application.Current.Properties["liveTvBannerCache"] = new JObject { ["Content"] = oneChannel.ToString(), ["Timestamp"] = DateTime.Now.AddMinutes(-5).ToString() }.ToString());
            // A fresh one-row cache again, so a later count of 3 can only come from the pull.
            var pulled = MainLoop.Invoke(() => new ViewLiveTv());
            Assert.True(Until(() => Rows(pulled).Count == 1));
            // Pull starts the refresh as a user's drag would. The test waits for both the full
            // list and IsRefreshing falling back to false.
            MainLoop.Invoke(() => pulled.FindByName<Syncfusion.SfPullToRefresh.XForms.SfPullToRefresh>("pullToRefresh").Pull());
            Assert.True(Until(() => Rows(pulled).Count == 3 && !pulled.FindByName<Syncfusion.SfPullToRefresh.XForms.SfPullToRefresh>("pullToRefresh").IsRefreshing));
            // The timestamp is parsed back the way it was written and must now be under a minute
            // old.
            Assert.True(DateTime.Now - DateTime.Parse((string)JObject.Parse(Cache())["Timestamp"]) < TimeSpan.FromMinutes(1));
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void SkippablePrerollShowsSkipAfterFiveSeconds()
        {
            int reports = Api.Reports.Count;
            var page = OpenChannel("free.viewer@mail.example", "daybreak-news");
            var ad = Player(page, "videoPlayerForAds");
            // The button is looked up once and watched as the ad position moves.
            var skip = MainLoop.Invoke(() => page.FindByName<Button>("skip_button"));
            Assert.True(Until(() => ad.Status == VideoStatus.Playing));
            // At 4 s the button must still be hidden. Drain lets any reaction to the new position
            // run before visibility is read.
            MainLoop.Invoke(() => ad.Position = TimeSpan.FromSeconds(4));
            MainLoop.Drain();
            Assert.False(MainLoop.Invoke(() => skip.IsVisible));
            // 5 s is the first position at which the skip button appears.
            MainLoop.Invoke(() => ad.Position = TimeSpan.FromSeconds(5));
            Assert.True(Until(() => skip.IsVisible));

            MainLoop.Invoke(() => skip.SendClicked());
            var video = Player(page, "videoPlayer");
            Assert.True(Until(() => video.Status == VideoStatus.Playing && Uri(video).EndsWith("/daybreak-news.m3u8")));
            // The skip report carries the ad's table id as sent by the server's ad settings.
            Assert.True(Until(() => Api.Reports.Skip(reports).Any(r => (string)r["action"] == "skip" && (string)r["ad_table_id"] == "11")));
            Assert.False(MainLoop.Invoke(() => skip.IsVisible));
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void MidrollInterruptsTheStreamAtItsTimeAndHandsBack()
        {
            int reports = Api.Reports.Count;
            var page = OpenChannel("free.viewer@mail.example", "daybreak-news");
            var ad = Player(page, "videoPlayerForAds");
            var video = Player(page, "videoPlayer");
            Assert.True(Until(() => ad.Status == VideoStatus.Playing));
            MainLoop.Invoke(() => ad.Position = AdLength);
            Assert.True(Until(() => video.Status == VideoStatus.Playing));

            // The midroll's time (60 s in the ad settings) is brought down to 1 s of watching.
            var midrolls = MainLoop.Invoke(() => Get<ObservableCollection<TestAds>>(page, "MidrollAds"));
            Assert.Equal("60", midrolls.Single().ad_time);
            // Editing the live object in the collection is enough for the page to fire the midroll
            // after one second of stream.
            MainLoop.Invoke(() => midrolls[0].ad_time = "1");
            Assert.True(Until(() => Api.Reports.Skip(reports).Any(r => (string)r["action"] == "view" && (string)r["ad_type"] == "midroll")));
            // While the midroll runs, the stream is paused rather than stopped, and the ad player
            // plays.
            Assert.Equal(VideoStatus.Paused, MainLoop.Invoke(() => video.Status));
            Assert.Equal(VideoStatus.Playing, MainLoop.Invoke(() => ad.Status));
            // 6 s is past the 5 s at which a preroll offers skip.
            MainLoop.Invoke(() => ad.Position = TimeSpan.FromSeconds(6));
            MainLoop.Drain();
            Assert.False(MainLoop.Invoke(() => page.FindByName<Button>("skip_button").IsVisible));   // not skippable

            MainLoop.Invoke(() => ad.Position = AdLength);
            // Two finish reports are expected in total: the preroll's earlier and now the
            // midroll's.
            Assert.True(Until(() => Api.Reports.Skip(reports).Count(r => (string)r["action"] == "finish") == 2));
            Assert.True(Until(() => video.Status == VideoStatus.Playing));
            Assert.Empty(MainLoop.Errors);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SubscriberWatchesWithoutAdsUnderTheSingleSessionRule(bool anotherDeviceTakesOver)
        {
            // Both counts are taken before the app starts, so any ad report or popup from this
            // test shows up as a rise.
            int reports = Api.Reports.Count, popups = SfPopupLayout.OpenPopups.Count;
            // subscribed sets UserData with the subscription flag before the row is tapped, so the
            // page treats the viewer as paying.
            var page = OpenChannel("paid.viewer@mail.example", "daybreak-news", subscribed: true);
            var video = Player(page, "videoPlayer");
            Assert.True(Until(() => Uri(video)?.EndsWith("/daybreak-news.m3u8") == true));
            Assert.False(MainLoop.Invoke(() => page.FindByName<View>("ads").IsVisible));
            // No ad is loaded at all for a subscriber, and the banner area stays hidden.
            Assert.Null(MainLoop.Invoke(() => Player(page, "videoPlayerForAds").Source));

            // The stream is ready (the device pauses it, AutoPlay is off) and the user presses play.
            if (anotherDeviceTakesOver)
                Api.SetSessionHolder("paid.viewer@mail.example", "another-device");
            // Status has no public setter, so it is set through IVideoPlayerController, the
            // interface the platform renderer reports through.
            MainLoop.Invoke(() => ((IVideoPlayerController)video).Status = VideoStatus.Paused);
            MainLoop.Invoke(() => page.FindByName<Button>("videoPlayButton").SendClicked());
            if (anotherDeviceTakesOver)
            {
                Assert.True(Until(() => SfPopupLayout.OpenPopups.Count > popups));
                Assert.NotEqual(VideoStatus.Playing, MainLoop.Invoke(() => video.Status));
                // Dismissing the popup directly is enough to send the user off the player page.
                MainLoop.Invoke(() => SfPopupLayout.OpenPopups.Last().Dismiss());   // closing the prompt leaves the player
                Assert.True(Until(() => !(Platform.CurrentPage is LiveTvContentPage)));
            }
            else
            {
                // drm is a private field read by reflection, and its s member is what the
                // assertion below watches.
                var drm = MainLoop.Invoke(() => Get<MileTro.DRM>(page, "drm"));
                Assert.True(Until(() => drm.s != null));   // the 30 s session poll is armed
                Assert.Equal(VideoStatus.Playing, MainLoop.Invoke(() => video.Status));
                Assert.Equal(popups, SfPopupLayout.OpenPopups.Count);
            }
            // In both cases a subscriber produces no ad reports.
            Assert.Equal(reports, Api.Reports.Count);
            Assert.Empty(MainLoop.Errors);
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(119, true)]
        public void FreeWatchingStopsAtTwoMinutesWithTheSubscribePrompt(int watchedBefore, bool prompt)
        {
            var page = OpenChannel("free.viewer@mail.example", "harbor-sports");
            System.Threading.Thread.Sleep(1100);   // a player left by the run before may still count its last second
            var video = Player(page, "videoPlayer");
            // BEAM keeps the accumulated free-watch seconds. saveData with the key from SECOND()
            // overwrites the stored count.
            var beam = new BEAM();
            // With 0 stored, the first counted second stays far below the limit. With 119 stored,
            // one more second reaches 120 and the prompt shows.
            MainLoop.Invoke(() => beam.saveData(beam.SECOND(), watchedBefore));
            Assert.True(Until(() => video.Status == VideoStatus.Playing));
            var subscribe = MainLoop.Invoke(() => page.FindByName<View>("popupLoadingView"));
            // The no-prompt case waits until the page's private secs counter has counted at least
            // one second, so the absence of the prompt is checked after counting has started.
            Assert.True(Until(() => prompt ? subscribe.IsVisible : Get<int>(page, "secs") >= 1));
            Assert.Equal(prompt, MainLoop.Invoke(() => subscribe.IsVisible));
            if (prompt)
            {
                Assert.Equal(VideoStatus.Paused, MainLoop.Invoke(() => video.Status));
                // The stored total has reached the two-minute limit (120 s), and the stream was
                // paused rather than left playing.
                Assert.True(beam.getAccumulatedSecs() >= 120);
                // The prompt's SUBSCRIBE NOW button leads to the Subscription page.
                MainLoop.Invoke(() => Find<Button>(subscribe, b => b.Text == "SUBSCRIBE NOW").SendClicked());
                AppHost.WaitFor(() => Platform.CurrentPage as Subscription);
            }
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void AnotherChannelFromTheDrawerPlaysUnlessOffAir()
        {
            var page = OpenChannel("free.viewer@mail.example", "harbor-sports");
            var video = Player(page, "videoPlayer");
            var channels = MainLoop.Invoke(() => page.FindByName<ListView>("ChannelListView"));
            Assert.True(Until(() => video.Status == VideoStatus.Playing));
            // The drawer rows are the same LiveNowObject instances the page updates. The snapshot
            // taken here therefore shows later status changes without being read again.
            var rows = MainLoop.Invoke(() => ((IEnumerable<ViewLiveTv.LiveNowObject>)channels.ItemsSource).ToList());
            Assert.Equal(3, rows.Count);
            Assert.Equal("WATCHING NOW", rows.Single(r => r.Permalink == "harbor-sports").ChannelStatus);

            // NotifyRowTapped takes the row index, found here by permalink.
            MainLoop.Invoke(() => channels.NotifyRowTapped(rows.FindIndex(r => r.Permalink == "family-hour")));
            Assert.True(Until(() => video.Status == VideoStatus.Playing && Uri(video).EndsWith("/family-hour.m3u8")));
            Assert.True(Until(() => page.FindByName<Label>("ContentTitle").Text == "Family Hour"));
            // After the switch, the new channel is marked as watching and the old one falls back
            // to the plain live label.
            Assert.Equal("WATCHING NOW", rows.Single(r => r.Permalink == "family-hour").ChannelStatus);
            Assert.Equal("LIVE CHANNEL", rows.Single(r => r.Permalink == "harbor-sports").ChannelStatus);

            // The player page holds its own off-air window fields, separate from the list's, so
            // they are moved on the page.
            MainLoop.Invoke(() => OffAir(page, true));
            MainLoop.Invoke(() => channels.NotifyRowTapped(rows.FindIndex(r => r.Permalink == "daybreak-news")));
            var offAir = MainLoop.Invoke(() => page.FindByName<View>("notBroadcastingPrompt"));
            Assert.True(Until(() => offAir.IsVisible));
            // The off-air channel's stream must not have replaced the current one.
            Assert.False(MainLoop.Invoke(() => Uri(video)?.EndsWith("/daybreak-news.m3u8") == true));
            // Closing the off-air prompt on the player leaves it for the phone home shell.
            MainLoop.Invoke(() => Find<Button>(offAir).SendClicked());
            Assert.True(Until(() => Platform.CurrentPage is Views.HomeSFNavigationDrawer));
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void ShareAndSearchFromThePlayer()
        {
            // Share requests are recorded in a list that persists across tests, so a rise over
            // this count means this test's share.
            int shares = Share.Requests.Count;
            var page = OpenChannel("free.viewer@mail.example", "family-hour");
            var bar = MainLoop.Invoke(() => page.FindByName<Grid>("NaviBar"));
            // Icon finds a navigation-bar image by its file name. Single throws if the file name
            // is missing or repeated.
            Image Icon(string file) => bar.Children.OfType<Image>().Single(i => ((FileImageSource)i.Source).File == file);
            MainLoop.Invoke(() => ((TapGestureRecognizer)Icon("share_button_icon.png").GestureRecognizers[0]).SendTapped(Icon("share_button_icon.png")));
            Assert.True(Until(() => Share.Requests.Count > shares));
            // The shared link ends in /channel/ plus the permalink.
            Assert.EndsWith("/channel/family-hour", Share.Requests.Last().Uri);

            MainLoop.Invoke(() => ((TapGestureRecognizer)Icon("search2.png").GestureRecognizers[0]).SendTapped(Icon("search2.png")));
            AppHost.WaitFor(() => Platform.CurrentPage as SearchPage);
            // Opening search also removes the player from the navigation stack, not just covers
            // it.
            Assert.DoesNotContain(MainLoop.Invoke(() => Application.Current.MainPage.Navigation.NavigationStack.ToList()), p => p is LiveTvContentPage);
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void DrawerShowsTheChannelsDescriptionAndWeeklySchedule()
        {
            var page = OpenChannel("free.viewer@mail.example", "harbor-sports");
            var channels = MainLoop.Invoke(() => page.FindByName<ListView>("ChannelListView"));
            Assert.True(Until(() => page.FindByName<Label>("ContentTitle").Text == "Harbor Sports"));
            // The first three letters of the English day name, e.g. Wednesday gives "Wed". This
            // builds control names like WedSchedList and, lowercased, the description's day keys.
            string today = DateTime.Now.DayOfWeek.ToString().Substring(0, 3);
            ListView Day(string day) => page.FindByName<ListView>(day + "SchedList");
            // A row's Description is JSON holding "desc" and one array per lowercase day. Each
            // entry's second '|'-separated part is a program name.
            var story = JObject.Parse(MainLoop.Invoke(() => ((IEnumerable<ViewLiveTv.LiveNowObject>)channels.ItemsSource).Single(r => r.Permalink == "family-hour").Description));

            // The schedule icon of another channel's row opens the drawer on that channel, today first.
            MainLoop.Invoke(() =>
            {
                var rows = ((IEnumerable<ViewLiveTv.LiveNowObject>)channels.ItemsSource).ToList();
                // TemplatedItems follows the ItemsSource order, so the row index picks that
                // channel's cell. Its Grid has exactly one Image, the schedule icon.
                var cell = (ViewCell)((ITemplatedItemsView<Cell>)channels).TemplatedItems[rows.FindIndex(r => r.Permalink == "family-hour")];
                var icon = ((Grid)cell.View).Children.OfType<Image>().Single();
                ((TapGestureRecognizer)icon.GestureRecognizers[0]).SendTapped(icon);
            });
            // Tapping another channel's icon opens the drawer and switches the title and
            // description to that channel without changing the stream.
            Assert.True(MainLoop.Invoke(() => page.FindByName<Syncfusion.SfNavigationDrawer.XForms.SfNavigationDrawer>("navigationDrawer").IsOpen));
            Assert.Equal(("Family Hour", (string)story["desc"]), MainLoop.Invoke(() => (page.FindByName<Label>("ContentTitle").Text, page.FindByName<Label>("ContentDescription").Text)));
            Assert.True(MainLoop.Invoke(() => Day(today).IsVisible));
            // Today's program names must match the description's entries for today, in the same
            // order.
            Assert.Equal(story[today.ToLower()].Select(x => x.ToString().Split('|')[1]), MainLoop.Invoke(() => ((IEnumerable<LiveTvContentPage.ScheduleObject>)Day(today).ItemsSource).Select(x => x.ProgramName).ToList()));

            // The schedule tab and another day.
            MainLoop.Invoke(() => Tapped(page.FindByName<Image>("ScheduleIcon")));
            Assert.True(MainLoop.Invoke(() => page.FindByName<View>("ScheduleTab").IsVisible));
            // Any day other than today works. Saturday is used unless today is Saturday, in which
            // case Sunday.
            string other = today == "Sat" ? "Sun" : "Sat";
            MainLoop.Invoke(() => Tapped(page.FindByName<Label>(other + "Label")));
            Assert.True(MainLoop.Invoke(() => Day(other).IsVisible && !Day(today).IsVisible));
            // Switching days shows only that day's list, with one schedule object per entry in the
            // description.
            Assert.Equal(story[other.ToLower()].Count(), MainLoop.Invoke(() => ((IEnumerable<LiveTvContentPage.ScheduleObject>)Day(other).ItemsSource).Count()));

            // The description tab with see more / see less.
            MainLoop.Invoke(() => Tapped(page.FindByName<Image>("DescriptionIcon")));
            Assert.True(MainLoop.Invoke(() => page.FindByName<View>("DescriptionTab").IsVisible && !page.FindByName<View>("ScheduleTab").IsVisible));
            // In Xamarin.Forms, a MaxLines of -1 means no line limit, so "see more" shows the
            // whole description.
            MainLoop.Invoke(() => page.FindByName<Button>("MoreOrLessButton").SendClicked());
            Assert.Equal(-1, MainLoop.Invoke(() => page.FindByName<Label>("ContentDescription").MaxLines));
            Assert.Equal("SEE LESS", MainLoop.Invoke(() => page.FindByName<Button>("MoreOrLessButton").Text));

            // Closed on another day's schedule, the drawer opens again on the description, today alone marked.
            MainLoop.Invoke(() => Tapped(page.FindByName<Image>("ScheduleIcon")));
            MainLoop.Invoke(() => Tapped(page.FindByName<Label>(other + "Label")));
            MainLoop.Invoke(() => Tapped(Find<Image>(page, i => (i.Source as FileImageSource)?.File == "close_white.png")));
            MainLoop.Invoke(() =>
            {
                // The first row's icon reopens the drawer. The reopened drawer must reset to the
                // description tab and today's list.
                var cell = (ViewCell)((ITemplatedItemsView<Cell>)channels).TemplatedItems[0];
                var icon = ((Grid)cell.View).Children.OfType<Image>().Single();
                ((TapGestureRecognizer)icon.GestureRecognizers[0]).SendTapped(icon);
            });
            Assert.True(MainLoop.Invoke(() => page.FindByName<View>("DescriptionTab").IsVisible && Day(today).IsVisible));
            // The other day's label is back to white, so only today remains highlighted.
            Assert.Equal(Color.White, MainLoop.Invoke(() => page.FindByName<Label>(other + "Label").BackgroundColor));
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void BannerFollowsTheServiceSwitch()
        {
            // The banner switch lives on the shared server. finally turns it back on so later
            // tests get banners whatever happens here.
            Api.SetBannerAds(false);
            try
            {
                var page = OpenChannel("free.viewer@mail.example", "daybreak-news");
                var ad = Player(page, "videoPlayerForAds");
                // The preroll still plays with banners off. Only the banner area is hidden.
                Assert.True(Until(() => ad.Status == VideoStatus.Playing));
                Assert.False(MainLoop.Invoke(() => page.FindByName<View>("ads").IsVisible));
            }
            finally
            {
                Api.SetBannerAds(true);
            }
        }

        [Fact]
        public void TabletLiveTabLoadsItsRowsRefreshesAndOpensATrailer()
        {
            // A non-guest account without the subscription flag. TabletLiveTab has already waited
            // for every list to fill.
            var tab = TabletLiveTab("paid.viewer@mail.example");
            int requests = Api.Requests.Count;
            var pull = MainLoop.Invoke(() => tab.FindByName<Syncfusion.SfPullToRefresh.XForms.SfPullToRefresh>("pullToRefresh"));
            MainLoop.Invoke(() => pull.Pull());
            Assert.True(Until(() => !pull.IsRefreshing));
            // Paths of the requests made after the pull. Each of the four list endpoints must be
            // fetched again.
            var fetched = Api.Requests.Skip(requests).Select(r => r.Split(' ')[1]).ToList();
            foreach (var path in new[] { "/api/v1/content/get-banner-list", "/api/v1/content/get-content-list?permalink=tv", "/api/v1/content/get-content-list?permalink=movie", "/api/v1/content/get-trailer-list?permalink=trailer" })
                Assert.Contains(path, fetched);
            Assert.Equal(3, MainLoop.Invoke(() => Rows(tab, "ChannelListView1").Count));

            var trailers = MainLoop.Invoke(() => tab.FindByName<Syncfusion.ListView.XForms.SfListView>("TrailerList"));
            // TapItem on the first trailer row opens the tablet trailer player.
            MainLoop.Invoke(() => trailers.TapItem(Rows(tab, "TrailerList")[0]));
            AppHost.WaitFor(() => Platform.CurrentPage as Views.TabletView.PlayTrailersTabletView);
            Assert.Empty(MainLoop.Errors);
        }

        [Theory]
        [InlineData(Gate.None)]
        [InlineData(Gate.Guest)]
        [InlineData(Gate.SecondDevice)]
        public void TabletChannelTapPlaysTheChannelBehindItsGates(Gate gate)
        {
            // Guests start with no email. The other cases start as the paid account with the
            // subscription flag.
            var tab = TabletLiveTab(gate == Gate.Guest ? null : "paid.viewer@mail.example", gate != Gate.Guest);
            int popups = SfPopupLayout.OpenPopups.Count;
            if (gate == Gate.SecondDevice)
                Api.SetSessionHolder("paid.viewer@mail.example", "another-device");
            var channels = MainLoop.Invoke(() => tab.FindByName<Syncfusion.ListView.XForms.SfListView>("ChannelListView1"));
            // TapChannel taps a channel row by permalink. Plays waits until the tablet player is
            // current and shows the given channel name.
            void TapChannel(string permalink) => MainLoop.Invoke(() => channels.TapItem(Rows(tab, "ChannelListView1").Cast<Views.TabletView.LiveTvTabletView.LiveNowObject>().Single(c => c.Permalink == permalink)));
            void Plays(string name) => Assert.True(Until(() => Platform.CurrentPage is Views.TabletView.PlayLiveTvTabletView page && page.FindByName<Label>("ChannelName").Text == name));
            TapChannel("harbor-sports");
            switch (gate)
            {
                case Gate.None:
                    Plays("Harbor Sports");
                    // Popping returns to the tablet home, where a second tap must open the player
                    // again for another channel.
                    MainLoop.Invoke(() => Application.Current.MainPage.Navigation.PopAsync());
                    Assert.True(Until(() => Platform.CurrentPage is Views.HomeTabletView));
                    TapChannel("daybreak-news");
                    Plays("Daybreak News");
                    break;
                case Gate.Guest:
                    var login = AppHost.WaitFor(() => Platform.CurrentPage as Views.Tablet.LogInSignUp);
                    // On tablet the saved channel is the bare permalink, not the JSON object the
                    // phone list stores.
                    Assert.Equal("harbor-sports", Preferences.Get("live_object", ""));
                    // Clears any holder left by earlier tests before logging in, so the resumed
                    // channel is not stopped by the session check.
                    Api.SetSessionHolder("paid.viewer@mail.example", null);
                    // Logging in resumes the channel saved before the login page opened.
                    AppHost.LogIn(login, "paid.viewer@mail.example");
                    Plays("Harbor Sports");
                    break;
                case Gate.SecondDevice:
                    Assert.True(Until(() => SfPopupLayout.OpenPopups.Count > popups));
                    Assert.Equal("Your account is in use on another device. Please try again later.", MainLoop.Invoke(() => Find<Label>(SfPopupLayout.OpenPopups.Last().PopupView.Content).Text));
                    // A refused tap leaves the user on the tablet home behind the popup.
                    Assert.IsType<Views.HomeTabletView>(Platform.CurrentPage);
                    break;
            }
            Assert.Empty(MainLoop.Errors);
        }

        /// <summary>
        /// Who opens the more popup. Each case maps to a different account in the theory below.
        /// </summary>
        public enum Viewer { Guest, Free, Buyer, Subscriber }

        [Theory]
        [InlineData(Viewer.Free, "Lagoon Nights", null)]                 // PPV, not bought: the premium prompt
        [InlineData(Viewer.Buyer, "Lagoon Nights", typeof(Views.TabletView.PlayVODTabletView))]
        [InlineData(Viewer.Subscriber, "Lagoon Nights", typeof(Views.TabletView.PlayVODTabletView))]
        [InlineData(Viewer.Guest, "Reef Garden", typeof(Views.Tablet.LogInSignUp))]
        public void MorePopupWatchNowFollowsThePpvRule(Viewer viewer, string title, Type opens)
        {
            // Free and Buyer use their lowercase name before the shared address suffix. A guest
            // has no email, and Subscriber is replaced by the paid account on the next line.
            string email = viewer == Viewer.Guest ? null : viewer.ToString().ToLower() + ".viewer@mail.example";
            if (viewer == Viewer.Subscriber) email = "paid.viewer@mail.example";
            var tab = TabletLiveTab(email, viewer == Viewer.Subscriber);
            var content = OpenMorePopup(tab, "VODIslandLivingRow", title);
            // The Watch Now action is the tappable Frame that contains a label with that text.
            MainLoop.Invoke(() => Tapped(Find<Frame>(content, f => f.GestureRecognizers.Count > 0 && Find<Label>(f, l => l.Text == "Watch Now") != null)));
            if (opens == null)
            {
                // For a pay-per-view title not bought, the premium prompt shows its buy button
                // with the price.
                Assert.True(Until(() => tab.FindByName<View>("premiumPrompt").IsVisible && tab.FindByName<Button>("btnPremium").Text == "BUY NOW! PHP 49"));
                MainLoop.Invoke(() => tab.FindByName<Button>("btnPremium").SendClicked());
                var payment = AppHost.WaitFor(() => Platform.CurrentPage as PaymentWebView);
                // The buy button opens a payment web view whose URL path carries the buyer's
                // account.
                Assert.Contains("/alacarte-payment/free.viewer@mail.example/", MainLoop.Invoke(() => ((UrlWebViewSource)payment.FindByName<WebView>("Browser").Source).Url));
            }
            else
            {
                Assert.True(Until(() => opens.IsInstanceOfType(Platform.CurrentPage)));
                if (viewer == Viewer.Guest)
                    Assert.Equal("Cp-island-living", Preferences.Get("vod_genre", ""));
            }
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void MorePopupSharesTheTitle()
        {
            int shares = Share.Requests.Count;
            var tab = TabletLiveTab("free.viewer@mail.example");
            // Opens the more popup of a title in another VOD row.
            var content = OpenMorePopup(tab, "VODPilipinasHDRow", "Harbor Sunrise");
            MainLoop.Invoke(() => Tapped(Find<Frame>(content, f => f.GestureRecognizers.Count > 0 && Find<Label>(f, l => l.Text == "Share") != null)));
            Assert.True(Until(() => Share.Requests.Count > shares));
            // The shared text includes the title after "Title: ".
            Assert.Contains("Title: Harbor Sunrise", Share.Requests.Last().Text);
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void SubscriberPicksAChannelInTheTabletDrawerAndWatchesIt()
        {
            int logs = Api.ViewLogs.Count;
            // Opened from the home drawer's channel menu, with the subscription flag set.
            var page = TabletPlayer("paid.viewer@mail.example", "family-hour", fromDrawer: true);
            var video = Player(page, "videoPlayer");
            Assert.True(Until(() => video.Status == VideoStatus.Playing && Uri(video).EndsWith("/family-hour.m3u8")));
            Assert.Equal("Family Hour", MainLoop.Invoke(() => page.FindByName<Label>("ChannelName").Text));
            Assert.Equal("Cartoons, cooking and films for the whole family.", MainLoop.Invoke(() => page.FindByName<Label>("ChannelDescription").Text));
            string today = DateTime.Now.DayOfWeek.ToString().Substring(0, 3).ToLower();
            // Today's schedule grid is shown, with four children for this channel.
            Assert.True(MainLoop.Invoke(() => page.FindByName<Grid>(today + "Sched").IsVisible && page.FindByName<Grid>(today + "Sched").Children.Count == 4));
            Assert.False(MainLoop.Invoke(() => page.FindByName<View>("ads").IsVisible));
            Assert.Null(MainLoop.Invoke(() => Player(page, "videoPlayerForAds").Source));
            var drm = MainLoop.Invoke(() => Get<MileTro.DRM>(page, "drm"));
            Assert.True(Until(() => drm.s != null));
            // The player's own drawer lists (channels, one VOD row, trailers) are filled as well.
            Assert.True(Until(() => Rows(page, "ChannelListView1").Count == 3 && Rows(page, "VODIslandLivingRow").Count == 3 && Rows(page, "TrailerList").Count == 3));
            // The view log for the channel's content id arrives within its own 15 s limit.
            Assert.True(MainLoop.WaitUntil(() => Api.ViewLogs.Skip(logs).Any(l => (string)l["contentId"] == "903"), TimeSpan.FromSeconds(15)));
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void FreeViewerGetsThePrerollSkipMidrollAndTheTwoMinuteLimit()
        {
            int reports = Api.Reports.Count;
            var page = TabletPlayer("free.viewer@mail.example", "daybreak-news");
            var ad = Player(page, "videoPlayerForAds");
            var video = Player(page, "videoPlayer");
            Assert.True(Until(() => ad.Status == VideoStatus.Playing && Uri(ad) == Api.HostUrl + "/media/ads/spot-1.mp4"));
            Assert.True(MainLoop.Invoke(() => page.FindByName<View>("ads").IsVisible));
            MainLoop.Invoke(() => ad.Position = TimeSpan.FromSeconds(5));
            Assert.True(Until(() => page.FindByName<Button>("skip_button").IsVisible));
            MainLoop.Invoke(() => page.FindByName<Button>("skip_button").SendClicked());
            Assert.True(Until(() => video.Status == VideoStatus.Playing && Uri(video).EndsWith("/daybreak-news.m3u8")));

            // On the tablet page MidrollAds is accessible directly, so no reflection is needed.
            // Setting ad_time to 1 s fires the midroll almost at once.
            MainLoop.Invoke(() => page.MidrollAds[0].ad_time = "1");
            Assert.True(Until(() => ad.Status == VideoStatus.Playing && video.Status == VideoStatus.Paused));
            MainLoop.Invoke(() => ad.Position = AdLength);
            Assert.True(Until(() => video.Status == VideoStatus.Playing));
            // Exactly four reports are expected, in this order: the preroll is viewed then
            // skipped, the midroll is viewed then finished.
            Assert.True(Until(() => Api.Reports.Count - reports == 4));
            Assert.Equal(new[] { "preroll view", "preroll skip", "midroll view", "midroll finish" }, Api.Reports.Skip(reports).Select(r => (string)r["ad_type"] + " " + (string)r["action"]));

            var beam = new BEAM();
            // 119 stored seconds plus one counted second reach the 120 s limit, so the subscribe
            // prompt appears and the stream is paused.
            MainLoop.Invoke(() => beam.saveData(beam.SECOND(), 119));
            Assert.True(Until(() => page.FindByName<View>("popupLoadingView").IsVisible));
            Assert.Equal(VideoStatus.Paused, MainLoop.Invoke(() => video.Status));
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void TabletSwitchesChannelsUnlessOffAirAndShares()
        {
            int shares = Share.Requests.Count;
            var page = TabletPlayer("paid.viewer@mail.example", "family-hour", fromDrawer: true);
            var video = Player(page, "videoPlayer");
            // Waits for both the stream and the drawer's channel list before tapping.
            Assert.True(Until(() => video.Status == VideoStatus.Playing && Rows(page, "ChannelListView1").Count == 3));
            var channels = MainLoop.Invoke(() => page.FindByName<Syncfusion.ListView.XForms.SfListView>("ChannelListView1"));
            // TapItem takes the row object itself, found by permalink.
            MainLoop.Invoke(() => channels.TapItem(Rows(page, "ChannelListView1").Cast<Views.TabletView.LiveTvTabletView.LiveNowObject>().Single(c => c.Permalink == "harbor-sports")));
            Assert.True(Until(() => video.Status == VideoStatus.Playing && Uri(video).EndsWith("/harbor-sports.m3u8") && page.FindByName<Label>("ChannelName").Text == "Harbor Sports"));

            // The tablet share icon is found anywhere on the page by its file name.
            MainLoop.Invoke(() => Tapped(Find<Image>(page, i => (i.Source as FileImageSource)?.File == "share_button_icon.png")));
            Assert.True(Until(() => Share.Requests.Count > shares));
            Assert.EndsWith("/channel/harbor-sports", Share.Requests.Last().Uri);

            // As on the phone, the tablet player checks its own window fields.
            MainLoop.Invoke(() => OffAir(page, true));
            MainLoop.Invoke(() => channels.TapItem(Rows(page, "ChannelListView1").Cast<Views.TabletView.LiveTvTabletView.LiveNowObject>().Single(c => c.Permalink == "daybreak-news")));
            var offAir = MainLoop.Invoke(() => page.FindByName<View>("notBroadcastingPrompt"));
            Assert.True(Until(() => offAir.IsVisible));
            // The off-air channel must not start playing.
            Assert.NotEqual(VideoStatus.Playing, MainLoop.Invoke(() => video.Status));
            MainLoop.Invoke(() => Find<Button>(offAir).SendClicked());
            // The tablet prompt's button returns to the tablet home.
            Assert.True(Until(() => Platform.CurrentPage is Views.HomeTabletView));
            Assert.Empty(MainLoop.Errors);
        }

        // MainPage is reached only through the master-detail shell (TalreVan) and its NavElementView "home" item.
        [Fact]
        public void LiveTabOfTheTabbedMainPageListsChannelsAndOpensLoginAndSignup()
        {
            // The phone app as a guest, before the shell replaces MainPage.
            AppHost.Start("phone");
            try
            {
                var shell = MainLoop.Invoke(() =>
                {
                    // The shell is built on the UI loop and made MainPage first, because the
                    // "home" command acts on the current shell.
                    var root = new TalreVan();
                    Application.Current.MainPage = root;
                    new Views.Elements.NavElementView().GoToPage.Execute("home");
                    return root;
                });
                // The Live TV tab is searched for under the shell's detail root page, which must
                // be a MainPage.
                var live = MainLoop.Invoke(() => Find<LiveTvPage>(((NavigationPage)shell.Detail).RootPage));
                Assert.IsType<MainPage>(MainLoop.Invoke(() => ((NavigationPage)shell.Detail).RootPage));
                // The tab shows exactly four channel tiles as cached images.
                var tiles = MainLoop.Invoke(() => live.FindByName<StackLayout>("ChannelListView").Children.OfType<FFImageLoading.Forms.CachedImage>().ToList());
                Assert.Equal(4, tiles.Count);
                // The tile tap is not asserted on. Only the error check at the end covers it.
                MainLoop.Invoke(() => Tapped(tiles[0]));

                // The first Grid under the tab holds the guest buttons, which react to Pressed
                // rather than Clicked.
                var buttons = MainLoop.Invoke(() => Find<Grid>(live).Children.OfType<Button>().ToList());
                MainLoop.Invoke(() => buttons.Single(b => b.Text == "LOGIN").SendPressed());
                // Login and Signup are pushed onto the shell's detail navigation.
                Assert.True(Until(() => shell.Detail.Navigation.NavigationStack.Last() is Views.Account.Login));
                MainLoop.Invoke(() => buttons.Single(b => b.Text == "SIGN UP").SendPressed());
                Assert.True(Until(() => shell.Detail.Navigation.NavigationStack.Last() is Views.Account.Signup));
                Assert.Empty(MainLoop.Errors);
            }
            finally
            {
                // Clears the static shell reference so later tests do not see this shell.
                App.MasterDetail = null;
            }
        }

        // ---- helpers ----

        // The tablet player as a user reaches it: a subscriber from the drawer's channel list, anyone else on
        // coming back to the home page with a channel saved before logging in (live_object).
        static Views.TabletView.PlayLiveTvTabletView TabletPlayer(string email, string permalink, bool fromDrawer = false)
        {
            // Set for every run, as ChannelList does.
            App.subsNowMustOpen = true;
            // Clears any session holder left for this account, so the player's session check
            // passes.
            Api.SetSessionHolder(email, null);
            // Shifts the tablet player's day two days back before the page is created. Dispose
            // restores it.
            SetStatic(typeof(Views.TabletView.PlayLiveTvTabletView), "today", DateTime.Today.AddDays(-2));
            var home = (Views.HomeTabletView)AppHost.Start("tablet", email);
            // Subscribed only while the player is being pushed, so the ad Duration is set on that
            // page alone.
            MainLoop.Invoke(() => ((NavigationPage)Application.Current.MainPage).Pushed += AdLengthKnown);
            if (fromDrawer)
            {
                // The drawer's channel menu is used with the subscription flag set.
                Preferences.Set("UserData", AppHost.UserData(email, true));
                // The menu label's text is the permalink title-cased word by word, e.g.
                // "family-hour" gives "Family Hour".
                var menu = AppHost.WaitFor(() => home.FindByName<StackLayout>("liveTvChannelExpanderHeight").Children.OfType<Label>().FirstOrDefault(l => l.Text == string.Join(" ", permalink.Split('-').Select(w => char.ToUpper(w[0]) + w.Substring(1)))));
                MainLoop.Invoke(() => Tapped(menu));
            }
            else
            {
                // Pushing and popping the tablet login page returns to home with live_object
                // saved, and home then opens that channel.
                Preferences.Set("live_object", permalink);
                MainLoop.Invoke(() => Application.Current.MainPage.Navigation.PushAsync(new Views.Tablet.LogInSignUp(0)));
                AppHost.WaitFor(() => Platform.CurrentPage as Views.Tablet.LogInSignUp);
                MainLoop.Invoke(() => Application.Current.MainPage.Navigation.PopAsync());
            }
            var page = AppHost.WaitFor(() => Platform.CurrentPage as Views.TabletView.PlayLiveTvTabletView);
            MainLoop.Invoke(() => ((NavigationPage)Application.Current.MainPage).Pushed -= AdLengthKnown);
            return page;
        }

        /// <summary>
        /// Returns an empty list when the named list has no ItemsSource yet, so polling can compare
        /// counts safely.
        /// </summary>
        static List<object> Rows(Element page, string list) =>
            ((System.Collections.IEnumerable)page.FindByName<Syncfusion.ListView.XForms.SfListView>(list).ItemsSource)?.Cast<object>().ToList() ?? new List<object>();

        static Views.TabletView.LiveTvTabletView TabletLiveTab(string email, bool subscribed = false)
        {
            if (email != null)
                Api.SetSessionHolder(email, null);
            var home = AppHost.Start("tablet", email);
            if (subscribed)
                Preferences.Set("UserData", AppHost.UserData(email, true));
            // The tablet Live TV tab is found under the home page once it exists.
            var tab = AppHost.WaitFor(() => Find<Views.TabletView.LiveTvTabletView>(home));
            // Count reads the bound items through the right property, since the carousel is a
            // different control type from the lists. An unset source counts as 0.
            int Count(string name) => MainLoop.Invoke(() => ((System.Collections.IEnumerable)tab.FindByName<BindableObject>(name).GetValue(ItemsProperty(name)))?.Cast<object>().Count() ?? 0);
            // Waits until every list on the tab has loaded: one carousel item and three rows in
            // each of the other lists.
            Assert.True(Until(() => Count("CarouselList") == 1 && Count("ChannelListView1") == 3 && Count("TrailerList") == 3 && Count("VODPilipinasHDRow") == 3 && Count("VODIslandLivingRow") == 3));
            // Runs leftover UI work so later request counts start after the initial loading.
            MainLoop.Drain();
            return tab;
        }

        // Taps the "more" image of a VOD tile and returns the popup's content.
        static View OpenMorePopup(Element tab, string row, string title)
        {
            // A new popup is detected by the open-popup count rising above this.
            int popups = SfPopupLayout.OpenPopups.Count;
            MainLoop.Invoke(() =>
            {
                var list = tab.FindByName<Syncfusion.ListView.XForms.SfListView>(row);
                var item = ((IEnumerable<object>)list.ItemsSource).Cast<NewVideoOnDemandObject>().Single(v => v.VideoTitle == title);
                // Builds a tile from the row's template, binds it to the chosen title and parents
                // it under the list, then taps its image whose ClassId is "popup". This avoids
                // depending on which cells are actually realized on screen.
                var tile = (View)list.ItemTemplate.CreateContent();
                tile.BindingContext = item;
                tile.Parent = list;
                Tapped(Find<Image>(tile, i => i.ClassId == "popup"));
            });
            Assert.True(Until(() => SfPopupLayout.OpenPopups.Count > popups));
            // The newest open popup is taken as the one just opened.
            return MainLoop.Invoke(() => SfPopupLayout.OpenPopups.Last().PopupView.Content);
        }

        /// <summary>
        /// The carousel's items use its own ItemsSourceProperty. Every other name is treated as an
        /// SfListView.
        /// </summary>
        static BindableProperty ItemsProperty(string name) => name == "CarouselList"
            ? CarouselView.FormsPlugin.Abstractions.CarouselViewControl.ItemsSourceProperty
            : Syncfusion.ListView.XForms.SfListView.ItemsSourceProperty;

        static void Tapped(View view)
        {
            // Fires every tap recognizer on the view, passing the view as sender as a real tap
            // would.
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                tap.SendTapped(view);
        }

        // Starts the app as email (null: a guest), moves the off-air window of the list and of the player off today,
        // taps the channel and returns the player page (the device reports the ad's length once the page is up).
        static LiveTvContentPage OpenChannel(string email, string permalink, bool subscribed = false)
        {
            var list = ChannelList(email, subscribed);
            // Subscribed only for this push, so the player gets its ad Duration as soon as it
            // appears.
            MainLoop.Invoke(() => ((NavigationPage)Application.Current.MainPage).Pushed += AdLengthKnown);
            Tap(list, permalink);
            var page = AppHost.WaitFor(() => Platform.CurrentPage as LiveTvContentPage);
            MainLoop.Invoke(() => ((NavigationPage)Application.Current.MainPage).Pushed -= AdLengthKnown);
            return page;
        }

        /// <summary>
        /// Pages without an ad player are ignored. On pages that have one, the Duration is set
        /// through the controller interface as the platform would report it.
        /// </summary>
        static void AdLengthKnown(object sender, NavigationEventArgs e)
        {
            if (e.Page.FindByName<VideoPlayer>("videoPlayerForAds") is VideoPlayer ad)
                ((IVideoPlayerController)ad).Duration = AdLength;
        }

        static ViewLiveTv ChannelList(string email, bool subscribed = false)
        {
            // Every phone test sets this before starting the app.
            App.subsNowMustOpen = true;
            // Guests keep whatever holder is stored, while accounts start with a free session.
            if (email != null)
                Api.SetSessionHolder(email, null);
            var home = AppHost.Start("phone", email);
            if (subscribed)
                Preferences.Set("UserData", AppHost.UserData(email, true));
            var list = AppHost.WaitFor(() => Find<ViewLiveTv>(home));
            // The list must show all three channels before any tap.
            Assert.True(Until(() => Rows(list).Count == 3));
            // The list's window moves two days back, so now is outside it. The player type's day
            // is shifted the same way for pages created later.
            OffAir(list, false);
            SetStatic(typeof(LiveTvContentPage), "today", DateTime.Today.AddDays(-2));
            return list;
        }

        /// <summary>
        /// An unset ItemsSource gives an empty list instead of null.
        /// </summary>
        static List<ViewLiveTv.LiveNowObject> Rows(ViewLiveTv list) =>
            ((IEnumerable<ViewLiveTv.LiveNowObject>)list.FindByName<ListView>("ChannelListView1").ItemsSource ?? new ViewLiveTv.LiveNowObject[0]).ToList();

        static void Tap(ViewLiveTv list, string permalink) => MainLoop.Invoke(() =>
            list.FindByName<ListView>("ChannelListView1").NotifyRowTapped(Rows(list).FindIndex(r => r.Permalink == permalink)));

        // Puts now inside (or outside) the 00:30-05:30 window the object holds.
        static void OffAir(object target, bool inside)
        {
            // Inside: the window runs from a minute ago to five minutes ahead, e.g. at 14:00 it
            // covers 13:59 to 14:05. Outside: it becomes 00:30 to 05:30 two days ago, so it cannot
            // contain now.
            var day = inside ? DateTime.Today : DateTime.Today.AddDays(-2);
            Set(target, "unbroadcastStartTime", inside ? DateTime.Now.AddMinutes(-1) : day.AddHours(0.5));
            Set(target, "unbroadcastEndTime", inside ? DateTime.Now.AddMinutes(5) : day.AddHours(5.5));
        }

        /// <summary>
        /// The condition runs on the UI loop at each poll, until it is true or AppHost.Wait runs
        /// out. It returns false on timeout, which the caller asserts.
        /// </summary>
        static bool Until(Func<bool> condition) => MainLoop.WaitUntil(() => MainLoop.Invoke(condition), AppHost.Wait);

        static VideoPlayer Player(Page page, string name) => MainLoop.Invoke(() => page.FindByName<VideoPlayer>(name));

        /// <summary>
        /// An empty string when the player has no URI source, so callers can compare or call
        /// EndsWith without a null check.
        /// </summary>
        static string Uri(VideoPlayer player) => (player.Source as UriVideoSource)?.Uri ?? "";

        /// <summary>
        /// Public or private instance field by exact name. A renamed field makes GetField return
        /// null and the call throw.
        /// </summary>
        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

        /// <summary>
        /// Same lookup for static fields, with null as the target.
        /// </summary>
        static void SetStatic(Type type, string field, object value) =>
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);

        /// <summary>
        /// Reads an instance field and casts it. A wrong T throws InvalidCastException.
        /// </summary>
        static T Get<T>(object target, string field) =>
            (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

        /// <summary>
        /// Depth-first search over logical children, checking each element before its children. It
        /// returns the first element of type T that passes match (or any such element when match is
        /// null), or null.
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
