/*
 * Builds the data template that turns each bound video item into a tablet tile. Each tile has a
 * thumbnail over a grey title strip, and a yellow PREMIUM badge that shows only when the item's
 * IsPpv is true. A "more" icon sends its taps to ContentPartnersVideoShare_Tapped, with the item
 * itself as the command parameter. Fonts come from GetResourceString, which checks the page's
 * resources before the application's. Every binding resolves against the tile's BindingContext,
 * reading ImageUrl, IsPpv and VideoTitle from the item.
 */
using MileTro.ViewModels;
using FFImageLoading.Forms;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static MileTro.Models.Common.VodDatas;

namespace MileTro.Views.TabletView
{
    public partial class PlayVODTabletView : ContentPage, FormsControls.Base.IAnimationPage
    {
        private DataTemplate CreateContentPartnerVideoTemplate()
        {
            // The factory runs once for each realized item, so every tile gets its own grid,
            // gesture recognizer and Tapped subscription instead of sharing one instance.
            return new DataTemplate(() =>
            {
                var itemGrid = new Grid
                {
                    Padding = new Thickness(1),
                    RowSpacing = 0
                };
                // The star row takes whatever the fixed 40-unit title row leaves. For example, a
                // tile 242 high, minus 1+1 padding and 40, leaves 200 for the thumbnail. The two
                // equal star columns split the width in half for the badge and the icon.
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var titleBackground = new BoxView
                {
                    BackgroundColor = Color.FromHex("#3E3E3E")
                };
                Grid.SetRow(titleBackground, 1);
                Grid.SetRowSpan(titleBackground, 1);
                Grid.SetColumnSpan(titleBackground, 2);
                // Children draw in the order they are added, so the grey strip goes in first and
                // the title label, added last, sits on top of it.
                itemGrid.Children.Add(titleBackground);

                var thumbnail = new CachedImage
                {
                    Aspect = Aspect.Fill,
                    DownsampleHeight = 200,
                    DownsampleToViewSize = true,
                    HeightRequest = 200,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The image source is the item's ImageUrl, and the downsampling settings keep
                // decoded bitmaps near the 200-unit tile height.
                thumbnail.SetBinding(CachedImage.SourceProperty, "ImageUrl");
                Grid.SetRow(thumbnail, 0);
                Grid.SetColumnSpan(thumbnail, 2);
                itemGrid.Children.Add(thumbnail);

                var premiumLabel = new Label
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    BackgroundColor = Color.Yellow,
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = GetResourceString("NormalFont"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "PREMIUM",
                    TextColor = Color.Red,
                    VerticalOptions = LayoutOptions.Start,
                    FontSize = new OnIdiom<double> { Phone = 12, Tablet = 13 }
                };
                // The badge is added after the thumbnail, so it overlays the left half of the
                // image, 10 units below the top.
                premiumLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");
                Grid.SetRow(premiumLabel, 0);
                Grid.SetColumn(premiumLabel, 0);
                itemGrid.Children.Add(premiumLabel);

                var moreImage = new Image
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    ClassId = "popup",
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Source = "more.png",
                    VerticalOptions = LayoutOptions.Start
                };
                var shareTap = new TapGestureRecognizer();
                // The binding path "." supplies the whole bound item rather than one of its
                // properties as the tap's CommandParameter.
                shareTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                shareTap.Tapped += ContentPartnersVideoShare_Tapped;
                moreImage.GestureRecognizers.Add(shareTap);
                Grid.SetRow(moreImage, 0);
                Grid.SetColumn(moreImage, 1);
                itemGrid.Children.Add(moreImage);

                var titleLabel = new Label
                {
                    Margin = new Thickness(3, 0),
                    FontFamily = GetResourceString("NormalFont"),
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // WordWrap lets long titles break onto further lines, centred within the 40-unit
                // strip.
                titleLabel.SetBinding(Label.TextProperty, "VideoTitle");
                Grid.SetRow(titleLabel, 1);
                Grid.SetColumnSpan(titleLabel, 2);
                itemGrid.Children.Add(titleLabel);

                return itemGrid;
            });
        }

        /// <summary>
        /// A key found in the page's Resources is returned even when its value isn't a string, in
        /// which case the result is null and application resources are not checked. A key missing
        /// from both also gives null, which leaves FontFamily unset.
        /// </summary>
        private string GetResourceString(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value as string;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as string;
            }
            return null;
        }
    }
}
