/*
 * Builds the item template for this page's video tiles: a two-column grid whose star-height top
 * row holds the thumbnail, a "PREMIUM" badge and a "more" icon, and whose fixed 40-unit bottom row
 * shows the title over a dark bar. All bindings resolve against each tile's item (ImageUrl, IsPpv,
 * VideoTitle), and a tap on the icon is routed to ContentPartnersVideoShare_Tapped on the page.
 */
using FFImageLoading.Forms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
    public partial class PlayVODTabletView : ContentPage, FormsControls.Base.IAnimationPage
    {
        /// <summary>
        /// The returned template captures this page instance, so every tile's tap handler runs on
        /// the page that built the template.
        /// </summary>
        private DataTemplate LoadDataTemplate()
        {
            // The factory lambda runs once for each tile created, so each item gets its own grid
            // and controls rather than sharing one instance.
            return new DataTemplate(() =>
            {
                // The grid's red background and 1-unit padding leave a thin red border around each
                // tile. Children are drawn in the order they are added. The BoxView comes before
                // the title label in row 1, so the title sits on top of the dark bar. The
                // thumbnail comes before the badge and the icon in row 0, so both are drawn over
                // the image. The "NormalFont" resource key must be present when a tile is created.
                // The icon binds its CommandParameter to ".", meaning the tile's whole item, which
                // reaches the handler as the tap's parameter.
                var grid = new Grid
                {
                    BackgroundColor = Color.Red,
                    RowSpacing = 0,
                    Padding = 1,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = new GridLength(40) },
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width= GridLength.Star},
                    },

                    Children =
                    {
                        {new BoxView { BackgroundColor= Color.FromHex("#3E3E3E") }.Row(1).RowSpan(1).ColumnSpan(2) },
                        new CachedImage
                        {
                            HeightRequest = 200,
                            Aspect = Aspect.Fill,
                            DownsampleToViewSize = true,
                            DownsampleHeight = 200,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                        }.Row(0).ColumnSpan(2)
                        .Bind(CachedImage.SourceProperty, "ImageUrl"),
                        new Label
                        {
                            FontFamily=(string)Application.Current.Resources["NormalFont"],
                            HorizontalOptions=LayoutOptions.FillAndExpand,
                            HorizontalTextAlignment=TextAlignment.Center,
                            VerticalOptions=LayoutOptions.Start,
                            FontSize=new OnIdiom<double> { Phone = 12, Tablet = 13 },
                            BackgroundColor=Color.Yellow,
                            Margin=new Thickness(0,10,0,0),
                            FontAttributes=FontAttributes.Bold,
                            TextColor=Color.Red
                        }.Row(0).Column(0)
                        .Bind(Label.IsVisibleProperty, "IsPpv",  mode: BindingMode.OneWay)
                        .Invoke(label =>label.Text = "PREMIUM"),
                       new Image
                       {
                            Margin=new Thickness(0,10,0,0),
                            ClassId = "popup",
                            HeightRequest =25,
                            HorizontalOptions=LayoutOptions.EndAndExpand,
                            Source = ImageSource.FromFile("more.png"),
                            VerticalOptions=LayoutOptions.Start,
                            GestureRecognizers =
                            {
                                new TapGestureRecognizer()
                                .Bind(TapGestureRecognizer.CommandParameterProperty, ".")
                                .Invoke(tap => tap.Tapped += ContentPartnersVideoShare_Tapped),

                            }
                        }.Row(0).Column(1),
                        new Label
                        {
                            Margin=new Thickness(3,0),
                            FontFamily=(string)Application.Current.Resources["NormalFont"],
                            FontSize= 12,
                            HorizontalOptions=LayoutOptions.FillAndExpand,
                            HorizontalTextAlignment=TextAlignment.Center,
                            LineBreakMode=LineBreakMode.WordWrap,
                        }.Row(1).ColumnSpan(2)
                        .Bind(Label.TextProperty, "VideoTitle")
                        .Invoke(label => label.TextColor=Color.White)
                        .Invoke(Label=>Label.VerticalTextAlignment=TextAlignment.Center),
                    }
                };

                // No BindingContext is set here. The hosting items view assigns the item to the
                // tile, and the bindings take their values at that point.
                return grid;
            });
        }
    }

}
