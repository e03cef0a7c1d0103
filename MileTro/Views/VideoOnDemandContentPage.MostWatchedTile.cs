using FFImageLoading.Forms;
using Syncfusion.ListView.XForms;
using Syncfusion.SfNavigationDrawer.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
#if ORIGINAL_DUPLICATE // the class carries this attribute once, in its main piece
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class VideoOnDemandContentPage : ContentPage
    {
#if ORIGINAL_DUPLICATE // the same constructor stands in VideoOnDemandContentPage.xaml.cs
        public VideoOnDemandContentPage()
        {
            InitializeComponent();
        }
#endif

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private object LoadVideoItemTemplate()
        {
            var itemGrid = new Grid
            {
                Padding = new Thickness(1d),
                RowSpacing = 0d
            };

            var gridTap = new TapGestureRecognizer { ClassId = "2" };
            gridTap.Tapped += GridContent_Tapped;
            gridTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            itemGrid.GestureRecognizers.Add(gridTap);

            itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40d) });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var titleBackground = new BoxView
            {
                BackgroundColor = Color.FromRgb(62, 62, 62)
            };
            Grid.SetRow(titleBackground, 1);
            Grid.SetRowSpan(titleBackground, 1);
            Grid.SetColumnSpan(titleBackground, 2);
            itemGrid.Children.Add(titleBackground);

            var videoImage = new CachedImage
            {
                Aspect = Aspect.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                DownsampleToViewSize = true,
                DownsampleWidth = 200d
            };
            Grid.SetRow(videoImage, 0);
            Grid.SetColumnSpan(videoImage, 2);
            videoImage.SetBinding(CachedImage.SourceProperty, "ImageUrl");
            itemGrid.Children.Add(videoImage);

            var premiumLabel = new Label();
            premiumLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPpv");
            premiumLabel.FontFamily = (string)FindResource("NormalFont");
            premiumLabel.TextColor = Color.Red;
            Grid.SetRow(premiumLabel, 0);
            Grid.SetColumn(premiumLabel, 0);
            premiumLabel.VerticalOptions = LayoutOptions.Start;
            premiumLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            premiumLabel.Text = "PREMIUM";
            premiumLabel.Margin = new Thickness(0d, 10d, 0d, 0d);
            premiumLabel.BackgroundColor = Color.Yellow;
            premiumLabel.FontAttributes = FontAttributes.Bold;
            premiumLabel.HorizontalTextAlignment = TextAlignment.Center;
            premiumLabel.FontSize = new OnIdiom<double> { Phone = 12d, Tablet = 20d };
            itemGrid.Children.Add(premiumLabel);

            var moreImage = new Image
            {
                Source = "more.png",
                ClassId = "popup",
                HeightRequest = 25d,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0d, 10d, 0d, 0d)
            };
            Grid.SetColumn(moreImage, 1);
            Grid.SetRow(moreImage, 0);
            var shareTap = new TapGestureRecognizer();
            shareTap.Tapped += ContentPartnersVideoShare_Tapped;
            shareTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            moreImage.GestureRecognizers.Add(shareTap);
            itemGrid.Children.Add(moreImage);

            var titleLabel = new Label();
            Grid.SetRow(titleLabel, 1);
            Grid.SetColumnSpan(titleLabel, 2);
            titleLabel.LineBreakMode = LineBreakMode.WordWrap;
            titleLabel.FontSize = 12d;
            titleLabel.TextColor = Color.White;
            titleLabel.SetBinding(Label.TextProperty, "VideoTitle");
            titleLabel.HorizontalTextAlignment = TextAlignment.Center;
            titleLabel.VerticalTextAlignment = TextAlignment.Center;
            titleLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            titleLabel.FontFamily = (string)FindResource("NormalFont");
            titleLabel.Margin = new Thickness(3d, 0d);
            titleLabel.FontSize = new OnIdiom<double> { Phone = 12d, Tablet = 20d };
            itemGrid.Children.Add(titleLabel);

            return itemGrid;
        }
    }
}
