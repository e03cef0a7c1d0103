/*
 * Builds one video tile in code: a frame with a dark background and a red outline around a grid.
 * The grid's top row holds the bound poster, a premium badge and a menu icon, and its fixed
 * 40-unit bottom row shows the bound title on a grey strip. The class also carries compiled-XAML
 * attributes tied to the page's XAML file. The tile takes ImageUrl, IsPpv and VideoTitle through
 * bindings, and the icon's tap goes to the page's share handler. If the NormalFont resource cannot
 * be found, building the tile throws.
 */
using System.Collections.Generic;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views/VODVideoPage.xaml")]
    public partial class VODVideoPage : ContentPage, System.ComponentModel.INotifyPropertyChanged, FormsControls.Base.IAnimationPage {

        private sealed partial class VideoItemTemplateLoader
        {
            internal object LoadDataTemplate()
            {
                // The #FF4040 outline against the #212121 background gives each tile a visible red
                // border. With Padding 0, only the grid's 1-unit padding keeps the content off
                // that border.
                var frame = new Frame
                {
                    Margin = new Thickness(0),
                    BackgroundColor = Color.FromHex("#212121"),
                    CornerRadius = 0f,
                    OutlineColor = Color.FromHex("#FF4040"),
                    Padding = new Thickness(0)
                };

                var grid = new Grid
                {
                    Padding = new Thickness(1),
                    RowSpacing = 0
                };
                // The poster row takes whatever the fixed 40-unit title row leaves, and the two
                // star columns split the width evenly for the badge and the icon.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var titleBackground = new BoxView
                {
                    BackgroundColor = Color.FromHex("#3E3E3E")
                };
                Grid.SetRow(titleBackground, 1);
                Grid.SetRowSpan(titleBackground, 1);
                Grid.SetColumnSpan(titleBackground, 2);
                // Children added later are drawn on top, so the strip goes in before the title
                // label and the poster goes in before the badge and icon.
                grid.Children.Add(titleBackground);

                var thumbnail = new CachedImage
                {
                    Aspect = Aspect.Fill,
                    HeightRequest = 200d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(thumbnail, 0);
                Grid.SetColumnSpan(thumbnail, 2);
                thumbnail.SetBinding(CachedImage.SourceProperty, new Binding("ImageUrl"));
                grid.Children.Add(thumbnail);

                // The font size is picked by device idiom when the label is created: 12 on a
                // phone, 20 on a tablet. The binding below keeps the badge hidden unless IsPpv is
                // true.
                var premiumLabel = new Label
                {
                    Margin = new Thickness(0d, 10d, 0d, 0d),
                    BackgroundColor = Color.Yellow,
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = (string)FindResource("NormalFont"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "PREMIUM",
                    TextColor = Color.Red,
                    VerticalOptions = LayoutOptions.Start,
                    FontSize = new OnIdiom<double> { Phone = 12d, Tablet = 20d }
                };
                Grid.SetRow(premiumLabel, 0);
                Grid.SetColumn(premiumLabel, 0);
                premiumLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPpv"));
                grid.Children.Add(premiumLabel);

                var moreImage = new Image
                {
                    Margin = new Thickness(0d, 10d, 0d, 0d),
                    ClassId = "popup",
                    HeightRequest = 25d,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Source = ImageSource.FromFile("more.png"),
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(moreImage, 0);
                Grid.SetColumn(moreImage, 1);
                var shareTap = new TapGestureRecognizer();
                // "." passes the whole item to the share handler. root must be non-null here,
                // because the handler is read from it.
                shareTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                shareTap.Tapped += root.ContentPartnersVideoShare_Tapped;
                moreImage.GestureRecognizers.Add(shareTap);
                grid.Children.Add(moreImage);

                var titleLabel = new Label
                {
                    Margin = new Thickness(3d, 0d),
                    FontFamily = (string)FindResource("NormalFont"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = new OnIdiom<double> { Phone = 12d, Tablet = 20d }
                };
                Grid.SetRow(titleLabel, 1);
                Grid.SetColumnSpan(titleLabel, 2);
                titleLabel.SetBinding(Label.TextProperty, new Binding("VideoTitle"));
                grid.Children.Add(titleLabel);

                frame.Content = grid;
                return frame;
            }

            /// <summary>
            /// Walks parentValues in order and returns the first match, testing each entry as a
            /// VisualElement or as an Application, then falls back to Application.Current.
            /// parentValues must not be null, since foreach over null throws
            /// NullReferenceException. A missing key throws KeyNotFoundException naming the key, so
            /// LoadDataTemplate fails whenever NormalFont cannot be resolved. A non-string value
            /// makes the caller's cast throw InvalidCastException.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                    if (parent is Application application && application.Resources != null && application.Resources.TryGetValue(key, out var appValue))
                        return appValue;
                }
                var appResources = Application.Current?.Resources;
                if (appResources != null && appResources.TryGetValue(key, out var currentValue))
                    return currentValue;
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
