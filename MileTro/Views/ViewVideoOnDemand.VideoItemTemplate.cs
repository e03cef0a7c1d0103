using Plugin.Connectivity;
using System.ComponentModel;
using Syncfusion.DataSource;
using Plugin.LatestVersion;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;

namespace MileTro.Views
{
#if ORIGINAL_DUPLICATE // the class carries this attribute once, in its main piece
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class ViewVideoOnDemand : ContentView, INotifyPropertyChanged
    {
        private View CreateVideoItemView()
        {
            var grid = new Grid
            {
                Padding = new Thickness(1),
                RowSpacing = 0
            };

            var gridTap = new TapGestureRecognizer { ClassId = "1" };
            gridTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            gridTap.Tapped += GridContent_Tapped;
            grid.GestureRecognizers.Add(gridTap);

            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var titleBackground = new BoxView
            {
                BackgroundColor = Color.FromRgb(62, 62, 62)
            };
            Grid.SetRow(titleBackground, 1);
            Grid.SetRowSpan(titleBackground, 1);
            Grid.SetColumnSpan(titleBackground, 2);
            grid.Children.Add(titleBackground);

            var thumbnail = new CachedImage
            {
                Aspect = Aspect.Fill,
                DownsampleHeight = 200,
                DownsampleToViewSize = true,
                HeightRequest = 200,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            thumbnail.SetBinding(CachedImage.SourceProperty, new Binding("ImageUrl"));
            Grid.SetRow(thumbnail, 0);
            Grid.SetColumnSpan(thumbnail, 2);
            grid.Children.Add(thumbnail);

            var premiumLabel = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.Yellow,
                FontAttributes = FontAttributes.Bold,
                FontFamily = LookupStaticResource("NormalFont"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "PREMIUM",
                TextColor = Color.Red,
                VerticalOptions = LayoutOptions.Start,
                FontSize = (double)new OnIdiom<double> { Phone = 12d, Tablet = 20d }
            };
            premiumLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPpv"));
            Grid.SetRow(premiumLabel, 0);
            Grid.SetColumn(premiumLabel, 0);
            grid.Children.Add(premiumLabel);

            var moreImage = new Image
            {
                Margin = new Thickness(0, 10, 0, 0),
                ClassId = "popup",
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = ImageSource.FromFile("more.png"),
                VerticalOptions = LayoutOptions.Start
            };
            var moreTap = new TapGestureRecognizer();
            moreTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            moreTap.Tapped += ContentPartnersVideoShare_Tapped;
            moreImage.GestureRecognizers.Add(moreTap);
            Grid.SetRow(moreImage, 0);
            Grid.SetColumn(moreImage, 1);
            grid.Children.Add(moreImage);

            var titleLabel = new Label
            {
                Margin = new Thickness(3, 0),
                FontFamily = LookupStaticResource("NormalFont"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = (double)new OnIdiom<double> { Phone = 12d, Tablet = 20d }
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("VideoTitle"));
            Grid.SetRow(titleLabel, 1);
            Grid.SetColumnSpan(titleLabel, 2);
            grid.Children.Add(titleLabel);

            return grid;
        }

        private string LookupStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (string)value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return (string)value;
            return null;
        }
    }
}
