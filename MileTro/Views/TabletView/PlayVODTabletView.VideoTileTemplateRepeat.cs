/*
 * Builds, in code, the cell layout for the content-partner video list: a two-row grid with a
 * thumbnail above a dark 40-unit title bar, plus a premium badge and a "more" icon laid over the
 * thumbnail. Each cell binds ImageUrl, IsPpv and VideoTitle from its item, and a tap on the icon
 * reaches ContentPartnersVideoShare_Tapped with the item as its parameter. Fonts come from a
 * lookup that checks the page's resources before the application's.
 */
using MileTro.Helpers;
using MileTro.Models;
using MileTro.Services;
using MileTro.ViewModel;
using MileTro.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Extensions;
using Newtonsoft.Json.Linq;
using Xamarin.CommunityToolkit.UI.Views;
using FormsControls.Base;
using FFImageLoading.Forms;

namespace MileTro.Views.TabletView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayVODTabletView : ContentPage, IAnimationPage
    {
        private DataTemplate CreateContentPartnersVideoTemplate()
        {
            // The lambda runs each time the list creates a cell, so every cell gets its own
            // controls and its own tap recognizer.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(1),
                    RowSpacing = 0
                };
                // Row 0 takes the remaining height for the thumbnail, while row 1 is fixed at 40
                // units for the title.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                // Two equal star columns put the badge in the left half and the icon in the right
                // half of the thumbnail row.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var titleBackground = new BoxView
                {
                    BackgroundColor = Color.FromRgb(62, 62, 62)
                };
                Grid.SetRow(titleBackground, 1);
                Grid.SetRowSpan(titleBackground, 1);
                Grid.SetColumnSpan(titleBackground, 2);
                grid.Children.Add(titleBackground);

                // Images are decoded at a reduced size instead of full resolution, which keeps
                // each cell's memory small.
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
                grid.Children.Add(thumbnail);

                // The badge is added after the thumbnail, so it draws on top of it in row 0; the
                // same holds for the icon.
                var premiumLabel = new Label
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    BackgroundColor = Color.Yellow,
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = (string)FindTemplateResource("NormalFont"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "PREMIUM",
                    TextColor = Color.Red,
                    VerticalOptions = LayoutOptions.Start,
                    FontSize = (double)new OnIdiom<double> { Phone = 12d, Tablet = 13d }
                };
                Grid.SetRow(premiumLabel, 0);
                Grid.SetColumn(premiumLabel, 0);
                // The badge shows only while the item's IsPpv is true.
                premiumLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");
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
                Grid.SetRow(moreImage, 0);
                Grid.SetColumn(moreImage, 1);
                var shareTap = new TapGestureRecognizer();
                // The "." path binds the whole item, so the handler receives the video object
                // rather than a single property of it.
                shareTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                shareTap.Tapped += ContentPartnersVideoShare_Tapped;
                moreImage.GestureRecognizers.Add(shareTap);
                grid.Children.Add(moreImage);

                var titleLabel = new Label
                {
                    Margin = new Thickness(3, 0),
                    FontFamily = (string)FindTemplateResource("NormalFont"),
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(titleLabel, 1);
                Grid.SetColumnSpan(titleLabel, 2);
                titleLabel.SetBinding(Label.TextProperty, "VideoTitle");
                grid.Children.Add(titleLabel);

                return grid;
            });
        }

        /// <summary>
        /// The page's own dictionary is checked first, so a page entry overrides an application
        /// entry with the same key. The result is null when neither dictionary has the key or there
        /// is no current application.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
