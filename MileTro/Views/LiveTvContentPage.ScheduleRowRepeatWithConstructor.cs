/*
 * Builds the rows of the live TV schedule list: a data template whose factory makes a two-column
 * grid holding a time label and a program-name label, bound to each item's Time and ProgramName.
 * Both labels get their font from GetStaticResource, which looks in the page's resources before
 * the application's.
 */
using System.Net.Http;
using System.Net.Mime;
using FFImageLoading;
using Foundation;
using Plugin.Connectivity;
using Syncfusion.SfPopupLayout.XForms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;



namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveTvContentPage : ContentPage, FormsControls.Base.IAnimationPage
    {
        public LiveTvContentPage ()
        {
            InitializeComponent ();
          
        }

        private DataTemplate CreateScheduleItemTemplate()
        {
            // The factory runs once for each cell created, so every row gets its own grid and
            // labels.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    BackgroundColor = Color.FromRgb(33, 33, 33),
                    ColumnSpacing = 0,
                    HeightRequest = 30,
                    RowSpacing = 0
                };
                // Star widths split the row 20:80, so a list 400 units wide gives the time column
                // 80 and the program column 320.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });

                var timeLabel = new Label
                {
                    FontFamily = (string)GetStaticResource("NormalFont"),
                    FontSize = 14,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.White
                };
                timeLabel.SetBinding(Label.TextProperty, "Time");
                Grid.SetRow(timeLabel, 0);
                Grid.SetColumn(timeLabel, 0);
                grid.Children.Add(timeLabel);

                var programLabel = new Label
                {
                    FontFamily = (string)GetStaticResource("NormalFont"),
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.Gray,
                    Margin = Device.RuntimePlatform == Device.iOS ? new Thickness(10, 0, 0, 0) : new Thickness(0, 0, 0, 0)
                };
                programLabel.SetBinding(Label.TextProperty, "ProgramName");
                Grid.SetRow(programLabel, 0);
                Grid.SetColumn(programLabel, 1);
                grid.Children.Add(programLabel);

                return new ViewCell { View = grid };
            });
        }

        private object GetStaticResource(string key)
        {
            // An entry on the page wins over an application entry with the same key. The null
            // check covers a page with no local dictionary.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
