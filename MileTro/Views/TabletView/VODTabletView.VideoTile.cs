/*
 * Builds one video tile in code: a grid whose star-sized top row holds a thumbnail with a premium
 * badge and a menu icon laid over it, and whose 40-unit bottom row holds the title on a dark
 * strip. Each call creates new views. Every binding path (ImageUrl, IsPpv, VideoTitle) resolves
 * against whatever BindingContext the returned grid inherits. Obsolete-member warnings are
 * silenced for the whole file.
 */
#pragma warning disable CS0618 // Type or member is obsolete
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace MileTro.Views.TabletView
{
    public partial class VODTabletView : ContentView
    {
        object LoadDataTemplate()
        {
            // Two equal star columns give the badge and the icon half of the top row each, while
            // the thumbnail and the title span both columns.
            var grid = new Grid
            {
                RowSpacing = 0,
                Padding = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(40) },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                },
            };

            // Added first so it sits beneath the title label placed later in the same cell, since
            // the grid draws children in the order they are added.
            var titleBackground = new BoxView
            {
                BackgroundColor = new Color(0.24313725531101227, 0.24313725531101227, 0.24313725531101227, 1),
            };
            Grid.SetRow(titleBackground, 1);
            Grid.SetRowSpan(titleBackground, 1);
            Grid.SetColumnSpan(titleBackground, 2);
            grid.Children.Add(titleBackground);

            // Added before the badge and the icon, so those two render on top of the image in row
            // 0.
            var thumbnail = new CachedImage
            {
                Aspect = Aspect.Fill,
                DownsampleHeight = 200,
                DownsampleToViewSize = true,
                HeightRequest = 200,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            Grid.SetRow(thumbnail, 0);
            Grid.SetColumnSpan(thumbnail, 2);
            thumbnail.SetBinding(CachedImage.SourceProperty, "ImageUrl");
            grid.Children.Add(thumbnail);

            var premiumLabel = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.Yellow,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "PREMIUM",
                TextColor = Color.Red,
                VerticalOptions = LayoutOptions.Start,
                FontSize = new OnIdiom<double> { Phone = 12, Tablet = 13 },
            };
            Grid.SetRow(premiumLabel, 0);
            Grid.SetColumn(premiumLabel, 0);
            premiumLabel.SetDynamicResource(Label.FontFamilyProperty, "NormalFont");
            // The badge shows only when the item's IsPpv is true. When it is false, the badge is
            // not drawn.
            premiumLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");
            grid.Children.Add(premiumLabel);

            var moreImage = new Image
            {
                Margin = new Thickness(0, 10, 0, 0),
                ClassId = "popup",
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = ImageSource.FromFile("more.png"),
                VerticalOptions = LayoutOptions.Start,
            };
            Grid.SetRow(moreImage, 0);
            Grid.SetColumn(moreImage, 1);
            var moreTap = new TapGestureRecognizer();
            // Binding to "." hands the whole bound item to the tap, so the Tapped handler can read
            // it from the event arguments' Parameter.
            moreTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            moreTap.Tapped += this.ContentPartnersVideoShare_Tapped;
            moreImage.GestureRecognizers.Add(moreTap);
            grid.Children.Add(moreImage);

            var titleLabel = new Label
            {
                Margin = new Thickness(3, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = 13,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
            };
            Grid.SetRow(titleLabel, 1);
            Grid.SetColumnSpan(titleLabel, 2);
            titleLabel.SetDynamicResource(Label.FontFamilyProperty, "NormalFont");
            // WordWrap lets a long title break onto more lines, but the row height stays fixed at
            // 40 units.
            titleLabel.SetBinding(Label.TextProperty, "VideoTitle");
            grid.Children.Add(titleLabel);

            return grid;
        }
    }
}
