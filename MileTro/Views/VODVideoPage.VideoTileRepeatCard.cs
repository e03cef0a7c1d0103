/*
 * Builds in code the DataTemplate that turns each video item into a card: a thumbnail with a
 * "PREMIUM" badge and a "more" icon laid over its top row, and a title strip beneath. Each visual
 * binds to a property of the item it is given (ImageUrl, IsPpv, VideoTitle). Tapping the icon
 * passes the whole item to the page's ContentPartnersVideoShare_Tapped handler. The font comes
 * from the page's resources when they define NormalFont, otherwise from the application's.
 */
using FFImageLoading.Forms;
using FormsControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VODVideoPage : ContentPage, IAnimationPage
    {
        // Card shown for each video in the list.
        private DataTemplate CreateVideoItemTemplate()
        {
            // The factory runs once for each card the list creates, so every card gets its own
            // controls and its own gesture recognizer.
            return new DataTemplate(() =>
            {
                // A page-level NormalFont wins. Otherwise the application dictionary is read
                // through its indexer, which throws if the key is missing there as well.
                string normalFont = Resources.TryGetValue("NormalFont", out var pageFont)
                    ? (string)pageFont
                    : (string)Application.Current.Resources["NormalFont"];

                var thumbnail = new CachedImage
                {
                    Aspect = Aspect.Fill,
                    HeightRequest = 200,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The thumbnail spans both columns of row 0, so the badge and the icon, placed in
                // single columns of that row, sit on top of it.
                thumbnail.SetBinding(CachedImage.SourceProperty, "ImageUrl");
                Grid.SetRow(thumbnail, 0);
                Grid.SetColumnSpan(thumbnail, 2);

                var premiumLabel = new Label
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    BackgroundColor = Color.Yellow,
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = normalFont,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "PREMIUM",
                    TextColor = Color.Red,
                    VerticalOptions = LayoutOptions.Start,
                    FontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 }
                };
                // IsVisibleProperty is the VisualElement property inherited by the page, which
                // Label shares. The badge shows only while the item's IsPpv is true.
                premiumLabel.SetBinding(IsVisibleProperty, "IsPpv");
                Grid.SetRow(premiumLabel, 0);
                Grid.SetColumn(premiumLabel, 0);

                var shareTap = new TapGestureRecognizer();
                // "." binds to the binding context itself, so the Tapped handler receives the
                // whole video item as the tap's parameter.
                shareTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                shareTap.Tapped += ContentPartnersVideoShare_Tapped;

                var moreImage = new Image
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    ClassId = "popup",
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Source = "more.png",
                    VerticalOptions = LayoutOptions.Start
                };
                moreImage.GestureRecognizers.Add(shareTap);
                Grid.SetRow(moreImage, 0);
                Grid.SetColumn(moreImage, 1);

                var titleLabel = new Label
                {
                    Margin = new Thickness(3, 0),
                    FontFamily = normalFont,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 }
                };
                titleLabel.SetBinding(Label.TextProperty, "VideoTitle");
                Grid.SetRow(titleLabel, 1);
                Grid.SetColumnSpan(titleLabel, 2);

                var titleBackground = new BoxView
                {
                    BackgroundColor = Color.FromHex("#3E3E3E")
                };
                Grid.SetRow(titleBackground, 1);
                // A row span of 1 is the default, so the background covers only row 1 across both
                // columns.
                Grid.SetRowSpan(titleBackground, 1);
                Grid.SetColumnSpan(titleBackground, 2);

                // Row 0 takes all height left after the fixed 40-unit title row. The two equal
                // columns put the badge in the left half and the icon in the right half.
                var grid = new Grid
                {
                    Padding = new Thickness(1),
                    RowSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength(40) }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    }
                };
                // Children added later draw on top. The background goes first so the title stays
                // visible over it, and the thumbnail goes before the badge and icon it lies under.
                grid.Children.Add(titleBackground);
                grid.Children.Add(thumbnail);
                grid.Children.Add(premiumLabel);
                grid.Children.Add(moreImage);
                grid.Children.Add(titleLabel);

                return new Frame
                {
                    Margin = new Thickness(0),
                    BackgroundColor = Color.FromHex("#212121"),
                    CornerRadius = 0,
                    BorderColor = Color.FromHex("#FF4040"),
                    Padding = new Thickness(0),
                    Content = grid
                };
            });
        }
    }
}
