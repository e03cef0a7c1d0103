/*
 * Builds the item template for a tile list: each item becomes a two-row grid, with a bound poster
 * image and a play icon stacked in the upper row and the bound channel name in a fixed-height
 * strip below. The factory lambda runs once for every tile the list creates. Each tile therefore
 * gets its own image, icon and label, and its bindings resolve against that tile's item. No state
 * is shared between tiles.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
#pragma warning disable XFO002

namespace MileTro.Views.TabletView
{
    public partial class LiveTvTabletView : ContentView
    {
        private DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                // Row 0 takes the remaining height ("*") and row 1 is fixed at 35 units. The name
                // strip therefore keeps its height while the image grows or shrinks with the tile.
                Grid grid = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition
                        {
                            Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*")
                        },
                        new RowDefinition
                        {
                            Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("35")
                        }
                    }
                };

                CachedImage productBgImage = new CachedImage
                {
                    Aspect = Aspect.Fill,
                    DownsampleHeight = 300,
                    DownsampleToViewSize = true,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LoadingDelay = 50,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                productBgImage.SetBinding(CachedImage.SourceProperty, "ImageUrl");
                grid.Children.Add(productBgImage);
                Grid.SetRow(productBgImage, 0);

                // The icon sits in the same row as the image and is added after it, so it draws on
                // top. It is anchored to the bottom-right corner with a 7-unit right margin.
                Image playImg = new Image
                {
                    Margin = new Thickness(0, 0, 7, 0),
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 50,
                    HorizontalOptions = LayoutOptions.End,
                    Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("play"),
                    VerticalOptions = LayoutOptions.End,
                    WidthRequest = 50,
                };
                grid.Children.Add(playImg);
                Grid.SetRow(playImg, 0);

                Label productNameLabel = new Label
                {
                    BackgroundColor = new Color(0.2, 0.2, 0.2, 1),
                    Font = (Font)new FontTypeConverter().ConvertFromInvariantString("Bold,16"),
                    FontFamily = (string)(Resources != null && Resources.ContainsKey("BoldFont")
                        ? Resources["BoldFont"]
                        : Application.Current.Resources["BoldFont"]),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                    FontSize = new OnIdiom<double>
                    {
                        Phone = 16,
                        Tablet = 18
                    }
                };
                // Binds against each tile's item, so the item needs a LiveChannelName property.
                // ImageUrl is bound to the image the same way above.
                productNameLabel.SetBinding(Label.TextProperty, "LiveChannelName");
                grid.Children.Add(productNameLabel);
                Grid.SetRow(productNameLabel, 1);
                return grid;
            });
        }
    }
}
