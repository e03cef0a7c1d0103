/*
 * Shows the terms and conditions text in a web view. The constructor sets a short slide animation,
 * builds the XAML layout and then starts an async fetch of a static page from the app's API. When
 * the response succeeds, the JSON "content" field is wrapped in a styled HTML page and given to
 * the web view. A failed request or a non-success status leaves the web view as the XAML declared
 * it. The navigation title comes from a bindable formatted string whose default is built in code.
 */
using FormsControls.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
namespace MileTro.Views.Menus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsPage : ContentPage, IAnimationPage
    {
        /// <summary>
        /// The default value is read from FormatedNavTitle once, when this static field
        /// initializes, so every page that never sets NavTitle shares that one FormattedString
        /// instance.
        /// </summary>
        public static readonly BindableProperty NavTitleProperty =
       BindableProperty.Create(nameof(NavTitle), typeof(FormattedString), typeof(LiveTvContentPage), FormatedNavTitle);
        public FormattedString NavTitle
        {
            get => (FormattedString)GetValue(NavTitleProperty);
            set => SetValue(NavTitleProperty, value);
        }
        /// <summary>
        /// Each get builds a new two-span title: a bold white 18-point span followed by an empty
        /// bold red span; the setter ignores its value.
        /// </summary>
        public static FormattedString FormatedNavTitle
        {
            get
            {
                var result = new FormattedString
                {
                    Spans =
                    {
                        new Span
                        {
                            Text = "TERMS & CONDITIONS",
                            TextColor = Color.White,
                            FontSize = 18,
                            FontAttributes = FontAttributes.Bold
                        },
                        new Span
                        {
                            Text = "",
                            TextColor =Color.Red,
                            FontSize = 18,
                            FontAttributes = FontAttributes.Bold
                        }
                    }
                };
                return result;
            }
            set
            {
            }
        }
        /// <summary>
        /// Get-only auto property, so it can be assigned only in the constructor.
        /// </summary>
        public IPageAnimation PageAnimation
        {
            get;
        }

        /// <summary>
        /// No-op callbacks for IAnimationPage.
        /// </summary>
        public void OnAnimationStarted(bool isPopAnimation) { }

        public void OnAnimationFinished(bool isPopAnimation) { }
        public TermsPage()
        {
            this.PageAnimation = new SlidePageAnimation
            {
                Duration = AnimationDuration.Short,
                Subtype = AnimationSubtype.Default
            };
            InitializeComponent();
            // GetPageDetails is async void, so the constructor returns before any content arrives
            // and the page first appears with the XAML's own web view contents.
            GetPageDetails();
        }
        async void GetPageDetails()
        {
            System.Net.Http.HttpResponseMessage Response;
            // Only the request sits in the try; reading, parsing and the "content" lookup below
            // run outside it.
            try
            {
                Response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-static-pages?permalink=terms-and-conditions-of-service"));
            }
            catch (Exception)
            {
                // Any exception from building the Uri or from GetAsync ends the load silently.
                return;
            }
            if (Response.IsSuccessStatusCode)
            {
                var stringData = await Response.Content.ReadAsStringAsync();
                JObject parsedObject = JObject.Parse(stringData);
                // The page body is the "content" property of the top-level JSON object, inserted
                // into the body as raw HTML.
                JContainer deserializeObject = (JContainer)JsonConvert.DeserializeObject(stringData);
                browser.HorizontalOptions = LayoutOptions.FillAndExpand;
                browser.VerticalOptions = LayoutOptions.FillAndExpand;
                browser.BackgroundColor = Color.Black;
                // Phones get 15px; every other idiom, tablets included, gets 30px.
                string fontSize = Device.Idiom == TargetIdiom.Phone ? "15px" : "30px";
                // The viewport meta turns off user zoom, and the @font-face rule loads
                // CenturyGothic.ttf by a relative url.
                browser.Source = new HtmlWebViewSource
                {
                    Html = "<meta name='viewport' content='width=device-width, shrink-to-fit=YES, user-scalable=no'>" + "<html><style type=\"text/css\">@font-face {font-family: CenturyGothic;src: url('CenturyGothic.ttf')}body {font-family: CenturyGothic;font-size: " + fontSize + ";text-align: justify;color: white;background-color: #212121;line-height:1.5;}</style><body>" + deserializeObject["content"].ToString() + "</body></html>"
                };
            }
        }
    }
}
