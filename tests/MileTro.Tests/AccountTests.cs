/*
 * Checks the app's account flows for phone and tablet: log in, social sign-in, sign up with an
 * activation code, password reset, profile, account deletion. The server Api is also called
 * directly over HTTP. Each test starts the app through AppHost, drives the UI by filling entries,
 * pressing buttons and answering alerts inside MainLoop.Invoke, and waits with Until for the
 * asynchronous results. Outcomes are judged by the current page, by the user JSON the app keeps in
 * Preferences under "UserData", and by what Api reports or answers to direct HTTP calls. Press
 * returns the alert count before the press, so Answer handles only the alert that the press
 * caused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using MileTro.Views;
using MileTro.Views.Account;
using MileTro.Views.Tablet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TabView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MileTro.Tests
{
    // Log in, social login, sign up, reset password, profile, delete account and log out (phone and tablet).
    public class AccountTests
    {
        /// <summary>
        /// The same server the app's requests reach, as the checks on HasUser, LastActivationCode
        /// and LastResetCode assume.
        /// </summary>
        static readonly BeamApi.Server Api = AppHost.Api;

        // ---- log in ----

        [Theory]
        [InlineData("phone", "paid.viewer@mail.example", "1")]
        [InlineData("tablet", "free.viewer@mail.example", "0")]
        public void LoginStoresTheUserAndGoesBackHome(string idiom, string email, string subscribed)
        {
            var home = AppHost.Start(idiom);
            var page = LoginPage(home);
            // The ?. and ?? 0 let this check pass on a page where FindByName finds no tabView.
            Assert.Equal(0, MainLoop.Invoke(() => page.FindByName<SfTabView>("tabView")?.SelectedIndex ?? 0));
            Assert.Equal("Login Successful", Answer(LogIn(page, email, "Password123")).Message);
            // Login is asynchronous: first the alert is answered, then the test waits for
            // navigation back to home.
            Until(() => Platform.CurrentPage == home);
            Assert.Equal(email, (string)StoredUser()["Email"]);
            // IsSubscribed is stored as the string "1" or "0", not as a bool.
            Assert.Equal(subscribed, (string)StoredUser()["IsSubscribed"]);
            Assert.Empty(MainLoop.Errors);
        }

        [Theory]
        [InlineData("phone")]
        [InlineData("tablet")]
        public void WrongPasswordShowsIncorrectCredentialsAndStoresNothing(string idiom)
        {
            var page = LoginPage(AppHost.Start(idiom));
            Assert.Equal("Incorrect Login Credentials", Answer(LogIn(page, "free.viewer@mail.example", "wrong-password")).Message);
            MainLoop.Drain();
            // A refused login must leave the page in place, store no user, and enable the button
            // again for another try.
            Assert.Same(page, Platform.CurrentPage);
            Assert.Null(StoredUser());
            Assert.True(MainLoop.Invoke(() => page.FindByName<Button>("LoginButton").IsEnabled));
        }

        [Fact]
        public void WhitelistedReviewerCountsAsSubscribed()
        {
            Answer(LogIn(LoginPage(AppHost.Start("phone")), "reviewer.list1@mail.example", "Password123"));
            Until(() => StoredUser() != null);
            // This account counts as subscribed, as the stored "1" shows.
            Assert.Equal("1", (string)StoredUser()["IsSubscribed"]);
        }

        // The login entry of the home page's drawer: phone Login, tablet LogInSignUp.
        static Page LoginPage(Page home)
        {
            // Child 0 of LoginSignupGrid is the login button; child 1 is signup (see the signup
            // tests).
            Press((Button)Named<Grid>(home, "LoginSignupGrid").Children[0]);
            // WaitFor keeps polling while the lambda gives null, and returns the page once it is
            // either idiom's login page.
            return AppHost.WaitFor(() => Platform.CurrentPage is Login || Platform.CurrentPage is LogInSignUp ? Platform.CurrentPage : null);
        }

        static int LogIn(Page page, string email, string password)
        {
            bool phone = page is Login;
            // Entry names differ: the phone page uses Email and Password, the tablet page
            // LoginEmail and LoginPassword.
            Fill(page, phone ? "Email" : "LoginEmail", email, phone ? "Password" : "LoginPassword", password);
            return Press(Named<Button>(page, "LoginButton"));
        }

        // ---- social login ----

        // Twitter (button 0) with the sign-in stand-in's default person, Google (1) and Facebook (2) with the
        // setting's; each provider answers the person in its own profile fields.
        [Theory]
        [InlineData("phone", 0)]
        [InlineData("tablet", 0)]
        [InlineData("phone", 1)]
        [InlineData("tablet", 1)]
        [InlineData("phone", 2)]
        public void SocialSignInLogsInThroughSocialAuth(string idiom, int button)
        {
            var home = AppHost.Start(idiom);
            string email = button == 0 ? "alex.social@mail.example" : "sam." + idiom + button + "@mail.example";
            SignInWith(LoginPage(home), button, button == 0 ? null : JsonConvert.SerializeObject(new { id = "5150", email, name = "Sam Social" }));
            Until(() => StoredUser() != null && Platform.CurrentPage == home);
            Assert.Equal(email, (string)StoredUser()["Email"]);
            Assert.Equal(button == 0 ? "Alex Social" : "Sam Social", (string)StoredUser()["Name"]);
            // Social sign-in must also have created the account on the server.
            Assert.True(Api.HasUser(email));
            Assert.Empty(MainLoop.Errors);
        }

        [Fact]
        public void SocialAccountWithoutEmailIsRefused()
        {
            var login = LoginPage(AppHost.Start("phone"));
            // Dialogs already shown are counted, so the wait below looks only at dialogs shown
            // after the sign-in.
            int shown = Android.App.Dialog.ShownDialogs.Count;
            SignInWith(login, 0, "{\"id\":\"4712\",\"name\":\"No Mail\"}");
            var failed = AppHost.WaitFor(() => Android.App.Dialog.ShownDialogs.Skip(shown).OfType<Android.App.AlertDialog>().FirstOrDefault());
            Assert.Equal("Failed: Your account has no email address [Ok]", failed.ToString());
            // Pressing the positive button must return to the login page with nothing stored.
            MainLoop.Invoke(failed.ClickPositive);
            Until(() => Platform.CurrentPage == login);
            Assert.Null(StoredUser());
        }

        // Google (button 1) and Facebook (button 2): backing out of the provider's sign-in leaves the user on the login page.
        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void BackingOutOfGoogleOrFacebookKeepsTheUserLoggedOut(int button)
        {
            var login = LoginPage(AppHost.Start("phone"));
            // The JSON text "null" makes the person back out.
            var shown = SignInWith(login, button, "null");
            // Google backing out still completes the authenticator, while Facebook must first have
            // pushed a ProviderLoginPage.
            Assert.True(button == 1 ? AuthenticationState.Authenticator.HasCompleted : shown.Any(p => p is ProviderLoginPage));
            Until(() => Platform.CurrentPage == login);
            // The social buttons must be enabled again after the aborted attempt.
            Assert.True(MainLoop.Invoke(() => login.FindByName<StackLayout>("SocialLoginButtons").IsEnabled));
            Assert.Null(StoredUser());
            Assert.Empty(MainLoop.Errors);
        }

        [Theory]
        [InlineData("phone")]
        [InlineData("tablet")]
        public void AppleButtonIsHiddenWithoutAnAppleSignInService(string idiom)
        {
            var page = LoginPage(AppHost.Start(idiom));
            // Child 3 of SocialLoginButtons is the Apple button.
            Assert.False(MainLoop.Invoke(() => page.FindByName<StackLayout>("SocialLoginButtons").Children[3].IsVisible));
        }

        // Taps social button `index` with `person` (JSON) as whoever signs in at the provider (null: the stand-in's
        // default person; "null": the person backs out); hands back the modal pages pushed meanwhile.
        static List<Page> SignInWith(Page page, int index, string person)
        {
            var shown = new List<Page>();
            EventHandler<ModalPushedEventArgs> onShown = (s, e) => shown.Add(e.Modal);
            Application.Current.ModalPushed += onShown;
            // Set before the click and cleared in finally, so a later test never inherits this
            // person.
            Environment.SetEnvironmentVariable("MILETRO_AUTH_USER", person);
            try
            {
                MainLoop.Invoke(() => ((SfButton)page.FindByName<StackLayout>("SocialLoginButtons").Children[index]).SendClicked());
                // Drain runs while the variable is still set, so the sign-in flow reads it before
                // the finally block clears it.
                MainLoop.Drain();
            }
            finally
            {
                Environment.SetEnvironmentVariable("MILETRO_AUTH_USER", null);
                Application.Current.ModalPushed -= onShown;
            }
            return shown;
        }

        // ---- sign up and activate ----

        [Fact]
        public void PhoneSignupSendsACodeThatActivatesTheAccount()
        {
            var home = AppHost.Start("phone");
            Press((Button)Named<Grid>(home, "LoginSignupGrid").Children[1]);
            var signup = AppHost.WaitFor(() => Platform.CurrentPage as Signup);
            // Eight hex digits of a GUID give an email no earlier run registered; an existing
            // email is refused with "Email already exist".
            string email = "ann." + Guid.NewGuid().ToString("N").Substring(0, 8) + "@mail.example";
            Assert.StartsWith("An activation code has been sent", Answer(SubmitSignup(signup, "Ann Lee", email, "Secret123", "Secret123")).Message);
            Until(() => Shows(signup, "ConfirmRegisterForm"));
            // The account exists but cannot log in until it is activated.
            Assert.False(Login(email, "Secret123"));

            string code = Api.LastActivationCode;
            // A code that is surely wrong: 222222 when the real code happens to be 111111,
            // otherwise 111111.
            Fill(signup, "ActivationCode", code == "111111" ? "222222" : "111111");
            Assert.Equal("Invalid activation code", Answer(Press(Named<Button>(signup, "ActivationCodeSubmit"))).Message);
            // The submit button must come back enabled before the right code can be sent.
            Until(() => MainLoop.Invoke(() => signup.FindByName<Button>("ActivationCodeSubmit").IsEnabled));

            Fill(signup, "ActivationCode", code);
            Assert.Equal("Registration Successfully", Answer(Press(Named<Button>(signup, "ActivationCodeSubmit"))).Message);
            Until(() => Platform.CurrentPage == home);
            Assert.True(Login(email, "Secret123"));
            Assert.Empty(MainLoop.Errors);
        }

        /// <summary>
        /// Each row breaks one rule with otherwise valid input, for example the terms box left
        /// unchecked, or a name with a hyphen.
        /// </summary>
        [Theory]
        [InlineData(false, "Ann Lee", "ann@mail.example", "Secret123", "Secret123", "Please indicate that you have read and agree to the Terms and Conditions and Privacy Policy.")]
        [InlineData(true, "Ann Lee", "", "Secret123", "Secret123", "Please input your email address")]
        [InlineData(true, "Ann Lee", "ann@mail", "Secret123", "Secret123", "Please input a valid email address")]
        [InlineData(true, "Ann-Marie", "ann@mail.example", "Secret123", "Secret123", "Please input a valid full name")]
        [InlineData(true, "Ann Lee", "ann@mail.example", "Secret1", "Secret1", "Please input 8 characters or more for your password")]
        [InlineData(true, "Ann Lee", "ann@mail.example", "Secret123", "Secret124", "Please check your password")]
        [InlineData(true, "Ann Lee", "free.viewer@mail.example", "Secret123", "Secret123", "Email already exist")]
        public void SignupRefusesBadInput(bool terms, string name, string email, string password, string confirm, string message)
        {
            AppHost.Start("phone");
            // Pushes Signup directly and skips the home drawer, since only the form's checks are
            // under test.
            MainLoop.Invoke(() => Application.Current.MainPage.Navigation.PushModalAsync(new Signup()));
            var signup = AppHost.WaitFor(() => Platform.CurrentPage as Signup);
            Assert.Equal(message, Answer(SubmitSignup(signup, name, email, password, confirm, terms)).Message);
            MainLoop.Drain();
            // A refused signup must not move on to the activation form, and it must enable Submit
            // again.
            Assert.False(Shows(signup, "ConfirmRegisterForm"));
            Assert.True(MainLoop.Invoke(() => signup.FindByName<Button>("SubmitButton").IsEnabled));
        }

        [Fact]
        public void TabletSignupTabSendsACodeThatActivatesTheAccount()
        {
            var home = AppHost.Start("tablet");
            Press((Button)Named<Grid>(home, "LoginSignupGrid").Children[1]);
            var page = AppHost.WaitFor(() => Platform.CurrentPage as LogInSignUp);
            // On tablet, the signup entry opens LogInSignUp on tab 1.
            Assert.Equal(1, Named<SfTabView>(page, "tabView").SelectedIndex);
            string email = "bo." + Guid.NewGuid().ToString("N").Substring(0, 8) + "@mail.example";
            Fill(page, "SignupName", "Bo Tan", "SignupEmail", email, "SignupPassword", "Secret123", "SignupConfirmPassword", "Secret123");
            // Find with an always-true match takes the first SfCheckBox on the page, taken here to
            // be the terms box.
            MainLoop.Invoke(() => Find<SfCheckBox>(page, c => true).IsChecked = true);
            Assert.StartsWith("An activation code has been sent", Answer(Press(Named<Button>(page, "SubmitButton"))).Message);
            Until(() => Shows(page, "ConfirmRegisterForm"));

            Fill(page, "ActivationCode", Api.LastActivationCode);
            Assert.Equal("Registration Successfully", Answer(Press(Named<Button>(page, "ActivationCodeSubmit"))).Message);
            Until(() => Platform.CurrentPage == home);
            Assert.True(Login(email, "Secret123"));
            Assert.Empty(MainLoop.Errors);
        }

        static int SubmitSignup(Page signup, string name, string email, string password, string confirm, bool terms = true)
        {
            // These are the phone Signup entry names; the tablet tab uses names prefixed with
            // Signup.
            Fill(signup, "Name", name, "Email", email, "Password", password, "ConfirmPassword", confirm);
            MainLoop.Invoke(() => signup.FindByName<SfCheckBox>("checkBox").IsChecked = terms);
            return Press(Named<Button>(signup, "SubmitButton"));
        }

        // ---- reset password ----

        [Theory]
        [InlineData("phone")]
        [InlineData("tablet")]
        public void ResetCodeChangesThePassword(string idiom)
        {
            // A new account, because changing the password of a shared account would break the
            // tests that log in with Password123.
            string email = NewUser();
            var home = AppHost.Start(idiom);
            var login = LoginPage(home);
            Tap(Find<Label>(login, l => l.Text == "FORGOT PASSWORD?"));
            // The phone pushes ResetPasswordPage, while the tablet stays on the login page and
            // switches to tab 2, as the next line checks.
            var reset = idiom == "phone" ? AppHost.WaitFor(() => Platform.CurrentPage as ResetPasswordPage) : login;
            Assert.True(reset != login || Named<SfTabView>(login, "tabView").SelectedIndex == 2);
            Fill(reset, "Email", email);
            Assert.Equal("A reset code has been sent to your email", Answer(Press(Named<Button>(reset, "ResetPasswordButton"))).Message);
            Until(() => Shows(reset, "NewPasswordForm"));

            Fill(reset, "ResetCode", Api.LastResetCode, "NewPassword", "Changed123", "RetypePassword", "Changed123");
            // The button is found by its text rather than by name, so the same line works on both
            // idioms.
            Assert.Equal("Your password has been changed", Answer(Press(Find<Button>(reset, b => b.Text == "CHANGE PASSWORD"))).Message);
            Until(() => Platform.CurrentPage == home);
            Assert.True(Login(email, "Changed123"));
            Assert.False(Login(email, "Password123"));
        }

        [Theory]
        [InlineData("nobody@mail.example", null, "Email not found")]
        [InlineData("free.viewer@mail.example", "", "Reset Code field is required")]
        [InlineData("free.viewer@mail.example", "000000", "Invalid reset code")]
        public void ResetRefusesAnUnknownEmailAndAWrongCode(string email, string code, string message)
        {
            AppHost.Start("phone");
            MainLoop.Invoke(() => Application.Current.MainPage.Navigation.PushModalAsync(new ResetPasswordPage()));
            var reset = AppHost.WaitFor(() => Platform.CurrentPage as ResetPasswordPage);
            Fill(reset, "Email", email);
            var alert = Answer(Press(Named<Button>(reset, "ResetPasswordButton")));
            // A null code stops after the email step. Otherwise the wrong or empty code is
            // submitted and its alert replaces the first one.
            if (code != null)
            {
                Until(() => Shows(reset, "NewPasswordForm"));
                Fill(reset, "ResetCode", code, "NewPassword", "Changed123", "RetypePassword", "Changed123");
                alert = Answer(Press(Named<Button>(reset, "ResetPasswordButtonSubmit")));
            }
            Assert.Equal(message, alert.Message);
            MainLoop.Drain();
            Assert.Same(reset, Platform.CurrentPage);
            // A failed reset must leave the shared account's password unchanged.
            Assert.True(Login("free.viewer@mail.example", "Password123"));
        }

        // ---- profile and subscription history ----

        [Theory]
        [InlineData("phone")]
        [InlineData("tablet")]
        public void ProfileShowsTheUserAndTheSubscriptionHistory(string idiom)
        {
            var profile = OpenProfile(idiom, "paid.viewer@mail.example", "PROFILE");
            Assert.Equal("paid.viewer@mail.example", Text(profile, "Email"));
            Assert.True(Shows(profile, "AllContactsGrid"));
            // The subscription type loads after the page opens, hence Until.
            Until(() => Text(profile, "Type") == "Monthly Subscription");

            Press(Named<Button>(profile, "SubsButton"));
            Assert.True(Shows(profile, "FavoritesGrid"));
            Assert.False(Shows(profile, "subNow"));
            // The history tab lists the paid account's payment of 149.00.
            Until(() => Lists(profile, "149.00"));
        }

        [Theory]
        [InlineData("phone")]
        [InlineData("tablet")]
        public void WithoutSubscriptionTheSubscriptionTabOffersSubscribeNow(string idiom)
        {
            var profile = OpenProfile(idiom, "free.viewer@mail.example", "MY SUBSCRIPTION");
            Assert.True(Shows(profile, "FavoritesGrid"));
            Until(() => Shows(profile, "subNow"));
            Assert.Equal("No Active Subscription", Text(profile, "Type"));
            // An account without a subscription gets this line in place of a history.
            Until(() => Lists(profile, "No subscription history yet"));

            Press(Named<Button>(profile, "subNow"));
            AppHost.WaitFor(() => Platform.CurrentPage as Subscription);
        }

        // ---- delete account, log out ----

        [Theory]
        [InlineData("phone")]
        [InlineData("tablet")]
        public void DeleteAccountRemovesItAndTheStoredUser(string idiom)
        {
            // A new account, because this test deletes it.
            string email = NewUser();
            var profile = OpenProfile(idiom, email, "PROFILE");
            Until(() => Text(profile, "Type") == "No Active Subscription");
            Press(Find<Button>(profile, b => b.Text == "DELETE ACCOUNT"));
            Assert.True(Shows(profile, "deleteAccountPrompt"));
            Press(Find<Button>(profile, b => b.Text == "DELETE"));
            // Both the server account and the stored user must be gone.
            Until(() => !Api.HasUser(email) && StoredUser() == null);
            Until(() => Platform.CurrentPage is HomeSFNavigationDrawer || Platform.CurrentPage is HomeTabletView);
            Assert.Empty(MainLoop.Errors);
        }

        [Theory]
        [InlineData("phone")]
        [InlineData("tablet")]
        public void DeleteIsRefusedWhileSubscribed(string idiom)
        {
            var profile = OpenProfile(idiom, "paid.viewer@mail.example", "PROFILE");
            Until(() => Text(profile, "Type") == "Monthly Subscription");
            Press(Find<Button>(profile, b => b.Text == "DELETE ACCOUNT"));
            // While subscribed, the subscription prompt shows instead of the delete prompt, and
            // nothing is removed.
            Assert.True(Shows(profile, "existingSubscriptionPrompt"));
            Assert.False(Shows(profile, "deleteAccountPrompt"));
            Assert.True(Api.HasUser("paid.viewer@mail.example"));
            Assert.NotNull(StoredUser());
        }

        // The account menu of the home page's drawer: "PROFILE" or "MY SUBSCRIPTION".
        static Page OpenProfile(string idiom, string email, string item)
        {
            // AppHost.Start with an email starts the app with that user logged in.
            var home = AppHost.Start(idiom, email);
            HomeTests.OpenDrawer(home);
            HomeTests.TapText(home, "ACCOUNT");
            HomeTests.TapText(home, item);
            // Phone and tablet use different profile pages.
            return AppHost.WaitFor(() => Platform.CurrentPage is MyProfilePage || Platform.CurrentPage is MyProfile ? Platform.CurrentPage : null);
        }

        /// <summary>
        /// Matches the exact text of a Label among the history grid's children.
        /// </summary>
        static bool Lists(Page profile, string text) =>
            MainLoop.Invoke(() => profile.FindByName<Grid>("subscriptionHistory").Children.OfType<Label>().Any(l => l.Text == text));

        // ---- helpers ----

        // A new activated account on the API stand-in (password Password123), for jobs that change or remove it.
        static string NewUser()
        {
            string email = "user." + Guid.NewGuid().ToString("N").Substring(0, 8) + "@mail.example";
            using var http = new HttpClient();
            // Registers over HTTP and blocks on .Result; a failed status fails the test.
            Assert.True(http.PostAsync(Api.BaseUrl + "/register", new StringContent(JsonConvert.SerializeObject(new { email, name = "New User", password = "Password123" }))).Result.IsSuccessStatusCode);
            // The code is read right after registering, so it is this account's code only if no
            // other registration happens in between.
            var activate = new StringContent(JsonConvert.SerializeObject(new { email, activationCode = Api.LastActivationCode }));
            Assert.True(http.PostAsync(Api.BaseUrl + "/register-submit-new", activate).Result.IsSuccessStatusCode);
            return email;
        }

        // Asks the API stand-in whether the password logs the account in.
        static bool Login(string email, string password)
        {
            using var http = new HttpClient();
            var body = new StringContent(JsonConvert.SerializeObject(new { email, password }));
            // A success status means the server accepted the password.
            return http.PostAsync(Api.BaseUrl + "/auth-new", body).Result.IsSuccessStatusCode;
        }

        static T Named<T>(Element root, string name) where T : class => MainLoop.Invoke(() => root.FindByName<T>(name));

        /// <summary>
        /// First throws InvalidOperationException when nothing matches.
        /// </summary>
        static T Find<T>(Element root, Func<T, bool> match) where T : Element => MainLoop.Invoke(() => All(root).OfType<T>().First(match));

        /// <summary>
        /// Walks the logical tree depth first, root first, so Find gets the first match in that
        /// order.
        /// </summary>
        static IEnumerable<Element> All(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(All));

        static bool Shows(Element root, string name) => MainLoop.Invoke(() => root.FindByName<VisualElement>(name).IsVisible);

        static string Text(Element root, string label) => MainLoop.Invoke(() => root.FindByName<Label>(label).Text);

        // Types into entries given as name, text, name, text ...
        static void Fill(Element root, params string[] entries) => MainLoop.Invoke(() =>
        {
            // The names and texts alternate. An odd count of strings ends in
            // IndexOutOfRangeException, and an unknown name gives a null Entry and a
            // NullReferenceException.
            for (int i = 0; i < entries.Length; i += 2)
                root.FindByName<Entry>(entries[i]).Text = entries[i + 1];
        });

        // A finger on a button: pressed, released, clicked. Hands back how many alerts there were before.
        static int Press(Button button)
        {
            // Counted before the press, so Answer skips alerts raised earlier.
            int seen = Platform.Alerts.Count;
            // All three events are sent in one Invoke, as one touch.
            MainLoop.Invoke(() => { button.SendPressed(); button.SendReleased(); button.SendClicked(); });
            return seen;
        }

        /// <summary>
        /// Assumes the view's first gesture recognizer is the tap.
        /// </summary>
        static void Tap(View view) => MainLoop.Invoke(() => ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view));

        /// <summary>
        /// Fails the test if the condition is not met within AppHost.Wait.
        /// </summary>
        static void Until(Func<bool> condition) => Assert.True(MainLoop.WaitUntil(condition, AppHost.Wait));

        // Waits for the first alert after the first `seen`, answers it with its accept button and hands it back.
        static AlertArguments Answer(int seen)
        {
            AlertArguments alert = null;
            // The assignment inside the lambda keeps the alert that was found; Skip(seen) ignores
            // older ones.
            Until(() => (alert = Platform.Alerts.Skip(seen).FirstOrDefault()) != null);
            // Accepting the alert lets the app's awaited alert call return.
            MainLoop.Invoke(() => alert.SetResult(true));
            return alert;
        }

        /// <summary>
        /// ContainsKey guards the parse, so the "" default never reaches JObject.Parse. With no
        /// stored user the result is null.
        /// </summary>
        static JObject StoredUser() => Preferences.ContainsKey("UserData") ? JObject.Parse(Preferences.Get("UserData", "")) : null;
    }
}
