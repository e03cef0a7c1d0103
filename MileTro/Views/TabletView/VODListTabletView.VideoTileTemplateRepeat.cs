/*
 * Builds the data template for video tiles in the tablet video list. Each bound item becomes a
 * two-row grid: artwork on top, a dark title strip below, and a premium badge and a "more" button
 * over the artwork's top corners. The template reads ImageUrl, IsPpv and VideoTitle from the bound
 * item. Tapping the more button passes the whole item to ContentPartnersVideoShare_Tapped. Fonts
 * come from GetNormalFont, which prefers the page's own resources over the application's.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace MileTro.Views.TabletView
{
    public partial class VODListTabletView : ContentPage
    {
        private DataTemplate CreateVideoItemTemplate()
        {
            // The factory lambda runs for each tile that is created, so every tile gets its own
            // grid and controls rather than sharing one set of views.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.Padding = new Thickness(1.0);
                grid.RowSpacing = 0.0;
                // The artwork row takes all height left after the fixed 40-unit title row. For
                // example, a 200-unit tile minus 1 unit of padding at top and bottom leaves 198,
                // so the artwork gets 158.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                // Two equal columns put the badge in the left half and the more button in the
                // right half, while the artwork and the title span both.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var titleBackground = new BoxView();
                Grid.SetRow(titleBackground, 1);
                Grid.SetRowSpan(titleBackground, 1);
                Grid.SetColumnSpan(titleBackground, 2);
                titleBackground.BackgroundColor = Color.FromHex("#3E3E3E");
                // Children are drawn in the order they are added. The strip therefore sits under
                // the title label added last, and the badge and button, added after the artwork,
                // draw over it.
                grid.Children.Add(titleBackground);

                var artwork = new CachedImage();
                Grid.SetRow(artwork, 0);
                Grid.SetColumnSpan(artwork, 2);
                artwork.Aspect = Aspect.AspectFill;
                artwork.DownsampleToViewSize = true;
                artwork.DownsampleWidth = 200.0;
                artwork.HorizontalOptions = LayoutOptions.FillAndExpand;
                artwork.SetBinding(CachedImage.SourceProperty, "ImageUrl");
                artwork.VerticalOptions = LayoutOptions.FillAndExpand;
                grid.Children.Add(artwork);

                var premiumLabel = new Label();
                Grid.SetRow(premiumLabel, 0);
                Grid.SetColumn(premiumLabel, 0);
                premiumLabel.Margin = new Thickness(0.0, 10.0, 0.0, 0.0);
                premiumLabel.BackgroundColor = Color.Yellow;
                premiumLabel.FontAttributes = FontAttributes.Bold;
                premiumLabel.FontFamily = GetNormalFont();
                premiumLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                premiumLabel.HorizontalTextAlignment = TextAlignment.Center;
                // The badge is visible only while the item's IsPpv is true; otherwise the artwork
                // corner shows through.
                premiumLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");
                premiumLabel.Text = "PREMIUM";
                premiumLabel.TextColor = Color.Red;
                premiumLabel.VerticalOptions = LayoutOptions.Start;
                premiumLabel.FontSize = new OnIdiom<double> { Phone = 12.0, Tablet = 18.0 };
                grid.Children.Add(premiumLabel);

                var moreImage = new Image();
                Grid.SetRow(moreImage, 0);
                Grid.SetColumn(moreImage, 1);
                moreImage.Margin = new Thickness(0.0, 10.0, 0.0, 0.0);
                moreImage.ClassId = "popup";
                moreImage.HeightRequest = 50.0;
                moreImage.HorizontalOptions = LayoutOptions.EndAndExpand;
                moreImage.Source = ImageSource.FromFile("more.png");
                moreImage.VerticalOptions = LayoutOptions.Start;
                var moreTap = new TapGestureRecognizer();
                // Binding the parameter to "." hands the handler the tile's entire data object,
                // not one of its properties.
                moreTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                moreTap.Tapped += ContentPartnersVideoShare_Tapped;
                moreImage.GestureRecognizers.Add(moreTap);
                grid.Children.Add(moreImage);

                var titleLabel = new Label();
                Grid.SetRow(titleLabel, 1);
                Grid.SetColumnSpan(titleLabel, 2);
                titleLabel.Margin = new Thickness(3.0, 0.0);
                titleLabel.FontFamily = GetNormalFont();
                titleLabel.FontSize = 12.0;
                titleLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                titleLabel.HorizontalTextAlignment = TextAlignment.Center;
                titleLabel.LineBreakMode = LineBreakMode.WordWrap;
                titleLabel.SetBinding(Label.TextProperty, "VideoTitle");
                titleLabel.TextColor = Color.White;
                titleLabel.VerticalTextAlignment = TextAlignment.Center;
                // This replaces the fixed size of 12 set above, so phones get 12 and tablets get
                // 18.
                titleLabel.FontSize = new OnIdiom<double> { Phone = 12.0, Tablet = 18.0 };
                grid.Children.Add(titleLabel);

                return grid;
            });
        }

        private string GetNormalFont()
        {
            // A NormalFont in the page's own resources overrides the application one. If neither
            // dictionary has the key, the application dictionary's indexer throws. A value that is
            // not a string fails the cast.
            if (Resources != null && Resources.TryGetValue("NormalFont", out var font))
            {
                return (string)font;
            }
            return (string)Application.Current.Resources["NormalFont"];
        }
    }
}
