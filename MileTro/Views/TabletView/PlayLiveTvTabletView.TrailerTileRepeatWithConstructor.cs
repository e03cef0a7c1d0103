/*
 * Builds, in code, the list cell for each video tile on the tablet live TV page. Each cell is a
 * two-row grid: a bound thumbnail with a play icon laid over it on top, and name and duration
 * captions side by side below. CreateVideoItemTemplate calls CreateCaptionLabel for both captions,
 * which gets its font through FindResource.
 */
using MileTro.ViewModels;
using FFImageLoading.Forms;
using FormsControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static MileTro.CommonHelper;

namespace MileTro.Views.TabletView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayLiveTvTabletView : ContentPage, IAnimationPage

    {
        public PlayLiveTvTabletView()
        {
            InitializeComponent();
        }

        private DataTemplate CreateVideoItemTemplate()
        {
            // The factory runs for each cell the list creates, so every cell gets its own views.
            // Bindings resolve against that item's BindingContext, which needs ImageUrl, VideoName
            // and VideoDuration properties.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    BackgroundColor = Color.FromHex("#3E3E3E"),
                    RowSpacing = 0
                };
                // The star row takes whatever height is left after the fixed 35-unit caption row
                // below it.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });

                var thumbnail = new CachedImage
                {
                    Aspect = Aspect.Fill,
                    DownsampleHeight = 300,
                    DownsampleToViewSize = true,
                    HeightRequest = 150,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LoadingDelay = 50,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                thumbnail.SetBinding(CachedImage.SourceProperty, "ImageUrl");
                Grid.SetRow(thumbnail, 0);
                // Spanning both caption columns lets the image cover the full tile width instead
                // of only the name column.
                Grid.SetColumnSpan(thumbnail, 2);
                grid.Children.Add(thumbnail);

                // It shares the thumbnail's cell and is added after it, so it draws on top, pinned
                // to the bottom-right corner.
                var playIcon = new Image
                {
                    Margin = new Thickness(0, 0, 10, 3),
                    Aspect = Aspect.Fill,
                    HeightRequest = 50,
                    HorizontalOptions = LayoutOptions.End,
                    Source = "play",
                    VerticalOptions = LayoutOptions.End,
                    WidthRequest = 50
                };
                Grid.SetRow(playIcon, 0);
                Grid.SetColumnSpan(playIcon, 2);
                grid.Children.Add(playIcon);

                var nameLabel = CreateCaptionLabel(TextAlignment.Start);
                nameLabel.SetBinding(Label.TextProperty, "VideoName");
                Grid.SetRow(nameLabel, 1);
                Grid.SetColumn(nameLabel, 0);
                grid.Children.Add(nameLabel);

                var durationLabel = CreateCaptionLabel(TextAlignment.End);
                durationLabel.SetBinding(Label.TextProperty, "VideoDuration");
                Grid.SetRow(durationLabel, 1);
                Grid.SetColumn(durationLabel, 1);
                grid.Children.Add(durationLabel);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// FontFamily ends up null if the NormalFont resource is missing or is not a string,
        /// leaving the platform default font.
        /// </summary>
        private Label CreateCaptionLabel(TextAlignment horizontalAlignment)
        {
            return new Label
            {
                Padding = new Thickness(3, 0, 3, 0),
                BackgroundColor = Color.FromHex("#3E3E3E"),
                FontFamily = FindResource("NormalFont") as string,
                FontSize = 13,
                HeightRequest = 20,
                HorizontalTextAlignment = horizontalAlignment,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
        }

        /// <summary>
        /// Page resources win over application resources, so a page-level NormalFont overrides an
        /// app-wide one. Null means neither dictionary has the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
        
    }
}
