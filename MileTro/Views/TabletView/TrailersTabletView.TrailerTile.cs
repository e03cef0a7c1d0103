using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
#if ORIGINAL_DUPLICATE // the attribute stands once, in TrailersTabletView.ItemTapsAndObjects.cs
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class TrailersTabletView : ContentView
	{
        private static readonly Color TileBackground = Color.FromRgb(0x3E, 0x3E, 0x3E);

        private View CreateTrailerItem()
        {
            var grid = new Grid
            {
                BackgroundColor = TileBackground,
                RowSpacing = 0
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });

            var thumbnail = new CachedImage
            {
                Aspect = Aspect.Fill,
                DownsampleHeight = 300,
                DownsampleToViewSize = true,
                HeightRequest = 150,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            thumbnail.SetBinding(CachedImage.SourceProperty, "ImageUrl");
            Grid.SetRow(thumbnail, 0);
            Grid.SetColumnSpan(thumbnail, 2);
            grid.Children.Add(thumbnail);

            var playIcon = new Image
            {
                Margin = new Thickness(0, 0, 10, 3),
                Aspect = Aspect.Fill,
                HeightRequest = 50,
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Source = "play"
            };
            Grid.SetRow(playIcon, 0);
            Grid.SetColumnSpan(playIcon, 2);
            grid.Children.Add(playIcon);

            var nameLabel = CreateCaptionLabel(TextAlignment.Start);
            nameLabel.SetBinding(Label.TextProperty, "VideoName");
            Grid.SetRow(nameLabel, 1);
            Grid.SetColumn(nameLabel, 0);
            grid.Children.Add(nameLabel);

            var durationLabel = CreateCaptionLabel(TextAlignment.End);
            durationLabel.SetBinding(Label.TextProperty, "VideoDuration");
            Grid.SetRow(durationLabel, 1);
            Grid.SetColumn(durationLabel, 1);
            grid.Children.Add(durationLabel);

            return grid;
        }

        private Label CreateCaptionLabel(TextAlignment horizontalAlignment)
        {
            return new Label
            {
                Padding = new Thickness(3, 0, 3, 0),
                BackgroundColor = TileBackground,
                FontFamily = (string)FindResource("NormalFont"),
                FontSize = 13,
                HeightRequest = 20,
                HorizontalTextAlignment = horizontalAlignment,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
        }

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
	}
}
