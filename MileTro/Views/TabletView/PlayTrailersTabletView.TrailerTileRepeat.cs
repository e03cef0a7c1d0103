/*
 * Builds the data template for the trailer tiles in a list. Each tile is a two-row grid: the top
 * row shows a thumbnail with a play icon laid over it, and the bottom row holds name and duration
 * labels bound to the item's properties. A helper looks up font resources in the page's resources
 * first, then in the application's.
 */
using MileTro.Animations;
using MileTro.CustomControls;
using MileTro.Helpers;
using MileTro.Interfaces;
using MileTro.iPlayerAuth;
using MileTro.Models;
using MileTro.Services;
using MileTro.Views.MoviesView;
using FFImageLoading.Forms;
using FormsControls.Base;
using FormsVideoLibrary;
using MarcTron.Plugin;
using Plugin.Connectivity;
using Plugin.InAppBilling;
using Plugin.LatestVersion;
using Syncfusion.SfListView.XForms;
using Syncfusion.SfPopupLayout.XForms;
using Syncfusion.SfTabView.XForms;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayTrailersTabletView : ContentPage, IAnimationPage
    {
        private DataTemplate CreateTrailerItemTemplate()
        {
            // The factory lambda runs once for each cell created, so every tile gets its own grid
            // and controls. The font lookup is repeated for each label in each cell.
            return new DataTemplate(() =>
            {
                var tileBackground = Color.FromHex("#3E3E3E");

                // No column definitions are declared; the two columns come from the column indices
                // the labels set.
                var grid = new Grid
                {
                    Padding = new Thickness(1),
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };
                // The star row takes all height left after the fixed 35-unit text row below it.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });

                var thumbnail = new CachedImage
                {
                    Aspect = Aspect.Fill,
                    BackgroundColor = tileBackground,
                    DownsampleHeight = 300,
                    DownsampleToViewSize = true,
                    HeightRequest = 150,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LoadingDelay = 50,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                thumbnail.SetBinding(CachedImage.SourceProperty, new Binding("ImageUrl"));
                Grid.SetRow(thumbnail, 0);
                // Spanning both columns lets the image cover the full tile width above both
                // labels.
                Grid.SetColumnSpan(thumbnail, 2);
                grid.Children.Add(thumbnail);

                // Added after the thumbnail, so it draws on top of it. The End options pin it to
                // the image's bottom-right corner, and the margin insets it by 10 on the right and
                // 3 at the bottom.
                var playIcon = new Image
                {
                    Margin = new Thickness(0, 0, 10, 3),
                    Aspect = Aspect.Fill,
                    HeightRequest = 50,
                    HorizontalOptions = LayoutOptions.End,
                    Source = ImageSource.FromFile("play"),
                    VerticalOptions = LayoutOptions.End,
                    WidthRequest = 50
                };
                Grid.SetRow(playIcon, 0);
                Grid.SetColumnSpan(playIcon, 2);
                grid.Children.Add(playIcon);

                var nameLabel = new Label
                {
                    Padding = new Thickness(3, 0, 3, 0),
                    BackgroundColor = tileBackground,
                    FontFamily = FindTemplateResource("NormalFont") as string,
                    FontSize = 13,
                    HeightRequest = 20,
                    HorizontalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.Center
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("VideoName"));
                Grid.SetRow(nameLabel, 1);
                Grid.SetColumn(nameLabel, 0);
                grid.Children.Add(nameLabel);

                // Styled the same as the name label, but right-aligned in column 1, so the
                // duration sits at the tile's right edge.
                var durationLabel = new Label
                {
                    Padding = new Thickness(3, 0, 3, 0),
                    BackgroundColor = tileBackground,
                    FontFamily = FindTemplateResource("NormalFont") as string,
                    FontSize = 13,
                    HeightRequest = 20,
                    HorizontalTextAlignment = TextAlignment.End,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.Center
                };
                durationLabel.SetBinding(Label.TextProperty, new Binding("VideoDuration"));
                Grid.SetRow(durationLabel, 1);
                Grid.SetColumn(durationLabel, 1);
                grid.Children.Add(durationLabel);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Checks the page dictionary first, so a page entry wins over an application entry with
        /// the same key. Returns null when neither dictionary has the key or there is no current
        /// application.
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
