using System;
using System.Xml.Serialization;
using System.Linq;
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using MileTro.Models;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.TextInputLayout;

namespace MileTro.Views.TabletView
{
#if ORIGINAL_DUPLICATE // the class carries this attribute once, in its main piece
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class VODListTabletView : ContentPage
    {
        private Grid page;
        private Grid Navibar;
        private SfTextInputLayout Searcher;
        private Entry SearchValue;
        private StackLayout LoginSignupGrid;
        private ScrollView scrollContent;
        private FFImageLoading.Forms.CachedImage BannerImage;
        private SfListView ContentPartnersVideoGridView;
        private SfListView MostWatchedVideoGridView;
        private SfListView RecommendedVideoGridView;
        private SfListView VODListView;
        private Grid headerGrid;
        private SfListView ChannelListView1;
        private SfListView TrailerList;
        private ActivityIndicator IsBusy;
        private ContentView popupLoadingView;
        private ContentView premiumPrompt;
        private ActivityIndicator premPromptLoader;
        private Button btnPremium;

#if ORIGINAL_DUPLICATE // the constructor is VODListTabletView.xaml.cs's
        public VODListTabletView()
        {
            InitializeComponent();
        }
#endif

        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            NavigationPage.SetHasNavigationBar(this, false);

            var rootLayout = new AbsoluteLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            page = new Grid
            {
                BackgroundColor = Color.FromHex("#102541"),
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            AbsoluteLayout.SetLayoutBounds(page, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(page, AbsoluteLayoutFlags.All);
            page.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80) });
            page.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            page.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Navigation bar
            Navibar = new Grid
            {
                BackgroundColor = Color.FromHex("#102541"),
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            Grid.SetRow(Navibar, 0);
            Grid.SetRowSpan(Navibar, 2);
            Grid.SetColumn(Navibar, 0);
            Grid.SetColumnSpan(Navibar, 9);

            var navBarView = new ContentView
            {
                ControlTemplate = GetStaticResource<ControlTemplate>("TabletVODNavBar")
            };
            Grid.SetRow(navBarView, 0);
            Grid.SetRowSpan(navBarView, 2);
            Grid.SetColumn(navBarView, 0);
            Grid.SetColumnSpan(navBarView, 6);
            Navibar.Children.Add(navBarView);

            var searchIcon = new Image { Source = "search2.png" };
            var searchTap = new TapGestureRecognizer();
            searchTap.Tapped += OpenSearchCommand;
            searchIcon.GestureRecognizers.Add(searchTap);

            SearchValue = new Entry
            {
                TextColor = Color.Gray,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            Searcher = new SfTextInputLayout
            {
                Margin = new Thickness(25, 0, 25, 0),
                ContainerBackgroundColor = Color.White,
                ContainerType = ContainerType.Filled,
                FocusedColor = Color.Yellow,
                FocusedStrokeWidth = 4,
                Hint = "Search",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                ReserveSpaceForAssistiveLabels = true,
                UnfocusedColor = Color.White,
                UnfocusedStrokeWidth = 2,
                VerticalOptions = LayoutOptions.Center,
                TrailingView = searchIcon,
                InputView = SearchValue
            };
            Grid.SetRow(Searcher, 0);
            Grid.SetRowSpan(Searcher, 2);
            Grid.SetColumn(Searcher, 7);
            Grid.SetColumnSpan(Searcher, 2);
            Navibar.Children.Add(Searcher);

            LoginSignupGrid = new StackLayout
            {
                Margin = new Thickness(25, 15, 25, 15),
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(LoginSignupGrid, 0);
            Grid.SetRowSpan(LoginSignupGrid, 2);
            Grid.SetColumn(LoginSignupGrid, 6);
            Grid.SetColumnSpan(LoginSignupGrid, 3);

            var loginButton = CreateAccountButton("LOGIN");
            loginButton.Pressed += Login_Pressed;
            LoginSignupGrid.Children.Add(loginButton);

            var signupButton = CreateAccountButton("SIGN UP");
            signupButton.Pressed += Signup_Pressed;
            LoginSignupGrid.Children.Add(signupButton);

            Navibar.Children.Add(LoginSignupGrid);
            page.Children.Add(Navibar);

            // Scrollable content
            scrollContent = new ScrollView();
            Grid.SetRow(scrollContent, 2);
            Grid.SetColumn(scrollContent, 0);
            Grid.SetColumnSpan(scrollContent, 9);

            var contentStack = new StackLayout { BackgroundColor = Color.FromHex("#212121") };

            BannerImage = new FFImageLoading.Forms.CachedImage
            {
                Aspect = Aspect.Fill,
                HeightRequest = 350,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentStack.Children.Add(BannerImage);

            contentStack.Children.Add(CreateRowTitle("LATEST"));
            ContentPartnersVideoGridView = CreateVideoRow();
            var latestLoader = new VideoItemTemplateLoader { root = this };
            var latestTemplate = new DataTemplate(latestLoader.LoadDataTemplate);
            latestLoader.parentValues = new object[] { latestTemplate, ContentPartnersVideoGridView, contentStack, scrollContent, page, rootLayout, this };
            ContentPartnersVideoGridView.ItemTemplate = latestTemplate;
            contentStack.Children.Add(ContentPartnersVideoGridView);

            contentStack.Children.Add(CreateRowTitle("MOST WATCHED"));
            MostWatchedVideoGridView = CreateVideoRow();
            var mostWatchedLoader = new VideoItemTemplateLoader { root = this };
            var mostWatchedTemplate = new DataTemplate(mostWatchedLoader.LoadDataTemplate);
            mostWatchedLoader.parentValues = new object[] { mostWatchedTemplate, MostWatchedVideoGridView, contentStack, scrollContent, page, rootLayout, this };
            MostWatchedVideoGridView.ItemTemplate = mostWatchedTemplate;
            contentStack.Children.Add(MostWatchedVideoGridView);

            contentStack.Children.Add(CreateRowTitle("RECOMMENDED"));
            RecommendedVideoGridView = CreateVideoRow();
            var recommendedLoader = new VideoItemTemplateLoader { root = this };
            var recommendedTemplate = new DataTemplate(recommendedLoader.LoadDataTemplate);
            recommendedLoader.parentValues = new object[] { recommendedTemplate, RecommendedVideoGridView, contentStack, scrollContent, page, rootLayout, this };
            RecommendedVideoGridView.ItemTemplate = recommendedTemplate;
            contentStack.Children.Add(RecommendedVideoGridView);

            // Video on demand
            var vodGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRow(vodGrid, 1);
            vodGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            vodGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            vodGrid.Children.Add(CreateSectionHeader("VIDEO ON DEMAND"));

            VODListView = new SfListView
            {
                BackgroundColor = Color.FromHex("#212121"),
                ItemSize = 250,
                ItemSpacing = new Thickness(5),
                Orientation = Syncfusion.ListView.XForms.Orientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                LayoutManager = new GridLayout { SpanCount = 4 }
            };
            Grid.SetRow(VODListView, 1);
            VODListView.ItemTapped += VODListView_ItemTapped;
            var vodLoader = new VideoOnDemandItemTemplate { root = this };
            var vodTemplate = new DataTemplate(vodLoader.LoadDataTemplate);
            vodLoader.parentValues = new object[] { vodTemplate, VODListView, vodGrid, contentStack, scrollContent, page, rootLayout, this };
            VODListView.ItemTemplate = vodTemplate;
            vodGrid.Children.Add(VODListView);
            contentStack.Children.Add(vodGrid);

            // Live channels
            var liveGrid = new Grid { Padding = new Thickness(0, 0, 0, 0) };
            Grid.SetRow(liveGrid, 2);
            liveGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            liveGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid = CreateSectionHeader("LIVE CHANNELS");
            liveGrid.Children.Add(headerGrid);

            ChannelListView1 = new SfListView
            {
                BackgroundColor = Color.FromHex("#212121"),
                HeightRequest = 250,
                ItemSize = 300,
                ItemSpacing = new Thickness(5),
                Orientation = Syncfusion.ListView.XForms.Orientation.Horizontal
            };
            Grid.SetRow(ChannelListView1, 1);
            ChannelListView1.ItemTapped += LiveNowList_ItemTapped;
            var channelLoader = new LiveChannelItemTemplate { root = this };
            var channelTemplate = new DataTemplate(channelLoader.LoadDataTemplate);
            channelLoader.parentValues = new object[] { channelTemplate, ChannelListView1, liveGrid, contentStack, scrollContent, page, rootLayout, this };
            ChannelListView1.ItemTemplate = channelTemplate;
            liveGrid.Children.Add(ChannelListView1);
            contentStack.Children.Add(liveGrid);

            // Trailers
            var trailerGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRow(trailerGrid, 3);
            trailerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            trailerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            trailerGrid.Children.Add(CreateSectionHeader("TRAILERS"));

            TrailerList = new SfListView
            {
                BackgroundColor = Color.FromHex("#212121"),
                ItemSize = 250,
                ItemSpacing = new Thickness(5),
                VerticalOptions = LayoutOptions.FillAndExpand,
                LayoutManager = new GridLayout { SpanCount = 4 }
            };
            Grid.SetRow(TrailerList, 1);
            TrailerList.ItemTapped += TrailerList_ItemTapped;
            var trailerLoader = new TrailerItemTemplate { root = this };
            var trailerTemplate = new DataTemplate(trailerLoader.LoadDataTemplate);
            trailerLoader.parentValues = new object[] { trailerTemplate, TrailerList, trailerGrid, contentStack, scrollContent, page, rootLayout, this };
            TrailerList.ItemTemplate = trailerTemplate;
            trailerGrid.Children.Add(TrailerList);
            contentStack.Children.Add(trailerGrid);

            scrollContent.Content = contentStack;
            page.Children.Add(scrollContent);

            IsBusy = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsRunning = true,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.FromHex("#E91D5A")
            };
            Grid.SetRow(IsBusy, 2);
            Grid.SetColumn(IsBusy, 0);
            Grid.SetColumnSpan(IsBusy, 9);
            page.Children.Add(IsBusy);

            rootLayout.Children.Add(page);

            // Subscription prompt
            var subscribeContent = new StackLayout
            {
                Padding = new Thickness(30, 15, 30, 15),
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill
            };
            subscribeContent.Children.Add(CreatePromptTitle("Enjoy Ads Free Videos"));

            var subscribeButtons = CreatePromptButtonRow();
            var subscribeButton = CreatePromptButton("#175BAD", btnSubNow_Clicked);
            subscribeButton.Text = "SUBSCRIBE";
            subscribeButtons.Children.Add(subscribeButton);
            var notNowButton = CreatePromptButton("#6B6E70", btnNotNow_Clicked);
            notNowButton.Text = "NOT NOW";
            subscribeButtons.Children.Add(notNowButton);
            subscribeContent.Children.Add(subscribeButtons);

            popupLoadingView = CreateOverlay(subscribeContent);
            rootLayout.Children.Add(popupLoadingView);

            // Premium content prompt
            var premiumContent = new StackLayout
            {
                Padding = new Thickness(30, 0, 30, 15),
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill
            };

            var closeButton = new ImageButton
            {
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                HeightRequest = 35,
                HorizontalOptions = LayoutOptions.End,
                Source = "ic_launcher.png",
                TranslationX = 40,
                TranslationY = -10,
                WidthRequest = 35
            };
            closeButton.Clicked += OnTapClose;
            premiumContent.Children.Add(closeButton);

            premiumContent.Children.Add(CreatePromptTitle("Premium Content"));

            premPromptLoader = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsRunning = true,
                IsVisible = true,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.FromHex("#E91D5A")
            };
            premiumContent.Children.Add(premPromptLoader);

            var premiumButtons = CreatePromptButtonRow();
            btnPremium = CreatePromptButton("#175BAD", btnPremium_Clicked);
            btnPremium.HorizontalOptions = LayoutOptions.FillAndExpand;
            btnPremium.IsVisible = false;
            premiumButtons.Children.Add(btnPremium);
            premiumContent.Children.Add(premiumButtons);

            premiumPrompt = CreateOverlay(premiumContent);
            rootLayout.Children.Add(premiumPrompt);

            Content = rootLayout;
        }

        private static T GetStaticResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        private static double IdiomSize(double phone, double tablet)
        {
            return new OnIdiom<double> { Phone = phone, Tablet = tablet };
        }

        private static Button CreateAccountButton(string text)
        {
            return new Button
            {
                BackgroundColor = Color.FromHex("#3475CD"),
                CornerRadius = 3,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = GetStaticResource<Style>("CenturyGothicButton"),
                Text = text,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontSize = IdiomSize(14, 18)
            };
        }

        private static Label CreateRowTitle(string text)
        {
            var title = new Label
            {
                Margin = new Thickness(20, 15, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontFamily = GetStaticResource<string>("BoldFont"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = text,
                TextColor = Color.White,
                FontSize = IdiomSize(18, 20)
            };
            Grid.SetRow(title, 1);
            return title;
        }

        private SfListView CreateVideoRow()
        {
            var list = new SfListView
            {
                ClassId = "1",
                HeightRequest = 350,
                ItemSize = 230,
                ItemSpacing = new Thickness(2.5),
                Orientation = Syncfusion.ListView.XForms.Orientation.Horizontal,
                SelectionBackgroundColor = Color.Transparent
            };
            list.ItemTapped += ContentPartnersVideoGridView_ItemTapped;
            return list;
        }

        private static Grid CreateSectionHeader(string text)
        {
            var header = new Grid { HeightRequest = 45 };
            header.Children.Add(new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontFamily = GetStaticResource<string>("BoldFont"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = text,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = IdiomSize(16, 20)
            });
            return header;
        }

        private static ContentView CreateOverlay(View content)
        {
            var overlay = new ContentView
            {
                Padding = new Thickness(10, 0),
                BackgroundColor = Color.FromHex("#CC000000"),
                IsVisible = false,
                Content = new Frame
                {
                    BackgroundColor = Color.FromHex("#03162D"),
                    BorderColor = Color.Yellow,
                    CornerRadius = 25,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Content = content
                }
            };
            AbsoluteLayout.SetLayoutBounds(overlay, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);
            return overlay;
        }

        private static Label CreatePromptTitle(string text)
        {
            return new Label
            {
                FontSize = 18,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetStaticResource<Style>("CenturyGothic"),
                Text = text,
                TextColor = Color.White
            };
        }

        private static StackLayout CreatePromptButtonRow()
        {
            return new StackLayout
            {
                Padding = new Thickness(0, 15, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
        }

        private static Button CreatePromptButton(string backgroundHex, EventHandler clicked)
        {
            var button = new Button
            {
                Padding = new Thickness(10, 5, 10, 5),
                BackgroundColor = Color.FromHex(backgroundHex),
                CornerRadius = 5,
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                Style = GetStaticResource<Style>("CenturyGothicButton"),
                TextColor = Color.White
            };
            button.Clicked += clicked;
            return button;
        }
    }
}
