/*
 * Builds, in code, the visual for one video tile and wires it back to the enclosing
 * ViewVideoOnDemand. LoadDataTemplate creates a two-row, two-column Grid: a thumbnail fills the
 * top row, and a fixed 40-unit strip at the bottom holds the title. The thumbnail, premium badge
 * and title bind to ImageUrl, IsPpv and VideoTitle, and both tap recognizers call handlers on
 * root. FindResource resolves font keys first from parentValues and then from the application
 * resources.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace MileTro.Views
{
    public partial class ViewVideoOnDemand : ContentView, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Produces tile content on demand, one new visual tree per LoadDataTemplate call.
        /// </summary>
        private sealed class VideoItemTemplate
        {
            /// <summary>
            /// Candidate owners of resource dictionaries, searched in array order by FindResource;
            /// this array may be null.
            /// </summary>
            internal object[] parentValues;
            /// <summary>
            /// Must be set before LoadDataTemplate runs, because both tap handlers are subscribed
            /// on this instance.
            /// </summary>
            internal ViewVideoOnDemand root;

            internal object LoadDataTemplate()
            {
                // A new grid is built on every call, so no two tiles share controls.
                var itemGrid = new Grid
                {
                    Padding = new Thickness(1),
                    RowSpacing = 0
                };

                var itemTap = new TapGestureRecognizer { ClassId = "1" };
                // Binding to "." makes the tile's whole bound item the command parameter, which
                // the handler receives through the tap event args.
                itemTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                itemTap.Tapped += root.GridContent_Tapped;
                itemGrid.GestureRecognizers.Add(itemTap);

                // Row 0 takes whatever height remains after the fixed 40-unit title row.
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var titleBackground = new BoxView
                {
                    BackgroundColor = Color.FromRgb(62, 62, 62)
                };
                // The background and the title label both occupy row 1 across both columns. The
                // background is added first so the label draws above it.
                Grid.SetRow(titleBackground, 1);
                Grid.SetRowSpan(titleBackground, 1);
                Grid.SetColumnSpan(titleBackground, 2);
                itemGrid.Children.Add(titleBackground);

                // The image is decoded at a height of 200 rather than at full size.
                var thumbnail = new CachedImage
                {
                    Aspect = Aspect.Fill,
                    DownsampleHeight = 200,
                    DownsampleToViewSize = true,
                    HeightRequest = 200,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(thumbnail, 0);
                Grid.SetColumnSpan(thumbnail, 2);
                thumbnail.SetBinding(CachedImage.SourceProperty, "ImageUrl");
                itemGrid.Children.Add(thumbnail);

                var premiumLabel = new Label
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    BackgroundColor = Color.Yellow,
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = FindResource("NormalFont") as string,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "PREMIUM",
                    TextColor = Color.Red,
                    VerticalOptions = LayoutOptions.Start,
                    FontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 }
                };
                // The badge sits in the left half of the image row and shows only when the item's
                // IsPpv is true.
                Grid.SetRow(premiumLabel, 0);
                Grid.SetColumn(premiumLabel, 0);
                // IsVisible is a bool, so the IsPpv value must be a bool for the badge to toggle.
                premiumLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");
                itemGrid.Children.Add(premiumLabel);

                var moreImage = new Image
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    ClassId = "popup",
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Source = ImageSource.FromFile("more.png"),
                    VerticalOptions = LayoutOptions.Start
                };
                // The "more" icon takes the right half of the image row and has its own tap
                // recognizer, separate from the whole-tile tap.
                Grid.SetRow(moreImage, 0);
                Grid.SetColumn(moreImage, 1);
                var moreTap = new TapGestureRecognizer();
                moreTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                moreTap.Tapped += root.ContentPartnersVideoShare_Tapped;
                moreImage.GestureRecognizers.Add(moreTap);
                itemGrid.Children.Add(moreImage);

                var titleLabel = new Label
                {
                    Margin = new Thickness(3, 0),
                    FontFamily = FindResource("NormalFont") as string,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 }
                };
                Grid.SetRow(titleLabel, 1);
                Grid.SetColumnSpan(titleLabel, 2);
                titleLabel.SetBinding(Label.TextProperty, "VideoTitle");
                itemGrid.Children.Add(titleLabel);

                return itemGrid;
            }

            /// <summary>
            /// Returns the first match for key, or null when no dictionary holds it. The "as
            /// string" casts then leave FontFamily at null.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Entries that are not VisualElements, or that have no resources, are
                        // skipped. A key found on an earlier parent shadows one on a later parent
                        // and on the application.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }

                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                return null;
            }
        }
    }
}
