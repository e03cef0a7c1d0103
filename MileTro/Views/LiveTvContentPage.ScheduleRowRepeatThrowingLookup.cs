/*
 * Builds the row template for a two-column schedule list in which each row shows a bound time
 * beside a bound program name. Label fonts come from FindResource, which checks the page's
 * resources first, then the application's, and throws if neither has the key.
 */
using System.Collections.Generic;
using MileTro.Services;
using FormsControls.Base;
using Xamarin.Forms;

namespace MileTro.Views
{
    public partial class LiveTvContentPage : ContentPage, IAnimationPage
    {
        private DataTemplate CreateProgramTemplate()
        {
            // The factory runs once per created cell, so each row gets its own grid and labels,
            // and a missing font key throws when a row is built rather than here.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    BackgroundColor = Color.FromHex("#212121"),
                    ColumnSpacing = 0,
                    HeightRequest = 30,
                    RowSpacing = 0
                };
                // Star widths share space proportionally: 20 and 80 give 20% and 80%, so a
                // 300-unit row yields 60 and 240.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
                // The single row has a fixed height of 20 units, inside a grid that requests 30.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });

                var timeLabel = new Label
                {
                    FontFamily = (string)FindResource("NormalFont"),
                    FontSize = 14,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.White
                };
                timeLabel.SetBinding(Label.TextProperty, "Time");
                Grid.SetRow(timeLabel, 0);
                Grid.SetColumn(timeLabel, 0);
                grid.Children.Add(timeLabel);

                // On iOS only, a 10-unit left margin sets the name apart from the time column.
                var programLabel = new Label
                {
                    FontFamily = (string)FindResource("NormalFont"),
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.Gray,
                    Margin = Device.RuntimePlatform == Device.iOS
                        ? new Thickness(10, 0, 0, 0)
                        : new Thickness(0, 0, 0, 0)
                };
                programLabel.SetBinding(Label.TextProperty, "ProgramName");
                Grid.SetRow(programLabel, 0);
                Grid.SetColumn(programLabel, 1);
                grid.Children.Add(programLabel);

                return new ViewCell { View = grid };
            });
        }

        private object FindResource(string key)
        {
            // A key defined on the page wins over the same key defined on the application.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
