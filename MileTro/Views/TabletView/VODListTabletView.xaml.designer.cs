using System.Collections.Generic;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace MileTro.Views.TabletView {

    public partial class VODListTabletView : ContentPage {

        private DataTemplate CreateContentPartnerTemplate() {
            return new DataTemplate(() => CreateTileCell("ContentPartnerName", null));
        }

        private DataTemplate CreateLiveChannelTemplate() {
            return new DataTemplate(() => CreateTileCell("LiveChannelName", 300.0));
        }

        // the item loaders InitializeComponent (VODListTabletView.Layout.cs) gives the partner, channel and trailer lists
        private sealed class VideoOnDemandItemTemplate {
            internal object[] parentValues;
            internal VODListTabletView root;
            internal object LoadDataTemplate() => root.CreateTileCell("ContentPartnerName", null);
        }

        private sealed class LiveChannelItemTemplate {
            internal object[] parentValues;
            internal VODListTabletView root;
            internal object LoadDataTemplate() => root.CreateTileCell("LiveChannelName", 300.0);
        }

        private sealed class TrailerItemTemplate {
            internal object[] parentValues;
            internal VODListTabletView root;
            internal object LoadDataTemplate() => root.CreateTileCell("VideoName", 300.0);
        }

        private ViewCell CreateTileCell(string captionPath, double? imageHeight) {
            var grid = new Grid {
                RowSpacing = 0
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });

            var cover = new CachedImage {
                Aspect = Aspect.AspectFill,
                DownsampleHeight = 300.0,
                DownsampleToViewSize = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                LoadingDelay = 50
            };
            if (imageHeight.HasValue) {
                cover.HeightRequest = imageHeight.Value;
            }
            cover.SetBinding(CachedImage.SourceProperty, "ImageUrl");
            Grid.SetRow(cover, 0);
            grid.Children.Add(cover);

            var playIcon = new Image {
                Margin = new Thickness(0, 0, 10, 10),
                Aspect = Aspect.AspectFit,
                HeightRequest = 100.0,
                WidthRequest = 100.0,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Source = "play"
            };
            Grid.SetRow(playIcon, 0);
            grid.Children.Add(playIcon);

            var caption = new Label {
                BackgroundColor = new Color(0.2, 0.2, 0.2, 1),
                FontAttributes = FontAttributes.Bold,
                FontFamily = (string)FindStaticResource("BoldFont"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = new OnIdiom<double> { Phone = 16, Tablet = 18 }
            };
            caption.SetBinding(Label.TextProperty, captionPath);
            Grid.SetRow(caption, 1);
            grid.Children.Add(caption);

            return new ViewCell {
                View = grid
            };
        }

        private object FindStaticResource(string key) {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value)) {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value)) {
                return value;
            }
            throw new KeyNotFoundException("StaticResource not found for key " + key);
        }
    }
}
