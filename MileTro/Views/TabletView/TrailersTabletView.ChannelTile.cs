using MileTro.Models;
using MileTro.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
#if ORIGINAL_DUPLICATE // the attribute stands once, in TrailersTabletView.ItemTapsAndObjects.cs
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class TrailersTabletView : ContentView
    {
#if ORIGINAL_DUPLICATE // constructor and OnSizeAllocated stand in TrailersTabletView.xaml.cs; OnPropertyChanged is another program's (Trailers, collection_trailers, TrailerDataModel)
       
        public TrailersTabletView()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if ((width / height) < 1)
                return;

            this.HeightRequest = width * Constants.ContentSizeRatio;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);


            if (propertyName == nameof(Trailers))
            {
                if (Trailers != null)
                {
                    collection_trailers.ItemsSource = trailersDatas;
                    trailersDatas.Clear();
                    foreach (TrailerDataModel item in Trailers)
                    {
                        TrailerVideoView trailerData = new TrailerVideoView()
                        {
                            ThumbnailImageContent = item.ThumbnailUrl,
                            ChannelTitle = item.LiveChannelName,
                            VideoLink = item.VideoLink,
                            UruChannelApiId = item.UruChannelApiId,
                            HeightRequest = collection_trailers.HeightRequest - 20
                        };
                        trailersDatas.Add(trailerData);
                    }
                }
            }
        }
#endif

        // Live channel tile (ChannelListView1's item template).
        private DataTemplate CreateChannelItemTemplate()
        {
            return new DataTemplate(() =>
            {
                Grid itemGrid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });

                CachedImage thumbnailImage = new CachedImage
                {
                    Aspect = Aspect.Fill,
                    DownsampleHeight = 300,
                    DownsampleToViewSize = true,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LoadingDelay = 50,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(thumbnailImage, 0);
                thumbnailImage.SetBinding(CachedImage.SourceProperty, new Binding("ImageUrl"));
                itemGrid.Children.Add(thumbnailImage);

                Image playImage = new Image
                {
                    Margin = new Thickness(0, 0, 7, 0),
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 50,
                    HorizontalOptions = LayoutOptions.End,
                    Source = ImageSource.FromFile("play"),
                    VerticalOptions = LayoutOptions.End,
                    WidthRequest = 50
                };
                Grid.SetRow(playImage, 0);
                itemGrid.Children.Add(playImage);

                Label channelLabel = new Label
                {
                    BackgroundColor = Color.FromRgb(0x33, 0x33, 0x33),
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = GetResourceValue("BoldFont") as string,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = new OnIdiom<double> { Phone = 16, Tablet = 18 }
                };
                Grid.SetRow(channelLabel, 1);
                channelLabel.SetBinding(Label.TextProperty, new Binding("LiveChannelName"));
                itemGrid.Children.Add(channelLabel);

                return itemGrid;
            });
        }

        private object GetResourceValue(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
