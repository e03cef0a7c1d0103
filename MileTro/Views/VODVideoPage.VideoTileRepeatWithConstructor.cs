/*
 * Builds in code the tile shown for each video in a list: a dark frame holding a two-row grid with
 * a thumbnail, a "PREMIUM" badge, a "more" icon and a title bar. The private constructor loads the
 * page's XAML and hides the navigation bar. CreateVideoItemTemplate wraps CreateVideoItem in a
 * DataTemplate, and each tile's views bind to ImageUrl, IsPpv and VideoTitle on the item's binding
 * context. Label fonts come from GetNormalFont, which looks up a "NormalFont" resource on the page
 * first and then on the application.
 */
using System.ComponentModel;
using MileTro.ExtendedView;
using FFImageLoading.Forms;
using FormsControls.Base;
using MarcTron.Plugin;
using Syncfusion.SfRating.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VODVideoPage : ContentPage, INotifyPropertyChanged, IAnimationPage
    {
        private VODVideoPage()
        {
            // InitializeComponent runs first so that the XAML-defined members and page Resources
            // exist before anything reads them, including GetNormalFont.
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Evaluated on each access: 20 on tablets and 12 on every other idiom; the badge and the
        /// title label both use it.
        /// </summary>
        private static double ItemFontSize => Device.Idiom == TargetIdiom.Tablet ? 20d : 12d;

        private DataTemplate CreateVideoItemTemplate()
        {
            // The template is given the factory method rather than a finished tile, so it can call
            // it again for each item instead of sharing one set of views.
            return new DataTemplate(CreateVideoItem);
        }

        private object CreateVideoItem()
        {
            var frame = new Frame
            {
                Margin = new Thickness(0),
                BackgroundColor = Color.FromHex("#212121"),
                CornerRadius = 0f,
                BorderColor = Color.FromHex("#212121"),
                Padding = new Thickness(0)
            };

            var grid = new Grid
            {
                Padding = new Thickness(1),
                RowSpacing = 0
            };
            // Row 0 takes all the height left after the fixed 40-unit title row, and the two equal
            // star columns put the badge on the left and the icon on the right over the thumbnail.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var titleBackground = new BoxView
            {
                BackgroundColor = Color.FromHex("#3E3E3E")
            };
            // The grey box covers the title row across both columns; it is added before the title
            // label, so it is drawn underneath it.
            Grid.SetRow(titleBackground, 1);
            Grid.SetRowSpan(titleBackground, 1);
            Grid.SetColumnSpan(titleBackground, 2);
            grid.Children.Add(titleBackground);

            var thumbnail = new CachedImage
            {
                Aspect = Aspect.Fill,
                HeightRequest = 200,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Bound by path, so the source follows the ImageUrl of whatever item becomes the
            // tile's binding context.
            thumbnail.SetBinding(CachedImage.SourceProperty, "ImageUrl");
            Grid.SetRow(thumbnail, 0);
            Grid.SetColumnSpan(thumbnail, 2);
            grid.Children.Add(thumbnail);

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
                FontSize = ItemFontSize
            };
            // The badge is visible only while the item's IsPpv value is true.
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
                Source = "more.png",
                VerticalOptions = LayoutOptions.Start
            };
            var shareTap = new TapGestureRecognizer();
            // The "." path binds the whole item as CommandParameter, so the recognizer carries the
            // tapped item itself rather than one of its properties.
            shareTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            shareTap.Tapped += ContentPartnersVideoShare_Tapped;
            moreImage.GestureRecognizers.Add(shareTap);
            Grid.SetRow(moreImage, 0);
            Grid.SetColumn(moreImage, 1);
            grid.Children.Add(moreImage);

            var titleLabel = new Label
            {
                Margin = new Thickness(3, 0),
                FontFamily = GetNormalFont(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = ItemFontSize
            };
            // The label sits in the same row as the grey box and is added after it, so the title
            // is drawn on top of that background.
            titleLabel.SetBinding(Label.TextProperty, "VideoTitle");
            Grid.SetRow(titleLabel, 1);
            Grid.SetColumnSpan(titleLabel, 2);
            grid.Children.Add(titleLabel);

            frame.Content = grid;
            return frame;
        }

        private string GetNormalFont()
        {
            object value;
            // A page-level "NormalFont" wins over the application one; a value under that key that
            // is not a string makes the cast throw.
            if (Resources != null && Resources.TryGetValue("NormalFont", out value))
                return (string)value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue("NormalFont", out value))
                return (string)value;
            // When neither dictionary has the key, null leaves FontFamily at the platform's
            // default font.
            return null;
        }
    }
}
