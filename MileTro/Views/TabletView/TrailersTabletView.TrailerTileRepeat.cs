/*
 * Builds the item template for the trailer list: each cell is a grid with a stretching thumbnail
 * row and a fixed footer row. A play icon sits over the thumbnail's bottom-right corner. The
 * footer shows the video name on the left and its duration on the right. Text and image come from
 * bindings to the item's ImageUrl, VideoName and VideoDuration. The footer labels come from a
 * static helper and share the tile's background colour.
 */
using MileTro.Services;
using MileTro.Views.CustomView;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrailersTabletView : ContentView
    {
        /// <summary>
        /// Used by both the cell grid and the footer labels, so the footer blends into the tile.
        /// </summary>
        private static readonly Color TrailerItemBackground = Color.FromRgb(62, 62, 62);

        private DataTemplate CreateTrailerItemTemplate()
        {
            // The factory runs once for each cell the list creates, so every cell gets its own
            // controls, bound to that cell's item.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    BackgroundColor = TrailerItemBackground,
                    RowSpacing = 0
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                // Row 0 is star-sized and takes whatever height is left; row 1 holds the footer at
                // a fixed 35 units.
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
                // Spanning two columns lets the image cover the width of both footer labels.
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
                // Shares the thumbnail's cell and is added after it, so it draws on top, anchored
                // bottom-right.
                Grid.SetRow(playIcon, 0);
                Grid.SetColumnSpan(playIcon, 2);
                grid.Children.Add(playIcon);

                grid.Children.Add(CreateTrailerFooterLabel(0, TextAlignment.Start, "VideoName"));
                grid.Children.Add(CreateTrailerFooterLabel(1, TextAlignment.End, "VideoDuration"));

                return new ViewCell { View = grid };
            });
        }

        private static Label CreateTrailerFooterLabel(int column, TextAlignment horizontalAlignment, string bindingPath)
        {
            var label = new Label
            {
                Padding = new Thickness(3, 0, 3, 0),
                BackgroundColor = TrailerItemBackground,
                FontSize = 13,
                HeightRequest = 20,
                HorizontalTextAlignment = horizontalAlignment,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            // A dynamic resource follows later changes to the NormalFont resource, unlike a
            // one-time lookup.
            label.SetDynamicResource(Label.FontFamilyProperty, "NormalFont");
            label.SetBinding(Label.TextProperty, bindingPath);
            Grid.SetRow(label, 1);
            // The column picks the footer side: 0 for the name, 1 for the duration.
            Grid.SetColumn(label, column);
            return label;
        }
    }
}
