/*
 * Builds, in code, the view for each carousel banner: a full-width cached image behind a
 * bottom-right panel with a title, a description and a Play button. Its binding paths, Banner,
 * title and desc, match CarouselObject's property names. CarouselItemTemplateLoader resolves font
 * names through FindResource, looking first in the resources of the elements in parentValues and
 * then in the application's resources. The Play button's Clicked event goes to
 * root.OnTapGestureRecognizerTapped, with the bound item as its CommandParameter.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace MileTro.Views.TabletView
{
    public partial class LiveTvTabletView : ContentView
    {

        #region Nested type: CarouselItemTemplateLoader

        private sealed partial class CarouselItemTemplateLoader
        {
            /// <summary>
            /// The grid has no row definitions, so everything sits in the single implicit row 0.
            /// The two columns share the width equally at 50* each.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });

                // The image spans both columns and is added first, so it lies behind the info
                // panel that is added later.
                var bannerImage = new CachedImage();
                bannerImage.SetValue(Grid.RowProperty, 0);
                bannerImage.SetValue(Grid.ColumnSpanProperty, 2);
                bannerImage.Aspect = Aspect.AspectFill;
                bannerImage.DownsampleHeight = 200d;
                bannerImage.DownsampleToViewSize = true;
                bannerImage.HorizontalOptions = LayoutOptions.FillAndExpand;
                bannerImage.SetBinding(CachedImage.SourceProperty, new Binding("Banner"));
                bannerImage.VerticalOptions = LayoutOptions.FillAndExpand;
                grid.Children.Add(bannerImage);

                // The panel is placed in the right column only and pushed to its bottom-right
                // corner, 30 units in from the edges.
                var infoLayout = new StackLayout();
                infoLayout.SetValue(Grid.RowProperty, 0);
                infoLayout.SetValue(Grid.ColumnProperty, 1);
                infoLayout.Margin = new Thickness(30d);
                infoLayout.HorizontalOptions = LayoutOptions.EndAndExpand;
                infoLayout.VerticalOptions = LayoutOptions.EndAndExpand;

                var titleLabel = new Label();
                titleLabel.FontFamily = (string)FindResource("BoldFont");
                titleLabel.FontSize = 30d;
                titleLabel.HorizontalTextAlignment = TextAlignment.End;
                titleLabel.SetBinding(Label.TextProperty, new Binding("title"));
                titleLabel.TextColor = Color.White;
                infoLayout.Children.Add(titleLabel);

                var descriptionLabel = new CustomLabel();
                descriptionLabel.FontFamily = (string)FindResource("BoldFont");
                descriptionLabel.FontSize = 20d;
                descriptionLabel.HorizontalOptions = LayoutOptions.Start;
                descriptionLabel.LineBreakMode = LineBreakMode.WordWrap;
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("desc"));
                descriptionLabel.TextColor = Color.White;
                infoLayout.Children.Add(descriptionLabel);

                var playButton = new Button();
                playButton.BackgroundColor = new Color(0.843137264251709, 0.11764705926179886, 0.0941176488995552, 1d);
                // The handler is attached on each template that is created, and binding to "."
                // passes the whole bound item as the CommandParameter.
                playButton.Clicked += root.OnTapGestureRecognizerTapped;
                playButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                playButton.FontFamily = (string)FindResource("BerlinSans");
                playButton.HeightRequest = 60d;
                playButton.HorizontalOptions = LayoutOptions.EndAndExpand;
                playButton.SetValue(Button.ImageProperty, new FileImageSourceConverter().ConvertFromInvariantString("pb.png"));
                playButton.Text = "Play";
                playButton.TextColor = Color.Black;
                playButton.WidthRequest = 105d;
                infoLayout.Children.Add(playButton);

                grid.Children.Add(infoLayout);
                return grid;
            }

            /// <summary>
            /// Looks through parentValues in order and returns the resource with that key from the
            /// first VisualElement that has it, then falls back to Application.Current.Resources.
            /// It returns null when no dictionary has the key, and the (string) casts in
            /// LoadDataTemplate then give null font families.
            /// </summary>
            private object FindResource(string key)
            {
                object value;
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        var element = parent as VisualElement;
                        if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value))
                            return value;
                    }
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                return null;
            }
        }

        #endregion

    }
}
