/*
 * Builds one video tile in code: a dark frame around a two-row, two-column grid. The top row holds
 * the bound poster, with a premium badge on the left and a menu icon on the right, and the fixed
 * 40-unit bottom row shows the bound title over a grey strip. The tile's content comes from the
 * item's ImageUrl, IsPpv and VideoTitle values, and the icon's tap goes to the page's share
 * handler. Fonts come from a NormalFont resource, looked up on the page and then on the
 * application.
 */
using System.ComponentModel;
using Xamarin.Forms;
using MileTro;
using FormsControls.Base;
using Plugin.Connectivity;
using MarcTron.Plugin.Controls;

using MarcTron.Plugin;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;

namespace MileTro.Views
{
	public partial class VODVideoPage : ContentPage, IAnimationPage, INotifyPropertyChanged
	{
        private sealed partial class VideoItemTemplateLoader
        {
            /// <summary>
            /// Each call returns a new Frame, so every list item gets its own controls. The outline
            /// matches the background, so no border shows. The tap handler is read from root, so
            /// root must be set before the first tile is built.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var frame = new Frame
                {
                    Margin = new Thickness(0),
                    BackgroundColor = Color.FromHex("#212121"),
                    CornerRadius = 0f,
                    OutlineColor = Color.FromHex("#212121"),
                    Padding = new Thickness(0)
                };

                var grid = new Grid
                {
                    Padding = new Thickness(1),
                    RowSpacing = 0
                };
                // Row 0 takes whatever height the fixed 40-unit title row leaves. The two equal
                // star columns let the badge and icon sit side by side while the poster and title
                // span both.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var titleBackground = new BoxView
                {
                    BackgroundColor = Color.FromHex("#3E3E3E")
                };
                Grid.SetRow(titleBackground, 1);
                Grid.SetRowSpan(titleBackground, 1);
                Grid.SetColumnSpan(titleBackground, 2);
                // Children added later are drawn on top, so this strip goes in first and the title
                // label added last appears over it.
                grid.Children.Add(titleBackground);

                var poster = new CachedImage
                {
                    Aspect = Aspect.Fill,
                    HeightRequest = 200,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                poster.SetBinding(CachedImage.SourceProperty, new Binding("ImageUrl"));
                Grid.SetRow(poster, 0);
                Grid.SetColumnSpan(poster, 2);
                // The poster is added before the badge and icon so that both overlay it instead of
                // being hidden.
                grid.Children.Add(poster);

                // The OnIdiom font size is turned into a number once, when assigned here: 12 on a
                // phone, 20 on a tablet.
                var premiumLabel = new Label
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    BackgroundColor = Color.Yellow,
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = FindNormalFont(),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "PREMIUM",
                    TextColor = Color.Red,
                    VerticalOptions = LayoutOptions.Start,
                    FontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 }
                };
                premiumLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPpv"));
                Grid.SetRow(premiumLabel, 0);
                Grid.SetColumn(premiumLabel, 0);
                grid.Children.Add(premiumLabel);

                var moreImage = new Image
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    ClassId = "popup",
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Source = ImageSource.FromFile("more.png"),
                    VerticalOptions = LayoutOptions.Start
                };
                var shareTap = new TapGestureRecognizer();
                // Binding to "." passes the whole bound item as the parameter, so the share
                // handler can tell which video was tapped.
                shareTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                shareTap.Tapped += root.ContentPartnersVideoShare_Tapped;
                moreImage.GestureRecognizers.Add(shareTap);
                Grid.SetRow(moreImage, 0);
                Grid.SetColumn(moreImage, 1);
                grid.Children.Add(moreImage);

                var titleLabel = new Label
                {
                    Margin = new Thickness(3, 0),
                    FontFamily = FindNormalFont(),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 }
                };
                titleLabel.SetBinding(Label.TextProperty, new Binding("VideoTitle"));
                Grid.SetRow(titleLabel, 1);
                Grid.SetColumnSpan(titleLabel, 2);
                grid.Children.Add(titleLabel);

                frame.Content = grid;
                return frame;
            }

            /// <summary>
            /// The page's resources are checked before the application's, so a page value overrides
            /// an app-wide one. With neither, the method returns null and the labels keep the
            /// default font. A non-string value under that key makes the cast throw
            /// InvalidCastException.
            /// </summary>
            private string FindNormalFont()
            {
                object value;
                if (root != null && root.Resources != null && root.Resources.TryGetValue("NormalFont", out value))
                    return (string)value;
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue("NormalFont", out value))
                    return (string)value;
                return null;
            }
        }
   }
}
