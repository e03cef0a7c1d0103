/*
 * Drives a tablet page whose tab view holds sign-in, sign-up and password reset, opening on the
 * tab index given to the constructor. Email login posts the credentials, asks the API about
 * subscription and rating for emails not on the whitelist, and stores the combined result as JSON
 * under the "UserData" preference before returning to the root page. Registration checks the form
 * fields one by one, posts them, and on success swaps in the activation-code form. Social sign-in
 * either pushes a ProviderLoginPage for a named provider or builds an OAuth2Authenticator whose
 * handlers detach themselves and keep the resulting account in the AccountStore. Buttons are
 * disabled while a request runs and re-enabled on each result path.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using MileTro.Views;
using FormsControls.Base;
using Xamarin.Auth;
using Xamarin.Auth.XamarinForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Linq.Expressions;
using MileTro.ViewModels;

namespace MileTro.Views.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogInSignUp : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Gate for Submit_Pressed: while this is false, registration stops at an alert before any
        /// validation or request.
        /// </summary>
        private bool isTermAccepted;
        /// <summary>
        /// Public OAuth settings on the page; LoginGoogleAsync builds its authenticator from its
        /// own per-platform client id and redirect instead.
        /// </summary>
        public string ClientID = "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";
        public string ClientSecret = "YOUR_GOOGLE_CLIENT_SECRET";
        public string RedirectUrl = "https://www.youtube.com/watch?v=oyJsc6P8P6s";
        /// <summary>
        /// Key under which OnAuthCompleted deletes the previous account and saves the new one in
        /// the AccountStore.
        /// </summary>
        const string ServiceId = "talreVan";
        const string Scope = "profile";
        /// <summary>
        /// Last account saved by OnAuthCompleted, kept so it can be removed from the store before
        /// its replacement is saved.
        /// </summary>
        Xamarin.Auth.Account account;
        AccountStore store;
        /// <summary>
        /// When true, PresentUILoginScreen pushes an AuthenticatorPage; when false it hands the
        /// authenticator to the Xamarin.Auth presenter.
        /// </summary>
        bool forms_implementation_renderers = false;

        /// <summary>
        /// Option lists exposed through read-only properties further down for binding.
        /// </summary>
        List<string> _FormsImplementations = new List<string> { "Custom Renderers", "Presenters (Dependency Service/Injection)" };
        /// <summary>
        /// Static, so the modal-or-push choice is shared by every instance of this page.
        /// </summary>
        public static bool navigation_push_modal = false;
        List<string> _NavigationTypes = new List<string> { "PushModalAsync", "PushAsync" };
        List<string> _Views = new List<string> { "UIWebView", "WKWebView" };
        OAuth2Authenticator authenticator;

        /// <summary>
        /// Read by FormsControls.Base through IAnimationPage; assigned once in the constructor to
        /// slide in from the left.
        /// </summary>
        public IPageAnimation PageAnimation { get; }
        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {
        }
        /// <summary>
        /// type is the starting tab index: 1 is the sign-up tab that Signup_Pressed selects and 2
        /// the reset tab that ResetPassword selects.
        /// </summary>
        public LogInSignUp(int type)
        {
            PageAnimation = new SlidePageAnimation
            {
                Duration = AnimationDuration.Normal,
                Subtype = AnimationSubtype.FromLeft
            };

            // Must run before tabView and the entry fields are touched, since it creates them from
            // the XAML.
            InitializeComponent();
            tabView.SelectedIndex = type;
            // The page binds to itself, but on iOS the context is replaced by an
            // AppleLoginViewModel, so bindings to FormsImplementations, NavigationTypes and Views
            // resolve only on other platforms.
            BindingContext = this;
            if (Device.RuntimePlatform == Device.iOS)
            {
                LoginEmail.BackgroundColor = Color.FromHex("#102541");
                LoginPassword.BackgroundColor = Color.FromHex("#102541");
                var view_model = new ViewModels.AppleLoginViewModel();
                this.BindingContext = view_model;
            }
            IsBusy = false;

            // Announces the new page to MessagingCenter subscribers of message "r", with this page
            // as sender.
            MessagingCenter.Send<LogInSignUp>(this, "r");

        }

        /// <summary>
        /// Disables both buttons and hands off to toLogin after a one-second wait; the buttons come
        /// back on only in toLogin's success or failure branch.
        /// </summary>
        private async void Login_Pressed(object sender, EventArgs e)
        {
            try
            {

                IsBusy = true;
                LoginButton.IsEnabled = false;
                SignupButton.IsEnabled = false;
                await Task.Delay(1000);
                // toLogin returns once its work is queued on the main thread, so this catch only
                // sees failures up to that point; errors inside the request are handled by
                // toLogin's own catch.
                await toLogin().ConfigureAwait(false);

            }
            catch (Exception)
            {
                IsBusy = false;
            }
        }

        private async void Signup_Pressed(object sender, EventArgs e)
        {
            tabView.SelectedIndex = 1;

        }
        public List<string> FormsImplementations
        {
            get { return _FormsImplementations; }
        }
        public List<string> NavigationTypes
        {
            get { return _NavigationTypes; }
        }

        public List<string> Views
        {
            get { return _Views; }
        }

        /// <summary>
        /// Detaching both handlers here and in OnAuthError means each authenticator reports to this
        /// page at most once, whichever event fires first.
        /// </summary>
        void OnAuthCompleted(object sender, AuthenticatorCompletedEventArgs e)
        {

            var authenticator = sender as OAuth2Authenticator;
            if (authenticator != null)
            {
                authenticator.Completed -= OnAuthCompleted;
                authenticator.Error -= OnAuthError;
            }

            if (e.IsAuthenticated)
            {
                if (account != null)
                {
                    // Removing the old account first keeps a single saved account under ServiceId
                    // across repeated sign-ins.
                    store.Delete(account, ServiceId);
                }

                store = store ?? AccountStore.Create();

                store.Save(account = e.Account, ServiceId);
                if (account.Properties.ContainsKey("expires_in"))
                {
                    int expire = int.Parse(account.Properties["expires_in"]);
                }
            }
            else
            {
                // The user cancelled
            }
        }

        /// <summary>
        /// Timestamp to the second plus a random number: the format gives 14 digits and Next(1000,
        /// 9999) returns 1000 to 9998, so the id is always 18 digits.
        /// </summary>
        private string generateUniqueID()
        {
            Random rnd = new Random();
            return DateTime.Now.ToString("yyyyMMddHHmmss") + rnd.Next(1000, 9999).ToString();
        }

        void OnAuthError(object sender, AuthenticatorErrorEventArgs e)
        {

            var authenticator = sender as OAuth2Authenticator;
            if (authenticator != null)
            {
                authenticator.Completed -= OnAuthCompleted;
                authenticator.Error -= OnAuthError;
            }
        }

        /// <summary>
        /// Same branching as PresentUILoginScreen, which is the one LoginGoogleAsync calls.
        /// </summary>
        void PresentUILoginScreen2(OAuth2Authenticator authenticator)
        {
            if (forms_implementation_renderers)
            {
                if (navigation_push_modal)
                {
                    var page = new NavigationPage(new AuthenticatorPage { Authenticator = authenticator });
                    Navigation.PushModalAsync(page);
                }
                else
                {
                    var page = new NavigationPage(new AuthenticatorPage { Authenticator = authenticator });
                    Navigation.PushAsync(page);
                }
            }
            else
            {
                if (navigation_push_modal)
                {
                    new Xamarin.Auth.Presenters.OAuthLoginPresenter().Login(authenticator);
                }
                else
                {
                    new Xamarin.Auth.Presenters.OAuthLoginPresenter().Login(authenticator);
                }
            }
        }

        /// <summary>
        /// With renderers enabled the authenticator is wrapped in an AuthenticatorPage inside a
        /// NavigationPage and pushed modally or normally per navigation_push_modal; otherwise the
        /// presenter is used whatever navigation_push_modal says.
        /// </summary>
        void PresentUILoginScreen(OAuth2Authenticator authenticator)
        {
            if (forms_implementation_renderers)
            {
                if (navigation_push_modal)
                {
                    var page = new NavigationPage(new AuthenticatorPage { Authenticator = authenticator });
                    Navigation.PushModalAsync(page);
                }
                else
                {
                    var page = new NavigationPage(new AuthenticatorPage { Authenticator = authenticator });
                    Navigation.PushAsync(page);
                }
            }
            else
            {
                if (navigation_push_modal)
                {
                    new Xamarin.Auth.Presenters.OAuthLoginPresenter().Login(authenticator);
                }
                else
                {
                    new Xamarin.Auth.Presenters.OAuthLoginPresenter().Login(authenticator);
                }
            }
        }

        private async void onRedirectRegistration(object sender, EventArgs e)
        {
        }

        private async void onRedirectForgotPassword(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clears OAuthConfig.User before opening the provider page; because PushModalAsync is not
        /// awaited, the finally block re-enables the buttons as soon as the push starts.
        /// </summary>
        private void LoginFacebookAsync(object sender, EventArgs e)
        {
            SocialLoginButtons.IsEnabled = false;
            try
            {
                OAuthConfig.User = null;
                Navigation.PushModalAsync(new ProviderLoginPage("FaceBook"));
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                SocialLoginButtons.IsEnabled = true;
            }
        }

        /// <summary>
        /// Runs on each web view navigation; only a URL carrying a token leads to the Graph
        /// request, which fetches id, email, name, picture and gender.
        /// </summary>
        private async void WebViewOnNavigatedFacebook(Object sender, WebNavigatedEventArgs e)
        {
            string accessToken = ExtractAccessTokenFromUrlFacebook(e.Url);

            var httpClientHandler = new HttpClientHandler();
            var hTTPClient = new HttpClient(httpClientHandler);

            // ExtractAccessTokenFromUrlFacebook returns string.Empty when no token is present, so
            // this comparison skips pages without one.
            if (accessToken != "")
            {
                try
                {

                    var response = await hTTPClient.GetAsync(new Uri("https://graph.facebook.com/v2.11/me/?fields=id,email,name,picture,gender&access_token=" + accessToken + "&debug=all"));
                    if (response.IsSuccessStatusCode)
                    {
                        var responseString = await response.Content.ReadAsStringAsync();
                        var jobject = (JContainer)JsonConvert.DeserializeObject(responseString);
                    }

                }
                catch (Exception)
                {
                    return;
                }
            }




        }

        /// <summary>
        /// Needs both "access_token" and "&amp;expires_in=" in the URL, else returns empty; for the
        /// login-success prefix followed by ABC&amp;expires_in=3600 it strips the prefix, then cuts
        /// at "&amp;expires_in=" to give ABC.
        /// </summary>
        private string ExtractAccessTokenFromUrlFacebook(string url)
        {
            if (url.Contains("access_token") && url.Contains("&expires_in="))
            {
                var value = url.Replace("https://www.facebook.com/connect/login_success.html#access_token=", "");
                if (Device.RuntimePlatform == "WinPhone" || Device.RuntimePlatform == "")
                {
                    value = url.Replace("http://www.facebook.com/connect/login_success.html#access_token=", "");
                }
                // If the prefix did not match, nothing was stripped, and the result is everything
                // before "&expires_in=".
                return value.Remove(value.IndexOf("&expires_in="));
            }

            return string.Empty;

        }


      
        /// <summary>
        /// Same flow as LoginFacebookAsync, with "Twitter" as the provider name.
        /// </summary>
        private void LoginTwitterAsync(object sender, EventArgs e)
        {
            SocialLoginButtons.IsEnabled = false;
            try
            {
                OAuthConfig.User = null;
                Navigation.PushModalAsync(new ProviderLoginPage("Twitter"));
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                SocialLoginButtons.IsEnabled = true;
            }
        }
        /// <summary>
        /// Builds a Google authenticator for the current platform, wires its handlers and shows the
        /// login UI, then re-enables the buttons straight away because PresentUILoginScreen returns
        /// without waiting for the user.
        /// </summary>
        private void LoginGoogleAsync(object sender, EventArgs e)
        {
            IsBusy = true;
            SocialLoginButtons.IsEnabled = false;
            var httpClientHandler = new HttpClientHandler();
            var hTTPClient = new HttpClient(httpClientHandler);

            try
            {
                // Only Android and iOS get a client id and redirect URI; any other platform leaves
                // redirectUri null, so new Uri throws below and the catch returns.
                string clientId = Device.RuntimePlatform == Device.Android ? "YOUR_ANDROID_CLIENT_ID.apps.googleusercontent.com" :
                   Device.RuntimePlatform == Device.iOS ? "YOUR_IOS_CLIENT_ID.apps.googleusercontent.com" : "oops something is wrong!";



                // No client secret is passed; the final true argument to the constructor selects
                // Xamarin.Auth's native UI.
                string clientSecret = null;
                string redirectUri = Device.RuntimePlatform == Device.Android ? "com.googleusercontent.apps.YOUR-ANDROID-CLIENT-ID:/oauth2redirect" :
                    Device.RuntimePlatform == Device.iOS ? "com.googleusercontent.apps.YOUR_IOS_CLIENT_ID:/oauth2redirect" : null;

                const string authorizeUrl = "https://accounts.google.com/o/oauth2/auth";
                const string accessTokenUrl = "https://www.googleapis.com/oauth2/v4/token";

                // The three scopes are joined into one space-separated string, as the constructor
                // expects.
                const string authorizeScope = "https://www.googleapis.com/auth/userinfo.profile " +
                "https://www.googleapis.com/auth/userinfo.email " +
                "https://www.googleapis.com/auth/plus.login";

                
                authenticator = new OAuth2Authenticator(
                   clientId,
                   clientSecret,
                   authorizeScope,
                   new Uri(authorizeUrl),
                   new Uri(redirectUri),
                   new Uri(accessTokenUrl),
                   null,
                   true
               );
                authenticator.AllowCancel = true;

                // Subscribed before the UI is shown so no completion or error can arrive without a
                // handler.
                authenticator.Completed += OnAuthCompleted;
                authenticator.Error += OnAuthError;
                authenticator.Completed += OnSignInClicked;
                authenticator.Error += OnSignInError;

                // Kept in AuthenticationState.Authenticator so code outside this page can reach
                // the running authenticator.
                AuthenticationState.Authenticator = authenticator;

                PresentUILoginScreen(authenticator);
                SocialLoginButtons.IsEnabled = true;

                IsBusy = false;

            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Posts the credentials to "/auth-new"; on a success status it reads token, userid, email,
        /// display_name and profile_image from the reply, works out the subscription and rating
        /// flags, stores everything as LoginDetails and returns to the root page.
        /// </summary>
        private async Task toLogin()
        {
            // Everything below, including reading the entry fields and the HTTP calls, runs on the
            // main thread, queued after toLogin has already returned.
            Device.BeginInvokeOnMainThread(async () => {
                try
                {

                    // StringContent built from a string alone is sent as text/plain in UTF-8.
                    var jsonString = new StringContent(JsonConvert.SerializeObject(new
                    {
                        user = LoginEmail.Text,
                        password = LoginPassword.Text
                    }));
                    HttpResponseMessage response = await App.hTTPClient.PostAsync(App.apiLink + "/auth-new", jsonString);
                    if (response.IsSuccessStatusCode)
                    {
                        var dataObjects = await response.Content.ReadAsStringAsync();
                        JContainer details = JsonConvert.DeserializeObject<JContainer>(dataObjects);


                        string is_subscribed = "0";
                        string is_rated = "";
                        // The whitelist test uses the email the server returned, while the two
                        // checks below query with the typed LoginEmail.Text.
                        if (!isWhitelisted((string)details["email"]))
                        {
                            var email = new StringContent(JsonConvert.SerializeObject(new
                            {
                                email = LoginEmail.Text
                            }));

                            // Any success status counts as subscribed ("1"); any other status
                            // leaves "0".
                            if ((await App.hTTPClient.GetAsync(App.apiLink + "/auth/check_user_subscriptionV2?email=" + LoginEmail.Text)).IsSuccessStatusCode)
                            {
                                is_subscribed = "1";
                            }

                            var isRated = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/check_user_rating?email=" + Uri.EscapeDataString(LoginEmail.Text ?? "")));
                            var responseString = await isRated.Content.ReadAsStringAsync();
                            var jobject = (JContainer)JsonConvert.DeserializeObject(responseString);
                            // A success status marks the user as rated ("1"); otherwise is_rated
                            // stays an empty string, not "0".
                            if (isRated.IsSuccessStatusCode)
                            {
                                is_rated = "1";
                            }
                        }
                        else
                        {
                            // Whitelisted emails skip both checks: subscribed is "1" and rated
                            // stays empty.
                            is_subscribed = "1";
                        }

                        // The stored session joins the server fields with the two flags, the
                        // current local time as a string and a fresh id from generateUniqueID.
                        string data = JsonConvert.SerializeObject(new LoginDetails
                        {
                            Token = (string)details["token"],
                            UserId = (string)details["userid"],
                            Email = (string)details["email"],
                            Name = (string)details["display_name"],
                            ProfileImage = (string)details["profile_image"],
                            IsSubscribed = is_subscribed,
                            IsRated = is_rated,
                            DateCache = DateTime.Now.ToString(),
                            UniqueID = generateUniqueID()
                        });

                        // The old entry is removed before the new JSON is written under the same
                        // key.
                        Preferences.Remove("UserData");
                        Preferences.Set("UserData", data);
                        IsBusy = false;
                        await DisplayAlert("Success", "Login Successful", "OK");
                        LoginButton.IsEnabled = true;
                        SignupButton.IsEnabled = true;

                        // Runs after the alert is dismissed; the message then tells subscribers to
                        // "remove event of player".
                        await App.Current.MainPage.Navigation.PopToRootAsync();
                        MessagingCenter.Send<LogInSignUp>(this, "remove event of player");
                    }
                    else
                    {
                        IsBusy = false;
                        await DisplayAlert("Opps..", "Incorrect Login Credentials", "OK");
                        LoginButton.IsEnabled = true;
                        SignupButton.IsEnabled = true;
                    }
                }
                catch (Exception)
                {
                    IsBusy = false;
                    LoginButton.IsEnabled = true;
                    SignupButton.IsEnabled = true;
                    await DisplayAlert("Opps..", "Unable to log in. Please try again.", "OK");
                }
            });
        }

        private bool isWhitelisted(string v)
        {
            if (string.Equals(v, App.whitelist1) || string.Equals(v, App.whitelist2))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Switches to the reset tab, index 2.
        /// </summary>
        private async void ResetPassword(object sender, EventArgs e)
        {
            tabView.SelectedIndex = 2;
        }

        /// <summary>
        /// Builds a Facebook authenticator with an empty client secret and attaches Auth_Completed
        /// to it.
        /// </summary>
        private async void Facebook_Login(object sender, EventArgs e)
        {
            var authenticator = new OAuth2Authenticator("YOUR_FACEBOOK_APP_ID", "",
                new Uri("https://m.facebook.com/dialog/oauth/"),
                new Uri("http://www.facebook.com/connect/login_success.html"));
                authenticator.Completed += Auth_Completed;
                
        }

        /// <summary>
        /// Detaches its own handlers first; on success it requests name, picture, cover and
        /// birthday with the signed-in account, otherwise shows an alert.
        /// </summary>
        private async void Auth_Completed(object sender, AuthenticatorCompletedEventArgs e)
        {
            var authenticator = sender as OAuth2Authenticator;
            if (authenticator != null)
            {
                authenticator.Completed -= Auth_Completed;
                authenticator.Error -= Auth_Error;
            }
            if (e.IsAuthenticated)
            {
                var request = new OAuth2Request("GET", new Uri("https://graph.facebook.com/me?fields=name,picture,cover,birthday"), null, e.Account);
                var response = await request.GetResponseAsync();
            }
            else
            {
                await DisplayAlert("Sorry", "Authentication failed", "Ok");
            }
        }

        private void Auth_Error(object sender, AuthenticatorErrorEventArgs e)
        {
            var authenticator = sender as OAuth2Authenticator;
            if (authenticator != null)
            {
                authenticator.Completed -= Auth_Completed;
                authenticator.Error -= Auth_Error;
            }
        }

        /// <summary>
        /// The terms check runs before IsBusy and the button change, so a refusal leaves the form
        /// untouched; otherwise it follows the same pattern as Login_Pressed.
        /// </summary>
        private async void Submit_Pressed(object sender, EventArgs e)
        {
            if (isTermAccepted == false)
            {
                await DisplayAlert("Opps..", "Please indicate that you have read and agree to the Terms and Conditions and Privacy Policy.", "OK");
                return;
            }
            try
            {
                IsBusy = true;
                SubmitButton.IsEnabled = false;
                await Task.Delay(1000);
                // Validation failures in toRegister, including a regex timeout, are thrown before
                // its main-thread hand-off, so they reach this catch, which clears IsBusy.
                await toRegister().ConfigureAwait(false);
            }
            catch (Exception)
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Same pattern as Submit_Pressed for the activation-code form that toRegister reveals,
        /// with toConfirmRegister doing the work.
        /// </summary>
        private async void Confirm_Register(object sender, EventArgs e)
        {
            try
            {
                IsBusy = true;
                ActivationCodeSubmit.IsEnabled = false;
                await Task.Delay(1000);
                await toConfirmRegister().ConfigureAwait(false);
            }
            catch (Exception)
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Checks run in order (email present, email format, name, password present, length,
        /// confirmation match); the first failure shows an alert, clears IsBusy, re-enables
        /// SubmitButton and returns before any request.
        /// </summary>
        private async Task toRegister()
        {

            if (SignupEmail.Text == "" || SignupEmail.Text == null)
            {
                await DisplayAlert("Email is required", "Please input your email address", "OK");
                IsBusy = false;
                SubmitButton.IsEnabled = true;
                return;
            }
            else
            {
                // Accepts a quoted or dot-separated local part that must end in a letter or digit,
                // then either a dotted domain or a bracketed IPv4 address; IgnoreCase lets
                // upper-case letters through.
                string strRegex = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
              @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";

                // Matching is capped at 250 ms; if it runs longer, RegexMatchTimeoutException is
                // thrown instead of a result.
                Regex re = new Regex(strRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                if (re.IsMatch(SignupEmail.Text) == false)
                {
                    await DisplayAlert("Email is not valid", "Please input a valid email address", "OK");
                    IsBusy = false;
                    SubmitButton.IsEnabled = true;
                    return;
                }

            }

            //check name 

            if (!Regex.IsMatch(SignupName.Text ?? "", @"^[a-zA-Z.,\s]+$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
            {
                await DisplayAlert("Full Name is not valid", "Please input a valid full name", "OK");
                IsBusy = false;
                SubmitButton.IsEnabled = true;
                return;
            }


            if (SignupPassword.Text == "" || SignupPassword.Text == null)
            {
                await DisplayAlert("Password is required", "Please input your password", "OK");
                IsBusy = false;
                SubmitButton.IsEnabled = true;
                return;
            }
            else
            {
                // Exactly 8 characters passes; 7 is refused.
                if (SignupPassword.Text.Length < 8)
                {
                    await DisplayAlert("Password Validation", "Please input 8 characters or more for your password", "OK");
                    IsBusy = false;
                    SubmitButton.IsEnabled = true;
                    return;
                }
            }

            // Exact ordinal comparison, so a null confirmation against a typed password counts as
            // a mismatch.
            if (SignupPassword.Text != SignupConfirmPassword.Text)
            {
                await DisplayAlert("Password not matched", "Please check your password", "OK");
                IsBusy = false;
                SubmitButton.IsEnabled = true;
                return;
            }

            // Posts email, name and password to "/register" on the main thread and parses the body
            // before looking at the status, so both branches can show the server's msg.
            Device.BeginInvokeOnMainThread(async () => {
                try
                {
                    var jsonString = new StringContent(JsonConvert.SerializeObject(new
                    {
                        email = SignupEmail.Text,
                        name = SignupName.Text,
                        password = SignupPassword.Text
                    }));

                    HttpResponseMessage response = await App.hTTPClient.PostAsync(App.apiLink + "/register", jsonString);
                    var responseString = await response.Content.ReadAsStringAsync();
                    JContainer responseData = JsonConvert.DeserializeObject<JContainer>(responseString);

                    if (response.IsSuccessStatusCode)
                    {
                        // A success status can still mean refusal: the exact msg "Email already
                        // exist" keeps the form as it is, while any other msg hides
                        // RegisterButton, disables FillupForm and shows ConfirmRegisterForm for
                        // the activation code.
                        if (!responseData["msg"].ToString().Equals("Email already exist"))
                        {
                            await DisplayAlert("Success", responseData["msg"].ToString(), "OK");
                            IsBusy = false;
                            SubmitButton.IsEnabled = true;
                            RegisterButton.IsVisible = false;
                            FillupForm.IsEnabled = false;
                            ConfirmRegisterForm.IsVisible = true;
                        }
                        else
                        {
                            await DisplayAlert("Oopps", responseData["msg"].ToString(), "OK");
                            IsBusy = false;
                            SubmitButton.IsEnabled = true;
                        }

                    }
                    else
                    {
                        // On a failure status the server's msg is shown as is, so every response
                        // body is expected to carry a msg field.
                        IsBusy = false;
                        await DisplayAlert("Opps..", responseData["msg"].ToString(), "OK");
                        SubmitButton.IsEnabled = true;
                    }


                }
                catch (Exception)
                {
                    IsBusy = false;
                    SubmitButton.IsEnabled = true;
                    await DisplayAlert("Opps..", "Unable to register. Please try again.", "OK");
                }
            });
        }
    }
}
