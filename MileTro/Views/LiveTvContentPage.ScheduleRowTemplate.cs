/*
 * Builds the cell templates for the page's channel list and its seven weekday schedule lists.
 * SetItemTemplates assigns them, and each cell from CreateScheduleItemTemplate is a one-row,
 * two-column grid showing a bound time beside a bound program name.
 */
using MileTro.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    public partial class LiveTvContentPage : ContentPage, FormsControls.Base.IAnimationPage
    {
        // The channel rows (LoadDataTemplate) and the seven schedule lists get their item templates here.
        private void SetItemTemplates()
        {
            ChannelListView.ItemTemplate = LoadDataTemplate();
            foreach (var list in new[] { MonSchedList, TueSchedList, WedSchedList, ThuSchedList, FriSchedList, SatSchedList, SunSchedList })
            {
                // Each list gets its own DataTemplate from a separate call, though all seven
                // produce the same layout.
                list.ItemTemplate = CreateScheduleItemTemplate();
            }
        }

        private DataTemplate CreateScheduleItemTemplate()
        {
            // The factory runs once per realized cell, so every row gets its own grid and labels
            // instead of sharing views.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    BackgroundColor = new Color(0.12941177189350128, 0.12941177189350128, 0.12941177189350128, 1d),
                    ColumnSpacing = 0,
                    HeightRequest = 30,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Star widths split the row 20 to 80. In a 400-unit-wide row, the time column gets
                // 80 and the program column gets 320.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });

                var timeLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.White,
                    FontSize = new OnIdiom<double> { Phone = 14d, Tablet = 25d }
                };
                // A dynamic resource is applied again whenever the "NormalFont" resource entry is
                // replaced, unlike a plain value.
                timeLabel.SetDynamicResource(Label.FontFamilyProperty, "NormalFont");
                // The binding resolves against each item as its binding context, so items need a
                // readable Time property. ProgramName below works the same way.
                timeLabel.SetBinding(Label.TextProperty, "Time");
                Grid.SetRow(timeLabel, 0);
                Grid.SetColumn(timeLabel, 0);
                grid.Children.Add(timeLabel);

                var programLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.Gray,
                    FontSize = new OnIdiom<double> { Phone = 14d, Tablet = 25d },
                    Margin = Device.RuntimePlatform == Device.iOS ? new Thickness(10, 0, 0, 0) : new Thickness(0, 0, 0, 0)
                };
                programLabel.SetDynamicResource(Label.FontFamilyProperty, "NormalFont");
                programLabel.SetBinding(Label.TextProperty, "ProgramName");
                Grid.SetRow(programLabel, 0);
                Grid.SetColumn(programLabel, 1);
                grid.Children.Add(programLabel);

                return new ViewCell { View = grid };
            });
        }
    }
}
