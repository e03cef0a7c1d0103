/*
 * Fetches the "who-we-are" static page from the app's API and shows its HTML body, wrapped in
 * styled markup, in the XAML WebView named browser. The constructor sets a slide animation, builds
 * the XAML, then starts the fetch without waiting for it. NavTitle is a bindable property whose
 * default is a two-colour title.
 */
using FormsControls.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.Menus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhoWeArePage : ContentPage, IAnimationPage
    {
        public FormattedString NavTitle
        {
            get => (FormattedString)GetValue(NavTitleProperty);
            set => SetValue(NavTitleProperty, value);
        }

        /// <summary>
        /// Each get builds a new title: "WHO WE" in white, then " ARE" in red.
        /// </summary>
        public static FormattedString FormatedNavTitle
        {
            get
            {
                return new FormattedString
                {
                    Spans =
                            {
                                new Span
                                {
                                    Text = "WHO WE",
                                    TextColor = Color.White
                                },
                                new Span
                                {
                                    Text = " ARE",
                                    TextColor = Color.Red
                                }
                            }
                };
            }
            set { }
        }

        /// <summary>
        /// FormatedNavTitle is read once, during static initialisation, so that single
        /// FormattedString becomes the default NavTitle value. The default binding mode is two-way.
        /// </summary>
        public static readonly BindableProperty NavTitleProperty =
        BindableProperty.Create(nameof(NavTitle), typeof(FormattedString), typeof(LiveTvContentPage), FormatedNavTitle, BindingMode.TwoWay);
        public IPageAnimation PageAnimation { get; }

        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        public WhoWeArePage()
        {
            // PageAnimation has no setter, so it can only be assigned here in the constructor.
            PageAnimation = new SlidePageAnimation
            {
                Duration = AnimationDuration.Medium,
                Subtype = AnimationSubtype.Default
            };
            InitializeComponent();
            // browser is created by InitializeComponent, so this call must follow it. The method
            // is async void, so the constructor returns before the response arrives.
            GetPageDetails();
        }
        async void GetPageDetails()
        {
            HttpResponseMessage response;
            try
            {
                response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-static-pages?permalink=who-we-are"));
            }
            catch (Exception)
            {
                return;
            }
            if (response.IsSuccessStatusCode)
            {
                var str = await response.Content.ReadAsStringAsync();
                JObject.Parse(str);
                // The response body must be a JSON object whose "content" field holds the page
                // HTML.
                JContainer stuff = (JContainer)JsonConvert.DeserializeObject(str);
                browser.HorizontalOptions = LayoutOptions.FillAndExpand;
                browser.VerticalOptions = LayoutOptions.FillAndExpand;
                browser.BackgroundColor = Color.Black;

                // Phones get 15px text; every other idiom gets 30px.
                var fontSize = Device.Idiom == TargetIdiom.Phone ? "15px" : "30px";
                HtmlWebViewSource htmlSource = new HtmlWebViewSource();

                var header = "<meta name='viewport' content='width=device-width, shrink-to-fit=YES, user-scalable=no'>";
                // The content value goes into the body without escaping, so its markup renders as
                // HTML.
                var content = "<html><style type=\"text/css\">@font-face {font-family: CenturyGothic;src: url('CenturyGothic.ttf')}" +
                    "body {font-family: CenturyGothic;font-size: " + fontSize + ";text-align: justify;color: white;background-color: #212121;line-height:1.5;}" +
                   "</style><body>" + stuff["content"].ToString() + "</body></html>";
                htmlSource.Html = header + content;
                browser.Source = htmlSource;
            }
        }
    }
}
