/*
 * Builds a tablet page whose video player starts once the page's entry animation completes, and
 * which can supply list-cell templates for live channels and content partners. Each template
 * builds a two-row grid: a bound poster image with a play icon over its bottom-right corner, and a
 * 35-unit title strip below. Both templates share one title-label factory, which finds the bold
 * font in the page's resources first and then in the application's.
 */
using FFImageLoading.Forms;
using FormsControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayLiveTvTabletView : ContentPage, IAnimationPage
    {
        public PlayLiveTvTabletView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Playback starts only when the animation container signals completion, not when the page
        /// is constructed.
        /// </summary>
        private void AnimationBaseContainerView_OnAnimationComplete(object sender, System.EventArgs e)
        {
            VideoPlayerView.Play();
        }

        private DataTemplate CreateLiveChannelTemplate()
        {
            // The factory lambda runs once for each cell, so every cell gets its own grid, image
            // and label; the binding paths resolve against that cell's item.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(1),
                    RowSpacing = 0
                };
                // Row 0 takes whatever height is left after the fixed 35-unit title row.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });

                // The poster is downsampled when decoded, not loaded at full resolution, and
                // AspectFill crops it to fill row 0.
                var poster = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    DownsampleHeight = 300,
                    DownsampleToViewSize = true,
                    HeightRequest = 300,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                poster.SetBinding(CachedImage.SourceProperty, "ImageUrl");
                Grid.SetRow(poster, 0);
                grid.Children.Add(poster);

                var playIcon = new Image
                {
                    Margin = new Thickness(0, 0, 7, 0),
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 50,
                    WidthRequest = 50,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End,
                    Source = "play"
                };
                // Both the poster and the icon sit in row 0; the icon is added second, so it draws
                // on top, held to the bottom-right by End/End with a 7-unit right margin.
                Grid.SetRow(playIcon, 0);
                grid.Children.Add(playIcon);

                var title = CreateTitleLabel("LiveChannelName");
                Grid.SetRow(title, 1);
                grid.Children.Add(title);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Unlike the live-channel template, this one has no grid padding, no fixed poster height
        /// and a 50 ms image loading delay, and its play icon is 100 units and inset 10 from the
        /// right and bottom.
        /// </summary>
        private DataTemplate CreateContentPartnerTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    RowSpacing = 0
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });

                var poster = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    DownsampleHeight = 300,
                    DownsampleToViewSize = true,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LoadingDelay = 50,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                poster.SetBinding(CachedImage.SourceProperty, "ImageUrl");
                Grid.SetRow(poster, 0);
                grid.Children.Add(poster);

                var playIcon = new Image
                {
                    Margin = new Thickness(0, 0, 10, 10),
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 100,
                    WidthRequest = 100,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End,
                    Source = "play"
                };
                Grid.SetRow(playIcon, 0);
                grid.Children.Add(playIcon);

                var title = CreateTitleLabel("ContentPartnerName");
                Grid.SetRow(title, 1);
                grid.Children.Add(title);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// textPath names a property on the cell's item. The label fills the title row with bold
        /// white text, centred and word-wrapped on dark grey, at size 16 on phones and 18 on
        /// tablets.
        /// </summary>
        private Label CreateTitleLabel(string textPath)
        {
            var label = new Label
            {
                BackgroundColor = new Color(0.2, 0.2, 0.2),
                FontAttributes = FontAttributes.Bold,
                FontFamily = FindBoldFont(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = new OnIdiom<double> { Phone = 16, Tablet = 18 }
            };
            label.SetBinding(Label.TextProperty, textPath);
            return label;
        }

        private string FindBoldFont()
        {
            // A key in the page's own resources overrides the application-wide one. Either value
            // must be a string, or the cast throws.
            if (Resources != null && Resources.TryGetValue("BoldFont", out var value))
            {
                return (string)value;
            }

            return (string)Application.Current.Resources["BoldFont"];
        }
    }
}
