/*
 * Builds the list cell for the programme schedule and a helper that finds a named resource. Each
 * cell is a dark grid of fixed height with one row that holds two labels, bound to the item's Time
 * and ProgramName. The font comes from the helper, which looks in the page's resources first and
 * then in the application's. The helper returns null when neither has the key.
 */
using Xamarin.Auth;
using Server.TMDB;
using MileTro.Services;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Core;
using FormsVideoLibrary;

using System.Net.Http;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;

using MileTro.Models;
using Xamarin.Forms;
using Newtonsoft.Json;
using Xamarin.Auth.XamarinForms;
using CarouselView.FormsPlugin.Abstractions;
using Xamarian.Videofilter;
using static System.Net.Mime.MediaTypeNames;
using FFImageLoading.Forms;
using Syncfusion.XForms.TabView;
using ImageCircle.Forms.Plugin.Abstractions;
using DLToolkit.Forms.Controls;
using static MileTro.Services.Utils;
using LabelHtml.Forms.Plugin.Abstractions;
using Syncfusion.SfRating.XForms;
using MediaManager;
using Syncfusion.XForms.PopupLayout;
using System.Security.Cryptography;
using SQLite;
using static Server.Model.Movie;
using FFImageLoading.Transformations;
using Syncfusion.SfPullToRefresh.XForms;
using RefreshingEventArgs = Syncfusion.SfPullToRefresh.XForms.RefreshingEventArgs;
using PullingChangedEventArgs = Syncfusion.SfPullToRefresh.XForms.PullingChangedEventArgs;

namespace MileTro.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveTvContentPage : ContentPage, IAnimationPage
    {
        // Row of the programme schedule: airing time and programme name.
        private ViewCell CreateScheduleCell()
        {
            var grid = new Grid
            {
                BackgroundColor = Color.FromRgb(33, 33, 33),
                ColumnSpacing = 0,
                HeightRequest = 30,
                RowSpacing = 0
            };
            // The star weights split the width 20 to 80, so a 400-unit-wide cell gives the time
            // column 80 units and the programme column 320.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
            // The single row has an absolute height of 20 inside the grid's requested height of
            // 30.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });

            // If the font key is missing, or its value is not a string, the cast yields null and
            // the label keeps its default font.
            var timeLabel = new Label
            {
                FontFamily = FindStaticResource("NormalFont") as string,
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.White
            };
            // The path is resolved against the item that the list sets as the cell's
            // BindingContext.
            timeLabel.SetBinding(Label.TextProperty, "Time");
            Grid.SetRow(timeLabel, 0);
            Grid.SetColumn(timeLabel, 0);
            grid.Children.Add(timeLabel);

            var programLabel = new Label
            {
                FontFamily = FindStaticResource("NormalFont") as string,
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
        }

        private object FindStaticResource(string key)
        {
            object value;
            // The page's own dictionary wins, so a key defined in both places takes the page's
            // value.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            // Application.Current can be null, so it is checked before its resources are read.
            var app = Xamarin.Forms.Application.Current;
            if (app != null && app.Resources != null && app.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
