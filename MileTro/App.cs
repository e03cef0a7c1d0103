/*
 * Holds app-wide static settings, asks iOS for tracking permission after a short delay, and starts
 * a one-shot status timer only when saved user data exists. It also builds, in code, a navigation
 * bar template. The template's top row holds back, title and search cells on one bar colour, and
 * its lower row shows the page content. Visibility and title come from template bindings, and taps
 * go to BackCommand and OpenSearch.
 */
using AppTrackingTransparency;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinApp = Xamarin.Forms.Application;
using System.Net.Http;
using System.IO.Compression;
using Newtonsoft.Json;

namespace MileTro
{
    public partial class App : Xamarin.Forms.Application
    {
        public static bool subsNowMustOpen = true;
        public static string currentOpenView = "Home";

        /// <summary>
        /// One HttpClient is shared by every caller, because HttpClient is built to be reused
        /// across requests rather than created per call.
        /// </summary>
        public static HttpClient hTTPClient = new HttpClient(new HttpClientHandler());

        // The setting MILETRO_API (e.g. http://127.0.0.1:5080/api/v1) points the app at another API server.
        public static string apiLink = Environment.GetEnvironmentVariable("MILETRO_API") ?? "https://cdn.tvstream.example/api/v1";

        public static string website = "https://tvstream.example";
        public static string beamlink = "https://www.tvstream.example";

        public static string AndroidTestBannerAdUnitID = "ca-app-pub-3940256099942544/6300978111";
        public static string iOSTestBannerAdUnitID = "ca-app-pub-3940256099942544/2934735716";
        public static string AndroidProdBannerAdUnitID = "YOUR_ANDROID_BANNER_AD_UNIT_ID";
        public static string iOSProdBannerAdUnitID = "YOUR_IOS_BANNER_AD_UNIT_ID";

        public static string whitelist1 = "reviewer.list1@mail.example";
        public static string whitelist2 = "reviewer.list2@mail.example";

        public static string shareUrl = "https://www.tvstream.example/share";
        public static string apiKey = "YOUR_API_KEY";
        public static string secretKey = "YOUR_SECRET_KEY";

        // The VOD title last chosen on the tablet home (its permalink, name and id for analytics).
        public static string VODVideoPermalink;
        public static string VODVideoName;
        public static string GAMuviID;

        private void __InitComponentRuntime()
        {
            this.LoadFromXaml(typeof(App));
        }

        /// <summary>
        /// Being async void, this returns to its caller at the first await and cannot be awaited,
        /// so the tracking prompt is requested about 100 ms after the caller has moved on.
        /// </summary>
        async void checkATTrackingStatusAsync()
        {
            TimeSpan timeSpan = TimeSpan.FromMilliseconds(100);
            await Task.Delay(timeSpan);
            AppTrackingTransparency.ATTrackingManager.RequestTrackingAuthorization((status) =>
            {
                switch (status)
                {
                    case AppTrackingTransparency.ATTrackingManagerAuthorizationStatus.NotDetermined:
                    case AppTrackingTransparency.ATTrackingManagerAuthorizationStatus.Restricted:
                    case AppTrackingTransparency.ATTrackingManagerAuthorizationStatus.Denied:
                    case AppTrackingTransparency.ATTrackingManagerAuthorizationStatus.Authorized:
                        break;
                }
            });
        }
        /// <summary>
        /// The timer is armed only when a UserData preference exists. With period Timeout.Infinite,
        /// CheckStatus runs once, about 1000 ms later, on a thread-pool thread. Keeping the timer
        /// in stateTimer holds a reference to it, since an unreferenced System.Threading.Timer can
        /// be collected before it fires.
        /// </summary>
        async void CheckStatusAsync()
        {
            try
            {
                if (Preferences.ContainsKey("UserData"))
                    stateTimer = new Timer(CheckStatus, null, 1000, Timeout.Infinite);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Lays out one Grid: row 0 is 56 high on phones and 80 on tablets, and row 1 takes the
        /// rest. Columns are back (0), title (1 to 3) and search (4).
        /// </summary>
        private object CreateNavigationBarTemplate()
        {
            Color barColor = Color.FromRgb(16, 37, 65);

            var navigationGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The binding path starts at the templated parent, so the bar's visibility follows
            // IsNavVisible on that element's Parent.
            navigationGrid.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("Parent.IsNavVisible"));
            navigationGrid.RowDefinitions.Add(new RowDefinition { Height = new OnIdiom<GridLength> { Phone = 56, Tablet = 80 } });
            navigationGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Each button is a BoxView and an icon in the same cell, both wired to the same
            // handler. The icon's margins shrink its own hit area, so the BoxView catches taps on
            // the rest of the cell.
            var backArea = new BoxView { BackgroundColor = barColor };
            var backAreaTap = new TapGestureRecognizer();
            backAreaTap.Tapped += BackCommand;
            backArea.GestureRecognizers.Add(backAreaTap);
            navigationGrid.Children.Add(backArea, 0, 0);

            var backIcon = new Image
            {
                Margin = new Thickness(25, 25, 25, 15),
                Aspect = Aspect.AspectFit,
                HeightRequest = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "back_white.png",
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var backIconTap = new TapGestureRecognizer();
            backIconTap.Tapped += BackCommand;
            backIcon.GestureRecognizers.Add(backIconTap);
            navigationGrid.Children.Add(backIcon, 0, 0);

            var titleArea = new BoxView { BackgroundColor = barColor };
            Grid.SetColumnSpan(titleArea, 3);
            navigationGrid.Children.Add(titleArea, 1, 0);

            // BoldFont is read through the ResourceDictionary indexer, which throws if the key is
            // missing when this runs.
            var titleLabel = new Label
            {
                Margin = new Thickness(0, 8, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontFamily = (string)Resources["BoldFont"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = new OnIdiom<double> { Phone = 18, Tablet = 40 }
            };
            // FormattedText is bound rather than Text, so NavTitle must supply a FormattedString.
            titleLabel.SetBinding(Label.FormattedTextProperty, new TemplateBinding("Parent.NavTitle"));
            Grid.SetColumnSpan(titleLabel, 3);
            navigationGrid.Children.Add(titleLabel, 1, 0);

            var searchArea = new BoxView { BackgroundColor = barColor };
            var searchAreaTap = new TapGestureRecognizer();
            searchAreaTap.Tapped += OpenSearch;
            searchArea.GestureRecognizers.Add(searchAreaTap);
            navigationGrid.Children.Add(searchArea, 4, 0);

            var searchIcon = new Image
            {
                Margin = new Thickness(25, 20, 25, 15),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "search2.png",
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var searchIconTap = new TapGestureRecognizer();
            searchIconTap.Tapped += OpenSearch;
            searchIcon.GestureRecognizers.Add(searchIconTap);
            navigationGrid.Children.Add(searchIcon, 4, 0);

            // The templated control's own content goes here, spanning all five columns under the
            // bar.
            var contentPresenter = new ContentPresenter
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumnSpan(contentPresenter, 5);
            navigationGrid.Children.Add(contentPresenter, 0, 1);

            return navigationGrid;
        }
    }
}
