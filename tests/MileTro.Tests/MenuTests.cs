/*
 * Drives the app's menu pages through their UI and checks what they show against the test server
 * held in Api. The pages covered are the static HTML pages, vacancies, updates, the contact map,
 * subscription plans, payment web-view outcomes, the rating popup and the premium video prompt.
 * Each test starts the app with AppHost.Start for a phone or tablet idiom, sometimes signed in
 * with an email. It then reaches pages with OpenMenu, OpenSubscription, ChoosePlan or TapVideo,
 * which fire taps, clicks and web-view events the way a user or the payment site would. Work on
 * views runs inside MainLoop.Invoke, and waits are bounded by AppHost.Wait. Tests that change
 * App.apiLink or the join-us page restore them in finally blocks.
 */
using System;
using System.Linq;
using MileTro.Views;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Popups = Syncfusion.XForms.PopupLayout.SfPopupLayout;

namespace MileTro.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// One server object shared with AppHost. Tests read its request log and its BaseUrl
        /// through it, and change what it serves for static pages and sessions.
        /// </summary>
        static readonly BeamApi.Server Api = AppHost.Api;

        [Theory]
        [InlineData("phone")]
        [InlineData("tablet")]
        public void StaticPagesShowTheServedHtml(string idiom)
        {
            var home = AppHost.Start(idiom);
            // Each pair is a drawer label and a fragment expected in the HTML that label's page
            // shows.
            foreach (var (menu, html) in new[]
            {
                ("PRIVACY POLICY", "We keep your email address"), ("TERMS AND CONDITIONS", "One account may watch"),
                ("WHO WE ARE", "A small team"), ("OUR NETWORK", "Three live channels"),
            })
            {
                var page = OpenMenu(home, menu);
                // Html returns null until the page's web view has an HTML source, so it is polled
                // rather than read once.
                Assert.Contains(html, AppHost.WaitFor(() => Html(page)));
                // Going back to the root matters because OpenMenu looks for the burger button on
                // home and waits for a page other than home.
                MainLoop.Invoke(() => Application.Current.MainPage.Navigation.PopToRootAsync());
                Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage == home, AppHost.Wait));
            }
        }

        [Fact]
        public void StaticPagesOpenWhileTheServiceCannotBeReached()
        {
            var home = AppHost.Start("phone");
            // Binding port 0 gets a free loopback port, and stopping the listener right away
            // leaves that port refusing connections, so the app cannot reach the service at all.
            var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            closed.Start();
            // The real link is kept so the finally block can restore it for later tests.
            string apiLink = App.apiLink;
            App.apiLink = "http://127.0.0.1:" + ((System.Net.IPEndPoint)closed.LocalEndpoint).Port + "/api/v1";
            closed.Stop();
            try
            {
                // This list adds UPDATE and JOIN US, which depend on service data, to the four
                // static pages.
                foreach (var menu in new[] { "PRIVACY POLICY", "TERMS AND CONDITIONS", "WHO WE ARE", "OUR NETWORK", "UPDATE", "JOIN US" })
                {
                    OpenMenu(home, menu);
                    // Gives each page up to a second to report an error. The result is ignored
                    // because the single check after the loop covers all six pages.
                    MainLoop.WaitUntil(() => MainLoop.Errors.Count > 0, TimeSpan.FromSeconds(1));
                    MainLoop.Invoke(() => Application.Current.MainPage.Navigation.PopToRootAsync());
                    Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage == home, AppHost.Wait));
                }
                // Passes only if no page recorded an error on the main loop while the service was
                // unreachable.
                Assert.Empty(MainLoop.Errors);
            }
            finally { App.apiLink = apiLink; }
        }

        [Theory]
        [InlineData("phone")]
        [InlineData("tablet")]
        public void JoinUsShowsTheVacanciesAndTheLabelWhenThereAreNone(string idiom)
        {
            var home = AppHost.Start(idiom);
            var page = OpenMenu(home, "JOIN US");
            // The carousel counts only once its ItemsSource is set, which means the vacancies have
            // loaded.
            var carousel = AppHost.WaitFor(() => Find<CarouselView.FormsPlugin.Abstractions.CarouselViewControl>(page, c => c.ItemsSource != null));
            // The server's default join-us content holds two vacancies.
            Assert.Equal(2, MainLoop.Invoke(() => carousel.ItemsSource.Cast<object>().Count()));
            Assert.True(MainLoop.Invoke(() => carousel.IsVisible && !page.FindByName<Label>("NoVacancyLabel").IsVisible));
            Assert.NotNull(MainLoop.Invoke(() => Find<Label>(carousel, l => l.Text == "Video Editor")));

            // Saves the served join-us content so the finally block can put it back.
            string original = StaticPage("join-us");
            // An empty vacancies array should switch the page to the no-vacancy label.
            Api.SetStaticPage("join-us", "{\"vacancies\":[]}");
            try
            {
                MainLoop.Invoke(() => Application.Current.MainPage.Navigation.PopToRootAsync());
                page = OpenMenu(home, "JOIN US");
                // Both visibilities are read together in one Invoke, so the check sees a single
                // consistent state.
                Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => page.FindByName<Label>("NoVacancyLabel").IsVisible
                    && !page.FindByName<View>("vacancyCarouselList").IsVisible), AppHost.Wait));
            }
            finally { Api.SetStaticPage("join-us", original); }
        }

        [Theory]
        [InlineData("phone")]
        [InlineData("tablet")]
        public void UpdatesListTheArticlesAndATapOpensOne(string idiom)
        {
            var home = AppHost.Start(idiom);
            var page = OpenMenu(home, "UPDATE");
            var list = AppHost.WaitFor(() => page.FindByName<BindableObject>("articleListView"));
            // The null-conditional keeps the wait going while the list has no source yet. Two
            // articles are expected.
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => Items(list)?.Count == 2), AppHost.Wait));
            MainLoop.Invoke(() =>
            {
                // The phone layout uses a Xamarin ListView and the tablet layout a Syncfusion
                // SfListView, so each gets its own way of tapping the first row.
                if (list is ListView phoneList) phoneList.NotifyRowTapped(0);
                else ((Syncfusion.ListView.XForms.SfListView)list).TapItem(Items(list)[0]);
            });
            // The article opens as a new current page of type UpdateContentPage.
            var article = AppHost.WaitFor(() => Platform.CurrentPage as Views.Menus.UpdateContentPage);
            var html = MainLoop.Invoke(() => Html(article));
            Assert.Contains("New weekend schedule", html);
            // The article body is expected with its two lines joined by a <br> tag.
            Assert.Contains("More live sport on Saturdays.<br>Family films move to 8 PM.", html);
        }

        [Theory]
        [InlineData("phone")]
        [InlineData("tablet")]
        public void ContactUsMovesTheMapAndPinToTheChosenCity(string idiom)
        {
            var home = AppHost.Start(idiom);
            var page = OpenMenu(home, "CONTACT US");
            var map = MainLoop.Invoke(() => page.FindByName<Map>("MyMap"));
            // The map starts with exactly one pin, labelled MANILA.
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => map.Pins.Count == 1), AppHost.Wait));
            Assert.Equal("MANILA", MainLoop.Invoke(() => map.Pins[0].Label));
            Assert.Equal("14 34'18.19'‘N", MainLoop.Invoke(() => page.FindByName<Label>("selectedLatitude").Text));

            MainLoop.Invoke(() =>
            {
                // A city label carries its own tap recognizer, and tapping it re-centres the map
                // and updates the address labels.
                var cebu = page.FindByName<Label>("btn_cebu");
                ((TapGestureRecognizer)cebu.GestureRecognizers[0]).SendTapped(cebu);
            });
            // Compared to six decimal places.
            Assert.Equal(10.336831, MainLoop.Invoke(() => map.VisibleRegion.Center.Latitude), 6);
            // Last is used because the newest pin belongs to the chosen city.
            Assert.Equal("CEBU", MainLoop.Invoke(() => map.Pins.Last().Label));
            Assert.Equal("Sample Heights, Cebu City", MainLoop.Invoke(() => page.FindByName<Label>("selectedAddress").Text));

            MainLoop.Invoke(() =>
            {
                var zamboanga = page.FindByName<Label>("btn_zamboanga");
                ((TapGestureRecognizer)zamboanga.GestureRecognizers[0]).SendTapped(zamboanga);
            });
            // For this city only a rough longitude range is checked, not an exact centre.
            Assert.InRange(MainLoop.Invoke(() => map.VisibleRegion.Center.Longitude), 116.0, 127.0);   // within the country
        }

        [Theory]
        [InlineData("phone")]
        [InlineData("tablet")]
        public void SubscribeListsThePlansAndAPlanOpensItsPaymentPage(string idiom)
        {
            var subscription = OpenSubscription(AppHost.Start(idiom, "free.viewer@mail.example"));
            // The third plan's price is the signal that the plan data has arrived before the other
            // labels are read.
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => subscription.FindByName<Label>("subPrice3").Text == "PHP 1499"), AppHost.Wait));
            Assert.Equal(new[] { "MONTHLY", "PHP 149", "QUARTERLY", "PHP 399", "ANNUAL" }, MainLoop.Invoke(() =>
                new[] { "subName1", "subPrice1", "subName2", "subPrice2", "subName3" }.Select(n => subscription.FindByName<Label>(n).Text).ToArray()));

            // Plan 2 is the quarterly plan shown above.
            var payment = ChoosePlan(subscription, 2);
            // The payment address is sourceLink followed by the email, the part of it before the
            // @, and the plan name.
            Assert.Equal(Subscription.sourceLink + "free.viewer@mail.example/free.viewer/Quarterly", MainLoop.Invoke(() => Url(payment)));
            // The payment page is reached without any modal left on the stack.
            Assert.Empty(MainLoop.Invoke(() => Application.Current.MainPage.Navigation.ModalStack));
        }

        [Fact]
        public void TheInAppPathAnswersUnpaidAndSavesNoSubscription()
        {
            var subscription = OpenSubscription(AppHost.Start("phone", "free.viewer@mail.example"));
            // Only requests made after this count are checked, so earlier traffic on the shared
            // server does not count.
            int before = Api.Requests.Count;
            MainLoop.Invoke(() => subscription.iOSPurchase("Monthly", "149.00"));
            // The test waits until the purchase path has written ShowRateUsPrompt, then expects it
            // to be false.
            Assert.True(MainLoop.WaitUntil(() => Xamarin.Essentials.Preferences.ContainsKey("ShowRateUsPrompt"), AppHost.Wait));
            Assert.False(Xamarin.Essentials.Preferences.Get("ShowRateUsPrompt", true));
            // No request to the in-app payment endpoint may follow the call.
            Assert.DoesNotContain(Api.Requests.Skip(before), r => r.Contains("/payment/process-payment-inapp"));
            // Navigation stays on the subscription page.
            Assert.Same(subscription, Platform.CurrentPage);
        }

        [Theory]
        [InlineData("phone", typeof(TempSubsUI))]
        [InlineData("tablet", typeof(Views.TabletView.TempSubUITab))]
        public void TheInAppPlanPagesShowTheThreePlans(string idiom, Type pageType)
        {
            AppHost.Start(idiom, "free.viewer@mail.example");
            var page = MainLoop.Invoke(() =>
            {
                // The page type comes from the inline data, so one test body covers both the phone
                // and tablet plan pages.
                var p = (Page)Activator.CreateInstance(pageType);
                Application.Current.MainPage.Navigation.PushModalAsync(p);
                return p;
            });
            Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage == page, AppHost.Wait));
            // Opening either plan page sets currentOpenView to "Subscription".
            Assert.Equal("Subscription", App.currentOpenView);
            foreach (var plan in new[] { "MONTHLY", "QUARTERLY", "ANNUAL" })
                Assert.NotNull(MainLoop.Invoke(() => Find<Label>(page, l => l.Text == plan)));
        }

        [Fact]
        public void TabletSubscriptionTypeOpensThePaymentOfThePressedPlan()
        {
            AppHost.Start("tablet", "free.viewer@mail.example");
            var page = MainLoop.Invoke(() =>
            {
                var p = new Views.Tablet.SubscriptionType();
                Application.Current.MainPage.Navigation.PushModalAsync(p);
                return p;
            });
            Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage == page, AppHost.Wait));
            foreach (var price in new[] { "Php 100", "Php 260", "Php 990" })
                Assert.NotNull(MainLoop.Invoke(() => Find<Label>(page, l => l.Text == price)));

            // BP2 is the second plan's button, and pressing it opens that plan's payment page.
            MainLoop.Invoke(() => page.FindByName<Button>("BP2").SendPressed());
            var payment = AppHost.WaitFor(() => Platform.CurrentPage as PaymentWebView);
            // The address ends with the plan's payment path.
            Assert.EndsWith("/mobile-payment/free.viewer@mail.example/free.viewer/1/PHP/1.00/Quarterly Subscription/2", MainLoop.Invoke(() => Url(payment)));
            // The modal plan page is closed once the payment page opens.
            Assert.Empty(MainLoop.Invoke(() => Application.Current.MainPage.Navigation.ModalStack));
        }

        [Fact]
        public void TabletWebViewHidesItsBarOnThePortalAndItsSpinnerOnceLoaded()
        {
            AppHost.Start("tablet");
            var page = MainLoop.Invoke(() =>
            {
                var p = new TabletWebView();
                Application.Current.MainPage.Navigation.PushAsync(p);
                return p;
            });
            Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage == page, AppHost.Wait));
            // The page first loads the portal's home address.
            Assert.Equal("https://www.tvportal.example/", MainLoop.Invoke(() => Url(page)));
            MainLoop.Invoke(() =>
            {
                var browser = page.FindByName<WebView>("Browser");
                // Navigating within the portal's own host hides NaviBar. Navigating to another
                // host shows it again, and a finished navigation hides BusyIndicator.
                browser.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, browser.Source, "https://www.tvportal.example/home"));
                Assert.False(page.FindByName<View>("NaviBar").IsVisible);
                browser.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, browser.Source, "https://help.example/"));
                Assert.True(page.FindByName<View>("NaviBar").IsVisible);
                browser.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, browser.Source, "https://help.example/", WebNavigationResult.Success));
                Assert.False(page.FindByName<View>("BusyIndicator").IsVisible);
            });
        }

        [Fact]
        public void PaymentSuccessOpensTheRatingPopupThatStoresTheRating()
        {
            const string email = "lapsed.viewer@mail.example";
            var home = AppHost.Start("phone", email);
            var payment = ChoosePlan(OpenSubscription(home), 1);
            // The stored UserData gets an empty IsRated, so after payment the user is treated as
            // not yet rated and the rating popup appears.
            var unrated = Newtonsoft.Json.Linq.JObject.Parse(AppHost.UserData(email));
            unrated["IsRated"] = "";
            Xamarin.Essentials.Preferences.Set("UserData", unrated.ToString());

            // The success address must be cancelled by the page, so Navigate returns true.
            Assert.True(Navigate(payment, "https://www.tvportal.example/payment-success?ref_no=R-1&amount=149.00", navigated: false));
            // The rating popup is the newest open popup whose view holds an SfRating.
            var popup = AppHost.WaitFor(() => Popups.OpenPopups.LastOrDefault(p => Find<Syncfusion.SfRating.XForms.SfRating>(p.PopupView) != null));
            MainLoop.Invoke(() =>
            {
                // Sets four stars and taps Ok, the same as a user would.
                Find<Syncfusion.SfRating.XForms.SfRating>(popup.PopupView).Value = 4;
                var ok = Find<Label>(popup.PopupView, l => l.Text == "Ok");
                ((TapGestureRecognizer)ok.GestureRecognizers[0]).SendTapped(ok);
            });
            Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage == home, AppHost.Wait));
            // Afterwards the stored user data marks the user as rated with "1", and the server
            // reports the rating of 4.
            Assert.Equal("1", (string)Newtonsoft.Json.Linq.JObject.Parse(Xamarin.Essentials.Preferences.Get("UserData", ""))["IsRated"]);
            Assert.Contains("\"4\"", Get("/auth/check_user_rating?email=" + email));
            // The popup must have closed.
            Assert.DoesNotContain(popup, MainLoop.Invoke(() => Popups.OpenPopups.ToList()));
            // No errors may be recorded on the main loop along the way.
            Assert.Empty(MainLoop.Errors);
        }

        [Theory]
        [InlineData("https://www.tvportal.example/payment-success?ref_no=R-2", false)]
        [InlineData("https://www.tvportal.example/payment-error?err_desc=Declined", true)]
        [InlineData("https://payment.ipay88.com.ph/epayment/PaymentCancel.asp", true)]
        public void PaymentEndsBackHomeAfterASuccessByARatedUserAnErrorOrACancel(string url, bool navigated)
        {
            var home = AppHost.Start("phone", "free.viewer@mail.example");
            var payment = ChoosePlan(OpenSubscription(home), 1);
            // Stores a full-video id before paying, to see whether the outcome keeps or clears it.
            new BEAM().saveData(new BEAM().FULLVID(), fullVid: "old-town-market");
            Navigate(payment, url, navigated);
            Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage == home, AppHost.Wait));
            // After success the id is kept. After an error or a cancel it becomes the string
            // "None".
            Assert.Equal(url.Contains("success") ? "old-town-market" : "None", new BEAM().getFullVid());
        }

        [Fact]
        public void AnErrorAddressIsStoppedAndTheBackButtonLeavesThePayment()
        {
            var home = AppHost.Start("phone", "free.viewer@mail.example");
            var payment = ChoosePlan(OpenSubscription(home), 3);
            // An error address in hash-route form is cancelled, yet the page stays open until the
            // user leaves it.
            Assert.True(Navigate(payment, "https://www.tvportal.example/#/payment-error?err_desc=Declined", navigated: false));
            // Drain runs any queued work first, so the check below sees the page's final state.
            MainLoop.Drain();
            Assert.Same(payment, Platform.CurrentPage);
            MainLoop.Invoke(() =>
            {
                // The back image's tap recognizer takes the user from the payment page back home.
                var back = payment.FindByName<Image>("backImage");
                ((TapGestureRecognizer)back.GestureRecognizers[0]).SendTapped(back);
            });
            Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage == home, AppHost.Wait));
        }

        [Theory]
        [InlineData("phone")]
        [InlineData("tablet")]
        public void ThePremiumPromptShowsTheAlacartePriceAndBuyOpensThePayment(string idiom)
        {
            var view = TapVideo(AppHost.Start(idiom, "free.viewer@mail.example"), "Old Town Market");
            // The buy button counts only once it is both found and visible.
            var buy = AppHost.WaitFor(() => view.FindByName<Button>("btnPremium") is Button b && b.IsVisible ? b : null);
            Assert.True(MainLoop.Invoke(() => view.FindByName<View>("premiumPrompt").IsVisible));
            Assert.Equal("BUY NOW! PHP 49", MainLoop.Invoke(() => buy.Text));

            // Clicking buy should open the à la carte payment page and hide the prompt.
            MainLoop.Invoke(() => buy.SendClicked());
            var payment = AppHost.WaitFor(() => Platform.CurrentPage as PaymentWebView);
            // A regex anchored at the end: the address must end with this path of email, name
            // part, kind, id and title.
            Assert.Matches("/alacarte-payment/free.viewer@mail.example/free.viewer/Alacarte/1005/Old Town Market$", MainLoop.Invoke(() => Url(payment)));
            Assert.False(MainLoop.Invoke(() => view.FindByName<View>("premiumPrompt").IsVisible));
        }

        [Theory]
        [InlineData("phone")]
        [InlineData("tablet")]
        public void ABoughtTitlePlaysWithoutThePrompt(string idiom)
        {
            // Resets the server's session holder for this email before signing in.
            Api.SetSessionHolder("buyer.viewer@mail.example", null);
            var view = TapVideo(AppHost.Start(idiom, "buyer.viewer@mail.example"), "Lagoon Nights");
            AppHost.WaitFor(() => Platform.CurrentPage is VODVideoPage || Platform.CurrentPage is Views.TabletView.PlayVODTabletView ? Platform.CurrentPage : null);
            // Playing the title made the app ask the server whether this email owns it.
            Assert.Contains(Api.Requests, r => r.Contains("/check/alacarte?email=buyer.viewer@mail.example&muviID=1006"));
            Assert.False(MainLoop.Invoke(() => view.FindByName<View>("premiumPrompt").IsVisible));
        }

        // ---- helpers ----

        // A user's tap on the video with this title: phone, a tile of the VOD tab's latest row; tablet, the
        // home tab's partner rows. Returns the view that holds the premium prompt.
        static View TapVideo(Page home, string title)
        {
            // The tablet branch searches the home tab's two partner rows. The phone branch
            // searches the VOD tab's latest row.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                var live = AppHost.WaitFor(() => Find<Views.TabletView.LiveTvTabletView>(home));
                Syncfusion.ListView.XForms.SfListView row = null;
                object item = null;
                // Both rows are searched again on every poll until one holds the title. row and
                // item then keep the match, so the tap goes to the right list.
                Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() =>
                {
                    foreach (var name in new[] { "VODPilipinasHDRow", "VODIslandLivingRow" })
                        if ((item = Items(row = live.FindByName<Syncfusion.ListView.XForms.SfListView>(name))?.Cast<Models.NewVideoOnDemandObject>().FirstOrDefault(v => v.VideoTitle == title)) != null)
                            return true;
                    return false;
                }), AppHost.Wait));
                MainLoop.Invoke(() => row.TapItem(item));
                return live;
            }
            // The tile is found among the latest row's children by the title of its bound video
            // object.
            var vod = AppHost.WaitFor(() => Find<ViewVideoOnDemand>(home));
            var latest = MainLoop.Invoke(() => vod.FindByName<Syncfusion.ListView.XForms.SfListView>("VODLatestRow"));
            var tile = AppHost.WaitFor(() => latest.Children.OfType<View>().FirstOrDefault(v => (v.BindingContext as Models.NewVideoOnDemandObject)?.VideoTitle == title));
            MainLoop.Invoke(() =>
            {
                // A tile is either a Grid or a ContentView wrapping one, and the tap recognizer
                // sits on the Grid.
                var grid = tile as Grid ?? (Grid)((ContentView)tile).Content;
                grid.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(grid);
            });
            return vod;
        }

        // Home -> drawer ACCOUNT -> MY SUBSCRIPTION -> SUBSCRIBE NOW: the subscription page.
        static Subscription OpenSubscription(Page home)
        {
            var profile = OpenMenu(home, "ACCOUNT", "MY SUBSCRIPTION");
            // The subNow button is waited for until it is visible, not just present.
            var subNow = AppHost.WaitFor(() => profile.FindByName<Button>("subNow") is Button b && b.IsVisible ? b : null);
            MainLoop.Invoke(() => subNow.SendPressed());
            return AppHost.WaitFor(() => Platform.CurrentPage as Subscription);
        }

        // Taps plan n (1-3) once the plans are shown; returns the payment page it opens.
        static PaymentWebView ChoosePlan(Subscription subscription, int n)
        {
            // Plans are tapped only after subsDesign is visible, which means the plan data has
            // been shown.
            Assert.True(MainLoop.WaitUntil(() => MainLoop.Invoke(() => subscription.FindByName<View>("subsDesign").IsVisible), AppHost.Wait));
            MainLoop.Invoke(() =>
            {
                // The tap recognizer sits on the parent of the plan's name label, so plan n is
                // chosen by tapping the view around subName + n.
                var plan = (View)subscription.FindByName<Label>("subName" + n).Parent;
                ((TapGestureRecognizer)plan.GestureRecognizers[0]).SendTapped(plan);
            });
            return AppHost.WaitFor(() => Platform.CurrentPage as PaymentWebView);
        }

        // The payment site sends the browser to url; true when the page stopped that navigation.
        static bool Navigate(PaymentWebView payment, string url, bool navigated) => MainLoop.Invoke(() =>
        {
            var browser = payment.FindByName<WebView>("Browser");
            // A finished navigation cannot be cancelled, so this branch returns false.
            if (navigated)
            {
                browser.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, WebNavigationResult.Success));
                return false;
            }
            // The page's Navigating handler may set Cancel on these args, and that value is what
            // gets returned.
            var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
            browser.SendNavigating(args);
            return args.Cancel;
        });

        /// <summary>
        /// Returns null when the page has no WebView or its source is not a URL source.
        /// </summary>
        static string Url(Page page) => (Find<WebView>(page)?.Source as UrlWebViewSource)?.Url;

        /// <summary>
        /// Sends a blocking GET to the server with a fresh HttpClient and returns the response body
        /// as text.
        /// </summary>
        static string Get(string path) => new System.Net.Http.HttpClient().GetAsync(Api.BaseUrl + path).Result.Content.ReadAsStringAsync().Result;

        // The content the API stand-in serves for a static page now.
        static string StaticPage(string permalink) =>
            (string)Newtonsoft.Json.Linq.JObject.Parse(new System.Net.Http.HttpClient().GetStringAsync(Api.BaseUrl + "/content/get-static-pages?permalink=" + permalink).Result)["content"];

        /// <summary>
        /// Accepts either list control and returns its source as an IList. It returns null when the
        /// object is neither list or the source is not a list.
        /// </summary>
        static System.Collections.IList Items(BindableObject list) =>
            ((list as ListView)?.ItemsSource ?? (list as Syncfusion.ListView.XForms.SfListView)?.ItemsSource) as System.Collections.IList;

        // Opens the side menu with its burger button and taps the entries labelled texts; returns the page that opens.
        static Page OpenMenu(Page home, params string[] texts)
        {
            // Opening the drawer and tapping every entry run in one Invoke, so no other UI work
            // runs between the taps.
            MainLoop.Invoke(() =>
            {
                // The burger button is found by its image file name, not by a name in the layout.
                var burger = Find<ImageButton>(home, b => (b.Source as FileImageSource)?.File == "burger2.png");
                ((IButtonController)burger).SendClicked();
                foreach (var text in texts)
                {
                    View view = Find<Label>(home, l => l.Text == text);
                    while (view.GestureRecognizers.Count == 0) view = (View)view.Parent;
                    ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view);
                }
            });
            // Whatever page replaces home is treated as the result, so the last tap is expected to
            // open a page.
            return AppHost.WaitFor(() => Platform.CurrentPage != home ? Platform.CurrentPage : null);
        }

        // The HTML a page shows: its own web view's (phone) or the one it adds to its layout (tablet).
        static string Html(Element page) => (Find<WebView>(page, w => w.Source is HtmlWebViewSource)?.Source as HtmlWebViewSource)?.Html;

        /// <summary>
        /// A depth-first, pre-order walk over logical children that includes the root itself and
        /// returns the first element of type T accepted by match, or null when none is.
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
