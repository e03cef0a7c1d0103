/*
 * Builds the cell template for the live channel list. Each row is a three-column grid: the channel
 * image spans the full height on the left, the status and channel name are stacked in the middle,
 * and a schedule icon sits on the right. All data comes from bindings that are resolved by
 * property name against each row's item.
 */
using Xamarin.Forms;
using MileTro.Services;
using MileTro.Models;

namespace MileTro.Views
{
    public partial class LiveTvContentPage : ContentPage, FormsControls.Base.IAnimationPage
    {
        
        DataTemplate LoadDataTemplate()
        {
            // The factory lambda runs once for each cell the list creates, so every row gets its
            // own grid, labels and tap recognizer rather than sharing one instance.
            return new DataTemplate(() =>
            {
                // Star sizes divide the space in proportion. For a 400-wide cell, the horizontal
                // padding of 5 and 20 leaves 375, which the 50/40/10 columns split into 187.5, 150
                // and 37.5.
                Grid grid = new Grid
                {
                    Padding = new Thickness(5, 5, 20, 5),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    RowDefinitions =
                    {
                        new RowDefinition {Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("33*") },
                        new RowDefinition {Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("33*") },
                        new RowDefinition {Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("34*") },
                        },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition {Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("50*") },
                        new ColumnDefinition {Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("40*") },
                        new ColumnDefinition {Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("10*") }
                    }
                };

                // The 1-unit padding leaves a thin strip of the frame showing around the image, so
                // the bound OutlineColor appears as a border. Aspect.Fill stretches the image to
                // fill the frame.
                Frame frame = new Frame
                {
                    Margin = 0,
                    Padding = 1,
                    BackgroundColor = Color.Transparent,
                    Content = new FFImageLoading.Forms.CachedImage
                    {
                        Aspect = Aspect.Fill,
                        DownsampleHeight = 130,
                        DownsampleToViewSize = true,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    }
                };
                // Spanning all three rows lets the image take the whole height of column 0.
                Grid.SetRowSpan(frame, 3);
                Grid.SetColumn(frame, 0);
                frame.SetBinding(Frame.OutlineColorProperty, "OutlineColor");
                // This binding is set on the nested image, not the frame, because Source belongs
                // to the image.
                frame.Content.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "ImageUrl");

                grid.Children.Add(frame);

                Label statusLabel = new Label
                {
                    FontFamily = (string)Application.Current.Resources["NormalFont"],
                    FontSize = new OnIdiom<double> { Phone = 14, Tablet = 25 },
                    Margin = new Thickness(0, 3, 0, 0)
                };
                statusLabel.SetBinding(Label.TextProperty, "ChannelStatus");
                statusLabel.SetBinding(Label.TextColorProperty, "ColorStatus");

                // The Children.Add overload takes the column first, then the row, so this places
                // the label at column 1, row 0.
                grid.Children.Add(statusLabel, 1, 0);

                // The negative top margin pulls the name upward, closer to the status label in the
                // row above.
                Label channelNameLabel = new Label
                {
                    FontFamily = (string)Application.Current.Resources["BoldFont"],
                    FontSize = new OnIdiom<double> { Phone = 14, Tablet = 25 },
                    Margin = new Thickness(0, -20, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.White
                };
                channelNameLabel.SetBinding(Label.TextProperty, "LiveChannelName");

                grid.Children.Add(channelNameLabel, 1, 1);

                // Opens the description and schedule drawer for this channel (OnTappedSchedule2).
                Image scheduleIcon = new Image { Source = "schedule_white.png", VerticalOptions = LayoutOptions.Center };
                TapGestureRecognizer scheduleTap = new TapGestureRecognizer();
                scheduleTap.Tapped += OnTappedSchedule2;
                scheduleIcon.GestureRecognizers.Add(scheduleTap);
                // The icon shares row 1 with the name but sits in the narrow 10* column.
                grid.Children.Add(scheduleIcon, 2, 1);

                // A ViewCell is used so the list can host this custom grid as the row's content.
                return new ViewCell { View = grid };
            });
        }
                
    }
}
