// Stand-in for Xamarin.Auth (assembly Xamarin.Auth): sign-in with no browser and no internet. The person who
// signs in comes from the setting MILETRO_AUTH_USER: a JSON object of the person's fields, e.g.
// {"id":"7","email":"ann@example.com","name":"Ann","picture":"https://..."}; with no setting a default person.
// Showing the sign-in (OAuthLoginPresenter.Login, AuthenticatorPage) signs that person in; with the setting
// `null` the person backs out (Completed, not authenticated) where AllowCancel lets them. The stand-in issues
// the codes and tokens itself and answers an OAuth1Request/OAuth2Request made with a token it issued with the
// person's profile at the provider that issued it; so does a listener on this machine, to which an HttpClient
// request carrying such a token (access_token=...) is turned, whatever provider address the app names.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Forms;

namespace Xamarin.Auth
{
    public class Account
    {
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }

    // Accounts kept for the running program, by service.
    public class AccountStore
    {
        static readonly Dictionary<string, List<Account>> saved = new Dictionary<string, List<Account>>();

        public static AccountStore Create() => new AccountStore();

        public void Save(Account account, string serviceId)
        {
            lock (saved)
            {
                if (!saved.TryGetValue(serviceId, out var accounts))
                    saved[serviceId] = accounts = new List<Account>();
                if (!accounts.Contains(account))
                    accounts.Add(account);
            }
        }

