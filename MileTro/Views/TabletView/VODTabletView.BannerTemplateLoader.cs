using MileTro.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace MileTro.Views.TabletView
{
#if ORIGINAL_DUPLICATE // the class carries this attribute once, in its main piece
    [XamlFilePathAttribute("Views/TabletView/VODTabletView.xaml")]
#endif
    public partial class VODTabletView : Xamarin.Forms.ContentView
    {
        private sealed partial class BannerTemplateLoader
        {
            internal object[] parentValues;
            internal VODTabletView root;

            internal object LoadDataTemplate()
            {
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });

                var banner = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    DownsampleHeight = 200,
                    DownsampleToViewSize = true,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(banner, 0);
                Grid.SetColumnSpan(banner, 2);
                banner.SetBinding(CachedImage.SourceProperty, "Banner");
                grid.Children.Add(banner);

                var details = new StackLayout
                {
                    Margin = new Thickness(30),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                Grid.SetRow(details, 0);
                Grid.SetColumn(details, 1);

                var title = new Label
                {
                    FontFamily = (string)FindResource("BoldFont"),
                    FontSize = 30,
                    HorizontalTextAlignment = TextAlignment.End,
                    TextColor = Color.White
                };
                title.SetBinding(Label.TextProperty, "titleUpper");
                details.Children.Add(title);

                var description = new CustomLabel
                {
                    FontFamily = (string)FindResource("BoldFont"),
                    FontSize = 20,
                    HorizontalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White
                };
                description.SetBinding(Label.TextProperty, "desc");
                details.Children.Add(description);

                var playButton = new Button
                {
                    BackgroundColor = new Color(0.843137264251709, 0.11764705926179886, 0.0941176488995552, 1d)
                };
                playButton.Clicked += root.OnTapGestureRecognizerTapped;
                playButton.SetBinding(Button.CommandParameterProperty, ".");
                playButton.FontFamily = (string)FindResource("BerlinSans");
                playButton.HeightRequest = 60;
                playButton.HorizontalOptions = LayoutOptions.EndAndExpand;
                playButton.SetValue(Button.ImageProperty, (FileImageSource)"pb.png");
                playButton.Text = "Play";
                playButton.TextColor = Color.Black;
                playButton.WidthRequest = 105;
                details.Children.Add(playButton);

                grid.Children.Add(details);
                return grid;
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                return null;
            }
        }

        private sealed partial class ItemTemplateLoader
        {
            internal object[] parentValues;
            internal VODTabletView root;
        }
    }
}
