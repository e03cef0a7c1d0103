using System;
using System.Linq;
using System.Runtime.CompilerServices;
using MileTro.Models;
using MileTro.Services;
using Syncfusion.SfNavigationDrawer.XForms;
using Syncfusion.SfRating.XForms;
using Xamarin.Forms;
using Syncfusion.SfPullToRefresh.XForms;
namespace MileTro.Views
{
    public partial class VideoOnDemandContentPage : ContentPage
    {
        private Grid VODParentContent;
        private ScrollView ParallaxScroll;
        private Syncfusion.ListView.XForms.SfListView ContentPartnersVideoGridView;
        private Syncfusion.ListView.XForms.SfListView MostWatchedVideoGridView;
        private Syncfusion.ListView.XForms.SfListView RecommendedVideoGridView;
        private new ActivityIndicator IsBusy;
        private Label NaviBarText;
        private ContentView popupLoadingView;
        private ContentView premiumPrompt;
        private ActivityIndicator premPromptLoader;
        private Button btnPremium;
        private StackLayout loadingIcon;
        private ActivityIndicator activityIndicator;

#if ORIGINAL_DUPLICATE // the same constructor stands in VideoOnDemandContentPage.xaml.cs
        public VideoOnDemandContentPage()
        {
            InitializeComponent();
        }
#endif

        private void InitializeComponent()
        {
            this.SetBinding(TitleProperty, "ContentPartnerName");
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            NavigationPage.SetHasNavigationBar(this, false);

            var boldFont = (string)Application.Current.Resources["BoldFont"];
            var textStyle = (Style)Application.Current.Resources["CenturyGothic"];
            var buttonStyle = (Style)Application.Current.Resources["CenturyGothicButton"];
            var accentColor = Color.FromHex("#E91D5A");
            var barColor = Color.FromHex("#102541");
            var panelColor = Color.FromHex("#03162D");
            var overlayColor = new Color(0, 0, 0, 0.8);
            var subscribeColor = Color.FromHex("#175BAD");

            // video rows
            var partnerImage = new FFImageLoading.Forms.CachedImage
            {
                Aspect = Aspect.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                DownsampleToViewSize = true,
                DownsampleHeight = 200,
                HeightRequest = new OnIdiom<double> { Phone = 200, Tablet = 450 }
            };
            partnerImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "ContentPartnerImageUrl");

            ContentPartnersVideoGridView = CreateVideoGridView("1", Color.Transparent, CreateVideoItemTemplate());
            MostWatchedVideoGridView = CreateVideoGridView("2", Color.FromHex("#212121"), new DataTemplate(LoadVideoItemTemplate));
            RecommendedVideoGridView = CreateVideoGridView("3", Color.FromHex("#FF4040"), LoadDataTemplate());

