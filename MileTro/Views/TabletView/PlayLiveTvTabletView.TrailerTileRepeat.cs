/*
 * Builds the item template for trailer tiles on the tablet live TV page. Each item becomes a dark
 * grid: the top row shows a bound thumbnail with a play icon over its bottom-right corner, and the
 * bottom row shows the video name on the left and its duration on the right. The ImageUrl,
 * VideoName and VideoDuration values are read from each item's binding context.
 */
using MileTro.Views.PhoneView;
using FFImageLoading.Forms;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayLiveTvTabletView : ContentPage, FormsControls.Base.IAnimationPage
    {
        private DataTemplate LoadDataTemplate()
        {
            // The factory runs each time the template is instantiated, so every tile gets its own
            // new controls rather than sharing one visual tree.
            return new DataTemplate(() =>
            {
                Grid grid = new Grid
                {
                    RowSpacing = 0,
                    BackgroundColor = Color.FromHex("#3E3E3E")
                };
                // Row 0 takes all the height left over after the fixed 35-unit row 1, which holds
                // the text labels.
                grid.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
                grid.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("35") });

                // DownsampleToViewSize lets the cached image be decoded near its displayed size
                // rather than at full resolution, and DownsampleHeight limits that height to 300.
                CachedImage cachedImage = new CachedImage
                {
                    Aspect = Aspect.Fill,
                    DownsampleHeight = 300,
                    DownsampleToViewSize = true,
                    HeightRequest = 150,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(cachedImage, 0);
                // Spanning two columns lets the thumbnail cover the width used by both labels
                // below it.
                Grid.SetColumnSpan(cachedImage, 2);
                cachedImage.SetBinding(CachedImage.SourceProperty, new Binding("ImageUrl"));
                cachedImage.VerticalOptions = LayoutOptions.FillAndExpand;
                grid.Children.Add(cachedImage);

                Image imagePlay = new Image
                {
                    Margin = new Thickness(0, 0, 10, 3),
                    Aspect = Aspect.Fill,
                    HeightRequest = 50,
                    HorizontalOptions = LayoutOptions.End,
                    Source = ImageSource.FromFile("play"),
                    VerticalOptions = LayoutOptions.End,
                    WidthRequest = 50
                };
                Grid.SetRow(imagePlay, 0);
                Grid.SetColumnSpan(imagePlay, 2);
                // The icon is added after the thumbnail in the same cell, so it is drawn on top of
                // it. End alignment plus the right and bottom margins pin it to the lower-right
                // corner.
                grid.Children.Add(imagePlay);

                // The font is looked up in the application resources each time a tile is built,
                // and the cast expects "NormalFont" to hold a string.
                Label VideoNameLbl = new Label
                {
                    Padding = new Thickness(3, 0, 3, 0),
                    BackgroundColor = Color.FromHex("#3E3E3E"),
                    FontFamily = (string)Application.Current.Resources["NormalFont"],
                    FontSize = 13,
                    HeightRequest = 20,
                    HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start"),
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center")
                };
                // The name sits in column 0 with start alignment and the duration in column 1 with
                // end alignment, which splits the bottom row into left and right.
                Grid.SetRow(VideoNameLbl, 1);
                Grid.SetColumn(VideoNameLbl, 0);
                VideoNameLbl.SetBinding(Label.TextProperty, new Binding("VideoName"));
                grid.Children.Add(VideoNameLbl);

                Label Duration = new Label
                {
                    Padding = new Thickness(3, 0, 3, 0),
                    BackgroundColor = Color.FromHex("#3E3E3E"),
                    FontFamily = (string)Application.Current.Resources["NormalFont"],
                    FontSize = 13,
                    HeightRequest = 20,
                    HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("End"),
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center")
                };
                Grid.SetRow(Duration, 1);
                Grid.SetColumn(Duration, 1);
                Duration.SetBinding(Label.TextProperty, new Binding("VideoDuration"));
                grid.Children.Add(Duration);

                // The grid becomes the root view of the tile for one item.
                return grid;
            });
        }
    }
}
