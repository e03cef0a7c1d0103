/*
 * Fetches the our-network static page from the API and shows its content field as HTML in the
 * browser WebView, wrapped in a viewport meta tag and an inline stylesheet. The constructor sets
 * the slide animation, builds the XAML controls, then starts GetPageDetails, which is async void,
 * so loading finishes after the constructor returns. The nav title is a two-span FormattedString.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using FormsControls.Base;
using AnimationSubtype = FormsControls.Base.AnimationSubtype;
using AnimationDuration = FormsControls.Base.AnimationDuration;
using Newtonsoft.Json;

namespace MileTro.Views.Menus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OurNetworkPage : ContentPage, IAnimationPage
    {
		#region BINDABLE PROPERTIES

		// NAV-TITLE BINDABLE PROPERTY
		public static readonly BindableProperty NavTitleProperty = BindableProperty.Create(
			propertyName: "NavTitle",
			returnType: typeof(FormattedString),
			declaringType: typeof(LiveTvContentPage),
			defaultValue: FormatedNavTitle,
			propertyChanged: null);
		public FormattedString NavTitle
		{
			get => (FormattedString)GetValue(NavTitleProperty);
			set => SetValue(NavTitleProperty, value);
		}
		/// <summary>
		/// Each read builds a new FormattedString, and the empty setter discards assignments; its
		/// value when the type initializes becomes NavTitleProperty's default.
		/// </summary>
		public static FormattedString FormatedNavTitle
		{
			get
			{
				return new FormattedString
				{
					Spans =
					{
						new Span { Text = "OUR NETWORK", TextColor = Color.White },
						new Span { Text = "", TextColor = Color.Red },
					}
				};
			}
			set { }
		}
		#endregion

		public IPageAnimation PageAnimation { get; }
		public void OnAnimationStarted(bool isPopAnimation) { }
		public void OnAnimationFinished(bool isPopAnimation) { }

		public OurNetworkPage()
        {
			PageAnimation = new SlidePageAnimation
			{
				Duration = AnimationDuration.Short,
				Subtype = AnimationSubtype.Default
			};

			// GetPageDetails sets properties on browser, which InitializeComponent assigns, so
			// this call has to come first.
			InitializeComponent();
            GetPageDetails();
        }

        public class NetworkObject
        {
            public string Name { get; set; }
        }

        ObservableCollection<NetworkObject> ftaTvList = new ObservableCollection<NetworkObject>();
        ObservableCollection<NetworkObject> cableTvLuzonList = new ObservableCollection<NetworkObject>();
        ObservableCollection<NetworkObject> cableTvVisayasList = new ObservableCollection<NetworkObject>();
        ObservableCollection<NetworkObject> cableTvMindanaoList = new ObservableCollection<NetworkObject>();

        async void GetPageDetails()
		{
            // The request, parsing and WebView update all sit in one try, so any exception here is
            // caught and ignored and the page stays blank. Examples are a network failure or a
            // body that has no content field.
            try
            {
            // get content
            var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-static-pages?permalink=our-network"));

            if (response.IsSuccessStatusCode)
            {
                var data = await response.Content.ReadAsStringAsync();
                JObject result = JObject.Parse(data);
                JContainer json = (JContainer)JsonConvert.DeserializeObject(data);

                browser.HorizontalOptions = LayoutOptions.FillAndExpand;
                browser.VerticalOptions = LayoutOptions.FillAndExpand;
                browser.BackgroundColor = Color.Black;
                // Phones get 15px body text and every other idiom gets 30px, spliced into the body
                // rule of the stylesheet below.
                var baseFontSize = (Device.Idiom == TargetIdiom.Phone) ? "15px" : "30px";

				var htmlSource = new HtmlWebViewSource();
				var metaViewport = "<meta name='viewport' content='width=device-width, shrink-to-fit=YES, user-scalable=no'>";
				var css = @"<html><style type=""text/css"">" +
				@"@font-face {font-family: CenturyGothic;src: url('CenturyGothic.ttf')}" +
				@"body {font-family: CenturyGothic;font-size: " + baseFontSize + @";text-align: justify;color: white;background-color: #212121;line-height:1.5;}" +
				@"</style><body>";
				var metaTail = "</body></html>";

				// The HTML is built in this order: the viewport meta tag, the opening html, style
				// and body tags, the API's content string as given, then the closing body and html
				// tags.
				browser.Source = new HtmlWebViewSource
				{
					Html = metaViewport + css + json["content"].ToString() + metaTail
				};
			}
            }
            catch (Exception)
            {
            }
        }
	}
}