            var contentStack = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0, 0, 0, 0),
                Children =
                {
                    partnerImage,
                    CreateSectionLabel("LATEST", boldFont),
                    ContentPartnersVideoGridView,
                    CreateSectionLabel("MOST WATCHED", boldFont),
                    MostWatchedVideoGridView,
                    CreateSectionLabel("RECOMMENDED", boldFont),
                    RecommendedVideoGridView
                }
            };

            ParallaxScroll = new ScrollView { Content = contentStack };

            IsBusy = new ActivityIndicator
            {
                IsVisible = true,
                IsRunning = true,
                Color = accentColor,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            // navigation bar
            var headerGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new OnIdiom<GridLength> { Phone = 56, Tablet = 80 } },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var backBox = new BoxView { BackgroundColor = barColor };
            AddTapHandler(backBox, BackCommand);
            headerGrid.Children.Add(backBox, 0, 0);

            var backImage = new Image
            {
                Source = "back2.png",
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(25, 20, 25, 15)
            };
            AddTapHandler(backImage, BackCommand);
            headerGrid.Children.Add(backImage, 0, 0);

            headerGrid.Children.Add(new BoxView { BackgroundColor = barColor }, 1, 4, 0, 1);

            NaviBarText = new Label
            {
                Margin = new Thickness(0, 8, 0, 0),
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontFamily = boldFont,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = new OnIdiom<double> { Phone = 24, Tablet = 40 }
            };
            headerGrid.Children.Add(NaviBarText, 1, 4, 0, 1);

            var searchBox = new BoxView { BackgroundColor = barColor };
            AddTapHandler(searchBox, OpenSearch);
            headerGrid.Children.Add(searchBox, 4, 0);

            var searchImage = new Image
            {
                Source = "search2.png",
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(25, 20, 25, 15)
            };
            AddTapHandler(searchImage, OpenSearch);
            headerGrid.Children.Add(searchImage, 4, 0);

            var presenter = new ContentPresenter
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            headerGrid.Children.Add(presenter, 0, 5, 1, 2);

            VODParentContent = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = 56 },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            VODParentContent.Children.Add(ParallaxScroll, 0, 1);
            VODParentContent.Children.Add(IsBusy, 0, 1);
            VODParentContent.Children.Add(headerGrid, 0, 0);

            var pageStack = new StackLayout
            {
                BackgroundColor = Color.FromHex("#212121"),
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { VODParentContent }
            };

            // subscribe prompt
            popupLoadingView = new ContentView
            {
                BackgroundColor = overlayColor,
                Padding = new Thickness(10, 0),
                IsVisible = false,
                Content = new Frame
                {
                    BackgroundColor = panelColor,
                    BorderColor = Color.Yellow,
                    CornerRadius = 25,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Content = new StackLayout
                    {
                        Padding = new Thickness(30, 15, 30, 15),
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Fill,
                        Children =
                        {
                            CreatePromptLabel("Enjoy Ads Free Videos", textStyle),
                            new StackLayout
                            {
                                Padding = new Thickness(0, 15, 0, 0),
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                Children =
                                {
                                    CreatePromptButton("SUBSCRIBE", subscribeColor, buttonStyle, btnSubNow_Clicked),
                                    CreatePromptButton("NOT NOW", Color.FromHex("#6B6E70"), buttonStyle, btnNotNow_Clicked)
                                }
                            }
                        }
                    }
                }
            };

            // premium prompt
            var closeButton = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                Source = "ic_launcher.png",
                HeightRequest = 25,
                WidthRequest = 25,
                HorizontalOptions = LayoutOptions.End,
                TranslationX = 40,
                TranslationY = -10
            };
            closeButton.Clicked += OnTapClose;

            premPromptLoader = new ActivityIndicator
            {
                IsRunning = true,
                IsVisible = true,
                Color = accentColor,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            btnPremium = CreatePromptButton(null, subscribeColor, buttonStyle, btnPremium_Clicked);
            btnPremium.HorizontalOptions = LayoutOptions.FillAndExpand;
            btnPremium.IsVisible = false;

            premiumPrompt = new ContentView
            {
                BackgroundColor = overlayColor,
                Padding = new Thickness(10, 0),
                IsVisible = false,
                Content = new Frame
                {
                    BackgroundColor = panelColor,
                    BorderColor = Color.Yellow,
                    CornerRadius = 25,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Content = new StackLayout
                    {
                        Padding = new Thickness(30, 0, 30, 15),
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Fill,
                        Children =
                        {
                            closeButton,
                            CreatePromptLabel("Premium Content", textStyle),
                            premPromptLoader,
                            new StackLayout
                            {
                                Padding = new Thickness(0, 15, 0, 0),
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                Children = { btnPremium }
                            }
                        }
                    }
                }
            };

            // loading indicator
            activityIndicator = new ActivityIndicator
            {
                WidthRequest = 50,
                HeightRequest = 50,
                Color = accentColor
            };
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "isBusy");

            loadingIcon = new StackLayout
            {
                Padding = new Thickness(12),
                Children = { activityIndicator }
            };

            var rootLayout = new AbsoluteLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            rootLayout.Children.Add(pageStack, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            rootLayout.Children.Add(popupLoadingView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            rootLayout.Children.Add(premiumPrompt, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            rootLayout.Children.Add(loadingIcon, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);

            Content = new ContentView { Content = rootLayout };
        }

        private Label CreateSectionLabel(string text, string fontFamily)
        {
            var label = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                Text = text,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(20, 15, 0, 0),
                FontFamily = fontFamily,
                FontSize = new OnIdiom<double> { Phone = 18, Tablet = 30 }
            };
            Grid.SetRow(label, 1);
            return label;
        }

        private Syncfusion.ListView.XForms.SfListView CreateVideoGridView(string classId, Color selectionColor, DataTemplate itemTemplate)
        {
            var gridView = new Syncfusion.ListView.XForms.SfListView
            {
                ClassId = classId,
                SelectionBackgroundColor = selectionColor,
                ItemSpacing = new Thickness(2.5),
                ItemSize = new OnIdiom<double> { Phone = 130, Tablet = 220 },
                Orientation = Syncfusion.ListView.XForms.Orientation.Horizontal,
                HeightRequest = new OnIdiom<double> { Phone = 230, Tablet = 350 },
                ItemTemplate = itemTemplate
            };
#if OTHER_PROGRAM // a tile tap reaches GridContent_Tapped through the tile templates
            gridView.ItemTapped += ContentPartnersVideoGridView_ItemTapped;
#endif
            return gridView;
        }

        private Label CreatePromptLabel(string text, Style style)
        {
            return new Label
            {
                FontSize = 18,
                Text = text,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                Style = style
            };
        }

        private Button CreatePromptButton(string text, Color backgroundColor, Style style, EventHandler clicked)
        {
            var button = new Button
            {
                Padding = new Thickness(10, 5, 10, 5),
                FontSize = 12,
                TextColor = Color.White,
                BackgroundColor = backgroundColor,
                Text = text,
                CornerRadius = 5,
                Style = style,
                FontAttributes = FontAttributes.Bold
            };
            button.Clicked += clicked;
            return button;
        }

        private static void AddTapHandler(View view, EventHandler handler)
        {
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += handler;
            view.GestureRecognizers.Add(tapGesture);
        }

#if OTHER_PROGRAM // these handlers belong to another program (PartnerVideoDetails, MediaContentPage, AddLicensePage); this page's own stand in VideoOnDemandContentPage.xaml.cs and .TileTapAndSharePopup.cs
        private async void ContentPartnersVideoGridView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {

            var video = (PartnerVideoDetails)e.DataItem;

            // check if this page is for premium users only and it will check if the video is for premium only but the current user is not premium
            if(Convert.ToInt32(video.IsPremium) == 1  && Settings.IsPremiumModel == 0 && Convert.ToInt32(video.HasPage) == 1)
            {
                RenderPremiumPopup();
                return;
            }

            var type = GetVideoType(Int32.Parse(video.StreamTypeId));

            // if no linked stream and has no page dont go any further
            if (String.IsNullOrEmpty(video.TsLink) && Convert.ToInt32(video.HasPage) == 0) return;

            // check if it has a linked page and it will push it to the page
            if (Convert.ToInt32(video.HasPage) == 1)
            {
                var contentPage = new MediaContentPage(type, video.VideoId);

                // increment view
                IncrementView(video);

                await Navigation.PushAsync(contentPage);
            } else // if no page it will direclty play its media
            {

                var mediaItem = new MediaItem
                {
                    VODId = Int32.Parse(video.VideoId),
                    LivestreamingLink = video.TsLink,
                    MediaType = type
                };

                var mediaPlayerPage = new MediaVideoPlayerPage(mediaItem);

                await Navigation.PushModalAsync(mediaPlayerPage);

                // increment view
                IncrementView(video);

            }

        }

        async void BackCommand(System.Object sender, System.EventArgs e)
        {
            var isNavigated = await Navigation.OnReturn();
            if (isNavigated) return;
            MessagingCenter.Send<App>((App)App.Current, "Stop_Player");
            Navigation.RemoveBindingObserver(this);
            await Navigation.PopAsync();
        }

        private async void btnSubNow_Clicked(System.Object sender, System.EventArgs e)
        {
            var webView1 = new MediaContentPage(ContentType.Monetize);
            webView1.DisableLoading = true;
            await Navigation.PushModalAsync(webView1);
        }


        private bool isClosePopup = false;

        private void OnTapClose(System.Object sender, System.EventArgs e)
        {
            if (isClosePopup) return;

            isClosePopup = true;
            premiumPrompt.IsVisible = false;
            popupLoadingView.IsVisible = true;

        }

        private void OpenSearch(Object sender, EventArgs e)
        {
            var pages = Navigation.NavigationStack.Where(page => page.GetType() == typeof(SearchPage)).ToList();

            if (pages.Count > 0) return;

            Navigation.PushAsync(new SearchPage());

        }

        private void btnNotNow_Clicked(System.Object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }

        private void btnPremium_Clicked(System.Object sender, System.EventArgs e)
        {
            if (isClosePopup) return;

            isClosePopup = true;

            premiumPrompt.IsVisible = false;
            popupLoadingView.IsVisible = true;

            var contentPage = new AddLicensePage("premium_code");

            // send isBusy event to turn off loading
            MessagingCenter.Send<Object>(this, "isBusy");

            Navigation.PushAsync(contentPage);
        }
#endif
    }
}
