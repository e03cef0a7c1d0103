/*
 * Builds, in code, the visual tree for one video tile. A frame wraps a grid of two rows and two
 * columns. The thumbnail fills the top row, with a premium badge and a share icon laid over it,
 * and the title sits on a dark 40-unit strip below. Each tile's binding context supplies ImageUrl,
 * IsPpv and VideoTitle. Tapping the share icon hands that item to the page's
 * ContentPartnersVideoShare_Tapped through root. Fonts come from FindStaticResource, which checks
 * element resources in parentValues first and then the application's resources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace MileTro.Views
{
    public partial class VODVideoPage : ContentPage, INotifyPropertyChanged, FormsControls.Base.IAnimationPage
    {
        private sealed partial class VideoItemTemplateLoader
        {
            /// <summary>
            /// Each call builds a new, separate element tree and returns its root Frame, so no two
            /// tiles share controls, bindings or gesture recognizers.
            /// </summary>
            internal object LoadDataTemplate()
            {
                Frame frame;
                Grid grid;
                BoxView boxView;
                CachedImage cachedImage;
                Label label;
                Image image;
                Label label2;
                RowDefinition rowDefinition;
                RowDefinition rowDefinition2;
                ColumnDefinition columnDefinition;
                ColumnDefinition columnDefinition2;
                TapGestureRecognizer tapGestureRecognizer;

                #region ====> Frame
                frame = new Frame()
                {
                    Margin = new Thickness(0),
                    BackgroundColor = Xamarin.Forms.Color.FromRgba(33, 33, 33, 255),
                    CornerRadius = 0,
                    OutlineColor = Xamarin.Forms.Color.FromRgba(255, 64, 64, 255),
                    Padding = (Thickness)new OnPlatform<Thickness>
                    {
                        // Both platform entries give zero padding, so the grid touches the frame
                        // edge on Android and iOS; other platforms fall back to OnPlatform's
                        // default Thickness.
                        Platforms =
                        {
                            new On
                            {
                                Platform = new List<string>
                                {
                                    "Android"
                                },
                                Value = new ThicknessTypeConverter().ConvertFromInvariantString("0")
                            },
                            new On
                            {
                                Platform = new List<string>
                                {
                                    "iOS"
                                },
                                Value = new ThicknessTypeConverter().ConvertFromInvariantString("0")
                            }
                        }
                    }
                };
                #endregion

                #region ====> Grid
                grid = new Grid()
                {
                    Padding = new Thickness(1),
                    RowSpacing = 0
                };
                rowDefinition = new RowDefinition();
                // The star row takes whatever height the fixed 40-unit row leaves. For example, an
                // inner height of 240 gives row 0 200 units and row 1 40.
                rowDefinition.Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*");
                grid.RowDefinitions.Add(rowDefinition);
                rowDefinition2 = new RowDefinition();
                rowDefinition2.Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("40");
                grid.RowDefinitions.Add(rowDefinition2);
                columnDefinition = new ColumnDefinition();
                // Two equal star columns split the width in half. Only the badge and the share
                // icon sit in a single column; the other children span both.
                columnDefinition.Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*");
                grid.ColumnDefinitions.Add(columnDefinition);
                columnDefinition2 = new ColumnDefinition();
                columnDefinition2.Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*");
                grid.ColumnDefinitions.Add(columnDefinition2);

                // Grid children added later draw above earlier ones. The strip is added before the
                // title so the text shows on top of it.
                boxView = new BoxView()
                {
                    BackgroundColor = Xamarin.Forms.Color.FromRgba(62, 62, 62, 255)
                };
                Grid.SetRow(boxView, 1);
                Grid.SetRowSpan(boxView, 1);
                Grid.SetColumnSpan(boxView, 2);
                grid.Children.Add(boxView);

                // Added before the badge and the icon, so both of those draw over the thumbnail in
                // row 0.
                cachedImage = new CachedImage()
                {
                    Aspect = Aspect.Fill,
                    HeightRequest = 200,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(cachedImage, 0);
                Grid.SetColumnSpan(cachedImage, 2);
                cachedImage.SetBinding(CachedImage.SourceProperty, "ImageUrl");
                grid.Children.Add(cachedImage);

                label = new Label()
                {
                    Margin = new Thickness(0.0, 10.0, 0.0, 0.0),
                    BackgroundColor = Xamarin.Forms.Color.Yellow,
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = (string)FindStaticResource("NormalFont"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "PREMIUM",
                    TextColor = Xamarin.Forms.Color.Red,
                    VerticalOptions = LayoutOptions.Start,
                    FontSize = (double)new OnIdiom<double>
                    {
                        // Phones get 12 and tablets get 20. The title label below uses the same
                        // pair, so badge and title text stay the same size.
                        Phone = 12,
                        Tablet = 20
                    }
                };
                Grid.SetRow(label, 0);
                Grid.SetColumn(label, 0);
                // The badge shows only while the item's IsPpv is true. Its yellow background fills
                // column 0 of the top row.
                label.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");
                grid.Children.Add(label);

                image = new Image()
                {
                    Margin = new Thickness(0.0, 10.0, 0.0, 0.0),
                    ClassId = "popup",
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("more.png"),
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(image, 0);
                Grid.SetColumn(image, 1);
                tapGestureRecognizer = new TapGestureRecognizer();
                // The "." path binds the parameter to the tile's whole binding context, so the
                // handler gets the item itself rather than one field of it.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                // root is the owning page. Every tile built here adds its own subscription to that
                // page's handler.
                tapGestureRecognizer.Tapped += new EventHandler(root.ContentPartnersVideoShare_Tapped);
                image.GestureRecognizers.Add(tapGestureRecognizer);
                grid.Children.Add(image);

                label2 = new Label()
                {
                    Margin = new Thickness(3.0, 0.0),
                    FontFamily = (string)FindStaticResource("NormalFont"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Xamarin.Forms.Color.White,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = (double)new OnIdiom<double>
                    {
                        Phone = 12,
                        Tablet = 20
                    }
                };
                Grid.SetRow(label2, 1);
                Grid.SetColumnSpan(label2, 2);
                label2.SetBinding(Label.TextProperty, "VideoTitle");
                grid.Children.Add(label2);

                frame.Content = grid;
                #endregion

                return frame;
            }

            /// <summary>
            /// Lookup order is element resources in the order parentValues lists them, then
            /// application resources, then null.
            /// </summary>
            private object FindStaticResource(string key)
            {
                // With no parentValues the search goes straight to the application's resources.
                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        // Entries that are not VisualElements, or that have no Resources, are
                        // skipped. The first element holding the key wins, even when a later one
                        // also has it.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                        {
                            return value;
                        }
                    }
                }

                // Null when there is no current Application or the key is absent there. Callers
                // cast the result directly, so a missing key leaves the property null.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                {
                    return appValue;
                }

                return null;
            }
        }
    }
}
