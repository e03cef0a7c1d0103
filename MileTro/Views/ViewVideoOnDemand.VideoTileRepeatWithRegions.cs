/*
 * Builds the view used as the template for one video tile: a two-row, two-column grid with the
 * thumbnail on top and a dark title strip beneath, with a premium badge and a share icon laid over
 * the image row. Every changing value is bound to the item's binding context (ImageUrl, IsPpv,
 * VideoTitle), so one template layout serves each item. Taps on the tile go to GridContent_Tapped
 * and taps on the share icon go to ContentPartnersVideoShare_Tapped, and each handler receives the
 * whole bound item as its parameter.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace MileTro.Views
{
    public partial class ViewVideoOnDemand : ContentView
    {
        /// <summary>
        /// Creates a new, unshared set of views on each call, so every tile gets its own gesture
        /// recognizers and bindings.
        /// </summary>
        private View LoadVideoItemTemplate()
        {
            #region "Set Views"
            TapGestureRecognizer contentTapGesture = new TapGestureRecognizer()
            {
                ClassId = "1",
            };
            // The path "." binds the parameter to the item itself rather than to one of its
            // properties, so the tap handler can read any field of the tapped video.
            contentTapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            contentTapGesture.Tapped += GridContent_Tapped;

            BoxView titleBackground = new BoxView()
            {
                BackgroundColor = Color.FromHex("#3e3e3e"),
            };
            // Filling row 1 across both columns gives the title a solid backdrop; it is added to
            // the grid first so that later children draw on top of it.
            Grid.SetRowSpan(titleBackground, 1);
            Grid.SetColumnSpan(titleBackground, 2);
            Grid.SetRow(titleBackground, 1);

            // Downsampling to the view size, capped at a height of 200, keeps decoded bitmaps
            // small, while Aspect.Fill stretches the image to fill its cell even if that distorts
            // it.
            CachedImage videoImage = new FFImageLoading.Forms.CachedImage
            {
                DownsampleHeight = 200,
                DownsampleToViewSize = true,
                Aspect = Aspect.Fill,
                HeightRequest = 200,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            Grid.SetRow(videoImage, 0);
            Grid.SetColumnSpan(videoImage, 2);
            videoImage.SetBinding(CachedImage.SourceProperty, "ImageUrl");

            #region "Content Logos"
            Label premiumLabel = new Label
            {
                Text = "PREMIUM",
                TextColor = Color.Red,
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.Yellow,
                FontAttributes = FontAttributes.Bold,
                FontFamily = (OnPlatform<string>)Application.Current.Resources["NormalFont"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Start,
                FontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 }
            };
            // The badge sits in the left column over the image and is shown only while IsPpv is
            // true.
            Grid.SetColumn(premiumLabel, 0);
            Grid.SetRow(premiumLabel, 0);
            premiumLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");

            TapGestureRecognizer shareTapGesture = new TapGestureRecognizer();
            shareTapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            shareTapGesture.Tapped += ContentPartnersVideoShare_Tapped;

            Image shareImage = new Image
            {
                Margin = new Thickness(0, 10, 0, 0),
                ClassId = "popup",
                GestureRecognizers = { shareTapGesture },
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "more.png",
                VerticalOptions = LayoutOptions.Start,
            };
            Grid.SetRow(shareImage, 0);
            // The right column, together with EndAndExpand, pins the icon to the tile's top-right
            // corner.
            Grid.SetColumn(shareImage, 1);
            #endregion

            Label titleLabel = new Label
            {
                Margin = new Thickness(3, 0),
                FontFamily = (OnPlatform<string>)Application.Current.Resources["NormalFont"],
                FontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
            };
            Grid.SetRow(titleLabel, 1);
            Grid.SetColumnSpan(titleLabel, 2);
            titleLabel.SetBinding(Label.TextProperty, "VideoTitle");

            // Row 0 takes all height left over after the fixed 40-unit title row, and the two
            // equal star columns split the width in half for the badge and the share icon.
            Grid ContentPartnersVideo = new Grid()
            {
                Padding = 1,
                RowSpacing = 0,
                GestureRecognizers = { contentTapGesture },
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(1,GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(40,GridUnitType.Absolute)},
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1,GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1,GridUnitType.Star)},
                },
                Children = {
                        titleBackground,
                        videoImage,
                        premiumLabel,
                        shareImage,
                        titleLabel,
                    },
            };
            #endregion

            return ContentPartnersVideo;
        }
    }
}
