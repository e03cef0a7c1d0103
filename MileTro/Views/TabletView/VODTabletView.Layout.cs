using MileTro.Models;
using MileTro.ViewModels;
using CarouselView.FormsPlugin.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

using System.Net.Http;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;

using MileTro.Behaviors;

namespace MileTro.Views.TabletView
{
    [XamlFilePath("Views/TabletView/VODTabletView.xaml")]
    public partial class VODTabletView : ContentView
    {
#if ORIGINAL_DUPLICATE // the constructor is VODTabletView.xaml.cs's
        public VODTabletView()
        {
            InitializeComponent();
        }
#endif

        // the views InitializeComponent builds
        private CarouselViewControl CarouselList;
        private SfListView VODLatestRow, VODMostWatchedRow, VODRecommendedRow, VODPilipinasHDRow, VODIslandLivingRow;
        private Image PilipinasHDGridButton, IslandLivingGridButton;
        private ScrollView LiveContent;
        private SfPullToRefresh pullToRefresh;
        private ActivityIndicator premPromptLoader;
        private Button btnPremium;
        private ContentView premiumPrompt;
        private ActivityIndicator IsBusy;
        private Grid DimmedContentView;
        private ContentView TransparentContentView;

        private void InitializeComponent()
        {
            var accentColor = Color.FromHex("#E91D5A");
            var backgroundColor = Color.FromHex("#212121");

            // Carousel with the featured banners
            CarouselList = new CarouselViewControl
            {
                BackgroundColor = backgroundColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = CarouselViewOrientation.Horizontal,
                ShowIndicators = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(() => new BannerTemplateLoader { root = this }.LoadDataTemplate())
            };
            Grid.SetRow(CarouselList, 0);
            CarouselList.Behaviors.Add(new AutoscrollCarouselBehavior { Delay = 3000 });

            // Video rows
            VODLatestRow = CreateVideoRow(new DataTemplate(LoadDataTemplate), new Thickness(0, 0, 0, 0));
            VODMostWatchedRow = CreateVideoRow(new DataTemplate(LoadDataTemplate), new Thickness(0, 0, 0, 0));
            VODRecommendedRow = CreateVideoRow(new DataTemplate(LoadDataTemplate), new Thickness(0, 0, 0, 0));
            VODPilipinasHDRow = CreateVideoRow(new DataTemplate(LoadDataTemplate), new Thickness(0, 0, 0, 0));
            VODIslandLivingRow = CreateVideoRow(new DataTemplate(LoadDataTemplate), new Thickness(0, 0, 0, 20));

            PilipinasHDGridButton = CreateGridButton("PilipinasHDGridButtonClickedCommand");
            IslandLivingGridButton = CreateGridButton("IslandLivingGridButtonClickedCommand");

            var videoRows = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            videoRows.Children.Add(CarouselList);
            videoRows.Children.Add(CreateStackSectionLabel("LATEST", 30));
            videoRows.Children.Add(VODLatestRow);
            videoRows.Children.Add(CreateStackSectionLabel("MOST WATCHED", 20));
            videoRows.Children.Add(VODMostWatchedRow);
            videoRows.Children.Add(CreateStackSectionLabel("RECOMMENDED", 20));
            videoRows.Children.Add(VODRecommendedRow);
            videoRows.Children.Add(CreateGridHeader("PILIPINAS HD", PilipinasHDGridButton));
            videoRows.Children.Add(VODPilipinasHDRow);
            videoRows.Children.Add(CreateGridHeader("ISLAND LIVING", IslandLivingGridButton));
            videoRows.Children.Add(VODIslandLivingRow);

            LiveContent = new ScrollView { Content = videoRows };
            Grid.SetRow(LiveContent, 0);

            var contentGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
            contentGrid.Children.Add(LiveContent);

            var pullableContent = new StackLayout { Spacing = 0 };
            pullableContent.Children.Add(contentGrid);

            pullToRefresh = new SfPullToRefresh
            {
                BackgroundColor = backgroundColor,
                IsRefreshing = false,
                ProgressBackgroundColor = backgroundColor,
                ProgressStrokeColor = accentColor,
                ProgressStrokeWidth = 8,
                PullingThreshold = 100,
                RefreshContentHeight = 60,
                RefreshContentThreshold = 30,
                RefreshContentWidth = 60,
                PullableContent = pullableContent
            };
            AbsoluteLayout.SetLayoutBounds(pullToRefresh, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(pullToRefresh, AbsoluteLayoutFlags.All);

            // Premium content prompt
            var closeButton = new ImageButton
            {
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.End,
                Source = "ic_launcher.png",
                TranslationX = 40,
                TranslationY = -10,
                WidthRequest = 25
            };
            closeButton.Clicked += OnTapClose;

            var premiumLabel = new Label
            {
                FontSize = 18,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["CenturyGothic"],
                Text = "Premium Content",
                TextColor = Color.White
            };

            premPromptLoader = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsRunning = true,
                IsVisible = true,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Color = accentColor
            };

            btnPremium = new Button
            {
                Padding = new Thickness(10, 5, 10, 5),
                BackgroundColor = Color.FromHex("#175BAD"),
                CornerRadius = 5,
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Style = (Style)Application.Current.Resources["CenturyGothicButton"],
                TextColor = Color.White
            };
            btnPremium.Clicked += btnPremium_Clicked;

            var buttonRow = new StackLayout
            {
                Padding = new Thickness(0, 15, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            buttonRow.Children.Add(btnPremium);

            var promptStack = new StackLayout
            {
                Padding = new Thickness(30, 0, 30, 15),
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill
            };
            promptStack.Children.Add(closeButton);
            promptStack.Children.Add(premiumLabel);
            promptStack.Children.Add(premPromptLoader);
            promptStack.Children.Add(buttonRow);

            var promptFrame = new Frame
            {
                BackgroundColor = Color.FromHex("#03162D"),
                BorderColor = Color.Yellow,
                CornerRadius = 25,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = promptStack
            };

            premiumPrompt = new ContentView
            {
                Padding = new Thickness(10, 0),
                BackgroundColor = Color.FromHex("#CC000000"),
                IsVisible = false,
                Content = promptFrame
            };
            AbsoluteLayout.SetLayoutBounds(premiumPrompt, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(premiumPrompt, AbsoluteLayoutFlags.All);

            // Loading overlay
            IsBusy = new ActivityIndicator
            {
                HeightRequest = 200,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 200,
                Color = accentColor
            };
            Grid.SetRow(IsBusy, 0);
            IsBusy.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
            IsBusy.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");

            DimmedContentView = new Grid
            {
                BackgroundColor = Color.FromHex("#4D000000"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutBounds(DimmedContentView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(DimmedContentView, AbsoluteLayoutFlags.All);
            DimmedContentView.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
            DimmedContentView.Children.Add(IsBusy);

            TransparentContentView = new ContentView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutBounds(TransparentContentView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(TransparentContentView, AbsoluteLayoutFlags.All);

            var root = new AbsoluteLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            root.Children.Add(pullToRefresh);
            root.Children.Add(premiumPrompt);
            root.Children.Add(DimmedContentView);
            root.Children.Add(TransparentContentView);

            Content = root;
        }

        private Label CreateSectionLabel(string text, double topMargin)
        {
            return new Label
            {
                Margin = new Thickness(0, topMargin, 0, 0),
                Padding = new Thickness(5, 5, 5, -5),
                Font = Font.SystemFontOfSize(30, FontAttributes.Bold),
                FontFamily = (string)Application.Current.Resources["BoldFont"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = text,
                TextColor = Color.White
            };
        }

        private Label CreateStackSectionLabel(string text, double topMargin)
        {
            var label = CreateSectionLabel(text, topMargin);
            label.VerticalOptions = LayoutOptions.FillAndExpand;
            label.VerticalTextAlignment = TextAlignment.Center;
            return label;
        }

        private Image CreateGridButton(string commandPath)
        {
            var image = new Image
            {
                Margin = new Thickness(0, 15, 20, -5),
                HeightRequest = 18,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "grid_white.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 18
            };
            Grid.SetColumn(image, 1);

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            image.GestureRecognizers.Add(tap);
            return image;
        }

        private Grid CreateGridHeader(string text, Image gridButton)
        {
            var header = new Grid
            {
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var label = CreateSectionLabel(text, 20);
            Grid.SetColumn(label, 0);
            header.Children.Add(label);
            header.Children.Add(gridButton);
            return header;
        }

        private SfListView CreateVideoRow(DataTemplate itemTemplate, Thickness margin)
        {
            var row = new SfListView
            {
                Margin = margin,
                HeightRequest = 220,
                IsScrollBarVisible = false,
                ItemSize = 140,
                ItemSpacing = new Thickness(5),
                Orientation = Syncfusion.ListView.XForms.Orientation.Horizontal,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
                ItemTemplate = itemTemplate
            };
            row.ItemTapped += VODGridButton_Tapped;
            return row;
        }
    }
}