        public void Delete(Account account, string serviceId)
        {
            lock (saved)
                if (saved.TryGetValue(serviceId, out var accounts))
                    accounts.Remove(account);
        }
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account) { Account = account; }
        public Account Account { get; }
        public bool IsAuthenticated => Account != null;
    }

    public class AuthenticatorErrorEventArgs : EventArgs
    {
        public AuthenticatorErrorEventArgs(string message) { Message = message; }
        public string Message { get; }
    }

    // The sign-in service the stand-in plays: it hands out codes and tokens for the person in the setting.
    static class Provider
    {
        static readonly ConcurrentDictionary<string, string> codes = new ConcurrentDictionary<string, string>();
        static readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();

        public static string Person => Environment.GetEnvironmentVariable("MILETRO_AUTH_USER")
            ?? "{\"id\":\"1001\",\"email\":\"alex.social@mail.example\",\"name\":\"Alex Social\",\"picture\":\"https://pbs.example/alex_normal.jpg\"}";

        // The person's profile as the provider signing in at `authorizeUrl` answers it, in that provider's fields;
        // Twitter's always has a picture, its default one where the person has none.
        public static string Profile(Uri authorizeUrl, JsonNode person)
        {
            JsonNode Field(string name) => person[name]?.DeepClone();
            return (authorizeUrl.Host switch
            {
                "api.twitter.com" => new JsonObject { ["id"] = Field("id"), ["email"] = Field("email"), ["name"] = Field("name"),
                    ["profile_image_url"] = Field("picture") ?? "https://pbs.example/default_profile_normal.png" },
                "accounts.google.com" => new JsonObject { ["id"] = Field("id"), ["displayName"] = Field("name"),
                    ["emails"] = new JsonArray(new JsonObject { ["value"] = Field("email") }) },
                "m.facebook.com" => new JsonObject { ["id"] = Field("id"), ["email"] = Field("email"), ["name"] = Field("name") },
                _ => person
            }).ToJsonString();
        }

        public static string NewCode(string profile) => Keep(codes, profile);
        public static string NewToken(string profile) { _ = listener.Value; return Keep(tokens, profile); }

        public static string Exchange(string code) => code != null && codes.TryRemove(code, out var profile) ? NewToken(profile) : null;

        public static string Answer(string token) =>
            token != null && tokens.TryGetValue(token, out var profile) ? profile : "{\"error\":\"invalid_token\"}";

        static readonly Lazy<int> listener = new Lazy<int>(Listen);

        static int Listen()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var http = new HttpListener();
            http.Prefixes.Add($"http://127.0.0.1:{port}/");
            http.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    var context = await http.GetContextAsync();
                    var body = Encoding.UTF8.GetBytes(Answer(context.Request.QueryString["access_token"]));
                    context.Response.ContentType = "application/json";
                    await context.Response.OutputStream.WriteAsync(body);
                    context.Response.Close();
                }
            });
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(source =>
            {
                if (source.Name == "HttpHandlerDiagnosticListener")
                    source.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        if (e.Value.GetType().GetProperty("Request")?.GetValue(e.Value) is HttpRequestMessage request
                            && HttpUtility.ParseQueryString(request.RequestUri.Query)["access_token"] is string token && tokens.ContainsKey(token))
                            request.RequestUri = new Uri($"http://127.0.0.1:{port}{request.RequestUri.PathAndQuery}");
                    }), name => name == "System.Net.Http.Request");
            }));
            return port;
        }

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> next;
            public Observer(Action<T> next) { this.next = next; }
            public void OnNext(T value) => next(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        static string Keep(ConcurrentDictionary<string, string> into, string profile)
        {
            var key = Guid.NewGuid().ToString("N");
            into[key] = profile;
            return key;
        }
    }

    public abstract class Authenticator
    {
        private protected Uri authorizeUrl;

        public bool AllowCancel { get; set; } = true;
        public bool HasCompleted { get; private set; }

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;
        public event EventHandler<AuthenticatorErrorEventArgs> Error;

        // What happens on the sign-in screen: the person signs in, or backs out where that is allowed.
        internal void Show(string person)
        {
            var fields = JsonNode.Parse(person);
            if (fields != null)
                SignIn(fields, Provider.Profile(authorizeUrl, fields));
            else if (AllowCancel)
                OnCancelled();
        }

        private protected abstract void SignIn(JsonNode person, string profile);

        protected void OnSucceeded(Account account)
        {
            HasCompleted = true;
            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));
        }

        protected void OnCancelled()
        {
            HasCompleted = true;
            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(null));
        }

        protected void OnError(string message) => Error?.Invoke(this, new AuthenticatorErrorEventArgs(message));

        protected static Account AccountOf(IDictionary<string, string> properties)
        {
            var account = new Account();
            foreach (var p in properties)
                account.Properties[p.Key] = p.Value;
            return account;
        }
    }

    public abstract class WebAuthenticator : Authenticator
    {
        // A page the sign-in browser arrives at, e.g. the redirect back to the app.
        public virtual void OnPageLoading(Uri url) { }
    }

    public class OAuth2Authenticator : WebAuthenticator
    {
        readonly Uri redirectUrl, accessTokenUrl;

        public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl)
        {
            this.authorizeUrl = authorizeUrl;
            this.redirectUrl = redirectUrl;
        }

        public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl,
            Uri accessTokenUrl, Func<IDictionary<string, string>, Task<string>> getUsernameAsync = null, bool isUsingNativeUI = false)
            : this(clientId, scope, authorizeUrl, redirectUrl)
        {
            this.accessTokenUrl = accessTokenUrl;
        }

        // The provider sends the browser back to redirectUrl: with a code when there is a token address to trade
        // it at, else with the token itself.
        private protected override void SignIn(JsonNode person, string profile)
        {
            if (accessTokenUrl != null)
                OnPageLoading(new Uri(redirectUrl.OriginalString + "?code=" + Provider.NewCode(profile)));
            else
                OnPageLoading(new Uri(redirectUrl.OriginalString + "#access_token=" + Provider.NewToken(profile) + "&token_type=Bearer&expires_in=3600"));
        }

        public override void OnPageLoading(Uri url)
        {
            var reply = (url.Query.TrimStart('?') + "&" + url.Fragment.TrimStart('#')).Split('&')
                .Select(p => p.Split('=', 2)).Where(p => p.Length == 2)
                .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]));
            if (reply.TryGetValue("error", out var error))
                OnError(error);
            else if (reply.ContainsKey("access_token"))
                OnSucceeded(AccountOf(reply));
            else if (reply.TryGetValue("code", out var code))
            {
                var token = Provider.Exchange(code);
                if (token == null)
                    OnError("invalid_grant");
                else
                    OnSucceeded(AccountOf(new Dictionary<string, string>
                        { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = "3600" }));
            }
        }
    }

    public class OAuth1Authenticator : WebAuthenticator
    {
        public OAuth1Authenticator(string consumerKey, string consumerSecret, Uri requestTokenUrl, Uri authorizeUrl,
            Uri accessTokenUrl, Uri callbackUrl)
        {
            this.authorizeUrl = authorizeUrl;
        }

        private protected override void SignIn(JsonNode person, string profile)
        {
            OnSucceeded(AccountOf(new Dictionary<string, string>
            {
                ["oauth_token"] = Provider.NewToken(profile),
                ["oauth_token_secret"] = Guid.NewGuid().ToString("N"),
                ["user_id"] = person["id"]?.ToString(),
                ["screen_name"] = person["name"]?.ToString()
            }));
        }
    }

    public class Response
    {
        readonly string text;
        internal Response(string text) { this.text = text; }
        public string GetResponseText() => text;
    }

    public abstract class Request
    {
        readonly string token;

        protected Request(Account account, string tokenKey)
        {
            string t = null;
            account?.Properties.TryGetValue(tokenKey, out t);
            token = t;
        }

        // Answered by the stand-in's provider, whatever address the request names.
        public Task<Response> GetResponseAsync() => Task.FromResult(new Response(Provider.Answer(token)));
    }

    public class OAuth1Request : Request
    {
        public OAuth1Request(string method, Uri url, IDictionary<string, string> parameters, Account account,
            bool includeMultipartsInSignature = false) : base(account, "oauth_token") { }
    }

    public class OAuth2Request : Request
    {
        public OAuth2Request(string method, Uri url, IDictionary<string, string> parameters, Account account)
            : base(account, "access_token") { }
    }
}

namespace Xamarin.Auth.Presenters
{
    public class OAuthLoginPresenter
    {
        // Shows the sign-in; the person's answer arrives later on the main thread, as from a real sign-in screen.
        public void Login(Authenticator authenticator)
        {
            var person = Provider.Person;
            Device.BeginInvokeOnMainThread(() => authenticator.Show(person));
        }
    }
}

namespace Xamarin.Auth.XamarinForms
{
    // A Forms page hosting the sign-in; it shows it when it appears.
    public class AuthenticatorPage : ContentPage
    {
        public Authenticator Authenticator { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Authenticator != null && !Authenticator.HasCompleted)
                new Presenters.OAuthLoginPresenter().Login(Authenticator);
        }
    }
}
