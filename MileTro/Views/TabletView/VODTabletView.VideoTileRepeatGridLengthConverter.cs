/*
 * Builds the visual tree for one video tile: a grid whose top row holds the bound thumbnail with a
 * "PREMIUM" badge and a "more" icon laid over it, and whose bottom 40-unit row holds a dark bar
 * with the white title on it. Every binding resolves against the tile's binding context, reading
 * ImageUrl, IsPpv and VideoTitle, and the tap on the icon hands the whole bound item to
 * ContentPartnersVideoShare_Tapped.
 */
using Xamarin.Forms;

namespace MileTro.Views.TabletView
{
    public partial class VODTabletView : ContentView
    {
        private object LoadVideoDataTemplate()
        {
            // The "*" row takes whatever height is left after the fixed 40-unit title row, and the
            // two "*" columns split the width in half, so the badge gets the left half and the
            // icon the right half of the top row.
            var grid = new Grid
            {
                Padding = 0,
                RowSpacing = 0,
                RowDefinitions =
        {
            new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") },
            new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("40") },
        },
                ColumnDefinitions =
        {
            new ColumnDefinition{  Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*")},
            new ColumnDefinition {  Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*")},
        }
            };

            // Added before the title label because later grid children draw on top; adding it
            // after would hide the title.
            var titleBar = new BoxView { BackgroundColor = Color.FromHex("#3e3e3e") };
            grid.Children.Add(titleBar);
            Grid.SetRow(titleBar, 1);
            Grid.SetRowSpan(titleBar, 1);
            Grid.SetColumnSpan(titleBar, 2);

            // The image goes in before the badge and icon so that they are drawn over it.
            var image1 = new FFImageLoading.Forms.CachedImage
            {
                Aspect = Aspect.Fill,
                DownsampleHeight = 200,
                DownsampleToViewSize = true,
                HeightRequest = 200,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            image1.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding() { Path = "ImageUrl" });
            grid.Children.Add(image1, 0, 0);
            Grid.SetColumnSpan(image1, 2);

            // The "NormalFont" key must exist in the application resources or this lookup fails
            // before the grid is returned.
            var pLbl = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.Yellow,
                FontAttributes = FontAttributes.Bold,
                FontFamily = (string)Application.Current.Resources["NormalFont"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "PREMIUM",
                TextColor = Color.Red,
                VerticalOptions = LayoutOptions.Start,
                FontSize = new OnIdiom<double> { Phone = 12, Tablet = 13 },
            };
            // Shows the badge only while the item's IsPpv value is true.
            pLbl.SetBinding(VisualElement.IsVisibleProperty, new Binding() { Path = "IsPpv" });
            grid.Children.Add(pLbl, 0, 0);

            var ShareImg = new Image()
            {
                Margin = new Thickness(0, 10, 0, 0),
                ClassId = "popup",
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "more.png",
                VerticalOptions = LayoutOptions.Start,
            };
            TapGestureRecognizer ShareImgTapGestureRecognizer = new TapGestureRecognizer();
            // The path "." binds the parameter to the binding context itself, so the tapped item
            // reaches the handler through the tap's event arguments.
            ShareImgTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding() { Path = "." });
            ShareImgTapGestureRecognizer.Tapped += ContentPartnersVideoShare_Tapped;
            ShareImg.GestureRecognizers.Add(ShareImgTapGestureRecognizer);

            grid.Children.Add(ShareImg, 1, 0);

            var titleLbl = new Label
            {
                Margin = new Thickness(3, 0),
                FontAttributes = FontAttributes.Bold,
                FontFamily = (string)Application.Current.Resources["NormalFont"],
                FontSize = 13,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Word wrapping here is limited by the fixed 40-unit row height.
            titleLbl.SetBinding(Label.TextProperty, new Binding() { Path = "VideoTitle" });
            grid.Children.Add(titleLbl, 0, 1);
            Grid.SetColumnSpan(titleLbl, 2);
            return grid;
        }
    }
}
