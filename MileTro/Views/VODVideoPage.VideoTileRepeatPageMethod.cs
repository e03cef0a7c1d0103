/*
 * Builds the visual tree for one video tile: a dark Frame wrapping a Grid that holds a thumbnail,
 * a premium badge, a "more" icon and a title. These are bound to ImageUrl, IsPpv and VideoTitle on
 * whatever binding context the tile receives. Each call returns a new, independent tree, and its
 * bindings resolve only once a context is set on it. FindStaticResource supplies the label font
 * family, looking in the page's resources before the application's.
 */
using FFImageLoading.Forms;
using FormsControls.Base;
using Xamarin.Forms;

namespace MileTro.Views
{
    public partial class VODVideoPage : ContentPage, IAnimationPage
    {
        private object LoadDataTemplate()
        {
            Frame cardView = new Frame
            {
                CornerRadius = 0f,
                BackgroundColor = Color.FromHex("#212121"),
                Padding = new OnPlatform<Thickness>
                {
                    iOS = new Thickness(0, 0, 0, 0),
                    Android = new Thickness(0, 0, 0, 0)
                },
                Margin = new Thickness(0, 0, 0, 0),
                OutlineColor = Color.FromHex("#212121"),
            };

            // Row 0 takes all the height left over for the thumbnail and its overlays, while row 1
            // is a fixed 40-unit title strip. The two equal columns put the badge on the left and
            // the more icon on the right within row 0.
            Grid chldrnGridPrntGrid = new Grid
            {
                Padding = new Thickness(1),
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Star)
                    },
                    new RowDefinition
                    {
                        Height = new GridLength(40, GridUnitType.Absolute)
                    }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    }
                }
            };

            BoxView titleBackground = new BoxView
            {
                BackgroundColor = Color.FromHex("#3E3E3E")
            };
            // The strip background is added before the title label so the label, which also sits
            // in row 1, is drawn on top of it.
            Grid.SetRow(titleBackground, 1);
            Grid.SetRowSpan(titleBackground, 1);
            Grid.SetColumnSpan(titleBackground, 2);
            chldrnGridPrntGrid.Children.Add(titleBackground);

            CachedImage videoImage = new CachedImage
            {
                Aspect = Aspect.Fill,
                HeightRequest = 200,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            videoImage.SetBinding(CachedImage.SourceProperty, "ImageUrl");
            Grid.SetRow(videoImage, 0);
            Grid.SetColumnSpan(videoImage, 2);
            // The thumbnail is added before the badge and icon, so those two, which share row 0,
            // render above the image.
            chldrnGridPrntGrid.Children.Add(videoImage);

            Label premiumLabel = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.Yellow,
                FontAttributes = FontAttributes.Bold,
                FontFamily = (string)FindStaticResource("NormalFont"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "PREMIUM",
                TextColor = Color.Red,
                VerticalOptions = LayoutOptions.Start,
                FontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 },
            };
            // The badge is shown only for items whose IsPpv is true; otherwise the image is left
            // uncovered at the top left.
            premiumLabel.SetBinding(Label.IsVisibleProperty, "IsPpv");
            Grid.SetRow(premiumLabel, 0);
            Grid.SetColumn(premiumLabel, 0);
            chldrnGridPrntGrid.Children.Add(premiumLabel);

            TapGestureRecognizer moreButtonClicked = new TapGestureRecognizer();
            // The "." path binds the tile's whole item as the CommandParameter, which makes it
            // available to the tap handler.
            moreButtonClicked.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            moreButtonClicked.Tapped += ContentPartnersVideoShare_Tapped;

            Image moreImage = new Image
            {
                Margin = new Thickness(0, 10, 0, 0),
                ClassId = "popup",
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Source = ImageSource.FromFile("more.png"),
            };
            // Only the icon carries the recognizer, so tapping the thumbnail or the title does not
            // raise ContentPartnersVideoShare_Tapped.
            moreImage.GestureRecognizers.Add(moreButtonClicked);
            Grid.SetRow(moreImage, 0);
            Grid.SetColumn(moreImage, 1);
            chldrnGridPrntGrid.Children.Add(moreImage);

            Label titleLabel = new Label
            {
                FontFamily = (string)FindStaticResource("NormalFont"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(3, 0),
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 },
            };
            // Word wrap lets long titles use more than one line within the 40-unit strip, centred
            // both ways.
            titleLabel.SetBinding(Label.TextProperty, "VideoTitle");
            Grid.SetRow(titleLabel, 1);
            Grid.SetColumnSpan(titleLabel, 2);
            chldrnGridPrntGrid.Children.Add(titleLabel);

            cardView.Content = chldrnGridPrntGrid;
            return cardView;
        }

        private object FindStaticResource(string key)
        {
            // Page-level resources take precedence, so a page key hides an application key with
            // the same name.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // Returns null when neither dictionary has the key, and the string cast then leaves
            // FontFamily null.
            return null;
        }
    }
}
