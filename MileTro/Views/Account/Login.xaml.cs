/*
 * Signs a user in with email and password or through a social provider, and on success stores a
 * JSON snapshot of the account under the "UserData" preference key. Email login runs from
 * Login_Pressed into toLogin, which posts the credentials to the app's API. Unless the email is
 * whitelisted, it then queries the subscription and rating endpoints, builds a LoginDetails record
 * and navigates back. Google login builds a per-platform OAuth2Authenticator whose Completed
 * handler fetches the profile, registers it with the API's social-auth endpoint and caches the
 * same record shape. Navigation handlers push Signup or ResetPasswordPage only when that page is
 * not already on top of the modal stack.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using Xamarin.Auth.XamarinForms;
using Xamarin.Forms;

using Xamarin.Auth;
using Xamarin.Forms.Xaml;
using MileTro.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using System.Linq;
using System.Diagnostics;
using static Xamarin.Forms.Button;
using FormsControls.Base;
using Xamarin.Essentials;

namespace MileTro.Views.Account
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Login : ContentPage, INotifyPropertyChanged, IAnimationPage
    {
        /// <summary>
        /// Record serialized to JSON and saved under the "UserData" preference after a successful
        /// email or Google login. Every field is a string, the two flags included.
        /// checkRemainingDays later reads the Email value back by its serialized property name
        /// "Email".
        /// </summary>
        public class LoginDetails
        {
            public string Token { get; set; }
            public string UserId { get; set; }
            public string Email { get; set; }
            public string Name { get; set; }
            public string ProfileImage { get; set; }
            /// <summary>
            /// "1" when the subscription check returned a success status or the email is
            /// whitelisted, otherwise "0".
            /// </summary>
            public string IsSubscribed { get; set; }
            /// <summary>
            /// "1" when the rating check returned a success status, otherwise an empty string,
            /// including for whitelisted emails.
            /// </summary>
            public string IsRated { get; set; }
            /// <summary>
            /// Filled by generateUniqueID at the moment of login.
            /// </summary>
            public string UniqueID { get; set; }
            /// <summary>
            /// Local time of login, formatted by DateTime.ToString under the current culture.
            /// </summary>
            public string DateCache { get; set; }
        }
        public String ClientID = "GOOGLE_CLIENT_ID.apps.googleusercontent.com";
        public String ClientSecret = "GOOGLE_CLIENT_SECRET";
        public String RedirectUrl = "https://www.youtube.com/watch?v=oyJsc6P8P6s";

        /// <summary>
        /// Key under which OnAuthCompleted deletes and saves accounts in the AccountStore.
        /// </summary>
        const string ServiceId = "talreVan";
        const string Scope = "profile";
        /// <summary>
        /// Last account saved by OnAuthCompleted, kept so it can be deleted from the store before a
        /// newer one is saved.
        /// </summary>
        Xamarin.Auth.Account account;
        AccountStore store;

        /// <summary>
        /// A getter-only auto property, so it can only be assigned in the constructor. The page
        /// animation framework reads it to decide how this page slides in.
        /// </summary>
        public IPageAnimation PageAnimation { get; }

        /// <summary>
        /// Required by IAnimationPage; nothing happens when an animation starts.
        /// </summary>
        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        /// <summary>
        /// Required by IAnimationPage; nothing happens when an animation finishes.
        /// </summary>
        public void OnAnimationFinished(bool isPopAnimation)
        {

        }
        /// <summary>
        /// Sets up the animation and controls, then picks a binding context per platform.
        /// </summary>
        public Login()
        {

            // Slides the page in from the bottom over a short duration.
            PageAnimation = new SlidePageAnimation()
            {
                Duration = AnimationDuration.Short,
                Subtype = AnimationSubtype.FromBottom
            };

            InitializeComponent();
            // Broadcasts the message "r" with this page as sender, so any subscriber registered
            // for Login messages under that key is told a login page was created.
            MessagingCenter.Send<Login>(this, "r");
            // Bindings resolve against the page itself, which exposes IsBusy and the option lists.
            // On iOS this is replaced below.
            BindingContext = this;

            // Android has no Apple sign-in, so that button is hidden, and the loading overlay
            // starts hidden.
            if (Xamarin.Forms.Device.RuntimePlatform == "Android")
            {
                AppleLoginButton.IsVisible = false;
                LoadingView.IsVisible = false;
                BindingContext = this;
            }
            // On iOS the entries are recoloured and the binding context becomes an
            // AppleLoginViewModel. From then on, bindings resolve against that view model instead
            // of this page.
            if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
            {
                Email.BackgroundColor = Color.FromHex("#102541");
                Password.BackgroundColor = Color.FromHex("#102541");
                var vModel = new AppleLoginViewModel();
                BindingContext = vModel;
            }

            // The page starts idle whatever platform branch ran.
            this.IsBusy = false;

        }
        /// <summary>
        /// Shows the overlay and disables both buttons before calling toLogin. The buttons are
        /// re-enabled inside toLogin's queued work, not here.
        /// </summary>
        private async void Login_Pressed(object sender, EventArgs e)
        {

            try
            {
                LoadingView.IsVisible = true;
                this.IsBusy = true;
                LoginButton.IsEnabled = false;
                SignupButton.IsEnabled = false;
                // The request starts one second after the tap, with the overlay already showing
                // and the buttons disabled.
                await Task.Delay(1000);
                // toLogin only queues its work on the main thread and returns, so this catch sees
                // failures in starting it. Errors during the request are handled inside toLogin.
                await toLogin().ConfigureAwait(false);
            }
            catch (Exception)
            {
                LoadingView.IsVisible = false;
                IsBusy = false;
            }
        }
        /// <summary>
        /// Opens Signup modally unless a Signup page is already on top of the modal stack, so
        /// repeated taps don't stack duplicates. An empty stack always leads to a push.
        /// </summary>
        private async void Signup_Pressed(object sender, EventArgs e)
        {
            // Reads the modal stack of the application's main page, not of this page's own
            // Navigation.
            IReadOnlyList<Page> navStack = Application.Current.MainPage.Navigation.ModalStack;
            if (navStack.Count != 0 && navStack.Last().GetType() == typeof(Signup))
            {
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new Signup());
            }
        }

        /// <summary>
        /// Label lists exposed as read-only properties for binding. The getters return the same
        /// list instance each time.
        /// </summary>
        private List<string> _FormsImplementations = new List<string> { "Custom Renderers", "Presenters (Dependency Service/Injection)" };
        public List<string> FormsImplementations { get { return _FormsImplementations; } }

        /// <summary>
        /// Selects in PresentUILoginScreen between hosting the authenticator in an
        /// AuthenticatorPage (true) and handing it to the Xamarin.Auth presenter (false). Defaults
        /// to false.
        /// </summary>
        bool forms_implementation_renderers;

        /// <summary>
        /// Static, so it is shared by every Login instance. When AuthenticatorPage hosting is used,
        /// true selects PushModalAsync and false selects PushAsync.
        /// </summary>
        public static bool navigation_push_modal;
        private List<string> _NavigationTypes = new List<string> { "PushModalAsync", "PushAsync" };
        public List<string> NavigationTypes { get { return _NavigationTypes; } }

        private List<string> _Views = new List<string> { "UIWebView", "WKWebView" };
        public List<string> Views { get { return _Views; } }

        /// <summary>
        /// Google authenticator built by LoginGoogleAsync, replaced on every tap of the Google
        /// button.
        /// </summary>
        OAuth2Authenticator authenticator;
        /// <summary>
        /// Detaches itself and OnAuthError from the sender, so one authenticator reports to this
        /// page only once. On success the previously saved account is replaced in the store under
        /// ServiceId.
        /// </summary>
        void OnAuthCompleted(object sender, Xamarin.Auth.AuthenticatorCompletedEventArgs e)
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
                    // Removes the earlier account so the store keeps only the latest one for this
                    // service.
                    store.Delete(account, ServiceId);
                }
                // Assigns the new account to the field and saves it in one step. This field is
                // what gets deleted on the next success.
                store.Save(account = e.Account, ServiceId);
                if (account.Properties.ContainsKey("expires_in"))
                {
                    // int.Parse throws FormatException if the provider's expires_in value is not a
                    // plain integer.
                    int seconds = int.Parse(account.Properties["expires_in"]);
                }
            }
        }
        /// <summary>
        /// Only detaches the handlers; no message is shown for the error.
        /// </summary>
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
        /// Branches exactly as PresentUILoginScreen does, on forms_implementation_renderers and
        /// then navigation_push_modal.
        /// </summary>
        void PresentUILoginScreen2(OAuth2Authenticator authenticator)
        {
            if (forms_implementation_renderers)
            {
                var Login = new AuthenticatorPage() { Authenticator = authenticator };
                var loginNavPage = new NavigationPage(Login);
                if (navigation_push_modal)
                {
                    // The push is not awaited, so the method returns while the page is still being
                    // shown.
                    this.Navigation.PushModalAsync(loginNavPage);
                }
                else
                {
                    this.Navigation.PushAsync(loginNavPage);

                }

            }
            else
            {
                if (navigation_push_modal)
                {
                    // Without AuthenticatorPage hosting, the Xamarin.Auth presenter is used
                    // whatever navigation_push_modal holds.
                    new Xamarin.Auth.Presenters.OAuthLoginPresenter().Login(authenticator);
                }
                else
                {
                    new Xamarin.Auth.Presenters.OAuthLoginPresenter().Login(authenticator);

                }

            }
        }
        /// <summary>
        /// Lower-case email property that serializes to the JSON field name email under
        /// Newtonsoft's default naming.
        /// </summary>
        public class loginSocialMediaInfo
        {
            public string email { get; set; }
        }
        /// <summary>
        /// Called by LoginGoogleAsync after the Completed and Error handlers are attached. Those
        /// handlers fire once the user leaves the UI shown here.
        /// </summary>
        void PresentUILoginScreen(OAuth2Authenticator authenticator)
        {
            if (forms_implementation_renderers)
            {
                // The AuthenticatorPage is wrapped in a NavigationPage so it has its own
                // navigation bar when pushed.
                var Login = new AuthenticatorPage() { Authenticator = authenticator };
                var loginNavPage = new NavigationPage(Login);
                if (navigation_push_modal)
                {
                    this.Navigation.PushModalAsync(loginNavPage);
                }
                else
                {
                    this.Navigation.PushAsync(loginNavPage);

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
        /// Holds a list of strings under the JSON name data.
        /// </summary>
        public class UserInfo
        {
            public List<string> data { get; set; }
        }

        /// <summary>
        /// Same guard as Signup_Pressed: pushes Signup unless one is already on top of the main
        /// page's modal stack.
        /// </summary>
        private async void onRedirectRegistration(object sender, EventArgs e)
        {
            IReadOnlyList<Page> navStack = Application.Current.MainPage.Navigation.ModalStack;
            if (navStack.Count != 0 && navStack.Last().GetType() == typeof(Signup))
            {

            }
            else
            {

                await Application.Current.MainPage.Navigation.PushModalAsync(new Signup());
            }
        }

        /// <summary>
        /// Pushes ResetPasswordPage unless one is already on top of the main page's modal stack;
        /// ResetPassword uses the same guard.
        /// </summary>
        private async void onRedirectForgotPassword(object sender, EventArgs e)
        {
            IReadOnlyList<Page> navStack = Application.Current.MainPage.Navigation.ModalStack;
            if (navStack.Count != 0 && navStack.Last().GetType() == typeof(ResetPasswordPage))
            {

            }
            else
            {

                await Application.Current.MainPage.Navigation.PushModalAsync(new ResetPasswordPage());
            }
        }
        /// <summary>
        /// Clears OAuthConfig.User, then opens ProviderLoginPage for Facebook. The push is not
        /// awaited, so finally re-enables the buttons as soon as the push starts rather than when
        /// that page closes.
        /// </summary>
        private void LoginFacebookAsync(object sender, EventArgs e)
        {
            SocialLoginButtons.IsEnabled = false;
            try
            {
                OAuthConfig.User = null;
                Navigation.PushModalAsync(new ProviderLoginPage("FaceBook"));
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Error --- " + ex); // FOR DEBUGGING
                // Leaving from the catch still runs finally, so the buttons are re-enabled on
                // failure too.
                return;
            }
            finally
            {
                SocialLoginButtons.IsEnabled = true;
            }
        }
        /// <summary>
        /// Runs on each web-view navigation. Only a URL that carries an access token triggers the
        /// Graph profile request, and any failure is written to debug output.
        /// </summary>
        private async void WebViewOnNavigatedFacebook(object sender, WebNavigatedEventArgs e)
        {
            var accessToken = ExtractAccessTokenFromUrlFacebook(e.Url);

            var httpClient = new HttpClient(new HttpClientHandler());
            // ExtractAccessTokenFromUrlFacebook returns an empty string for URLs without a token,
            // so ordinary page loads skip the request.
            if (accessToken != "")
            {

                try
                {
                    var response = await httpClient.GetAsync(new Uri(      // Use this URI to get User Emailaddress
                    "https://graph.facebook.com/v2.11/me/?fields=id,email,name,picture,gender&access_token=" + accessToken + "&debug=all"));

                    if (response.IsSuccessStatusCode)
                    {
                        JContainer jsonDoc = (JContainer)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Nakaerror --- " + ex); // FOR DEBUGGING
                }
            }
        }
        /// <summary>
        /// Returns the token between the login-success prefix and "&amp;expires_in=", or an empty
        /// string when either marker is missing. For a URL ending in
        /// #access_token=ABC&amp;expires_in=3600, removing the prefix leaves
        /// ABC&amp;expires_in=3600, IndexOf returns 3 and Remove(3) yields ABC. If the prefix
        /// doesn't match, everything before "&amp;expires_in=" is returned. A null url throws.
        /// </summary>
        string ExtractAccessTokenFromUrlFacebook(string url)
        {
            if (url.Contains("access_token") && url.Contains("&expires_in="))
            {
                var accessTokenUrl = url.Replace("https://www.facebook.com/connect/login_success.html#access_token=", "");
                // On these platforms the replacement is redone on the original url with the http
                // prefix, discarding the first result.
                if (Xamarin.Forms.Device.RuntimePlatform == "WinPhone" || Xamarin.Forms.Device.RuntimePlatform == Device.UWP) // uses different url because of SDK's
                {
                    accessTokenUrl = url.Replace("http://www.facebook.com/connect/login_success.html#access_token=", "");
                }
                var index = accessTokenUrl.IndexOf("&expires_in=");
                return accessTokenUrl.Remove(index);
            }

            return string.Empty;
        }

        /// <summary>
        /// Same as LoginFacebookAsync but for Twitter, pushing through the main page's navigation
        /// instead of this page's.
        /// </summary>
        private void LoginTwitterAsync(object sender, EventArgs e)
        {
            SocialLoginButtons.IsEnabled = false;
            try
            {
                OAuthConfig.User = null;
                Application.Current.MainPage.Navigation.PushModalAsync(new ProviderLoginPage("Twitter"));
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Error --- " + ex); // FOR DEBUGGING
                return;
            }
            finally
            {
                SocialLoginButtons.IsEnabled = true;
            }
        }

        /// <summary>
        /// Returns a 14-digit local timestamp down to the second followed by a random number in
        /// 1000–9998, since Next's upper bound is exclusive. That gives an 18-character string. Two
        /// calls in the same second can produce the same value.
        /// </summary>
        private string generateUniqueID()
        {
            var rnd = new Random();
            return DateTime.Now.ToString("yyyyMMddHHmmss") + rnd.Next(1000, 9999).ToString();
        }

        /// <summary>
        /// Builds a Google OAuth2Authenticator for the current platform, attaches Completed and
        /// Error handlers, registers it with AuthenticationState and presents the sign-in UI. The
        /// real work happens later in the Completed handler.
        /// </summary>
        private void LoginGoogleAsync(object sender, EventArgs e)
        {
            IsBusy = true;

            // Local client captured by the Completed handler for the API calls, so it stays alive
            // after this method returns.
            var hTTPClient = new HttpClient(new HttpClientHandler());

            try
            {
                IsBusy = true;
                SocialLoginButtons.IsEnabled = false;
                LoadingView.IsVisible = true;

                // Android and iOS get their own client ids. Any other platform keeps the fallback
                // text, which is passed on as the client id unchanged.
                string CLIENT_ID = new Func<string>(() =>
                {
                    string retCode = "oops something is wrong!";
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android:
                            retCode = "ANDROID_CLIENT_ID.apps.googleusercontent.com";   //for Android app
                            break;
                        case Device.iOS:
                            retCode = "IOS_CLIENT_ID.apps.googleusercontent.com"; //for iOS app
                            break;
                    }
                    return retCode;
                })();

                //Construct the Native Client Redirect URI
                Uri REDIRECT_URL = new Func<Uri>(() =>
                {
                    // On any platform other than Android or iOS this stays null. new Uri then
                    // throws ArgumentNullException, and the outer catch ends the method before an
                    // authenticator is built.
                    string retCode = null;
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android:
                            retCode = "com.googleusercontent.apps.ANDROID-CLIENT-ID:/oauth2redirect";
                            break;
                        case Device.iOS: //for iOS app
                            retCode = "com.googleusercontent.apps.IOS-CLIENT-ID:/oauth2redirect"; // reverse of iOS CLIENT_ID
                            break;
                        case "Windows":
                            break;
                        default:
                            break;
                    }
                    return new Uri(retCode);
                })();

                // Space-separated scopes asking for profile and email. The email is read from the
                // profile response in the Completed handler.
                string SCOPE = "https://www.googleapis.com/auth/userinfo.profile https://www.googleapis.com/auth/userinfo.email https://www.googleapis.com/auth/plus.login";

                //Construct the authentication and access token URLs
                var authorizationUrl = new Uri("https://accounts.google.com/o/oauth2/auth");
                // Token endpoint handed to the authenticator with a null client secret and native
                // UI enabled.
                var accessTokenUrl = new Uri("https://www.googleapis.com/oauth2/v4/token");

                // 2. Initialize an OAuth2Authenticator and subscribe to its Completed and Error events.
                authenticator = new OAuth2Authenticator(CLIENT_ID, null, SCOPE, authorizationUrl, REDIRECT_URL, accessTokenUrl, null, true);
                // With cancelling allowed, a cancel arrives as Completed with IsAuthenticated
                // false and is handled by the early return below.
                authenticator.AllowCancel = true;
                // Fetches the Google profile, registers it through the API's social-auth endpoint,
                // checks subscription and rating, caches a LoginDetails record and pops to the
                // root page.
                authenticator.Completed += async (s, ea) =>
                {
                    Debug.WriteLine("{0}", "Authorization Complete");
                    // Set only when social-auth rejects the login. The finally below then leaves
                    // the social buttons disabled and skips the player message.
                    bool isSL = false;
                    LoadingView.IsVisible = true;
                    IsBusy = true;

                    StringBuilder sb = new StringBuilder();

                    if (ea.Account != null && ea.Account.Properties != null)
                        sb.Append("Token = ").AppendLine(ea.Account.Properties["access_token"] + " ");
                    else
                        sb.Append("Not authenticated ").AppendLine("Account.Properties does not exist");

                    // Cancelled or failed sign-in: undo the busy state and let the user try again.
                    if (!ea.IsAuthenticated)
                    {
                        LoadingView.IsVisible = false;
                        IsBusy = false;
                        SocialLoginButtons.IsEnabled = true;
                        return;
                    }

                    HttpResponseMessage response = null;
                    try
                    {
                        // Client that asks for JSON. It is disposed right after the profile
                        // request by the using block.
                        var httpClient = new HttpClient(new HttpClientHandler())
                        {
                            DefaultRequestHeaders =
                        {
                            Accept =
                            {
                                new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(
                                    "application/json")
                            }
                        }
                        };
                        using (httpClient)
                        {
                            // Profile request with the access token passed in the query string.
                            response = await httpClient.GetAsync(new Uri("https://www.googleapis.com/plus/v1/people/me?access_token=" + ea.Account.Properties["access_token"]));
                        }
                        if (response.IsSuccessStatusCode)
                        {
                            try
                            {
                                IsBusy = true;
                                LoadingView.IsVisible = true;
                                string json = await response.Content.ReadAsStringAsync();
                                JContainer accounts = (JContainer)JsonConvert
                                    .DeserializeObject(json);
                                // Expects id, displayName and an emails array whose first entry
                                // has a value. A missing field throws, which the empty catch below
                                // absorbs before the finally resets the UI.
                                var id = (string)accounts["id"];
                                var email = (string)accounts["emails"][0]["value"];
                                var name = (string)accounts["displayName"];

                                // Sent as the from field so the API sees which flow made the
                                // request.
                                string signup_param = "On Login Google";
                                var postString = new StringContent(JsonConvert.SerializeObject(new { id = id, email = email, fullname = name, from = signup_param }));
                                // StringContent built from a string alone is sent as text/plain in
                                // UTF-8.
                                response = await hTTPClient.PostAsync(App.apiLink + "/auth/social-auth", postString);
                                if (response.IsSuccessStatusCode)
                                {
                                    try
                                    {
                                        IsBusy = true;
                                        LoadingView.IsVisible = true;
                                        string contentString = await response.Content.ReadAsStringAsync();
                                        JContainer details = (JContainer)JsonConvert.DeserializeObject(contentString);
                                        Console.WriteLine("PASOK SA LOGIN");
                                        var param = new StringContent(JsonConvert.SerializeObject(new { email = ((string)details["email"]).ToString() }));

                                        // Any success status counts as subscribed; the response
                                        // body is not read.
                                        response =
                                            await hTTPClient.GetAsync(App.apiLink + "/auth/check_user_subscriptionV2?email=" + ((string)details["email"]).ToString());

                                        string is_subscribed = "0";
                                        if (response.IsSuccessStatusCode)
                                        {
                                            is_subscribed = "1";
                                        }

                                        //for  user rating
                                        response =
                                             await hTTPClient.GetAsync(new Uri(
                                                 App.apiLink + "/auth/check_user_rating?email=" + Uri.EscapeDataString((string)details["email"])));
                                        // The rating body must parse as JSON. Otherwise the
                                        // exception lands in the catch below and the user sees the
                                        // failure alert.
                                        string contentString2 = await response.Content.ReadAsStringAsync();
                                        JContainer is_rate_details = (JContainer)JsonConvert.DeserializeObject(contentString2);
                                        string is_rated = "";
                                        if (response.IsSuccessStatusCode)
                                        {
                                            is_rated = "1";
                                        }

                                        // Same record shape as the email flow, except Name comes
                                        // from nick_name instead of display_name.
                                        var cachedData = JsonConvert.SerializeObject(new LoginDetails
                                        {
                                            Token = (string)details["token"],
                                            UserId = (string)details["userid"],
                                            Email = (string)details["email"],
                                            Name = (string)details["nick_name"],
                                            ProfileImage = (string)details["profile_image"],
                                            IsSubscribed = is_subscribed,
                                            IsRated = is_rated,
                                            UniqueID = generateUniqueID(),
                                            DateCache = DateTime.Now.ToString()
                                        });

                                        // Reading Properties["GATrackingID"] throws when the key
                                        // is absent. The empty catch swallows that, so the cached
                                        // data stays saved and navigation still happens.
                                        try
                                        {
                                            Preferences.Remove("UserData");
                                            Preferences.Set("UserData", cachedData);
                                            var GATrackingID = Xamarin.Forms.Application.Current.Properties["GATrackingID"];
                                        }
                                        catch (Exception)
                                        {
                                        }

                                        // Returns to the root of the main page's navigation stack.
                                        await Application.Current.MainPage.Navigation.PopToRootAsync();
                                        details = null;
                                        is_subscribed = null;
                                        is_rated = null;
                                        response = null;
                                    }
                                    catch (Exception)
                                    {
                                        await DisplayAlert("Failed", "Unable to complete login. Please try again.", "OK");
                                    }
                                }
                                else
                                {
                                    // Rejected by the API: the body must carry a msg field, which
                                    // is shown to the user.
                                    string contentString = await response.Content.ReadAsStringAsync();
                                    JContainer details = (JContainer)JsonConvert.DeserializeObject(contentString);
                                    string msg = details["msg"].ToString();
                                    isSL = true;

                                    await DisplayAlert("Failed", msg, "OK");
                                    LoadingView.IsVisible = false;
                                }
                            }
                            catch (Exception)
                            {
                            }
                            finally
                            {
                                // Runs on every path inside the profile-success branch.
                                IsBusy = false;
                                LoadingView.IsVisible = false;
                                if (!isSL)
                                {
                                    SocialLoginButtons.IsEnabled = true;
                                    // Broadcasts "remove event of player" with this page as
                                    // sender, except after a social-auth rejection.
                                    MessagingCenter.Send<Login>(this, "remove event of player");
                                }
                            }
                        }
                        else
                        {
                            // Profile request failed: only the buttons and busy flag are reset;
                            // the outer finally hides the overlay.
                            SocialLoginButtons.IsEnabled = true;
                            IsBusy = false;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        LoadingView.IsVisible = false;
                        IsBusy = false;
                    }
                };
                // Shows the provider's error text without awaiting the alert, then resets the busy
                // flag and buttons.
                authenticator.Error += (s, ea) =>
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Error = ").AppendLine(ea.Message + " ");
                    this.DisplayAlert("Authentication Error", sb.ToString(), "OK");
                    IsBusy = false;
                    SocialLoginButtons.IsEnabled = true;
                };

                // 3. Update the static reference of the OAuth2Authenticator in the AuthenticationState class with this Authenticator object
                AuthenticationState.Authenticator = authenticator;

                // 4. Present the user with the UI to login to their Google account.
                PresentUILoginScreen(authenticator);

                // These run right after the sign-in UI is presented, before the user finishes. The
                // Completed handler sets the busy state again when the result arrives.
                IsBusy = false;
                SocialLoginButtons.IsEnabled = true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Error --- " + ex); // FOR DEBUGGING
                return;
            }
            finally
            {
                // Hides the overlay once the UI is presented or setup fails; the Completed handler
                // shows it again.
                LoadingView.IsVisible = false;
            }
        }

        /// <summary>
        /// Queues the whole login on the main thread and returns at once, so awaiting toLogin does
        /// not wait for the network calls. All UI resets happen inside the queued work.
        /// </summary>
        private async Task toLogin()
        {
            IsBusy = true;

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy = true;
                    LoadingView.IsVisible = true;

                    // Posts the entry texts as JSON fields email and password; empty entries are
                    // sent as null.
                    var postString = new StringContent(JsonConvert.SerializeObject(new { email = Email.Text, password = Password.Text }));
                    // Uses the app-wide App.hTTPClient rather than a client created here.
                    var response = await App.hTTPClient.PostAsync(App.apiLink + "/auth-new", postString);

                    if (response.IsSuccessStatusCode)
                    {
                        var contentString = await response.Content.ReadAsStringAsync();
                        JContainer details = (JContainer)JsonConvert.DeserializeObject(contentString);

                        string is_subscribed = "0";
                        string is_rated = "";
                        // Whitelisted emails skip both checks and are marked subscribed, with
                        // IsRated left empty.
                        if (!isWhitelisted((string)details["email"]))
                        {
                            var param = new StringContent(JsonConvert.SerializeObject(new { email = Email.Text }));

                            response =
                            await App.hTTPClient.GetAsync(App.apiLink + "/auth/check_user_subscriptionV2?email=" + Email.Text);
                            // Any success status counts as subscribed; the body is not read.
                            if (response.IsSuccessStatusCode)
                            {
                                is_subscribed = "1";
                            }

                            response =
                                           await App.hTTPClient.GetAsync(new Uri(
                                               App.apiLink + "/auth/check_user_rating?email=" + Uri.EscapeDataString(Email.Text)));
                            string contentString2 = await response.Content.ReadAsStringAsync();
                            // The rating body must parse as JSON. Otherwise the catch below shows
                            // "Unable to login" even though the credentials were accepted.
                            JContainer is_rate_details = (JContainer)JsonConvert.DeserializeObject(contentString2);
                            if (response.IsSuccessStatusCode)
                            {
                                is_rated = "1";
                            }
                        }
                        else
                        {
                            is_subscribed = "1";
                        }

                        // Name comes from display_name here, whereas the Google flow uses
                        // nick_name.
                        var cachedData = JsonConvert.SerializeObject(new LoginDetails
                        {
                            Token = (string)details["token"],
                            UserId = (string)details["userid"],
                            Email = (string)details["email"],
                            Name = (string)details["display_name"],
                            ProfileImage = (string)details["profile_image"],
                            IsSubscribed = is_subscribed,
                            IsRated = is_rated,
                            UniqueID = generateUniqueID(),
                            DateCache = DateTime.Now.ToString()
                        });

                        try
                        {
                            Preferences.Remove("UserData");
                            Preferences.Set("UserData", cachedData);
                            var GATrackingID = Xamarin.Forms.Application.Current.Properties["GATrackingID"];
                        }
                        catch (Exception)
                        {
                        }

                        IsBusy = false;
                        LoginButton.IsEnabled = true;
                        SignupButton.IsEnabled = true;

                        // The success alert is awaited, so navigation waits until the user
                        // dismisses it.
                        await DisplayAlert("Success", "Login Successful", "OK");
                        // When a search screen set from_search, the whole stack is popped to the
                        // root and the flag is cleared. Otherwise only this page is popped.
                        if (Preferences.ContainsKey("from_search"))
                        {
                            await Application.Current.MainPage.Navigation.PopToRootAsync(true);
                            Preferences.Remove("from_search");
                        }
                        else
                        {
                            await Application.Current.MainPage.Navigation.PopAsync(true);
                        }
                    }
                    else
                    {
                        LoadingView.IsVisible = false;
                        IsBusy = false;
                        LoginButton.IsEnabled = true;
                        SignupButton.IsEnabled = true;

                        // Every non-success status, server errors included, is reported as
                        // incorrect credentials.
                        await DisplayAlert("Oops..", "Incorrect Login Credentials", "OK");
                    }
                }
                catch (Exception)
                {
                    LoginButton.IsEnabled = true;
                    SignupButton.IsEnabled = true;
                    await DisplayAlert("Oops..", "Unable to login. Please try again.", "OK");
                }
                finally
                {
                    // Runs for every outcome, including after the catch above.
                    IsBusy = false;
                    LoadingView.IsVisible = false;
                }
                return;
            });
        }
        /// <summary>
        /// Reads the cached UserData and asks the API how many subscription days remain for its
        /// Email. Any msg other than "none", compared case-insensitively, is shown through
        /// HomeSFNavigationDrawer.openGenericPrompt. All errors are swallowed.
        /// </summary>
        private async void checkRemainingDays()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                 try
                {
                    if (Preferences.ContainsKey("UserData"))
                    {
                        // The "Empty" default can't be returned here because ContainsKey was
                        // checked first.
                        var cacheuserdata = Preferences.Get("UserData", "Empty");
                        JContainer check_details = (JContainer)JsonConvert.DeserializeObject(cacheuserdata);


                        // Looks up the cached record by the property name Email as LoginDetails
                        // serializes it.
                        var response = await App.hTTPClient.GetAsync(new Uri(
                                    App.apiLink + "/auth/check_subscription_days?email=" + check_details["Email"].ToString()));

                        if (response.IsSuccessStatusCode)
                        {
                            var contentString = await response.Content.ReadAsStringAsync();
                            var jsonResult = JObject.Parse(contentString);
                       
                            if (!jsonResult["msg"].ToString().ToLower().Equals("none"))
                            {
                      
                                HomeSFNavigationDrawer.openGenericPrompt(jsonResult["msg"].ToString());
                            }
                        }
                  }
                }
                catch (Exception)
                {
                }
                return;
            });
        }

        /// <summary>
        /// Case-sensitive ordinal comparison against the two App whitelist values. A null email
        /// matches only a null whitelist entry.
        /// </summary>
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
        /// Same guard as onRedirectForgotPassword: pushes ResetPasswordPage unless one is already
        /// on top.
        /// </summary>
        private async void ResetPassword(object sender, EventArgs e)
        {
            IReadOnlyList<Page> navStack = Application.Current.MainPage.Navigation.ModalStack;
            if (navStack.Count != 0 && navStack.Last().GetType() == typeof(ResetPasswordPage))
            {

            }
            else
            {

                await Application.Current.MainPage.Navigation.PushModalAsync(new ResetPasswordPage());
            }
        }

        /// <summary>
        /// Builds a Facebook authenticator with an empty scope and attaches only Auth_Completed to
        /// it.
        /// </summary>
        private async  void Facebook_Login(object sender, EventArgs e)
        {

            var auth = new OAuth2Authenticator
               (
                   clientId: "FACEBOOK_APP_ID",
                   scope: "", // e.g. "user_about_me". Optional
                   authorizeUrl: new Uri("https://m.facebook.com/dialog/oauth/"),
                   redirectUrl: new Uri("http://www.facebook.com/connect/login_success.html")
               );
            auth.Completed += Auth_Completed;
        }

        /// <summary>
        /// Detaches both handlers from the sender; removing a handler that was never attached has
        /// no effect. On success it sends a Graph request for name, picture, cover and birthday
        /// using the account's token.
        /// </summary>
        async void Auth_Completed(object sender, AuthenticatorCompletedEventArgs e)
        {
            var auth = sender as OAuth2Authenticator;
            if (auth != null)
            {
                auth.Completed -= Auth_Completed;
                auth.Error -=Auth_Error;
            }

            if (e.IsAuthenticated)
            {

                // OAuth2Request attaches the authenticated account's access token to the GET
                // request.
                var request = new OAuth2Request("GET", new Uri(
                    "https://graph.facebook.com/me?fields=name,picture,cover,birthday"), null, e.Account);
                var response = await request.GetResponseAsync();
            }
            else
            {
               // The alert is not awaited, so the method ends while it is still showing.
               DisplayAlert("Sorry", "Authentication failed", "Ok");
            }
        }

        /// <summary>
        /// Only detaches the handlers; no message is shown.
        /// </summary>
        void Auth_Error(object sender, AuthenticatorErrorEventArgs e)
        {
            var auth = sender as OAuth2Authenticator;
            if (auth != null)
            {
                auth.Completed -= Auth_Completed;
                auth.Error -= Auth_Error;
            }
        }

        /// <summary>
        /// Clears playback-related preferences in groups keyed on one marker each, then pops this
        /// page.
        /// </summary>
        public async void BackCommand(object sender, EventArgs args)
        {
            if (Xamarin.Essentials.Preferences.ContainsKey("Full Video"))
            {
                Xamarin.Essentials.Preferences.Remove("Full Video");
            }

            // live_channels is removed only when live_object exists.
            if (Xamarin.Essentials.Preferences.ContainsKey("live_object"))
            {
                Xamarin.Essentials.Preferences.Remove("live_object");
                Xamarin.Essentials.Preferences.Remove("live_channels");
            }

            // The other VOD keys are removed only when vod_permalink exists; removing a key that
            // is absent has no effect.
            if (Xamarin.Essentials.Preferences.ContainsKey("vod_permalink"))
            {
                Xamarin.Essentials.Preferences.Remove("vod_permalink");
                Xamarin.Essentials.Preferences.Remove("vod_selected_content");
                Xamarin.Essentials.Preferences.Remove("vod_collection");
                Xamarin.Essentials.Preferences.Remove("vod_partner_name");
                Xamarin.Essentials.Preferences.Remove("vod_refresh_permalink");
                Xamarin.Essentials.Preferences.Remove("vod_viewmodel");
            }

            // Pops from the main page's navigation stack with animation once the preferences are
            // cleared.
            await Application.Current.MainPage.Navigation.PopAsync(true);

        }

    }
}
