using FFImageLoading.Forms;
using FormsControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
#if ORIGINAL_DUPLICATE // the attribute stands once, in PlayTrailersTabletView.xaml.cs
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class PlayTrailersTabletView : ContentPage, IAnimationPage
    {
        private static DataTemplate CreateTrailerItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var darkGrey = Color.FromRgb(62, 62, 62);

                var grid = new Grid
                {
                    BackgroundColor = darkGrey,
                    RowSpacing = 0
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });

                var thumbnail = new CachedImage
                {
                    Aspect = Aspect.Fill,
                    DownsampleHeight = 300,
                    DownsampleToViewSize = true,
                    HeightRequest = 150,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                thumbnail.SetBinding(CachedImage.SourceProperty, "ImageUrl");
                Grid.SetRow(thumbnail, 0);
                Grid.SetColumnSpan(thumbnail, 2);
                grid.Children.Add(thumbnail);

                var playIcon = new Image
                {
                    Margin = new Thickness(0, 0, 10, 3),
                    Aspect = Aspect.Fill,
                    HeightRequest = 50,
                    WidthRequest = 50,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End,
                    Source = "play"
                };
                Grid.SetRow(playIcon, 0);
                Grid.SetColumnSpan(playIcon, 2);
                grid.Children.Add(playIcon);

                Label CreateInfoLabel(TextAlignment alignment, string path)
                {
                    var label = new Label
                    {
                        Padding = new Thickness(3, 0, 3, 0),
                        BackgroundColor = darkGrey,
                        FontSize = 13,
                        HeightRequest = 20,
                        HorizontalTextAlignment = alignment,
                        LineBreakMode = LineBreakMode.WordWrap,
                        TextColor = Color.White,
                        VerticalTextAlignment = TextAlignment.Center
                    };
                    label.SetDynamicResource(Label.FontFamilyProperty, "NormalFont");
                    label.SetBinding(Label.TextProperty, path);
                    return label;
                }

                var nameLabel = CreateInfoLabel(TextAlignment.Start, "VideoName");
                Grid.SetRow(nameLabel, 1);
                Grid.SetColumn(nameLabel, 0);
                grid.Children.Add(nameLabel);

                var durationLabel = CreateInfoLabel(TextAlignment.End, "VideoDuration");
                Grid.SetRow(durationLabel, 1);
                Grid.SetColumn(durationLabel, 1);
                grid.Children.Add(durationLabel);

                return grid;
            });
        }
    }
}
