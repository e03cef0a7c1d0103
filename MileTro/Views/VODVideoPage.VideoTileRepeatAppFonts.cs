/*
 * Builds the data template for one video tile, which is a dark Frame wrapping a two-column,
 * two-row grid. The thumbnail fills the top row. A yellow "PREMIUM" badge sits top-left and a
 * "more" icon sits top-right, and a tap on the icon calls ContentPartnersVideoShare_Tapped. The
 * video title sits on a grey strip in the fixed-height bottom row. Each tile is bound to its
 * item's ImageUrl, IsPpv and VideoTitle.
 */
using System.ComponentModel;
using MileTro.Helpers;
using FFImageLoading.Forms;
using FormsControls.Base;
using FormsVideoLibrary;
using Plugin.InAppBilling;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    public partial class VODVideoPage : ContentPage, INotifyPropertyChanged, IAnimationPage
    {
        public DataTemplate LoadDataTemplate()
        {
            // The factory lambda runs each time the template creates a tile, so every tile gets
            // its own controls and its own tap recognizer wired to this page's handler.
            var template = new DataTemplate(() =>
                {
                    var item = new Frame { Margin = 0, BackgroundColor = Color.FromRgb(33, 33, 33), CornerRadius = 0, OutlineColor = Color.FromRgb(33, 33, 33), Padding = new OnPlatform<Thickness> { Android = 0, iOS = 0 } };
                    var innerGrid = new Grid() { Padding = new Thickness(1), RowSpacing = 0 };

                    // Row 0 takes all the height left over, and row 1 is fixed at 40 units for the
                    // title strip.
                    innerGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    innerGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(40) });

                    innerGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    innerGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                    // Grid's four-number Add takes left, right, top and bottom with exclusive
                    // ends, so 0,2,1,2 covers both columns of row 1 only. This is added before the
                    // title so it draws behind it.
                    innerGrid.Children.Add(new BoxView()
                    {
                        BackgroundColor = Color.FromRgb(62, 62, 62)
                    }, 0, 2, 1, 2);

                    var image = new CachedImage()
                    {
                        Aspect = Aspect.Fill,
                        HeightRequest = 200,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };
                    image.SetBinding(CachedImage.SourceProperty, new Binding("ImageUrl"));
                    // 0,2,0,1 spans both columns of row 0, and the badge and icon added later in
                    // the same row draw on top of the image.
                    innerGrid.Children.Add(image, 0, 2, 0, 1);

                    var premiumLabel = new Label
                    {
                        Margin = new Thickness(0, 10, 0, 0),
                        BackgroundColor = Color.Yellow,
                        FontAttributes = FontAttributes.Bold,
                        FontFamily = (string)Application.Current.Resources["NormalFont"],
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        Text = "PREMIUM",
                        TextColor = Color.Red,
                        VerticalOptions = LayoutOptions.Start,
                        FontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 }
                    };
                    // The badge shows only when the tile's item has IsPpv set to true.
                    premiumLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPpv"));
                    innerGrid.Children.Add(premiumLabel, 0, 0);

                    var shareTap = new TapGestureRecognizer();
                    // Binding to "." puts the whole bound item into the recognizer's
                    // CommandParameter, so the tap handler can find which video was tapped.
                    shareTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                    shareTap.Tapped += ContentPartnersVideoShare_Tapped;

                    innerGrid.Children.Add(new Image()
                    {
                        Margin = new Thickness(0, 10, 0, 0),
                        ClassId = "popup",
                        HeightRequest = 25,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        Source = "more.png",
                        VerticalOptions = LayoutOptions.Start,
                        GestureRecognizers =
                        {
                            shareTap
                        }
                    }, 1, 0);

                    var titleLabel = new Label
                    {
                        LineBreakMode = LineBreakMode.WordWrap,
                        Margin = new Thickness(3, 0),
                        FontFamily = (string)Application.Current.Resources["NormalFont"],
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = Color.White,
                        FontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 }
                    };
                    titleLabel.SetBinding(Label.TextProperty, new Binding("VideoTitle"));
                    // The title uses the same two-column span of row 1 as the grey BoxView, so it
                    // is laid over that background.
                    innerGrid.Children.Add(titleLabel, 0, 2, 1, 2);
                    item.Content = innerGrid;

                    return item;
                });
            return template;
        }
    }
}
