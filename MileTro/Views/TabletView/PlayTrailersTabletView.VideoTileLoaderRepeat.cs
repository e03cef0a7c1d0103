/*
 * Builds the tile shown for each video item, in code rather than markup. LoadDataTemplate lays out
 * a two-row, two-column grid: a thumbnail across the top row, a "PREMIUM" badge at top-left, a
 * "more" icon at top-right and a title over a dark band in the bottom row. The tile's content
 * comes from bindings to the item's ImageUrl, IsPpv and VideoTitle properties. Taps on the icon go
 * to the page's ContentPartnersVideoShare_Tapped handler, which receives the tapped item. Font
 * names are looked up through FindFontResource.
 */
using FormsControls.Base;
using Xamarin.Forms;

namespace MileTro.Views.TabletView
{
    public partial class PlayTrailersTabletView : ContentPage,IAnimationPage
    {
        private sealed partial class VideoItemTemplateLoader
        {
            /// <summary>
            /// Returns a new grid on each call, so tiles never share child views. Each child is
            /// placed through attached Grid properties before it is added.
            /// </summary>
            internal object LoadDataTemplate()
            {
                Grid grid = new Grid();
                grid.Padding = new Thickness(0.0);
                grid.RowSpacing = 0.0;
                // The star row takes whatever height the fixed 40-unit title row leaves. The two
                // star columns split the width equally between the badge and the icon.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40.0) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                BoxView boxView = new BoxView();
                boxView.SetValue(Grid.RowProperty, 1);
                boxView.SetValue(Grid.RowSpanProperty, 1);
                boxView.SetValue(Grid.ColumnSpanProperty, 2);
                // The red, green and blue components are equal and alpha is 1.0, so the band is an
                // opaque gray behind the title text.
                boxView.BackgroundColor = new Color(0.24313725531101227, 0.24313725531101227, 0.24313725531101227, 1.0);
                grid.Children.Add(boxView);

                // Added before the badge and icon so that those later children are drawn on top of
                // the thumbnail.
                FFImageLoading.Forms.CachedImage cachedImage = new FFImageLoading.Forms.CachedImage();
                cachedImage.SetValue(Grid.RowProperty, 0);
                cachedImage.SetValue(Grid.ColumnSpanProperty, 2);
                cachedImage.Aspect = Aspect.Fill;
                cachedImage.DownsampleHeight = 200.0;
                cachedImage.DownsampleToViewSize = true;
                cachedImage.HeightRequest = 200.0;
                cachedImage.HorizontalOptions = LayoutOptions.FillAndExpand;
                cachedImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "ImageUrl");
                cachedImage.VerticalOptions = LayoutOptions.FillAndExpand;
                grid.Children.Add(cachedImage);

                Label label = new Label();
                label.SetValue(Grid.RowProperty, 0);
                label.SetValue(Grid.ColumnProperty, 0);
                label.Margin = new Thickness(0.0, 10.0, 0.0, 0.0);
                label.BackgroundColor = Color.Yellow;
                label.FontAttributes = FontAttributes.Bold;
                // A key that no lookup level holds throws here, so the "NormalFont" resource must
                // exist at some level.
                label.FontFamily = FindFontResource("NormalFont");
                label.HorizontalOptions = LayoutOptions.FillAndExpand;
                label.HorizontalTextAlignment = TextAlignment.Center;
                // The badge is visible only while the bound item's IsPpv is true.
                label.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");
                label.Text = "PREMIUM";
                label.TextColor = Color.Red;
                label.VerticalOptions = LayoutOptions.Start;
                // The phone idiom gets 12 and the tablet idiom gets 13, through OnIdiom's implicit
                // conversion to double.
                label.FontSize = new OnIdiom<double>
                {
                    Phone = 12.0,
                    Tablet = 13.0
                };
                grid.Children.Add(label);

                Image image = new Image();
                image.SetValue(Grid.RowProperty, 0);
                image.SetValue(Grid.ColumnProperty, 1);
                image.Margin = new Thickness(0.0, 10.0, 0.0, 0.0);
                image.ClassId = "popup";
                image.HeightRequest = 25.0;
                image.HorizontalOptions = LayoutOptions.EndAndExpand;
                image.Source = ImageSource.FromFile("more.png");
                image.VerticalOptions = LayoutOptions.Start;
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                // The "." path binds the parameter to the item itself, so the handler can tell
                // which tile was tapped.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                tapGestureRecognizer.Tapped += this.root.ContentPartnersVideoShare_Tapped;
                image.GestureRecognizers.Add(tapGestureRecognizer);
                grid.Children.Add(image);

                Label label2 = new Label();
                label2.SetValue(Grid.RowProperty, 1);
                label2.SetValue(Grid.ColumnSpanProperty, 2);
                label2.Margin = new Thickness(3.0, 0.0);
                label2.FontAttributes = FontAttributes.Bold;
                label2.FontFamily = FindFontResource("NormalFont");
                label2.FontSize = 13.0;
                label2.HorizontalOptions = LayoutOptions.FillAndExpand;
                label2.HorizontalTextAlignment = TextAlignment.Center;
                label2.LineBreakMode = LineBreakMode.WordWrap;
                label2.SetBinding(Label.TextProperty, "VideoTitle");
                label2.TextColor = Color.White;
                label2.VerticalTextAlignment = TextAlignment.Center;
                grid.Children.Add(label2);

                return grid;
            }

            /// <summary>
            /// Searches parentValues in order, and the first dictionary that holds the key wins.
            /// Only after that search fails does it read the application resources.
            /// </summary>
            private string FindFontResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        // A VisualElement contributes its Resources, and a ResourceDictionary is
                        // used directly. Entries of any other type give null and are skipped.
                        ResourceDictionary resources = parent is VisualElement element ? element.Resources : parent as ResourceDictionary;
                        if (resources != null && resources.TryGetValue(key, out object value))
                        {
                            // The cast throws InvalidCastException if the resource under the key
                            // is not a string.
                            return (string)value;
                        }
                    }
                }
                return (string)Application.Current.Resources[key];
            }
        }
    }
}
