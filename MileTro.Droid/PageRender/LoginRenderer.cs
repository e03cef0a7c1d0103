/*
 * Runs an OAuth sign-in on Android for ProviderLoginPage through Xamarin.Auth, then trades the
 * provider identity for an app session. OnElementChanged picks either the Twitter authenticator or
 * a provider looked up by name, and launches its UI activity. When sign-in completes, it stores
 * the tokens in OAuthConfig.User and calls getTwitterData or getFacebookData. Each of those reads
 * the provider profile, posts it to the app's social-auth endpoint and queries subscription and
 * rating status. It then saves a LoginDetails JSON string under the "UserData" preference and pops
 * the navigation stack; on failure it shows an alert whose button closes the modal.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;

[assembly: ExportRenderer(typeof(MileTro.ProviderLoginPage), typeof(MileTro.Droid.PageRender.LoginRenderer))]
namespace MileTro.Droid.PageRender
{
    /// <summary>
    /// Renderer registered by the assembly attribute above, so Element is the ProviderLoginPage
    /// whose ProviderName selects the sign-in flow.
    /// </summary>
    public class LoginRenderer : PageRenderer
    {
        /// <summary>
        /// Set by the Twitter Completed handler before getTwitterData runs, because the
        /// verify_credentials request is signed with this account's OAuth1 token and secret; it
        /// stays null for other providers.
        /// </summary>
        Account loggedInAccount;

	    /*Social Login*/
	    	    bool showLogin = true;

	    /// <summary>
	    /// Profile values copied from Twitter's verify_credentials response; twitter_id, emailAdd
	    /// and twitterName become the social-auth request body.
	    /// </summary>
	    public string imageUrl
	    {
		    get;
		    set;
	    }
	    public string emailAdd
	    {
		    get;
		    set;
	    }
	    public string twitterName
	    {
		    get;
		    set;
	    }
	    public string twitter_id
	    {
		    get;
		    set;
	    }

	    /// <summary>
	    /// Shape of the session JSON kept in the "UserData" preference; every field is a string, so
	    /// IsSubscribed holds "1" or "0" and IsRated holds "1" or an empty string.
	    /// </summary>
	    public class LoginDetails
	    {
		    public string Token { get; set; }
		    public string UserId { get; set; }
		    public string Email { get; set; }
		    public string Name { get; set; }
		    public string ProfileImage { get; set; }
		    public string IsSubscribed { get; set; }
		    public string IsRated { get; set; }
            public string UniqueID { get; set; }
            public string DateCache { get; set; }
	    }

	    /// <summary>
	    /// Builds an 18-character string from the local time to the second plus a random number
	    /// from 1000 to 9998; for example 14:05:09 on some day gives the date digits, then
	    /// "140509", then something like "4821".
	    /// </summary>
	    string generateUniqueID()
	    {
            Random random = new Random();
            return DateTime.Now.ToString("yyyyMMddHHmmss") + random.Next(1000, 9999).ToString();
	    }

        /// <summary>
        /// Second half of Twitter sign-in, started from the Completed handler without being
        /// awaited. It first fetches the profile, then calls the backend, and it finishes by
        /// closing the login screens or showing a failure alert.
        /// </summary>
        public async void getTwitterData()
	    {
            // Asks Twitter to add the account's email to the verify_credentials response.
            Dictionary<string, string> parameters = new Dictionary<string, string>
		    {
                    {"include_email", "true"}
		    };

            var _client = new HttpClientHandler();

            HttpClient hTTPClient = new HttpClient(_client);

            var request = new OAuth1Request(
                    "GET",
                    new Uri("https://api.twitter.com/1.1/account/verify_credentials.json"),
                     parameters, loggedInAccount, false);

            try
            {
            // If the request faults, t.Result throws inside the continuation, and awaiting it
            // rethrows into the catch below, as does a parse error. That path closes the modal and
            // returns before any backend call is made.
            await request.GetResponseAsync().ContinueWith(t =>
            {
                var obj = JObject.Parse(t.Result.GetResponseText());

                // Strips the size suffix from the avatar URL, so ".../abc_normal.jpg" becomes
                // ".../abc.jpg".
                imageUrl = obj["profile_image_url"].ToString().Replace("_normal", "");
                emailAdd = (string)obj["email"];
                twitterName = (string)obj["name"];
                twitter_id = (string)obj["id"];

            });
            }
            catch (Exception)
            {
                await Application.Current.MainPage.Navigation.PopModalAsync();
                return;
            }

            await Task.Delay(100);

            var _clientHandler = new HttpClientHandler();

            HttpClient httpClient = new HttpClient(_clientHandler);

            // failed and msg are the only results the finally block reads; every error path sets
            // both before leaving the try.
            bool failed = false;
            string msg = "";

            try
            {
                // Tags the login source for the backend; the Facebook path sends "On Login
                // Facebook" in the same field.
                string As_logged_in = "On Login Twitter";

                // The anonymous object becomes JSON text, and StringContent sends it with its
                // default text/plain UTF-8 content type.
                StringContent contentPost = new StringContent(JsonConvert.SerializeObject(new
                {
                    unique_id = twitter_id,
                    email = emailAdd,
                    nick_name = twitterName,
                    As_logged_in = As_logged_in,
                }));

                HttpResponseMessage httpResponseMessage = await hTTPClient
                   .PostAsync(App.apiLink + "/auth/social-auth", contentPost);

                // A non-success status falls to the else branch, which expects a JSON body with a
                // "msg" key. If the body lacks that key or is not JSON, the exception lands in the
                // catch and its message is shown instead.
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    string jsonLogin = await httpResponseMessage.Content.ReadAsStringAsync();

                    JContainer loginContainer = (JContainer)JsonConvert.DeserializeObject(jsonLogin);

                    Console.WriteLine("TWITTER RESPONSE: " + loginContainer);
                    var emailPost = new StringContent(JsonConvert.SerializeObject(new
                    {
                        email = (string)loginContainer["email"]
                    }));

                    // Only the status code is read here: any 2xx response marks the user as
                    // subscribed ("1"), anything else leaves "0".
                    HttpResponseMessage subcriptionMessage = await httpClient.GetAsync(
                        App.apiLink + "/auth/check_user_subscriptionV2?email=" + loginContainer["email"]);

                    string is_subscribed = "0";

                    if (subcriptionMessage.IsSuccessStatusCode)
                    {
                        is_subscribed = "1";
                    }

                    string is_rated = "";
                    // The email is URL-escaped, and a missing email becomes an empty string rather
                    // than null.
                    HttpResponseMessage isRated = await hTTPClient.GetAsync(new Uri(
                        App.apiLink + "/auth/check_user_rating?email=" + Uri.EscapeDataString((string)loginContainer["email"] ?? "")));

                    // The body is parsed before the status check, so a rating response that is not
                    // valid JSON throws and turns the whole login into a failure.
                    JContainer subCont = (JContainer)JsonConvert.DeserializeObject(await isRated.Content.ReadAsStringAsync());

                    // As with the subscription check, only the status decides: 2xx gives "1" and
                    // any other status leaves the empty string.
                    if (isRated.IsSuccessStatusCode)
                    {
                        is_rated = "1";
                    }

                    // Each value is read by key from the social-auth response, and a missing key
                    // yields null in the stored JSON.
                    var youLoggedIn = JsonConvert.SerializeObject(new LoginDetails
                    {
                        Token = (string)loginContainer["token"],
                        UserId = (string)loginContainer["userid"],
                        Email = (string)loginContainer["email"],
                        Name = (string)loginContainer["nick_name"],
                        ProfileImage = (string)loginContainer["profile_image"],
                        IsSubscribed = is_subscribed,
                        IsRated = is_rated,
                        UniqueID = generateUniqueID(),
                        DateCache = DateTime.Now.ToString()
                    });

                    // Replaces any earlier stored session with the new one.
                    Preferences.Remove("UserData");
                    Preferences.Set("UserData", youLoggedIn);
                }
                else
                {
                    JContainer loginFailed = (JContainer)JsonConvert.DeserializeObject(await httpResponseMessage.Content.ReadAsStringAsync());

                    msg = loginFailed["msg"].ToString();

                    failed = true;
                }
            }
            catch (Exception loginEx)
            {
                msg = loginEx.Message;
                failed = true;
            }
            finally
            {
                // The alert uses the renderer's Android Context; its Ok button closes the login
                // modal without awaiting the pop.
                if (failed)
                {
                    AlertDialog.Builder builder = new AlertDialog.Builder(this.Context);
                    builder.SetTitle("Failed");
                    builder.SetMessage(msg);
                    builder.SetPositiveButton("Ok", (senderAlert, args) =>
                    {
                        Application.Current.MainPage.Navigation.PopModalAsync(true);
                    });

                    Dialog dialog = builder.Create();
                    dialog.Show();
                }

                // On success, closes the modal and returns to the root page. Phone and tablet do
                // the same thing, and other idioms skip the PopToRootAsync.
                if (!failed)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        await Application.Current.MainPage.Navigation.PopToRootAsync();
                    }
                    else if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        await Application.Current.MainPage.Navigation.PopToRootAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Starts sign-in when the renderer is attached to its page; the cast assumes the element
        /// is a ProviderLoginPage.
        /// </summary>
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);

            var providerName = (this.Element as ProviderLoginPage).ProviderName;
            var context = this.Context as Activity;

            // Sign-in starts at most once per renderer instance, and only while no user is held in
            // OAuthConfig.User.
            if (showLogin && OAuthConfig.User == null)
            {
                // Cleared before the authenticator launches, so later element changes do not open
                // a second sign-in screen.
                showLogin = false;
                var loginSettings = new OAuthProviderSetting();

                if (providerName == "Twitter")
                {
                    var twitterAuthenticator = loginSettings.LoginWithTwitter();

                    Console.WriteLine("TWITTER 1: " + twitterAuthenticator.HasCompleted.ToString());

                    // On success, copies the OAuth1 token, secret, user id and screen name from
                    // the account properties, keeps the account for request signing, and starts
                    // getTwitterData. A cancelled or failed sign-in just closes the modal.
                    twitterAuthenticator.Completed += (sender, eventArgs) =>
                    {
                        Console.WriteLine("TWITTER 2");
                        if (eventArgs.IsAuthenticated)
                        {
                            Console.WriteLine("TWITTER LOGIN: " + eventArgs.IsAuthenticated.ToString());
                            OAuthConfig.User = new UserDetails
                            {
                                Token = eventArgs.Account.Properties["oauth_token"],
                                TokenSecret = eventArgs.Account.Properties["oauth_token_secret"],
                                TwitterId = eventArgs.Account.Properties["user_id"],
                                ScreenName = eventArgs.Account.Properties["screen_name"]
                            };

                            loggedInAccount = eventArgs.Account;

                           getTwitterData();
                        }
                        else
                        {
                            Console.WriteLine("TWITTER LOGIN: " + eventArgs.IsAuthenticated.ToString());

                            showLogin = false;
                            Application.Current.MainPage.Navigation.PopModalAsync();
                        }
                    };

                    // Authenticator errors are logged, then OAuthConfig.SuccessfulLoginAction is
                    // invoked.
                    twitterAuthenticator.Error += (sender, eventArgs) =>
                    {
                        Console.WriteLine("TWITTER LOGIN LOGIN ERROR: " + eventArgs.Message);
                        OAuthConfig.SuccessfulLoginAction.Invoke();
                    };

                    // GetUI returns an Intent for the authenticator's sign-in UI, which is started
                    // from the hosting activity.
                    context.StartActivity(twitterAuthenticator.GetUI(context));
                }
                else
                {
                    // Any provider name other than "Twitter" takes this path, and its completion
                    // always continues into getFacebookData.
                    var authenticator = loginSettings.LoginWithProvider(providerName);

                    Console.WriteLine("GOOGLE 1" + authenticator?.ToString());

                    authenticator.Completed += (sender, eventArgs) =>
                    {
                        Console.WriteLine("GOOGLE 2" + eventArgs?.ToString());

                        if (eventArgs.IsAuthenticated)
                        {
                            Console.WriteLine("GOOGLE 3" + eventArgs?.ToString());

                            // Only the access token is kept; getFacebookData reads it back from
                            // OAuthConfig.User to query the Graph API.
                            OAuthConfig.User = new UserDetails
                            {
                                Token = eventArgs.Account.Properties["access_token"]
                            };

                            getFacebookData();
                        }
                        else
                        {
                            Console.WriteLine("GOOGLE ERROR" + eventArgs?.ToString());

                            showLogin = false;
                            Application.Current.MainPage.Navigation.PopModalAsync();
                        }
                    };

                    context.StartActivity(authenticator.GetUI(context));
                }
            }
        }

        /// <summary>
        /// Second half of sign-in for the non-Twitter path. It follows the same backend sequence as
        /// getTwitterData, but a failed Graph call sets failed with the response's ReasonPhrase,
        /// and success pops one extra page.
        /// </summary>
        public async void getFacebookData()
        {
            var _clientHandler = new HttpClientHandler();

            HttpClient httpClient = new HttpClient(_clientHandler);

            bool failed = false;
            string msg = "";
            try
            {
                // Requests id, email, name, a 500x500 picture and gender, authorised by the stored
                // access token in the query string.
                var httpResponseMessage = await httpClient.GetAsync(new Uri("https://graph.facebook.com/v3.2/me/?fields=id,email,name,picture.width(500).height(500),gender&access_token=" + OAuthConfig.User.Token + "&debug=all"));

                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    JContainer facebookResult = (JContainer)JsonConvert.DeserializeObject(await httpResponseMessage.Content.ReadAsStringAsync());
                    
                    Console.WriteLine("FACEBOOK: " + facebookResult);

                    string As_logged_in = "On Login Facebook";

                    // Same social-auth body as the Twitter path, with the Graph id as unique_id.
                    StringContent contentPost = new StringContent(JsonConvert.SerializeObject(new
                    {
                        unique_id = (string)facebookResult["id"],
                        email = (string)facebookResult["email"],
                        nick_name = (string)facebookResult["name"],
                        As_logged_in = As_logged_in
                    }));

                    HttpResponseMessage httpResponseMessageLogin = await httpClient
                        .PostAsync(App.apiLink + "/auth/social-auth", contentPost);

                    Console.WriteLine("PASOK SA LOGIN: " + httpResponseMessageLogin);

                    if (httpResponseMessageLogin.IsSuccessStatusCode)
                    {
                        string jsonLogin = await httpResponseMessageLogin.Content.ReadAsStringAsync();

                        JContainer loginContainer = (JContainer)JsonConvert.DeserializeObject(jsonLogin);

                        var emailPost = new StringContent(JsonConvert.SerializeObject(new
                        {
                            email = (string)loginContainer["email"]
                        }));

                        HttpResponseMessage subcriptionMessage = await httpClient.GetAsync(
                            App.apiLink + "/auth/check_user_subscriptionV2?email=" + loginContainer["email"]);

                        string is_subscribed = "0";

                        if (subcriptionMessage.IsSuccessStatusCode)
                        {
                            is_subscribed = "1";
                        }

                        string is_rated = "";
                        // Rating lookup runs through the shared App.hTTPClient and follows the
                        // same rules as the Twitter path: only a 2xx status gives "1", and a
                        // non-JSON body throws.
                        HttpResponseMessage isRated = await App.hTTPClient.GetAsync(new Uri(
                            App.apiLink + "/auth/check_user_rating?email=" + Uri.EscapeDataString((string)loginContainer["email"] ?? "")));

                        JContainer subCont = (JContainer)JsonConvert.DeserializeObject(await isRated.Content.ReadAsStringAsync());

                        if (isRated.IsSuccessStatusCode)
                        {
                            is_rated = "1";
                        }

                        var youLoggedIn = JsonConvert.SerializeObject(new LoginDetails
                        {
                            Token = (string)loginContainer["token"],
                            UserId = (string)loginContainer["userid"],
                            Email = (string)loginContainer["email"],
                            Name = (string)loginContainer["nick_name"],
                            ProfileImage = (string)loginContainer["profile_image"],
                            IsSubscribed = is_subscribed,
                            IsRated = is_rated,
                            UniqueID = generateUniqueID(),
                            DateCache = DateTime.Now.ToString()
                        });

                        Preferences.Remove("UserData");
                        Preferences.Set("UserData", youLoggedIn);
                    }
                    else
                    {
                        // Backend login failure: the "msg" value becomes the alert text, and a
                        // body without it throws into the catch below.
                        JContainer loginFailed = (JContainer)JsonConvert.DeserializeObject(await httpResponseMessageLogin.Content.ReadAsStringAsync());

                        msg = loginFailed["msg"].ToString();

                        failed = true;
                    }

                }
                else
                {
                    // Graph request failed, so the HTTP reason phrase becomes the alert text.
                    msg = httpResponseMessage.ReasonPhrase;

                    failed = true;
                }
            }
            catch (Exception loginEx)
            {
                msg = loginEx.Message;
                failed = true;
            }
            finally
            {
                // Same failure alert as the Twitter path; Ok closes the login modal without
                // awaiting.
                if (failed)
                {
                    AlertDialog.Builder builder = new AlertDialog.Builder(this.Context);
                    builder.SetTitle("Failed");
                    builder.SetMessage(msg);
                    builder.SetPositiveButton("Ok", (senderAlert, args) =>
                    {
                        Application.Current.MainPage.Navigation.PopModalAsync(true);
                    });

                    Dialog dialog = builder.Create();
                    dialog.Show();
                }

                Console.WriteLine("PASOK SA FINALLY");
                if (!failed)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    // Pops one page from the main navigation stack after closing the modal, before
                    // the idiom check returns to the root.
                    await Application.Current.MainPage.Navigation.PopAsync();
                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        await Application.Current.MainPage.Navigation.PopToRootAsync();
                    }
                    else if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        await Application.Current.MainPage.Navigation.PopToRootAsync();
                    }
                }
            }
        }
        
    }
}
