/*
 * Shows the privacy policy on a tablet page and switches the header between login/signup buttons
 * and a search box. The constructor sets a slide animation, builds the XAML, toggles the header,
 * then starts loading the policy without waiting for it. The policy text comes from the API and is
 * wrapped in styled HTML inside a new WebView. The button handlers push the search or login/signup
 * pages.
 */
using FormsControls.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using MileTro.Models;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Policy : ContentPage, IAnimationPage
    {
		public IPageAnimation PageAnimation { get; }
		public void OnAnimationStarted(bool isPopAnimation)
		{
		}

		public void OnAnimationFinished(bool isPopAnimation)
		{
		}
        public Policy()
        {
            // PageAnimation has no setter, so it can only be assigned here in the constructor.
            PageAnimation = new SlidePageAnimation { Duration = AnimationDuration.Medium, Subtype = AnimationSubtype.Default };
            
            InitializeComponent();
            // This must come after InitializeComponent, because it sets the visibility of
            // LoginSignupGrid and Searcher from the XAML.
            CheckIfUserLoggedIn();
            // This call is not awaited, so the page appears first and the policy is added later.
            GetPageDetails();
        }
        private async void GetPageDetails()
        {
            HttpResponseMessage response;
            try
            {
                response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-static-pages?permalink=privacy-policy"));
            }
            catch (Exception)
            {
                // If the request throws, the page stays without any policy view. A non-success
                // status also adds nothing.
                return;
            }
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsStringAsync();
                var obj = JObject.Parse(result);

                // The HTML body comes from the top-level "content" key of this parsed response.
                var resultData = (JContainer)JsonConvert.DeserializeObject(result);
                WebView webView = new WebView()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Black
                };

                // The font size is 15px on phones and 30px on every other idiom, so 30px on
                // tablets.
                var FontSize = (Device.Idiom == TargetIdiom.Phone) ? "15px" : "30px";
                webView.Source = new HtmlWebViewSource()
                {
                    Html = "<meta name='viewport' content='width=device-width, shrink-to-fit=YES, user-scalable=no'>" +
                    "<html>" +
                    "<style type=\"text/css\">" +
                    "@font-face {" +
                    "font-family: CenturyGothic;" +
                    "src: url('CenturyGothic.ttf')" +
                    "}" +
                    "body {" +
                    "font-family: CenturyGothic;" +
                    $"font-size: {FontSize};" +
                    "text-align: justify;" +
                    "color: white;" +
                    "background-color: #212121;" +
                    "line-height:1.5;" +
                    "}</style>" +
                    "<body>" +
                    $"{resultData["content"]}" +
                    "</body>" +
                    "</html>"
                };
                // The WebView is added to the XAML layout only after the content has loaded.
                webViewLayoutForTablet.Children.Add(webView);
            }
        }
        public void OpenSearchCommand(object sender, EventArgs args)
        {
            // The current text of SearchValue is passed to the Search page.
            Navigation.PushAsync(new Search(SearchValue.Text));
        }
        private void Login_Pressed(object sender, EventArgs e)
        {
            // This passes 0 to LogInSignUp, and Signup_Pressed passes 1.
            Navigation.PushAsync(new LogInSignUp(0));
        }
        private void Signup_Pressed(object sender, EventArgs e)
        {
            Navigation.PushAsync(new LogInSignUp(1));
        }

        private bool CheckIfUserLoggedIn()
        {
            // Only the presence of the "UserData" key decides the state. Its stored value is never
            // read here.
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
