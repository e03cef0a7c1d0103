/*
 * Tablet page that shows the terms-and-conditions text from the server, with either login/signup
 * buttons or a search bar above it. The constructor sets a slide animation and builds the XAML. It
 * then shows one set of header controls by checking Preferences for "UserData", and starts an
 * async fetch. On success, the fetch wraps the response's "content" field in styled HTML inside a
 * new WebView. The remaining handlers push search or login pages.
 */
using FormsControls.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Terms : ContentPage, FormsControls.Base.IAnimationPage
    {
        public IPageAnimation PageAnimation { get; }

        public void OnAnimationStarted(bool isPopAnimation)
        {

        }

        public void OnAnimationFinished(bool isPopAnimation)
        {

        }

        public Terms()
        {
            PageAnimation = new SlidePageAnimation()
            {
                Duration = AnimationDuration.Normal,
                Subtype = AnimationSubtype.Default
            };
            InitializeComponent();
            // Must follow InitializeComponent because it sets visibility on LoginSignupGrid and
            // Searcher, which XAML creates; its bool result is ignored here.
            CheckIfUserLoggedIn();
            // Async void, so the constructor returns before the request finishes and the WebView
            // is added later.
            GetPageDetails();
        }

        async void GetPageDetails()
        {
            // Any network, parse or cast exception is only written to debug output, and a
            // non-success status adds nothing, leaving the layout empty.
            try
            {
            HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-static-pages?permalink=terms-and-conditions-of-service"));
            if (response.IsSuccessStatusCode)
            {
                var str1 = await response.Content.ReadAsStringAsync();
                var jsonObject = JObject.Parse(str1);
                // The "content" value is inserted as raw HTML into the body below.
                JContainer a = (JContainer)JsonConvert.DeserializeObject(str1);
                WebView webView = new WebView()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Black,
                };
                // Phones get 15px and other idioms 30px.
                string fontSize = Device.Idiom == TargetIdiom.Phone ? "15px" : "30px";
                webView.Source = new HtmlWebViewSource
                {
                    Html = $"<meta name='viewport' content='width=device-width, shrink-to-fit=YES, user-scalable=no'>"
                                    +
                                    $"<html><style type=\"text/css\">@font-face {{font-family: CenturyGothic;src: url('CenturyGothic.ttf')}}body {{font-family: CenturyGothic;font-size: {fontSize};text-align: justify;color: white;background-color: #212121;line-height:1.5;}}</style><body>{a["content"]}</body></html>"
                };
                // One WebView is added per successful call; the constructor makes one call.
                webViewLayoutForTablet.Children.Add(webView);
            }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
            }
        }
        public void OpenSearchCommand(object sender, EventArgs args)
        {
            Navigation.PushAsync(new Search(SearchValue.Text));
        }
        /// <summary>
        /// Login and signup open the same page, differing only in the argument 0 versus 1.
        /// </summary>
        void Login_Pressed(System.Object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new LogInSignUp(0));
        }

        void Signup_Pressed(System.Object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new LogInSignUp(1));
        }

        bool CheckIfUserLoggedIn()
        {
            // Only the key's presence is checked; its stored value is not read.
            if (Preferences.ContainsKey("UserData"))
            {
                LoginSignupGrid.IsVisible = false;
                Searcher.IsVisible = true;
                return true;
            }
            else
            {
                LoginSignupGrid.IsVisible = true;
                Searcher.IsVisible = false;
                return false;
            }
        }
    }
}
