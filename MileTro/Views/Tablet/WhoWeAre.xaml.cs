/*
 * Builds the "who we are" page: the constructor sets a slide animation, builds the XAML tree,
 * switches the header between search and login controls, and starts an unawaited content fetch. On
 * a successful response, the "content" field of the JSON is wrapped in styled HTML and shown in a
 * new WebView inside the scroll area. The buttons and the search icon push other pages onto the
 * navigation stack.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.TextInputLayout;
using FormsControls.Base;

namespace MileTro.Views.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhoWeAre : ContentPage, IAnimationPage
    {
        public IPageAnimation PageAnimation { get; }

        public void OnAnimationStarted(bool isPopAnimation)
        {
        }
        
        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        public WhoWeAre()
        {
            // PageAnimation is get-only, so the constructor is the only place it can be assigned.
            PageAnimation = new SlidePageAnimation { Duration = AnimationDuration.Medium, Subtype = AnimationSubtype.Default };

            // Must run before the next two calls, since both use named XAML elements that are
            // created here.
            InitializeComponent();
            CheckIfUserLoggedIn();
            // Runs as async void, so the constructor returns before the content arrives.
            GetPageDetails();
        }

        private async void GetPageDetails()
        {
            try
            {
            var responseData = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-static-pages?permalink=who-we-are"));
            // On a non-success status nothing is added, so the content area stays empty.
            if (responseData.IsSuccessStatusCode)
            {
                string string_response = await responseData.Content.ReadAsStringAsync();
                var jsonResponse = JObject.Parse(string_response);
                JContainer json_response = (JContainer)JsonConvert.DeserializeObject(string_response);

                WebView webView = new WebView();
                webView.HorizontalOptions = LayoutOptions.FillAndExpand;
                webView.VerticalOptions = LayoutOptions.FillAndExpand;
                webView.BackgroundColor = Color.Black;
                // Phone gets 15px; every other idiom, tablet included, gets 30px.
                string fontSize = Device.Idiom == TargetIdiom.Phone ? "15px" : "30px";

                var html = new HtmlWebViewSource();
                string metaData = "<meta name='viewport' content='width=device-width, shrink-to-fit=YES, user-scalable=no'>";
                string htmlData = "<html><style type=\"text/css\">@font-face {font-family: CenturyGothic;src: url('CenturyGothic.ttf')}" +
                    "body {font-family: CenturyGothic;font-size: " + fontSize + ";text-align: justify;color: white;background-color: #212121;line-height:1.5;}</style>" +
                    "<body>" + json_response["content"].ToString() + "</body></html>";

                html.Html = metaData + htmlData;
                webView.Source = html;

                // Each call appends another WebView, and the constructor calls this once per page
                // instance.
                webViewLayoutForTablet.Children.Add(webView);
            }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is JsonException || ex is OperationCanceledException)
            {
                // A failed request or unreadable body leaves the content area empty.
            }
        }

        public void OpenSearchCommand(object sender, EventArgs args)
        {
            // Passes the entry text as it stands, which may be empty.
            Navigation.PushAsync(new Search(SearchValue.Text));
        }

        private void Login_Pressed(object sender, EventArgs e)
        {
            Navigation.PushAsync(new LogInSignUp(0));
        }
        private void Signup_Pressed(object sender, EventArgs e)
        {
            Navigation.PushAsync(new LogInSignUp(1));
        }

        private bool CheckIfUserLoggedIn()
        {
            // Only the presence of the key is checked, not its value, and the two header controls
            // always get opposite visibility.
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
