/*
 * Builds the layout for one trailer tile in a tablet content view. The tile is a grid with two
 * rows and two columns. The poster fills the top row, with a premium badge and a "more" icon over
 * it, and a title sits over a dark bar in a fixed 40-unit bottom row. Each control binds to the
 * item's ImageUrl, IsPpv and VideoTitle, and a tap on the icon passes the whole item on. The font
 * family comes from a resource lookup that falls back from the view's resources to the
 * application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MileTro.Services;
using MileTro.ViewModels;
using MileTro.PopupMenu;
using MileTro.Models;
using CarouselView.FormsPlugin.Abstractions;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Effects;



namespace MileTro.Views.TabletView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrailersTabletView : ContentView
    {
        public TrailersTabletView()
        {
            InitializeComponent();
        }

        // Item layout of a single trailer entry.
        private DataTemplate CreateTrailerItemTemplate()
        {
            // The factory method is passed to the DataTemplate, not called here, so the template
            // calls it once for each item it shows and no controls are shared between items.
            return new DataTemplate(CreateTrailerItem);
        }

        private object CreateTrailerItem()
        {
            var grid = new Grid
            {
                Padding = new Thickness(0),
                RowSpacing = 0
            };
            // Row 0 takes all height left over after row 1's fixed 40 units. The two equal star
            // columns each take half the width, which puts the badge on the left and the icon on
            // the right.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // This bar is added before the title in the same cell, so the title is drawn on top of
            // it and the bar serves as its background.
            var separator = new BoxView
            {
                BackgroundColor = new Color(0.24313725531101227, 0.24313725531101227, 0.24313725531101227, 1d)
            };
            Grid.SetRow(separator, 1);
            Grid.SetRowSpan(separator, 1);
            Grid.SetColumnSpan(separator, 2);
            grid.Children.Add(separator);

            // Downsampling the decoded image to the view's size, about 200 units high, keeps each
            // tile's bitmap small instead of decoding the full-size source.
            var poster = new CachedImage
            {
                Aspect = Aspect.Fill,
                DownsampleHeight = 200d,
                DownsampleToViewSize = true,
                HeightRequest = 200d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The path is resolved against the BindingContext that the template's host gives each
            // item.
            poster.SetBinding(CachedImage.SourceProperty, "ImageUrl");
            Grid.SetRow(poster, 0);
            Grid.SetColumnSpan(poster, 2);
            grid.Children.Add(poster);

            var premiumLabel = new Label
            {
                Margin = new Thickness(0d, 10d, 0d, 0d),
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
            // The badge is visible only while IsPpv is true. It shares cell (0,0) with the poster
            // and is added after it, so it is drawn over the image.
            premiumLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");
            Grid.SetRow(premiumLabel, 0);
            Grid.SetColumn(premiumLabel, 0);
            grid.Children.Add(premiumLabel);

            var moreImage = new Image
            {
                Margin = new Thickness(0d, 10d, 0d, 0d),
                ClassId = "popup",
                HeightRequest = 25d,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = ImageSource.FromFile("more.png"),
                VerticalOptions = LayoutOptions.Start
            };
            var moreTap = new TapGestureRecognizer();
            // The path "." binds the whole item, so the Tapped handler can read the item from
            // TappedEventArgs.Parameter.
            moreTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            moreTap.Tapped += ContentPartnersVideoShare_Tapped;
            moreImage.GestureRecognizers.Add(moreTap);
            Grid.SetRow(moreImage, 0);
            Grid.SetColumn(moreImage, 1);
            grid.Children.Add(moreImage);

            var titleLabel = new Label
            {
                Margin = new Thickness(3d, 0d),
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
        }

        private string GetNormalFont()
        {
            // The view's own resources are checked before the application's. A missing key, or a
            // value that is not a string, yields null, which leaves FontFamily at the platform
            // default.
            if (Resources != null && Resources.TryGetValue("NormalFont", out var font))
                return font as string;
            if (Application.Current != null && Application.Current.Resources.TryGetValue("NormalFont", out font))
                return font as string;
            return null;
        }
    }
}
