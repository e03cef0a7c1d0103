/*
 * Drives the whole app on a phone or tablet idiom. It covers the home's launch steps (stored login
 * expiry, subscription refresh, remaining-days and rate-us popups, saved full video and channel
 * redirects), the drawer, the tabs and the navigation bars. Each test starts a fresh launch
 * through AppHost.Start or StartWith, changes views through MainLoop.Invoke and waits with
 * MainLoop.WaitUntil up to AppHost.Wait. Tests that depend on the single-session rule set the
 * session holder on the shared server before launching. Every test ends by asserting that the main
 * loop recorded no errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using MileTro.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.TabView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Application = Xamarin.Forms.Application;

namespace MileTro.Tests
{
    public class HomeTests
    {
        /// <summary>
        /// Touching AppHost.Api makes sure AppHost's static constructor (clock, data folder,
        /// server, App.apiLink) has run before any test body.
        /// </summary>
        static readonly BeamApi.Server Api = AppHost.Api;

        [Fact]
        public void ResumeRefreshesTheStoredSubscription()
        {
            // AppHost.Start stores this user with IsSubscribed "0", UserData's default, so the
            // first assertion shows that launch alone leaves the stored flag unchanged.
            AppHost.Start("phone", "paid.viewer@mail.example");
            Assert.Equal("0", (string)StoredUser()["IsSubscribed"]);
            // Resume brings an overlay activity up and finishes it, so the app sleeps and resumes;
            // afterwards the stored flag must turn "1".
            Resume();
            Assert.True(MainLoop.WaitUntil(() => (string)StoredUser()["IsSubscribed"] == "1", AppHost.Wait));
            Assert.Empty(MainLoop.Errors);
        }

        [Theory]
        [InlineData("phone", 25, true)]
        [InlineData("phone", 23, false)]
        [InlineData("tablet", 25, true)]
        public void AStoredLoginOlderThanADayIsLoggedOut(string idiom, int hoursAgo, bool loggedOut)
        {
            // DateCache is set hoursAgo before now: 25 hours is past one day and the user must be
            // dropped, while 23 hours is within it and the user stays.
            var home = StartWith(idiom, () => Preferences.Set("UserData", User("paid.viewer@mail.example", dateCache: DateTime.Now.AddHours(-hoursAgo))));
            Assert.Equal(loggedOut, StoredUser() == null);
            // Logged out shows the login/sign-up grid and hides the account menu; logged in is the
            // reverse.
            Assert.Equal(loggedOut, MainLoop.Invoke(() => home.FindByName<View>("LoginSignupGrid").IsVisible));
            Assert.Equal(!loggedOut, MainLoop.Invoke(() => home.FindByName<View>("AccountMenuList").IsVisible));
            Assert.Empty(MainLoop.Errors);
        }

        [Theory]
        [InlineData("phone", "expiring.viewer@mail.example", "Your subscription expires in 3 day(s). Renew now to keep watching.")]
        [InlineData("tablet", "expiring.viewer@mail.example", "Your subscription expires in 3 day(s). Renew now to keep watching.")]
        [InlineData("phone", "paid.viewer@mail.example", null)]
        public void TheRemainingDaysMessageShowsOncePerLaunch(string idiom, string email, string message)
        {
            // Popups left from an earlier test are dismissed first so PopupTexts sees only this
            // launch's messages.
            ClosePopups();
            var home = AppHost.Start(idiom, email);
            // The test waits until the launch has set PromptRemaining before reading the popups.
            Assert.True(MainLoop.WaitUntil(() => Application.Current.Properties.ContainsKey("PromptRemaining"), AppHost.Wait));
            MainLoop.Drain();
            // The expiring viewer must get exactly one popup with the three-day text, and the paid
            // viewer none.
            Assert.Equal(message == null ? new string[0] : new[] { message }, PopupTexts());

            // The home shows again (a page was pushed and popped): no second message.
            MainLoop.Invoke(() => Application.Current.MainPage.Navigation.PushAsync(new ContentPage()));
            MainLoop.Invoke(() => Application.Current.MainPage.Navigation.PopAsync());
            Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage == home, AppHost.Wait));
            MainLoop.Drain();
            // The first popup is not dismissed, so the expected count matches the launch count (1
            // or 0); a second message would raise it to 2.
            Assert.Equal(message == null ? 0 : 1, PopupTexts().Count);
            Assert.Empty(MainLoop.Errors);
        }

        [Theory]
        [InlineData("phone", 1, "open")]
        [InlineData("phone", 60, "ask")]
        [InlineData("phone", 200, "drop")]
        [InlineData("tablet", 1, "open")]
        [InlineData("tablet", 60, "ask")]
        [InlineData("tablet", 200, "drop")]
        public void ASavedFullVideoOpensAtOnceUnderFiveMinutesAsksUnderThreeHoursAndIsDroppedLater(string idiom, int minutesAgo, string expected)
        {
            // Alerts are counted before launch so only those raised by this launch are checked for
            // "Content not found.".
            int alerts = Platform.Alerts.Count;
            // The free viewer's session is freed on the shared server so the redirect is not
            // stopped by the single-session check.
            Api.SetSessionHolder("free.viewer@mail.example", null);
            var home = StartWith(idiom, () =>
            {
                Preferences.Set("UserData", User("free.viewer@mail.example"));
                // The saved time is minutesAgo before now: 1 minute opens at once, 60 minutes asks
                // first, and 200 minutes is past three hours and is dropped.
                Preferences.Set("Full Video", FullVideo("mountain-trail", "cp-pilipinas-hd", DateTime.Now.AddMinutes(-minutesAgo)));
            });
            var prompt = MainLoop.Invoke(() => home.FindByName<View>("RedirectionPrompt"));
            if (expected == "ask")
            {
                Assert.True(MainLoop.Invoke(() => prompt.IsVisible));
                // The header quotes the saved TrailerTitle, which FullVideo builds as the title
                // plus " trailer".
                Assert.Equal("to the full video of mountain-trail trailer?", MainLoop.Invoke(() => home.FindByName<Label>("headerText").Text));
                // Answering YES sends the ask case down the same path as open, which is checked
                // below.
                MainLoop.Invoke(() => Find<Button>(prompt, b => b.Text == "YES").SendClicked());
            }
            if (expected == "drop")
            {
                // A stale entry is removed without a prompt, and the home stays in front.
                Assert.False(MainLoop.Invoke(() => prompt.IsVisible));
                Assert.False(Preferences.ContainsKey("Full Video"));
                Assert.Same(home, Platform.CurrentPage);
            }
            else
            {
                // Either player page counts, because the phone and tablet homes open different
                // ones.
                var player = AppHost.WaitFor(() => Platform.CurrentPage is VODVideoPage || Platform.CurrentPage is Views.TabletView.PlayVODTabletView ? Platform.CurrentPage : null);
                // The player source must end with the title's path and 480.m3u8, which shows the
                // stream was resolved for mountain-trail.
                Assert.True(MainLoop.WaitUntil(() => PlayerUrl(player)?.EndsWith("/mountain-trail/480.m3u8") == true, AppHost.Wait));
                Assert.Equal("mountain-trail", MainLoop.Invoke(() => Application.Current.Properties["VODGAVideoTitle"]));
                // Opening uses up the saved entry, so a later launch would not redirect again.
                Assert.False(Preferences.ContainsKey("Full Video"));
                Assert.DoesNotContain(Platform.Alerts.Skip(alerts), a => a.Message == "Content not found.");
            }
            Assert.Empty(MainLoop.Errors);
        }

        [Theory]
        [InlineData("free.viewer@mail.example", "old-town-market", "buy")]
        [InlineData("buyer.viewer@mail.example", "lagoon-nights", "open")]
        [InlineData("paid.viewer@mail.example", "old-town-market", "open")]
        [InlineData("free.viewer@mail.example", "harbor-sunrise", "other device")]
        public void TheFullVideoRedirectKeepsThePayPerViewAndSingleSessionRules(string email, string title, string expected)
        {
            ClosePopups();
            // Alerts are counted so only this launch's alerts are checked at the end.
            int alerts = Platform.Alerts.Count;
            // Only the other-device case leaves the session held elsewhere, and that must stop
            // playback.
            Api.SetSessionHolder(email, expected == "other device" ? "another-device" : null);
            var home = StartWith("phone", () =>
            {
                Preferences.Set("UserData", User(email));
                // Saved now, so every case is inside the five-minute window and the outcome
                // depends only on the user's access and the session.
                Preferences.Set("Full Video", FullVideo(title, "cp-pilipinas-hd", DateTime.Now));
            });
            if (expected == "open")
            {
                AppHost.WaitFor(() => Platform.CurrentPage as VODVideoPage);
                Assert.Equal(title, MainLoop.Invoke(() => Application.Current.Properties["VODGAVideoTitle"]));
            }
            else if (expected == "buy")
            {
                var buy = MainLoop.Invoke(() => home.FindByName<Button>("btnPremium"));
                // A free viewer without the title gets the buy button instead, and its text must
                // show the pay-per-view price before it is clicked.
                Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => buy.IsVisible && buy.Text == "BUY NOW! PHP 49"), AppHost.Wait));
                MainLoop.Invoke(() => buy.SendClicked());
                var pay = AppHost.WaitFor(() => Platform.CurrentPage as PaymentWebView);
                // The payment URL carries the email, then the name (the part before '@', here
                // free.viewer, as UserData builds it), Alacarte, 1005 and the title.
                Assert.EndsWith("/alacarte-payment/free.viewer@mail.example/free.viewer/Alacarte/1005/old-town-market",
                    MainLoop.Invoke(() => (Find<WebView>(pay).Source as UrlWebViewSource)?.Url));
            }
            else
            {
                // In the other-device case a popup opens over the home and nothing is pushed.
                Assert.True(MainLoop.WaitUntil(() => SfPopupLayout.OpenPopups.Count > 0, AppHost.Wait));
                Assert.Same(home, Platform.CurrentPage);
            }
            Assert.Equal(expected == "buy", Preferences.ContainsKey("Full Video"));   // kept for the return after paying
            Assert.DoesNotContain(Platform.Alerts.Skip(alerts), a => a.Message == "Content not found.");
            // The session holder is reset so later tests with this email are not blocked.
            Api.SetSessionHolder(email, null);
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void AFullVideoWhosePartnerListComesBackEmptyStillOpens()
        {
            Api.SetSessionHolder("free.viewer@mail.example", null);
            StartWith("phone", () =>
            {
                Preferences.Set("UserData", User("free.viewer@mail.example"));
                // FullVideo drops the first three characters, so the Permalink becomes
                // no-such-partner; no such partner is listed, yet the video page must still open.
                Preferences.Set("Full Video", FullVideo("mountain-trail", "cp-no-such-partner", DateTime.Now));
            });
            AppHost.WaitFor(() => Platform.CurrentPage as VODVideoPage);
            Assert.Empty(MainLoop.Errors);
        }

        [Theory]
        [InlineData("phone")]
        [InlineData("tablet")]
        public void TheRateUsPromptShowsWhenAskedForAndStoresTheRating(string idiom)
        {
            ClosePopups();
            StartWith(idiom, () =>
            {
                // The user is stored with an empty IsRated, and ShowRateUsPrompt is set before
                // launch.
                Preferences.Set("UserData", User("free.viewer@mail.example", rated: ""));
                Preferences.Set("ShowRateUsPrompt", true);
            });
            Assert.Contains("Rate Us!", PopupTexts());
            // The flag is removed once the prompt is shown, so the prompt appears only once.
            Assert.False(Preferences.ContainsKey("ShowRateUsPrompt"));
            // UniqueID is read before rating so the check below can show that storing the rating
            // keeps the same device id.
            string device = (string)StoredUser()["UniqueID"];
            var popup = SfPopupLayout.OpenPopups.Last();
            MainLoop.Invoke(() =>
            {
                // The rating control inside the popup is set to 4 as a user would, and the Ok
                // label's first gesture recognizer submits it.
                Find<Syncfusion.SfRating.XForms.SfRating>(popup.PopupView).Value = 4;
                var ok = Find<Label>(popup.PopupView, l => l.Text == "Ok");
                ((TapGestureRecognizer)ok.GestureRecognizers[0]).SendTapped(ok);
            });
            // Sending the rating turns the stored IsRated to "1".
            Assert.True(MainLoop.WaitUntil(() => (string)StoredUser()["IsRated"] == "1", AppHost.Wait));
            Assert.Equal(device, (string)StoredUser()["UniqueID"]);
            // Submitting also closes this popup.
            Assert.DoesNotContain(popup, SfPopupLayout.OpenPopups);
            Assert.Empty(MainLoop.Errors);
        }

        [Theory]
        [InlineData("channel")]
        [InlineData("search channel")]
        [InlineData("search video")]
        public void AfterLoginTheGuestsChoiceOpens(string choice)
        {
            // The free viewer's session is freed so playback after login is not blocked by another
            // device.
            Api.SetSessionHolder("free.viewer@mail.example", null);
            // Launched as a guest, so any channel or search result must lead to the login page
            // first.
            var home = AppHost.Start("phone");
            if (choice == "channel")
            {
                var list = AppHost.WaitFor(() => Find<ViewLiveTv>(home));
                var rows = MainLoop.Invoke(() => list.FindByName<ListView>("ChannelListView1"));
                // The live list must fill with the server's three channels before a row can be
                // chosen.
                Assert.True(MainLoop.WaitUntil(() => (rows.ItemsSource as IEnumerable<ViewLiveTv.LiveNowObject>)?.Count() == 3, AppHost.Wait));
                // The row is found by permalink, and its index is passed to NotifyRowTapped as a
                // tap on that row would be.
                MainLoop.Invoke(() => rows.NotifyRowTapped(((IEnumerable<ViewLiveTv.LiveNowObject>)rows.ItemsSource).ToList().FindIndex(r => r.Permalink == "harbor-sports")));
            }
            else
                SearchAndTap(home, choice == "search channel" ? "harbor sports" : "mountain trail");
            // Every choice must end on the phone login page.
            var login = AppHost.WaitFor(() => Platform.CurrentPage as Views.Account.Login);

            AppHost.LogIn(login, "free.viewer@mail.example");

            // After login the chosen item opens: the video search lands on VODVideoPage, and the
            // channel and channel search land on LiveTvContentPage.
            if (choice == "search video")
            {
                var vod = AppHost.WaitFor(() => Platform.CurrentPage as VODVideoPage);
                Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => vod.FindByName<Label>("ContentTitle").Text == "Mountain Trail"), AppHost.Wait));
            }
            else
            {
                var live = AppHost.WaitFor(() => Platform.CurrentPage as LiveTvContentPage);
                Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => live.FindByName<Label>("ContentTitle").Text == "Harbor Sports"), AppHost.Wait));
            }
            // The keys that carried the guest's choice across login must all be gone once it has
            // opened.
            Assert.DoesNotContain(new[] { "live_object", "live_channels", "live_object_fromsearch", "vod_object_fromsearch" }, Preferences.ContainsKey);
            Assert.Empty(MainLoop.Errors);
        }

        // ---- drawer, phone and tablet ----

        [Fact]
        public void DrawerListsTheChannelsAndPartners()
        {
            var home = AppHost.Start("phone");
            var live = MainLoop.Invoke(() => home.FindByName<StackLayout>("liveTvChannelExpanderHeight"));
            var vod = MainLoop.Invoke(() => home.FindByName<StackLayout>("videoOnDemandExpanderHeight"));
            // The drawer's lists fill from the server with three channel labels and two partner
            // labels, in the order asserted below.
            Assert.True(MainLoop.WaitUntil(() => live.Children.Count == 3 && vod.Children.Count == 2, AppHost.Wait));
            Assert.Equal(new[] { "Daybreak News", "Harbor Sports", "Family Hour" }, MainLoop.Invoke(() => live.Children.Cast<Label>().Select(l => l.Text).ToArray()));
            Assert.Equal(new[] { "Archipelago HD", "Coastal Living" }, MainLoop.Invoke(() => vod.Children.Cast<Label>().Select(l => l.Text).ToArray()));
            // Loading also leaves the banner and VOD caches in Application.Current.Properties.
            Assert.True(MainLoop.Invoke(() => Application.Current.Properties.ContainsKey("liveTvBannerCache") && Application.Current.Properties.ContainsKey("vodContentCache")));

            OpenDrawer(home);
            TapText(home, "LIVE TV CHANNEL");
            // Tapping the header expands the channel list to HeightRequest 90; at 0, OnScreen
            // would treat its labels as hidden.
            Assert.True(MainLoop.Invoke(() => live.IsVisible && live.HeightRequest == 90));

            // A guest is sent to log in.
            MainLoop.Invoke(() => Tap(live.Children[1]));
            // live.Children[1] is Harbor Sports, by the order checked above.
            AppHost.WaitFor(() => Platform.CurrentPage as Views.Account.Login);
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void LoggedInChannelTapPlaysItAndPartnerTapShowsVod()
        {
            var home = AppHost.Start("phone", "free.viewer@mail.example");
            var live = MainLoop.Invoke(() => home.FindByName<StackLayout>("liveTvChannelExpanderHeight"));
            var vod = MainLoop.Invoke(() => home.FindByName<StackLayout>("videoOnDemandExpanderHeight"));
            Assert.True(MainLoop.WaitUntil(() => live.Children.Count == 3 && vod.Children.Count == 2, AppHost.Wait));
            // The first partner (Archipelago HD) switches the home to tab 1 and lights the VOD
            // icon instead of opening a page.
            MainLoop.Invoke(() => Tap(vod.Children[0]));
            Assert.True(MainLoop.WaitUntil(() => home.FindByName<SfTabView>("TabViewContent").SelectedIndex == 1, AppHost.Wait));
            Assert.Equal("yellow_vod.png", MainLoop.Invoke(() => ((FileImageSource)home.FindByName<Image>("VODIcon").Source).File));

            // Logged in, the channel tap that sends a guest to login opens the live page instead.
            MainLoop.Invoke(() => Tap(live.Children[1]));
            var page = AppHost.WaitFor(() => Platform.CurrentPage as LiveTvContentPage);
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => page.FindByName<Label>("ContentTitle").Text == "Harbor Sports"), AppHost.Wait));
            Assert.Empty(MainLoop.Errors);
        }

        [Theory]
        [InlineData("phone", "PROFILE", typeof(Views.Account.MyProfilePage))]
        [InlineData("phone", "MY SUBSCRIPTION", typeof(Views.Account.MyProfilePage))]
        [InlineData("phone", "WHO WE ARE", typeof(Views.Menus.WhoWeArePage))]
        [InlineData("phone", "OUR NETWORK", typeof(Views.Menus.OurNetworkPage))]
        [InlineData("phone", "UPDATE", typeof(Views.Menus.UpdatePage))]
        [InlineData("phone", "JOIN US", typeof(Views.Menus.JoinUsPage))]
        [InlineData("phone", "CONTACT US", typeof(Views.Menus.ContactUsPage))]
        [InlineData("phone", "PRIVACY POLICY", typeof(Views.Menus.PolicyPage))]
        [InlineData("phone", "TERMS AND CONDITIONS", typeof(Views.Menus.TermsPage))]
        [InlineData("tablet", "PROFILE", typeof(Views.Tablet.MyProfile))]
        [InlineData("tablet", "MY SUBSCRIPTION", typeof(Views.Tablet.MyProfile))]
        [InlineData("tablet", "WHO WE ARE", typeof(Views.Tablet.WhoWeAre))]
        [InlineData("tablet", "OUR NETWORK", typeof(Views.Tablet.OurNetwork))]
        [InlineData("tablet", "UPDATE", typeof(Views.Tablet.Update))]
        [InlineData("tablet", "JOIN US", typeof(Views.Tablet.JoinUs))]
        [InlineData("tablet", "CONTACT US", typeof(Views.Tablet.ContactUs))]
        [InlineData("tablet", "PRIVACY POLICY", typeof(Views.Tablet.Policy))]
        [InlineData("tablet", "TERMS AND CONDITIONS", typeof(Views.Tablet.Terms))]
        public void EachMenuItemOpensItsPage(string idiom, string item, Type page)
        {
            var home = AppHost.Start(idiom, "free.viewer@mail.example");
            OpenDrawer(home);
            // PROFILE and MY SUBSCRIPTION sit in the ACCOUNT submenu, which is expanded first
            // because TapText only matches labels on screen.
            if (item == "PROFILE" || item == "MY SUBSCRIPTION")
                TapText(home, "ACCOUNT");
            TapText(home, item);
            // Any page other than the home counts as opened, and its type must then match the
            // expected one, which differs between phone and tablet.
            Assert.IsType(page, AppHost.WaitFor(() => Platform.CurrentPage != home ? Platform.CurrentPage : null));
            Assert.Empty(MainLoop.Errors);
        }

        [Theory]
        [InlineData("phone")]
        [InlineData("tablet")]
        public void LogoutClearsTheAccount(string idiom)
        {
            var home = AppHost.Start(idiom, "free.viewer@mail.example");
            // Waiting for PromptRemaining makes sure the launch has set it, so its absence after
            // logout shows that logout cleared it.
            Assert.True(MainLoop.WaitUntil(() => Application.Current.Properties.ContainsKey("PromptRemaining"), AppHost.Wait));
            OpenDrawer(home);
            TapText(home, "ACCOUNT");
            TapText(home, "LOGOUT");
            // Logout removes the stored UserData.
            Assert.True(MainLoop.WaitUntil(() => StoredUser() == null, AppHost.Wait));
            MainLoop.Drain();
            // The drawer switches back to the guest layout.
            Assert.True(MainLoop.Invoke(() => home.FindByName<View>("LoginSignupGrid").IsVisible && !home.FindByName<View>("AccountMenuList").IsVisible));
            Assert.False(MainLoop.Invoke(() => Application.Current.Properties.ContainsKey("PromptRemaining")));
            Assert.Empty(MainLoop.Errors);
        }

        [Theory]
        [InlineData("phone")]
        [InlineData("tablet")]
        public void TheTabsSwitchTheViewAndIcons(string idiom)
        {
            var home = AppHost.Start(idiom);
            var tabs = MainLoop.Invoke(() => home.FindByName<SfTabView>("TabViewContent"));
            // Each pair is an icon name and the tab index it selects; the list ends on LiveIcon,
            // leaving tab 0 selected.
            foreach (var (icon, index) in new[] { ("VODIcon", 1), ("TrailerIcon", 2), ("LiveIcon", 0) })
            {
                MainLoop.Invoke(() => Tap(home.FindByName<Image>(icon)));
                Assert.Equal(index, MainLoop.Invoke(() => tabs.SelectedIndex));
                // Only the selected tab item is visible.
                Assert.True(MainLoop.Invoke(() => tabs.Items[index].IsVisible && tabs.Items.Count(i => i.IsVisible) == 1));
                // Only the selected tab's icon uses a file starting with "yellow"; the array
                // follows the LiveIcon, VODIcon, TrailerIcon order, which is also the tab index
                // order.
                Assert.Equal(new[] { index == 0, index == 1, index == 2 }, MainLoop.Invoke(() =>
                    new[] { "LiveIcon", "VODIcon", "TrailerIcon" }.Select(n => ((FileImageSource)home.FindByName<Image>(n).Source).File.StartsWith("yellow")).ToArray()));
            }
            Assert.Empty(MainLoop.Errors);
        }

        // ---- tablet home ----

        [Fact]
        public void TabletHomeOpensTheGuestsVideoAfterLogin()
        {
            // The session is freed so the video can play after login.
            Api.SetSessionHolder("free.viewer@mail.example", null);
            var home = AppHost.Start("tablet");
            var tab = AppHost.WaitFor(() => Find<Views.TabletView.LiveTvTabletView>(home));
            var row = MainLoop.Invoke(() => tab.FindByName<Syncfusion.ListView.XForms.SfListView>("VODIslandLivingRow"));
            // The tablet live tab's VODIslandLivingRow must fill before Reef Garden can be tapped
            // as a guest.
            Assert.True(MainLoop.WaitUntil(() => (row.ItemsSource as IEnumerable<Models.NewVideoOnDemandObject>)?.Any() == true, AppHost.Wait));
            MainLoop.Invoke(() => row.TapItem(((IEnumerable<Models.NewVideoOnDemandObject>)row.ItemsSource).Single(v => v.VideoTitle == "Reef Garden")));
            // A tablet guest gets LogInSignUp rather than the phone Login page, and AppHost.LogIn
            // picks that page's field names.
            var login = AppHost.WaitFor(() => Platform.CurrentPage as Views.Tablet.LogInSignUp);

            AppHost.LogIn(login, "free.viewer@mail.example");

            var page = AppHost.WaitFor(() => Platform.CurrentPage as Views.TabletView.PlayVODTabletView);
            // Reef Garden resolves to the reef-garden path in the player URL.
            Assert.True(MainLoop.WaitUntil(() => PlayerUrl(page)?.EndsWith("/reef-garden/480.m3u8") == true, AppHost.Wait));
            // vod_permalink, which held the guest's choice, is cleared once the video opens.
            Assert.False(Preferences.ContainsKey("vod_permalink"));
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void TabletHomeOpensTheSavedChannelAfterLogin()
        {
            // StartWith is used because the saved channel is pushed over the home, and
            // AppHost.Start waits for the home to be the current page.
            StartWith("tablet", () =>
            {
                Preferences.Set("UserData", User("free.viewer@mail.example"));
                Preferences.Set("live_object", "family-hour");   // as the tablet live tab saves it for a guest
            });
            AppHost.WaitFor(() => Platform.CurrentPage as Views.TabletView.PlayLiveTvTabletView);
            // The saved channel is used up once it plays.
            Assert.False(Preferences.ContainsKey("live_object"));
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void TabletSearchBoxOpensTheSearchWithTheText()
        {
            var home = AppHost.Start("tablet", "free.viewer@mail.example");
            // The tablet home shows the search box.
            Assert.True(MainLoop.Invoke(() => home.FindByName<View>("Searcher").IsVisible));
            MainLoop.Invoke(() =>
            {
                var entry = home.FindByName<Entry>("SearchValue");
                entry.Text = "harbor";
                // Completing the entry, as pressing enter does, opens the search page with the
                // typed text.
                entry.SendCompleted();
            });
            var search = AppHost.WaitFor(() => Platform.CurrentPage as Views.Tablet.Search);
            var results = MainLoop.Invoke(() => search.FindByName<Syncfusion.ListView.XForms.SfListView>("SearchResultView"));
            Assert.True(MainLoop.WaitUntil(() => (results.ItemsSource as IEnumerable<Views.Tablet.Search.SearchDataObject>)?.Any() == true, AppHost.Wait));
            // Every result title must contain the typed text, ignoring case.
            Assert.All(MainLoop.Invoke(() => ((IEnumerable<Views.Tablet.Search.SearchDataObject>)results.ItemsSource).ToList()), r => Assert.Contains("harbor", r.Title, StringComparison.OrdinalIgnoreCase));
            Assert.Empty(MainLoop.Errors);
        }

        [Theory]
        [InlineData(null, "LIVE TV CHANNEL", "login")]
        [InlineData("free.viewer@mail.example", "LIVE TV CHANNEL", "stay")]
        [InlineData("paid.viewer@mail.example", "LIVE TV CHANNEL", "play")]
        [InlineData("paid.viewer@mail.example", "VIDEO ON DEMAND", "vod")]
        public void TabletDrawerTapKeepsTheLoginAndSubscriptionGates(string email, string menu, string expected)
        {
            // A null email launches as a guest.
            var home = AppHost.Start("tablet", email);
            var live = MainLoop.Invoke(() => home.FindByName<StackLayout>("liveTvChannelExpanderHeight"));
            var vod = MainLoop.Invoke(() => home.FindByName<StackLayout>("videoOnDemandExpanderHeight"));
            Assert.True(MainLoop.WaitUntil(() => live.Children.Count == 3 && vod.Children.Count == 2, AppHost.Wait));
            // Requests are counted so the stay case can wait for a subscription check made after
            // this point.
            int requests = Api.Requests.Count;
            OpenDrawer(home);
            TapText(home, menu);
            // The second label is an item in the expanded list: a partner for VIDEO ON DEMAND, a
            // channel otherwise.
            TapText(home, menu == "VIDEO ON DEMAND" ? "Coastal Living" : "Harbor Sports");
            if (expected == "login")
                AppHost.WaitFor(() => Platform.CurrentPage as Views.Tablet.LogInSignUp);
            else if (expected == "play")
                AppHost.WaitFor(() => Platform.CurrentPage as Views.TabletView.PlayLiveTvTabletView);
            else if (expected == "vod")
            {
                Assert.True(MainLoop.WaitUntil(() => home.FindByName<SfTabView>("TabViewContent").SelectedIndex == 1, AppHost.Wait));
                // Choosing a VOD partner also sets VODGATrackingID in the app's properties.
                Assert.True(MainLoop.Invoke(() => Application.Current.Properties.ContainsKey("VODGATrackingID")));
            }
            else
            {
                // The free viewer's tap triggers the subscription check, and after it the home
                // must still be in front.
                Assert.True(MainLoop.WaitUntil(() => Api.Requests.Skip(requests).Any(r => r.Contains("/auth/check_user_subscriptionV2")), AppHost.Wait));
                // A short pause lets the app act on the answer, and Drain then runs what it
                // posted, so a page pushed on the answer would be seen by the next assertion.
                System.Threading.Thread.Sleep(100);
                MainLoop.Drain();
                Assert.Same(home, Platform.CurrentPage);
            }
            Assert.Empty(MainLoop.Errors);
        }

        // ---- phone navigation bar (nothing the app starts reaches SideMenu, SideMenuView, MainPageCarousel, MainPage, TalreVan or NavElementView) ----

        [Fact]
        public void PhoneNavigationBarShowsThePageTitleGoesBackAndSearches()
        {
            var home = AppHost.Start("phone");
            OpenDrawer(home);
            TapText(home, "PRIVACY POLICY");
            var policy = AppHost.WaitFor(() => Platform.CurrentPage as Views.Menus.PolicyPage);
            // The bar's title is the label with FormattedText, and it must read PRIVACY POLICY.
            Assert.Equal("PRIVACY POLICY", MainLoop.Invoke(() => Find<Label>(policy, l => l.FormattedText != null).FormattedText.ToString()));
            // The bar's search2.png icon opens the search page.
            MainLoop.Invoke(() => Tap(Find<Image>(policy, i => (i.Source as FileImageSource)?.File == "search2.png")));
            AppHost.WaitFor(() => Platform.CurrentPage as SearchPage);
            MainLoop.Invoke(() => Application.Current.MainPage.Navigation.PopAsync());
            Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage == policy, AppHost.Wait));
            // The bar's back_white.png icon goes back to the home.
            MainLoop.Invoke(() => Tap(Find<Image>(policy, i => (i.Source as FileImageSource)?.File == "back_white.png")));
            Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage == home, AppHost.Wait));
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void ModalNavigationBarClosesTheSignupPage()
        {
            var home = AppHost.Start("phone");
            OpenDrawer(home);
            // SIGN UP is a drawer button, and pressing it shows Signup modally.
            MainLoop.Invoke(() => ((IButtonController)Find<Button>(home, b => b.Text == "SIGN UP")).SendPressed());
            var signup = AppHost.WaitFor(() => Platform.CurrentPage as Views.Account.Signup);
            // Exactly one modal page is open.
            Assert.Single(MainLoop.Invoke(() => Application.Current.MainPage.Navigation.ModalStack));
            MainLoop.Invoke(() => Tap(Find<Image>(signup, i => (i.Source as FileImageSource)?.File == "back_white.png")));
            Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage == home, AppHost.Wait));
            // The back icon closes it, leaving no modal page.
            Assert.Empty(MainLoop.Invoke(() => Application.Current.MainPage.Navigation.ModalStack));
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void TabletNavigationBarSwitchesTheHomeTab()
        {
            var home = AppHost.Start("tablet");
            OpenDrawer(home);
            TapText(home, "PRIVACY POLICY");
            var policy = AppHost.WaitFor(() => Platform.CurrentPage as Views.Tablet.Policy);
            // The bar's VodButton is found by StyleId.
            MainLoop.Invoke(() => ((IButtonController)Find<Button>(policy, b => b.StyleId == "VodButton")).SendPressed());
            var tablet = AppHost.WaitFor(() => Platform.CurrentPage as HomeTabletView);
            // It opens a new HomeTabletView rather than returning to the launched one.
            Assert.NotSame(home, tablet);
            Assert.Equal(1, MainLoop.Invoke(() => tablet.FindByName<SfTabView>("TabViewContent").SelectedIndex));
            // The tablet icon file is expected as yellow_vod, without the .png the phone home
            // uses.
            Assert.Equal("yellow_vod", MainLoop.Invoke(() => ((FileImageSource)tablet.FindByName<Image>("VODIcon").Source).File));
            Assert.Empty(MainLoop.Errors);
        }

        // ---- helpers ----

        class Overlay : Activity { }

        // Another activity comes on top and goes away again: the app sleeps and resumes.
        static void Resume()
        {
            // Overlay is launched over MainActivity and then finished on the main loop; draining
            // lets the app's sleep and resume handlers run before the caller checks.
            var overlay = ActivityThread.Launch(typeof(Overlay));
            MainLoop.Invoke(() => overlay.Finish());
            MainLoop.Drain();
        }

        // AppHost.Start with the stored values set by prepare (after the device is cleaned) instead of a user.
        static Page StartWith(string idiom, Action prepare)
        {
            // Reading AppHost.Api runs AppHost's static constructor, which sets MILETRO_DATA_DIR;
            // without it, the Path.Combine below would get null and throw.
            _ = AppHost.Api;   // the API stand-in and the device folder are set up first
            // The cleaning steps match AppHost.Start: earlier activities are finished, queued work
            // and errors are cleared, the idiom is chosen, and the preferences and Forms property
            // store are removed.
            ActivityThread.FinishAll();
            MainLoop.Drain();
            MainLoop.ClearErrors();
            Environment.SetEnvironmentVariable("MILETRO_IDIOM", idiom);
            Preferences.Clear();
            File.Delete(Path.Combine(Environment.GetEnvironmentVariable("MILETRO_DATA_DIR"), "PropertyStore.forms"));
            // prepare runs after Preferences.Clear, so its values are the only stored ones at
            // launch.
            prepare();
            ActivityThread.Launch(typeof(MileTro.Droid.MainActivity));
            // the home is the root: a saved channel or video may already be pushed over it
            Page Home() => (Application.Current?.MainPage as NavigationPage)?.RootPage;
            Assert.True(MainLoop.WaitUntil(() => Home() is HomeSFNavigationDrawer || Home() is HomeTabletView, AppHost.Wait));
            MainLoop.Drain();
            // The root is read on the main loop because it walks Application.Current.
            return MainLoop.Invoke(Home);
        }

        // Searches from the home's search icon and taps the result with this title.
        static void SearchAndTap(Page home, string title)
        {
            // Before the search icon is tapped, the home must have stored categoryListCache.
            Assert.True(MainLoop.WaitUntil(() => Application.Current.Properties.ContainsKey("categoryListCache"), AppHost.Wait));
            MainLoop.Invoke(() => Tap(Find<Image>(home, i => (i.Source as FileImageSource)?.File == "search2.png")));
            var search = AppHost.WaitFor(() => Platform.CurrentPage as SearchPage);
            MainLoop.Invoke(() =>
            {
                search.FindByName<Entry>("SearchParameterDroid").Text = title;
                // search.png is the search page's own button, separate from the home's
                // search2.png.
                Tap(Find<Image>(search, i => (i.Source as FileImageSource)?.File == "search.png"));
            });
            var list = MainLoop.Invoke(() => search.FindByName<ListView>("SearchResultView"));
            Assert.True(MainLoop.WaitUntil(() => (list.ItemsSource as IEnumerable<SearchPage.SearchDataObject>)?.Any() == true, AppHost.Wait));
            MainLoop.Invoke(() =>
            {
                // The title is matched ignoring case, so "harbor sports" finds "Harbor Sports".
                int index = ((IEnumerable<SearchPage.SearchDataObject>)list.ItemsSource).ToList().FindIndex(r => string.Equals(r.Title, title, StringComparison.OrdinalIgnoreCase));
                // The ListView's templated cell at that index holds the view that carries the tap
                // recognizer.
                var row = (View)((ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[index]).View;
                Tap(row);
            });
        }

        static string User(string email, DateTime? dateCache = null, string rated = "1")
        {
            // Starts from AppHost.UserData, so IsSubscribed stays "0" and a new UniqueID is made.
            var user = JObject.Parse(AppHost.UserData(email));
            // DateCache defaults to now and IsRated to "1"; the login-expiry and rate-us tests
            // pass other values.
            user["DateCache"] = (dateCache ?? DateTime.Now).ToString();
            user["IsRated"] = rated;
            // Formatting.None writes one line, as JsonConvert does for UserData.
            return user.ToString(Formatting.None);
        }

        // "Full Video" as the trailer page saves it for the full video title of the partner partnerPermalink.
        static string FullVideo(string title, string partnerPermalink, DateTime saved) => JsonConvert.SerializeObject(new TrailersContentPage.RedirectionStructure
        {
            PermalinkCP = partnerPermalink, Permalink = partnerPermalink.Substring(3), RedirectTitle = title,
            TrailerTitle = title + " trailer", SaveDateTime = saved.ToString("yyyy-MM-dd HH:mm:ss"),
        });

        /// <summary>
        /// Returns null when no UserData is stored, which the tests read as logged out.
        /// </summary>
        static JObject StoredUser() => Preferences.ContainsKey("UserData") ? JObject.Parse(Preferences.Get("UserData", "")) : null;

        /// <summary>
        /// A copy of OpenPopups is walked so dismissing does not change the sequence being
        /// iterated.
        /// </summary>
        static void ClosePopups() => MainLoop.Invoke(() => { foreach (var p in SfPopupLayout.OpenPopups.ToList()) p.Dismiss(); });

        /// <summary>
        /// Each open popup yields its first label with text, or null when it has none, in
        /// OpenPopups order.
        /// </summary>
        static List<string> PopupTexts() => MainLoop.Invoke(() => SfPopupLayout.OpenPopups
            .Select(p => Find<Label>(p.PopupView, l => !string.IsNullOrEmpty(l.Text))?.Text).ToList());

        /// <summary>
        /// The drawer opens from the burger2.png image button on the home.
        /// </summary>
        internal static void OpenDrawer(Page home) => MainLoop.Invoke(() =>
            ((IButtonController)Find<ImageButton>(home, b => (b.Source as FileImageSource)?.File == "burger2.png")).SendClicked());

        // Taps the label with text that is on screen (or the nearest parent that takes taps).
        internal static void TapText(Page home, string text) => MainLoop.Invoke(() =>
        {
            // The label must be on screen, so a label with the same text in a collapsed list is
            // skipped.
            View view = Find<Label>(home, l => l.Text == text && OnScreen(l));
            Assert.True(view != null, text + " is not on screen");
            while (view.GestureRecognizers.Count == 0) view = (View)view.Parent;
            // The loop above climbs from the label to the first ancestor with a gesture
            // recognizer, and that ancestor is the one tapped.
            Tap(view);
        });

        static bool OnScreen(Element element)
        {
            // Walks up through VisualElement parents; any hidden one, or one with HeightRequest 0,
            // makes the element count as off screen, and the walk stops at the first parent that
            // is not a VisualElement.
            for (; element is VisualElement view; element = element.Parent)
                if (!view.IsVisible || view.HeightRequest == 0) return false;
            return true;
        }

        /// <summary>
        /// Fires the view's first gesture recognizer, which must be a TapGestureRecognizer or the
        /// cast throws.
        /// </summary>
        static void Tap(View view) => ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view);

        /// <summary>
        /// Returns null when the page has no videoPlayer or its source is not a UriVideoSource.
        /// </summary>
        static string PlayerUrl(Page page) => MainLoop.Invoke(() =>
            (page.FindByName<FormsVideoLibrary.VideoPlayer>("videoPlayer")?.Source as FormsVideoLibrary.UriVideoSource)?.Uri);

        static T Find<T>(Element root, Func<T, bool> match = null) where T : Element
        {
            // Depth-first with the root checked first, returning the first match in
            // LogicalChildren order or null; a null match accepts any element of type T.
            if (root is T hit && (match == null || match(hit))) return hit;
            foreach (var child in ((IElementController)root).LogicalChildren)
                if (Find(child, match) is T found) return found;
            return null;
        }
    }
}
