/*
 * Builds, in code, the view for one trailer tile and returns it as an object. A top grid stacks a
 * thumbnail and a play icon in the same cell, and a caption grid below puts the video name and
 * duration side by side. Every binding uses the BindingContext the tile receives: ImageUrl,
 * VideoName and VideoDuration. Application.Current.Resources must hold a string under "NormalFont"
 * before this runs, because the labels cast that entry to string when they are built.
 */
using Xamarin.Forms;
using FFImageLoading.Forms;
using FormsControls.Base;

namespace MileTro.Views
{   
    public partial class TrailersContentPage : ContentPage, IAnimationPage
    {
        private object LoadDataTemplate()
        {
            // The image is decoded at a reduced size rather than at the source resolution, which
            // keeps memory low when many tiles are on screen. Aspect.Fill stretches it to cover
            // the cell, so it may be distorted.
            var thumbnailImage = new CachedImage
            {
                Aspect = Aspect.Fill,
                DownsampleToViewSize = true,
                DownsampleWidth = 200,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100,
            };
            // The thumbnail and the play icon share row 0 of a one-column grid, so they overlap.
            // The icon draws on top because it is added to Children after the thumbnail.
            Grid.SetRow(thumbnailImage, 0);
            thumbnailImage.SetBinding(CachedImage.SourceProperty, new Binding("ImageUrl"));

            // End alignment on both axes plus the 10-unit margin pins the icon near the
            // bottom-right corner. "play" is resolved as an image resource by name.
            var playImage = new Image
            {
                Margin=new Thickness(10),
                Aspect= Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "play",
                VerticalOptions =LayoutOptions.End,
                WidthRequest = new OnIdiom<double>{Phone=40,Tablet=120},
            };
            Grid.SetRow(playImage, 0);

            var nameLabel = new Label
            {
                BackgroundColor = Color.FromHex("#3E3E3E"),
                FontFamily = (string)Application.Current.Resources["NormalFont"],
                HeightRequest =20,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode= LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = new OnIdiom<double>{Phone=13,Tablet=22},
            };
            Grid.SetRow(nameLabel, 0);
            // Column 0 is the star column, so the name gets whatever width the Auto column 1
            // leaves after sizing to the duration text.
            Grid.SetColumn(nameLabel, 0);
            nameLabel.SetBinding(Label.TextProperty, new Binding("VideoName"));

            var durationLabel = new Label
            {
                BackgroundColor = Color.FromHex("#3E3E3E"),
                FontFamily = (string)Application.Current.Resources["NormalFont"],
                HeightRequest =20,
                HorizontalTextAlignment = TextAlignment.End,
                LineBreakMode= LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = new OnIdiom<double>{Phone=13,Tablet=22},
            };
            Grid.SetRow(durationLabel, 0);
            Grid.SetColumn(durationLabel, 1);
            durationLabel.SetBinding(Label.TextProperty, new Binding("VideoDuration"));

            return new StackLayout
            {
                Margin=new Thickness(1),
                Padding=new Thickness(1.5),
                BackgroundColor = Color.FromHex("#212121"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing=0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Grid
                    {
                        // The thumbnail height comes from this row (120 on phone, 250 on tablet).
                        // Other idioms get the OnIdiom default GridLength.
                        RowDefinitions =
                        {
                            new RowDefinition{ Height = new OnIdiom<GridLength> {Phone=120,Tablet=250}},
                        },

                        BackgroundColor = Color.FromHex("#3E3E3E"),
                        ColumnSpacing=0,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        RowSpacing = 0,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Children =
                        {
                            thumbnailImage,
                            playImage,
                        }
                    },
                    new Grid
                    {
                        Padding = new Thickness(5, 0, 5, 0),
                        BackgroundColor = Color.FromHex("#3E3E3E"),
                        ColumnSpacing=0,
                        RowSpacing=0,
                        VerticalOptions =LayoutOptions.FillAndExpand,
                        ColumnDefinitions =
                        {
                            new ColumnDefinition{ Width= new GridLength(1,GridUnitType.Star)},
                            new ColumnDefinition{ Width= GridLength.Auto}
                        },
                        RowDefinitions =
                        {
                            new RowDefinition { Height = new GridLength(25) }
                        },
                        Children =
                        {
                            nameLabel,
                            durationLabel,
                        }
                    },
                }
            };
        }
    }
}
