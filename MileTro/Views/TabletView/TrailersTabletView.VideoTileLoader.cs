/*
 * Builds one video tile in code: a two-row, two-column grid whose top row holds the bound poster,
 * a "PREMIUM" banner in the left column and a "more" icon in the right, with a dark band holding
 * the bound title below. Fonts come from FindStaticResource, which searches parentValues'
 * resources first and then the application's. The icon's tap is routed to root's handler, so root
 * must be assigned before LoadDataTemplate runs. The TrailersTabletView constructor sets only
 * root, so fonts resolve from application resources.
 */
using System.Collections.Generic;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace MileTro.Views.TabletView
{
    public partial class TrailersTabletView : ContentView
    {
        private sealed partial class VideoItemTemplateLoader
        {
            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    Padding = new Thickness(0.0),
                    RowSpacing = 0.0
                };
                // The star row takes whatever height is left after the fixed 40-unit title row
                // below it.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var boxView = new BoxView
                {
                    BackgroundColor = new Color(0.24313725531101227, 0.24313725531101227, 0.24313725531101227, 1.0)
                };
                // The grey band sits in the 40-unit title row across both columns. It is added
                // before label2, so the title is drawn on top of it.
                Grid.SetRow(boxView, 1);
                Grid.SetRowSpan(boxView, 1);
                Grid.SetColumnSpan(boxView, 2);
                grid.Children.Add(boxView);

                // With DownsampleToViewSize, FFImageLoading decodes the poster at about 200 units
                // high rather than at full size.
                var cachedImage = new CachedImage
                {
                    Aspect = Aspect.Fill,
                    DownsampleHeight = 200.0,
                    DownsampleToViewSize = true,
                    HeightRequest = 200.0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The source path is resolved against the list item that the row is bound to.
                cachedImage.SetBinding(CachedImage.SourceProperty, "ImageUrl");
                Grid.SetRow(cachedImage, 0);
                Grid.SetColumnSpan(cachedImage, 2);
                grid.Children.Add(cachedImage);

                var label = new Label
                {
                    Margin = new Thickness(0.0, 10.0, 0.0, 0.0),
                    BackgroundColor = Color.Yellow,
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = (string)FindStaticResource("NormalFont"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "PREMIUM",
                    TextColor = Color.Red,
                    VerticalOptions = LayoutOptions.Start,
                    FontSize = new OnIdiom<double> { Phone = 12.0, Tablet = 13.0 }
                };
                // The banner shows only for items whose IsPpv is true.
                label.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");
                Grid.SetRow(label, 0);
                Grid.SetColumn(label, 0);
                grid.Children.Add(label);

                var image = new Image
                {
                    Margin = new Thickness(0.0, 10.0, 0.0, 0.0),
                    ClassId = "popup",
                    HeightRequest = 25.0,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Source = "more.png",
                    VerticalOptions = LayoutOptions.Start
                };
                var tapGestureRecognizer = new TapGestureRecognizer();
                // The "." path passes the whole bound item as CommandParameter, so the handler
                // knows which video was tapped.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                // Reading root.ContentPartnersVideoShare_Tapped throws if root is still null.
                tapGestureRecognizer.Tapped += root.ContentPartnersVideoShare_Tapped;
                image.GestureRecognizers.Add(tapGestureRecognizer);
                Grid.SetRow(image, 0);
                Grid.SetColumn(image, 1);
                grid.Children.Add(image);

                var label2 = new Label
                {
                    Margin = new Thickness(3.0, 0.0),
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = (string)FindStaticResource("NormalFont"),
                    FontSize = 13.0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.Center
                };
                label2.SetBinding(Label.TextProperty, "VideoTitle");
                Grid.SetRow(label2, 1);
                Grid.SetColumnSpan(label2, 2);
                grid.Children.Add(label2);

                return grid;
            }

            /// <summary>
            /// Returns the first match from parentValues in array order, then falls back to
            /// Application.Current.Resources. Elements that are not VisualElement, or that have no
            /// Resources, are skipped.
            /// </summary>
            private object FindStaticResource(string key)
            {
                // A null parentValues skips straight to the application lookup.
                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                        {
                            return value;
                        }
                    }
                }
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                {
                    return appValue;
                }
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }

        private sealed partial class VideoItemTemplateLoader
        {
            /// <summary>
            /// Optional resource scopes for FindStaticResource, searched before the application.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// The view that receives the more-icon taps.
            /// </summary>
            internal TrailersTabletView root;
        }
    }
}
