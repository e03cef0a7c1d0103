/*
 * Builds, in code, the tile shown for one video item: a two-column grid with the thumbnail on top
 * and a dark title bar below, plus a premium badge and a share icon laid over the thumbnail. Each
 * element binds to the item's ImageUrl, IsPpv or VideoTitle. A tap on the tile goes to
 * GridContent_Tapped and a tap on the icon goes to ContentPartnersVideoShare_Tapped, and both
 * receive the item itself as the command parameter. The object return type matches the
 * Func<object> shape that a DataTemplate accepts.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewVideoOnDemand : ContentView, INotifyPropertyChanged
    {
        /// <summary>
        /// Each call creates a new set of views and recognizers, so no control is shared between
        /// tiles. All bindings resolve against whatever BindingContext the returned grid receives.
        /// </summary>
        private object LoadDataTemplate()
        {
            // Only this recognizer has ClassId "1". The share icon's ClassId "popup" is set on its
            // Image, not on its recognizer.
            var gridTapGesture = new TapGestureRecognizer
            {
                ClassId = "1",
            };
            // The "." path binds the whole item rather than one of its properties, so the handler
            // gets the video object.
            gridTapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            gridTapGesture.Tapped += GridContent_Tapped;

            // Placed in row 1 across both columns, this fills the fixed 40-unit title bar behind
            // the title text.
            var backgroundBox = new BoxView
            {
                BackgroundColor = Color.FromRgba(62, 62, 62, 255),
            };
            Grid.SetRow(backgroundBox, 1);
            Grid.SetRowSpan(backgroundBox, 1);
            Grid.SetColumnSpan(backgroundBox, 2);

            // Downsampling to the view size, with height 200, decodes the picture near its display
            // size rather than at full resolution.
            var videoImage = new CachedImage
            {
                Aspect = Aspect.Fill,
                DownsampleHeight = 200,
                DownsampleToViewSize = true,
                HeightRequest = 200,
                FadeAnimationForCachedImages = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            Grid.SetRow(videoImage, 0);
            Grid.SetColumnSpan(videoImage, 2);
            videoImage.SetBinding(CachedImage.SourceProperty, new Binding("ImageUrl"));

            var premiumLabel = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.Yellow,
                FontAttributes = FontAttributes.Bold,
                FontFamily = (OnPlatform<string>)Application.Current.Resources["NormalFont"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "PREMIUM",
                TextColor = Color.Red,
                VerticalOptions = LayoutOptions.Start,
                FontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 }
            };
            Grid.SetRow(premiumLabel, 0);
            Grid.SetColumn(premiumLabel, 0);
            // IsPpv drives visibility, so the badge shows only for items where it is true.
            premiumLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPpv"));

            var shareTapGesture = new TapGestureRecognizer();
            shareTapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            shareTapGesture.Tapped += ContentPartnersVideoShare_Tapped;

            var shareImage = new Image
            {
                Margin = new Thickness(0, 10, 0, 0),
                ClassId = "popup",
                GestureRecognizers =
                {
                    shareTapGesture
                },
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "more.png",
                VerticalOptions = LayoutOptions.Start,
            };
            Grid.SetRow(shareImage, 0);
            Grid.SetColumn(shareImage, 1);

            // The font size is 12 on phones and 20 on tablets. Wrapped text must fit the 40-unit
            // second row.
            var titleLabel = new Label
            {
                Margin = new Thickness(3, 0),
                FontFamily = (OnPlatform<string>)Application.Current.Resources["NormalFont"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 }
            };
            Grid.SetRow(titleLabel, 1);
            Grid.SetColumnSpan(titleLabel, 2);
            titleLabel.SetBinding(Label.TextProperty, new Binding("VideoTitle"));

            // Row 0 takes all height left after the fixed 40-unit row 1, and the two star columns
            // split the width evenly, putting the badge on the left and the icon on the right.
            // Children later in the list draw on top, so the background box sits beneath
            // everything else.
            return new Grid()
            {
                RowSpacing = 0,
                Padding = new Thickness(1),
                GestureRecognizers =
                {
                    gridTapGesture
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(40) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Children =
                {
                    backgroundBox,
                    videoImage,
                    premiumLabel,
                    shareImage,
                    titleLabel
                }
            };
        }
    }
}
