/*
 * Builds one video tile in code: a frame around a grid whose top row shows the bound poster with a
 * premium badge and a menu icon, and whose 40-unit bottom row shows the bound title on a grey
 * strip. The frame padding is chosen per platform. The icon's tap goes to the page's share handler
 * with the item as its parameter. The NormalFont resource is resolved by walking parentValues
 * before falling back to the application, and it yields null if no entry has it.
 */
using System.Collections.Generic;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace MileTro.Views
{
    public partial class VODVideoPage : ContentPage, global::FormsControls.Base.IAnimationPage, global::System.ComponentModel.INotifyPropertyChanged
    {
        private sealed partial class VideoItemTemplateLoader
        {
            internal object LoadDataTemplate()
            {
                // The OnPlatform value is converted to a Thickness when it is assigned to Padding
                // below, so the running platform's entry is picked once per tile. Android and iOS
                // both get zero.
                var framePadding = new OnPlatform<Thickness>();
                framePadding.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = new Thickness(0) });
                framePadding.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = new Thickness(0) });

                // FromRgb with 0x21 in each channel gives one dark grey for both the background
                // and the outline, so the outline does not stand out.
                var frame = new Frame
                {
                    Margin = new Thickness(0),
                    BackgroundColor = Color.FromRgb(0x21, 0x21, 0x21),
                    CornerRadius = 0f,
                    OutlineColor = Color.FromRgb(0x21, 0x21, 0x21),
                    Padding = framePadding
                };

                var grid = new Grid
                {
                    Padding = new Thickness(1),
                    RowSpacing = 0
                };
                // GridLength.Star is one star: the poster row fills what the fixed 40-unit title
                // row leaves, and the two columns split the width evenly.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var titleBackground = new BoxView
                {
                    BackgroundColor = Color.FromRgb(0x3E, 0x3E, 0x3E)
                };
                Grid.SetRow(titleBackground, 1);
                Grid.SetRowSpan(titleBackground, 1);
                Grid.SetColumnSpan(titleBackground, 2);
                // Children added later are drawn on top, so the grey strip must be added before
                // the title label that sits over it.
                grid.Children.Add(titleBackground);

                var thumbnail = new CachedImage
                {
                    Aspect = Aspect.Fill,
                    HeightRequest = 200,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(thumbnail, 0);
                Grid.SetColumnSpan(thumbnail, 2);
                // The string overload of SetBinding builds a Binding on that path against the
                // tile's BindingContext, so the image follows each item's ImageUrl.
                thumbnail.SetBinding(CachedImage.SourceProperty, "ImageUrl");
                grid.Children.Add(thumbnail);

                // The badge is shown only while the bound IsPpv is true. Its OnIdiom font size is
                // picked once at creation: 12 on a phone, 20 on a tablet.
                var premiumLabel = new Label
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
                    FontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 }
                };
                Grid.SetRow(premiumLabel, 0);
                Grid.SetColumn(premiumLabel, 0);
                premiumLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");
                grid.Children.Add(premiumLabel);

                var moreIcon = new Image
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    ClassId = "popup",
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Source = "more.png",
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(moreIcon, 0);
                Grid.SetColumn(moreIcon, 1);
                var moreTap = new TapGestureRecognizer();
                // "." makes the parameter the bound item itself. The handler is taken from root,
                // which must be non-null when the tile is built.
                moreTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                moreTap.Tapped += root.ContentPartnersVideoShare_Tapped;
                moreIcon.GestureRecognizers.Add(moreTap);
                grid.Children.Add(moreIcon);

                var titleLabel = new Label
                {
                    Margin = new Thickness(3, 0),
                    FontFamily = (string)FindStaticResource("NormalFont"),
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
                grid.Children.Add(titleLabel);

                frame.Content = grid;
                return frame;
            }

            /// <summary>
            /// Returns the first value found under the key among the VisualElement entries of
            /// parentValues, in their enumeration order, and then checks the application's
            /// resources. Non-visual entries are skipped, and a null parentValues is tolerated.
            /// With no match the method returns null; the string casts above pass that through,
            /// leaving the labels on their default font.
            /// </summary>
            private object FindStaticResource(string key)
            {
                object value;
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        var element = parent as VisualElement;
                        if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value))
                            return value;
                    }
                }

                var application = Application.Current;
                if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out value))
                    return value;

                return null;
            }
        }
    }
}
