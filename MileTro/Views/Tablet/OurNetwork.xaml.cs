/*
 * Tablet "Our Network" page. On construction it fetches the our-network static page from the API
 * and shows its HTML content in a styled WebView. It also switches its header between
 * login/sign-up buttons and a search box, depending on whether "UserData" is saved in Preferences.
 * The page slides in with a medium-length SlidePageAnimation through IAnimationPage, and its start
 * and finish callbacks do nothing.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using FormsControls.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OurNetwork : ContentPage, IAnimationPage
    {
        public IPageAnimation PageAnimation { get; }

        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {

        }

        /// <summary>
        /// PageAnimation is set before InitializeComponent. CheckIfUserLoggedIn must come after it
        /// because it touches named XAML elements, which are only assigned there.
        /// </summary>
        public OurNetwork()
        {
            PageAnimation = new SlidePageAnimation
            {
                Duration = AnimationDuration.Medium,
                Subtype = AnimationSubtype.Default
            };

            InitializeComponent();

            CheckIfUserLoggedIn();

            // The fetch is queued rather than awaited, so the constructor returns at once. Any
            // failure, including a missing "content" field, is swallowed and leaves the layout
            // empty.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await GetPageDetails();
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// A non-success status does nothing. Each successful call adds a new WebView to
        /// webViewLayoutForTablet, so every further call, such as one through LoadPageDetails, adds
        /// another.
        /// </summary>
        private async Task GetPageDetails()
        {
            var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink+"/content/get-static-pages?permalink=our-network"));

            if (response.IsSuccessStatusCode)
            {
                var responseString = await response.Content.ReadAsStringAsync();
                var apiResultObj = JObject.Parse(responseString);
                var jobject = (JContainer)JsonConvert.DeserializeObject(responseString);

                var WebViewObj = new WebView();

                WebViewObj.HorizontalOptions = LayoutOptions.FillAndExpand;
                WebViewObj.VerticalOptions = LayoutOptions.FillAndExpand;
                WebViewObj.BackgroundColor = Color.Black;

                // Sets the body font size to 15px on phones and 30px on any other idiom, such as a
                // tablet.
                string styleOffset = Device.Idiom == TargetIdiom.Phone ? "15px" : "30px";

                var htmlSource = new HtmlWebViewSource();

                var htmlMetaHeaderString = "<meta name='viewport' content='width=device-width, shrink-to-fit=YES, user-scalable=no'>";
                // The server's content string is inserted raw into the body, and the viewport meta
                // tag is placed in front of the html element.
                var htmlContentString = "<html><style type=\"text/css\">@font-face {font-family: CenturyGothic;src: url('CenturyGothic.ttf')}body {font-family: CenturyGothic;font-size: "+styleOffset+";text-align: justify;color: white;background-color: #212121;line-height:1.5;}</style><body>" + jobject["content"].ToString() + "</body></html>";
                htmlSource.Html = htmlMetaHeaderString + htmlContentString;

                WebViewObj.Source = htmlSource;

                webViewLayoutForTablet.Children.Add(WebViewObj);
            }
        }

        public void OpenSearchCommand(object sender, EventArgs args)
        {
            Navigation.PushAsync(new Tablet.Search(SearchValue.Text));
        }

        private void Login_Pressed(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Tablet.LogInSignUp(0));
        }

        private void Signup_Pressed(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Tablet.LogInSignUp(1));
        }

        /// <summary>
        /// Only the presence of the "UserData" key counts; its value is never read.
        /// </summary>
        private bool CheckIfUserLoggedIn()
        {
            if (Preferences.ContainsKey("UserData"))
            {
                LoginSignupGrid.IsVisible = false;
                Searcher.IsVisible = true;
                return true;
            }

            LoginSignupGrid.IsVisible = true;
            Searcher.IsVisible = false;

            return false;
        }
    }
}
