/*
 * Builds, in code, one video card for a content-partner list and supplies the page's animation
 * helper. The card is a frame around a two-column grid: a thumbnail fills the top row, with a
 * "PREMIUM" tag and a "more" icon laid over it, and a title bar fills the bottom row. Every
 * data-driven property is a binding, so a single card shows whichever item is set as its binding
 * context, reading ImageUrl, IsPpv and VideoTitle from it. The more icon's tap is routed to the
 * page's share handler, together with that same item.
 */
using MileTro.Services;
using FormsVideoLibrary;
using System.ComponentModel;
using System.Net.WebSockets;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarians.MediaPlayer.Forms;
using Xamarians.MediaPlayer.Forms.Enum;
using Newtonsoft.Json;
using CarouselView.FormsPlugin.Abstractions;
using Syncfusion.SfRating.XForms;
using FFImageLoading.Forms;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VODVideoPage : ContentPage, INotifyPropertyChanged, FormsControls.Base.IAnimationPage
    {
        /// <summary>
        /// Getter-only and created with the page, so each page instance keeps one helper for its
        /// whole lifetime.
        /// </summary>
        protected FormsControls.Base.AnimationPageHelper pageAnimationHelper { get; } = new FormsControls.Base.AnimationPageHelper();
        #region Binding Properties

       
      
        #endregion

        /// <summary>
        /// Returns an unbound view; the bound names resolve only once a binding context is set on
        /// it or inherited by it.
        /// </summary>
        private View CreateContentPartnerVideoCard()
        {
            var frame = new Frame
            {
                Margin = new Thickness(0),
                BackgroundColor = Color.FromHex("#212121"),
                CornerRadius = 0f,
                OutlineColor = Color.FromHex("#FF4040"),
                Padding = new Thickness(0)
            };

            var grid = new Grid
            {
                Padding = new Thickness(1),
                RowSpacing = 0
            };
            // The star row takes whatever height the 40-unit title row leaves, e.g. a 240-high
            // card gives 200 to the image row.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Added before the title label so the grey bar is drawn beneath it, since later grid
            // children render above earlier ones in the same cell.
            var titleBackground = new BoxView
            {
                BackgroundColor = Color.FromHex("#3E3E3E")
            };
            Grid.SetRow(titleBackground, 1);
            Grid.SetRowSpan(titleBackground, 1);
            Grid.SetColumnSpan(titleBackground, 2);
            grid.Children.Add(titleBackground);

            // Added before the premium tag and more icon so both overlay the picture rather than
            // being hidden by it.
            var thumbnail = new CachedImage
            {
                Aspect = Aspect.Fill,
                HeightRequest = 200,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            thumbnail.SetBinding(CachedImage.SourceProperty, "ImageUrl");
            Grid.SetRow(thumbnail, 0);
            Grid.SetColumnSpan(thumbnail, 2);
            grid.Children.Add(thumbnail);

            // The OnIdiom value cast to double picks the size for the running device, 12 on a
            // phone and 20 on a tablet.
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
                FontSize = (double)new OnIdiom<double> { Phone = 12, Tablet = 20 }
            };
            premiumLabel.SetDynamicResource(Label.FontFamilyProperty, "NormalFont");
            // The tag appears only on items whose IsPpv is true.
            premiumLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");
            Grid.SetRow(premiumLabel, 0);
            Grid.SetColumn(premiumLabel, 0);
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
            var moreTap = new TapGestureRecognizer();
            // The "." path binds the whole binding context, so the tap handler receives the card's
            // item as CommandParameter.
            moreTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            moreTap.Tapped += ContentPartnersVideoShare_Tapped;
            moreImage.GestureRecognizers.Add(moreTap);
            Grid.SetRow(moreImage, 0);
            Grid.SetColumn(moreImage, 1);
            grid.Children.Add(moreImage);

            var titleLabel = new Label
            {
                Margin = new Thickness(3, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = (double)new OnIdiom<double> { Phone = 12, Tablet = 20 }
            };
            titleLabel.SetDynamicResource(Label.FontFamilyProperty, "NormalFont");
            titleLabel.SetBinding(Label.TextProperty, "VideoTitle");
            Grid.SetRow(titleLabel, 1);
            Grid.SetColumnSpan(titleLabel, 2);
            grid.Children.Add(titleLabel);

            // The 1-unit grid padding leaves a thin margin of the frame's dark background around
            // the content.
            frame.Content = grid;
            return frame;
        }
    }
}
