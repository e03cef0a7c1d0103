/*
 * Builds the row template for a schedule list: each row is a dark two-column grid whose labels
 * bind to the item's Time and ProgramName. Fonts are looked up in the page's resources first, then
 * in the application's.
 */
using Xamarin.Forms;
using FormsControls.Base;

namespace MileTro.Views
{
    public partial class LiveTvContentPage : ContentPage, IAnimationPage
    {
        private DataTemplate CreateScheduleTemplate()
        {
            // The factory runs once for each cell the list creates, so every row gets its own grid
            // and labels rather than sharing views.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    BackgroundColor = Color.FromRgb(33, 33, 33),
                    ColumnSpacing = 0,
                    HeightRequest = 30,
                    RowSpacing = 0
                };
                // The star weights 20 and 80 split the width 1:4, so the time column gets one
                // fifth.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });

                var timeLabel = new Label
                {
                    FontFamily = (string)GetResource("NormalFont"),
                    FontSize = 14,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.White
                };
                timeLabel.SetBinding(Label.TextProperty, "Time");
                grid.Children.Add(timeLabel, 0, 0);

                var programLabel = new Label
                {
                    FontFamily = (string)GetResource("NormalFont"),
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.Gray,
                    Margin = Device.RuntimePlatform == Device.iOS ? new Thickness(10, 0, 0, 0) : new Thickness(0, 0, 0, 0)
                };
                programLabel.SetBinding(Label.TextProperty, "ProgramName");
                grid.Children.Add(programLabel, 1, 0);

                return new ViewCell { View = grid };
            });
        }

        private object GetResource(string key)
        {
            // A key found on the page wins over one found on the application.
            if (Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
