/*
 * Defines how each content-partner video tile is drawn in a list: a cover image fills the top, a
 * PREMIUM badge and a more icon sit over it, and a grey title bar runs below. The template binds
 * to ImageUrl, IsPpv and VideoTitle on each item. Tapping the more icon passes the whole item to
 * ContentPartnersVideoShare_Tapped. GetNormalFont supplies the font name for the badge and the
 * title.
 */
using Syncfusion.ListView.XForms;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Timers;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Auth;
using Xamarin.Auth.XamarinForms;
using MileTro.Views;
using MileTro.ViewModels;
using FFImageLoading.Forms;

using MileTro.Services;
using MileTro.Models;

namespace MileTro.Views.TabletView
{
    public partial class PlayLiveTvTabletView : ContentPage, FormsControls.Base.IAnimationPage
    {
        /// <summary>
        /// The factory runs for each realised item, so every tile gets its own grid and controls.
        /// The grid has a star-height image row above a fixed 40-unit title row, split into two
        /// equal columns.
        /// </summary>
        private DataTemplate CreateContentPartnerVideoTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(0),
                    RowSpacing = 0
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // Added before the title label so the label draws over this grey bar; both span
                // the two columns of row 1.
                var titleBackground = new BoxView
                {
                    BackgroundColor = Color.FromRgb(62, 62, 62)
                };
                Grid.SetRow(titleBackground, 1);
                Grid.SetRowSpan(titleBackground, 1);
                Grid.SetColumnSpan(titleBackground, 2);
                grid.Children.Add(titleBackground);

                // The image is decoded downsampled to the view size with 200 as the target height,
                // which bounds the memory each tile uses while the image is stretched to fill row
                // 0.
                var coverImage = new CachedImage
                {
                    Aspect = Aspect.Fill,
                    DownsampleHeight = 200d,
                    DownsampleToViewSize = true,
                    HeightRequest = 200d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                coverImage.SetBinding(CachedImage.SourceProperty, "ImageUrl");
                Grid.SetRow(coverImage, 0);
                Grid.SetColumnSpan(coverImage, 2);
                grid.Children.Add(coverImage);

                // Shown only when the item's IsPpv is true. It is added after the image in the
                // same row, so it draws over the image's left column.
                var premiumLabel = new Label
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    BackgroundColor = Color.Yellow,
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = GetNormalFont(),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "PREMIUM",
                    TextColor = Color.Red,
                    VerticalOptions = LayoutOptions.Start,
                    FontSize = new OnIdiom<double> { Phone = 12d, Tablet = 13d }
                };
                premiumLabel.SetBinding(IsVisibleProperty, "IsPpv");
                Grid.SetRow(premiumLabel, 0);
                Grid.SetColumn(premiumLabel, 0);
                grid.Children.Add(premiumLabel);

                var moreImage = new Xamarin.Forms.Image
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    ClassId = "popup",
                    HeightRequest = 25d,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Source = "more.png",
                    VerticalOptions = LayoutOptions.Start
                };
                var shareTap = new TapGestureRecognizer();
                // Binding the parameter to "." hands the tile's whole bound item to the tap
                // handler, not just one of its properties.
                shareTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                shareTap.Tapped += ContentPartnersVideoShare_Tapped;
                moreImage.GestureRecognizers.Add(shareTap);
                Grid.SetRow(moreImage, 0);
                Grid.SetColumn(moreImage, 1);
                grid.Children.Add(moreImage);

                var titleLabel = new Label
                {
                    Margin = new Thickness(3, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = GetNormalFont(),
                    FontSize = 13d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.Center
                };
                titleLabel.SetBinding(Label.TextProperty, "VideoTitle");
                Grid.SetRow(titleLabel, 1);
                Grid.SetColumnSpan(titleLabel, 2);
                grid.Children.Add(titleLabel);

                return grid;
            });
        }

        /// <summary>
        /// Looks in the page's own Resources first and falls back to the application-wide
        /// NormalFont. Either value must be a string, or the cast throws.
        /// </summary>
        private string GetNormalFont()
        {
            if (Resources != null && Resources.TryGetValue("NormalFont", out object font))
                return (string)font;
            return (string)Xamarin.Forms.Application.Current.Resources["NormalFont"];
        }
    }
}
