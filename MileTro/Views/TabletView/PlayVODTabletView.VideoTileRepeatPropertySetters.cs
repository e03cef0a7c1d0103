/*
 * Builds in code a video tile for a content-partner list: a two-row grid with a bound thumbnail, a
 * "PREMIUM" badge, a "more" icon that raises a tap handler, and a title bar, returned as an
 * object. Its bindings resolve against the tile's binding context: ImageUrl, IsPpv and VideoTitle,
 * with the whole item passed on taps. GetNormalFont supplies the font for both labels, checking
 * the page's resources before the application's.
 */
using FFImageLoading.Forms;
using FormsControls.Base;
using Xamarin.Forms;

namespace MileTro.Views.TabletView
{
    public partial class PlayVODTabletView : ContentPage, IAnimationPage
    {
        private object LoadContentPartnerVideoTemplate()
        {
            // Row 0 takes all height left after the fixed 40-unit row 1. The two equal columns
            // split row 0, so the badge sits in the left half and the icon in the right.
            var grid = new Grid();
            grid.Padding = new Thickness(1.0);
            grid.RowSpacing = 0.0;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40.0) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Spans both columns of row 1 as a dark strip behind the title. It is added before the
            // title label, so it renders beneath it.
            var boxView = new BoxView();
            Grid.SetRow(boxView, 1);
            Grid.SetRowSpan(boxView, 1);
            Grid.SetColumnSpan(boxView, 2);
            boxView.BackgroundColor = Color.FromRgb(62, 62, 62);
            grid.Children.Add(boxView);

            // Added after the strip but before the badge and icon, so both of those draw over the
            // thumbnail in row 0.
            var cachedImage = new CachedImage();
            Grid.SetRow(cachedImage, 0);
            Grid.SetColumnSpan(cachedImage, 2);
            cachedImage.Aspect = Aspect.Fill;
            cachedImage.DownsampleHeight = 200.0;
            cachedImage.DownsampleToViewSize = true;
            cachedImage.HeightRequest = 200.0;
            cachedImage.HorizontalOptions = LayoutOptions.FillAndExpand;
            cachedImage.SetBinding(CachedImage.SourceProperty, "ImageUrl");
            cachedImage.VerticalOptions = LayoutOptions.FillAndExpand;
            grid.Children.Add(cachedImage);

            var premiumLabel = new Label();
            Grid.SetRow(premiumLabel, 0);
            Grid.SetColumn(premiumLabel, 0);
            premiumLabel.Margin = new Thickness(0.0, 10.0, 0.0, 0.0);
            premiumLabel.BackgroundColor = Color.Yellow;
            premiumLabel.FontAttributes = FontAttributes.Bold;
            premiumLabel.FontFamily = GetNormalFont();
            premiumLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            premiumLabel.HorizontalTextAlignment = TextAlignment.Center;
            // The badge appears only when the bound IsPpv value is true.
            premiumLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");
            premiumLabel.Text = "PREMIUM";
            premiumLabel.TextColor = Color.Red;
            premiumLabel.VerticalOptions = LayoutOptions.Start;
            // OnIdiom converts implicitly: 12 on phones, 13 on tablets.
            premiumLabel.FontSize = (double)new OnIdiom<double> { Phone = 12.0, Tablet = 13.0 };
            grid.Children.Add(premiumLabel);

            var moreImage = new Image();
            Grid.SetRow(moreImage, 0);
            Grid.SetColumn(moreImage, 1);
            moreImage.Margin = new Thickness(0.0, 10.0, 0.0, 0.0);
            moreImage.ClassId = "popup";
            moreImage.HeightRequest = 25.0;
            moreImage.HorizontalOptions = LayoutOptions.EndAndExpand;
            moreImage.Source = ImageSource.FromFile("more.png");
            moreImage.VerticalOptions = LayoutOptions.Start;
            var tapGestureRecognizer = new TapGestureRecognizer();
            // "." binds the tile's whole item, so the tap handler receives the item itself as its
            // parameter.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            tapGestureRecognizer.Tapped += ContentPartnersVideoShare_Tapped;
            moreImage.GestureRecognizers.Add(tapGestureRecognizer);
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
            grid.Children.Add(titleLabel);

            return grid;
        }

        private string GetNormalFont()
        {
            // The null check skips the lookup when the page has no resource dictionary. A key
            // found there overrides the application-wide entry.
            if (Resources != null && Resources.TryGetValue("NormalFont", out var value))
            {
                return (string)value;
            }
            // The indexer throws if the application resources lack "NormalFont", unlike the
            // TryGetValue lookup above.
            return (string)Application.Current.Resources["NormalFont"];
        }
    }
}
