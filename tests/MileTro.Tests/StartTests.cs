/*
 * xUnit tests that start the Android app, either through AppHost.Start or by launching
 * MainActivity directly, then drive its Xamarin.Forms pages and check what ends up on screen. They
 * cover the home page for each idiom, the no-connection page as MILETRO_NETWORK changes, custom
 * renderers, analytics hits, orientation and the Google sign-in redirect. Asynchronous outcomes
 * are polled with MainLoop.WaitUntil, bounded by AppHost.Wait, and most tests end by asserting
 * that MainLoop.Errors is empty. Tests that change the network variable save its earlier value and
 * restore it in finally, so a failed assertion does not leave later tests offline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActivityThread = Android.App.ActivityThread;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Analytics;
using MileTro.Droid;
using MileTro.Views;
using MileTro.Views.Account;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MileTro.Tests
{
    public class StartTests
    {
        [Fact]
        public void PhoneStartShowsTheDrawerHomeAndStoresTheTrackingId()
        {
            // AppHost.Start returns the page shown first for the given idiom, and for the phone
            // idiom that page must be the navigation-drawer home.
            Assert.IsType<HomeSFNavigationDrawer>(AppHost.Start("phone"));
            // The tracking id is stored after start, so the test polls Properties until the key
            // appears; reading the dictionary at once could throw KeyNotFoundException.
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => Application.Current.Properties.ContainsKey("GATrackingID")), AppHost.Wait));
            Assert.Equal("UA-000000-1", MainLoop.Invoke(() => Application.Current.Properties["GATrackingID"]));
        }

        [Fact]
        public void TabletStartShowsTheTabletHome()
        {
            Assert.IsType<HomeTabletView>(AppHost.Start("tablet"));
            // Beyond the page type, Device.Idiom itself must report Tablet, so any code that
            // branches on the idiom takes the tablet path.
            Assert.Equal(TargetIdiom.Tablet, Device.Idiom);
        }

        [Fact]
        public void OfflineStartShowsNoConnectionUntilTheConnectionReturns()
        {
            // offlineSeen turns true on the first ConnectivityChanged event that reports no
            // connection, and |= keeps it true when a later event reports the connection back.
            bool offlineSeen = false;
            EventHandler<Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs> seen = (s, e) => offlineSeen |= !e.IsConnected;
            // The handler is attached before the launch so the offline event raised during startup
            // is not missed, and it is detached in finally so it does not outlive this test.
            CrossConnectivity.Current.ConnectivityChanged += seen;
            // Earlier network setting, written back in finally; if it was null, writing null
            // removes the variable again.
            var before = Environment.GetEnvironmentVariable("MILETRO_NETWORK");
            try
            {
                // Closes every activity and lets queued work finish, so this test launches a fresh
                // MainActivity and starts from an empty error list.
                ActivityThread.FinishAll();
                MainLoop.Drain();
                MainLoop.ClearErrors();
                // With MainActivity launched directly rather than through AppHost.Start, the test
                // sets the idiom itself through MILETRO_IDIOM.
                Environment.SetEnvironmentVariable("MILETRO_IDIOM", "phone");
                // The network is down before the launch, so the very first page must be the
                // no-connection page.
                Network("none");
                ActivityThread.Launch(typeof(MainActivity));
                // Both conditions must hold together: the no-connection page is current, and the
                // plugin has raised at least one disconnected event.
                Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage is NoConnectionPage && offlineSeen, AppHost.Wait));

                Network("internet");
                // An empty modal stack shows that the no-connection page was popped, not just
                // covered by the home page.
                Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage is HomeSFNavigationDrawer && Application.Current.MainPage.Navigation.ModalStack.Count == 0, AppHost.Wait));
                Assert.Empty(MainLoop.Errors);
            }
            finally
            {
                CrossConnectivity.Current.ConnectivityChanged -= seen;
                Network(before);
            }
        }

        /// <summary>
        /// Runs once for each idiom; each home must push the no-connection page when the network
        /// drops and bring back that same home instance afterwards.
        /// </summary>
        [Theory]
        [InlineData("phone")]
        [InlineData("tablet")]
        public void LosingTheConnectionOnTheHomePushesNoConnectionUntilItReturns(string idiom)
        {
            var home = AppHost.Start(idiom);
            var before = Environment.GetEnvironmentVariable("MILETRO_NETWORK");
            try
            {
                Network("none");
                Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage is NoConnectionPage, AppHost.Wait));
                Network("internet");
                // Reference equality with home checks that the original page returns rather than a
                // newly built one.
                Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage == home && Application.Current.MainPage.Navigation.ModalStack.Count == 0, AppHost.Wait));
                Assert.Empty(MainLoop.Errors);
            }
            finally
            {
                Network(before);
            }
        }

        // The returning connection closes the no-connection page alone: the modal page the user had open stays.
        [Fact]
        public void TheReturningConnectionLeavesTheUsersModalPageOpen()
        {
            var home = AppHost.Start("phone");
            // The second child of LoginSignupGrid opens Signup, which the final assertion expects
            // to find on top of the modal stack.
            Press(Named<Grid>(home, "LoginSignupGrid").Children[1] as Button);
            var signup = AppHost.WaitFor(() => Platform.CurrentPage as Signup);
            var before = Environment.GetEnvironmentVariable("MILETRO_NETWORK");
            try
            {
                Network("none");
                Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage is NoConnectionPage, AppHost.Wait));
                Network("internet");
                // Waits only until the no-connection page is gone, then drains pending work so any
                // further navigation settles before the modal stack is read.
                Assert.True(MainLoop.WaitUntil(() => !(Platform.CurrentPage is NoConnectionPage), AppHost.Wait));
                MainLoop.Drain();
                Assert.Same(signup, MainLoop.Invoke(() => Application.Current.MainPage.Navigation.ModalStack.LastOrDefault()));
            }
            finally
            {
                Network(before);
            }
        }

        [Fact]
        public void APageShownModallyStaysWhenTheConnectionReturns()
        {
            AppHost.Start("tablet");
            var before = Environment.GetEnvironmentVariable("MILETRO_NETWORK");
            try
            {
                var modal = new ContentPage();
                // A plain ContentPage is pushed modally before the network drops, so reconnection
                // has to pop only the no-connection page above it.
                MainLoop.Invoke(() => Application.Current.MainPage.Navigation.PushModalAsync(modal));
                Network("none");
                Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage is NoConnectionPage, AppHost.Wait));
                Network("internet");
                Assert.True(MainLoop.WaitUntil(() => !(Platform.CurrentPage is NoConnectionPage), AppHost.Wait));
                MainLoop.Drain();
                // The page left on screen must be that same modal instance.
                Assert.Same(modal, Platform.CurrentPage);
                Assert.Empty(MainLoop.Errors);
            }
            finally
            {
                Network(before);
            }
        }

        [Fact]
        public void RenderersGiveTheEntriesTheirBackgroundAndTheUpdatesTheirLines()
        {
            var home = AppHost.Start("phone");
            // The first child of LoginSignupGrid opens Login, the page whose Email entry is
            // checked next.
            Press(Named<Grid>(home, "LoginSignupGrid").Children[0] as Button);
            var login = AppHost.WaitFor(() => Platform.CurrentPage as Login);
            var entry = MainLoop.Invoke(() => Platform.GetRenderer(login.FindByName<Entry>("Email")));
            // The Email entry must get DefaultEntryRendererAndroid, and that renderer's native
            // control must use the entry_default drawable as its background.
            Assert.Equal(Resource.Drawable.entry_default, Assert.IsType<DefaultEntryRendererAndroid>(entry).Control.Background.ResourceId);

            // Pops back to the drawer home before the update page is opened from its UPDATE label.
            MainLoop.Invoke(() => Application.Current.MainPage.Navigation.PopAsync());
            AppHost.WaitFor(() => Platform.CurrentPage as HomeSFNavigationDrawer);
            var update = MainLoop.Invoke(() => Find<Label>(home, l => l.Text == "UPDATE"));
            // Invokes the label's first tap recognizer directly, as a tap on screen would.
            MainLoop.Invoke(() => ((TapGestureRecognizer)update.GestureRecognizers[0]).SendTapped(update));
            var page = AppHost.WaitFor(() => Platform.CurrentPage as Views.Menus.UpdatePage);
            var rows = Named<ListView>(page, "articleListView").TemplatedItems;
            // Scans the list's templated cells for the first MultiLineLabel that already has a
            // renderer; FirstOrDefault yields null until one is rendered, so the wait goes on
            // polling.
            var article = AppHost.WaitFor(() => rows.OfType<ViewCell>().Select(c => Find<Services.MultiLineLabel>(c.View, l => Platform.GetRenderer(l) != null)).FirstOrDefault());
            var lines = MainLoop.Invoke(() => Platform.GetRenderer(article));
            // The multi-line renderer caps its native text view at four lines.
            Assert.Equal(4, Assert.IsType<MultiLineLabelRendererDroid>(lines).Control.MaxLines);

            // No page of the app holds a DefaultLabel yet; one that comes on screen gets its renderer.
            var label = new CustomRenderer.DefaultLabel { Text = "selectable" };
            // Adding the label to noRecordsStackLayout on the live page is what makes the platform
            // create its renderer.
            MainLoop.Invoke(() => page.FindByName<StackLayout>("noRecordsStackLayout").Children.Add(label));
            var text = Assert.IsType<DefaultLabelRendererAndroid>(MainLoop.Invoke(() => Platform.GetRenderer(label))).Control;
            Assert.True(text.IsTextSelectable);
            // The tuple reads the native padding in the order left, top, right, bottom.
            Assert.Equal((20, 10, 30, 50), (text.PaddingLeft, text.PaddingTop, text.PaddingRight, text.PaddingBottom));
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void OpeningAChannelSendsItsPageAndPlayEventWithTheFetchedTrackingId()
        {
            // Clears hits left by earlier tests, so only hits from this channel visit are counted.
            GoogleAnalytics.ClearSentHits();
            OpenChannel();
            // The expected &tid is whatever id the app stored at start, not a constant.
            var trackingId = (string)MainLoop.Invoke(() => Application.Current.Properties["GATrackingID"]);
            // Waits for the play event, then takes one snapshot of the hits; the screenview check
            // reads that same snapshot.
            Assert.True(MainLoop.WaitUntil(() => GoogleAnalytics.SentHits.Any(h => h["&t"] == "event" && h["&ec"] == "Play Live Channel"), AppHost.Wait));
            var hits = GoogleAnalytics.SentHits.Where(h => h["&tid"] == trackingId).ToList();
            Assert.Contains(hits, h => h["&t"] == "screenview" && h["&dp"] == "/channel/harbor-sports" && h["&cd"] == "SKYLINE | CHANNEL > Harbor Sports");
            Assert.Contains(hits, h => h["&t"] == "event" && h["&ea"] == "Harbor Sports" && h["&el"] == "paid.viewer@mail.example");
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void TheFullscreenButtonTurnsTheActivityToLandscapeAndBack()
        {
            var page = OpenChannel();
            // The channel page runs in the most recently started activity, whose
            // RequestedOrientation the button changes.
            var activity = ActivityThread.Activities.Last();
            var fullscreen = Named<Button>(page, "videoFullscreenButton");
            // Each click toggles the orientation: the first turns it to landscape, the second back
            // to portrait.
            MainLoop.Invoke(() => fullscreen.SendClicked());
            Assert.Equal(ScreenOrientation.Landscape, activity.RequestedOrientation);
            MainLoop.Invoke(() => fullscreen.SendClicked());
            Assert.Equal(ScreenOrientation.Portrait, activity.RequestedOrientation);
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void TheGoogleRedirectReachesTheLoginsAuthenticatorAndReturnsToTheRunningApp()
        {
            var home = AppHost.Start("phone");
            var app = MainLoop.Invoke(() => Application.Current);
            var main = ActivityThread.Activities.Last();
            Press(Named<Grid>(home, "LoginSignupGrid").Children[0] as Button);
            var login = AppHost.WaitFor(() => Platform.CurrentPage as Login);
            // The authenticator in place before the click; a different instance afterwards shows
            // that the Google button started a new sign-in.
            var before = AuthenticationState.Authenticator;
            var google = MainLoop.Invoke(() => login.FindByName<StackLayout>("SocialLoginButtons").Children[1]);
            MainLoop.Invoke(() => ((Syncfusion.XForms.Buttons.SfButton)google).SendClicked());
            AppHost.WaitFor(() => AuthenticationState.Authenticator != before ? AuthenticationState.Authenticator : null);
            // Alerts raised before the redirect are skipped below, so only an alert caused by the
            // redirect counts.
            int seen = Platform.Alerts.Count;

            // What Android does with the browser's redirect to the app's URL scheme.
            var redirect = new Intent(Intent.ActionView, Android.Net.Uri.Parse("com.googleusercontent.apps.ANDROID-CLIENT-ID:/oauth2redirect?error=access_denied"));
            // The interceptor activity receives the access_denied redirect and must report it as
            // an Authentication Error alert.
            ActivityThread.Launch(typeof(CustomUrlSchemeInterceptorActivity), redirect);

            Assert.True(MainLoop.WaitUntil(() => Platform.Alerts.Skip(seen).Any(a => a.Title == "Authentication Error" && a.Message.Contains("access_denied")), AppHost.Wait));
            // After that the interceptor must be finished, leaving only the original main
            // activity, in the Resumed state.
            Assert.True(MainLoop.WaitUntil(() => ActivityThread.Activities.SequenceEqual(new[] { main }) && main.LifecycleState == "Resumed", AppHost.Wait));
            // NewTask with ClearTop on the main activity's intent, together with an unchanged
            // Application.Current, shows that the running app came back rather than a new one.
            Assert.Equal(ActivityFlags.NewTask | ActivityFlags.ClearTop, main.Intent.Flags);
            Assert.Same(app, MainLoop.Invoke(() => Application.Current));
            Assert.Empty(MainLoop.Errors);
        }

        /// <summary>
        /// Every network switch in these tests goes through MILETRO_NETWORK; passing null removes
        /// the variable.
        /// </summary>
        static void Network(string state) => Environment.SetEnvironmentVariable("MILETRO_NETWORK", state);

        // Phone home as the paid viewer (no other device holding the session); taps the second channel of the Live TV
        // list (Harbor Sports) and returns its page.
        static LiveTvContentPage OpenChannel()
        {
            AppHost.Api.SetSessionHolder("paid.viewer@mail.example", null);
            var home = AppHost.Start("phone", "paid.viewer@mail.example");
            // A match that is always true returns the first ViewLiveTv in the home's logical tree.
            var live = AppHost.WaitFor(() => Find<ViewLiveTv>(home, v => true));
            var list = Named<ListView>(live, "ChannelListView1");
            // The as-cast yields null while ItemsSource is unset or holds another type, and ==
            // true counts that as not loaded yet.
            Assert.True(MainLoop.WaitUntil(() => (list.ItemsSource as IEnumerable<ViewLiveTv.LiveNowObject>)?.Any() == true, AppHost.Wait));
            MainLoop.Invoke(() => list.NotifyRowTapped(1));
            return AppHost.WaitFor(() => Platform.CurrentPage as LiveTvContentPage);
        }

        /// <summary>
        /// Looks up a named element under root, through MainLoop.Invoke.
        /// </summary>
        static T Named<T>(Element root, string name) where T : class => MainLoop.Invoke(() => root.FindByName<T>(name));

        /// <summary>
        /// Replays pressed, released and clicked in that order, so handlers on any of the three
        /// events run.
        /// </summary>
        static void Press(Button button) => MainLoop.Invoke(() => { button.SendPressed(); button.SendReleased(); button.SendClicked(); });

        /// <summary>
        /// Depth-first, pre-order search over logical children; returns the first element of type T
        /// that satisfies match, root included, or null when none does.
        /// </summary>
        static T Find<T>(Element root, Func<T, bool> match) where T : Element
        {
            if (root is T hit && match(hit))
                return hit;
            // The is-T pattern on the recursive result only filters out null, which stands for no
            // match in that subtree.
            foreach (var child in ((IElementController)root).LogicalChildren)
                if (Find(child, match) is T found)
                    return found;
            return null;
        }
    }
}
