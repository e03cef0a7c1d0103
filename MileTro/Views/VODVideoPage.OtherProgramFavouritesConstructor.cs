/*
 * Sizes the video player and builds the page's commands before loading the page's components, and
 * supplies a template factory for a close button laid out in a grid. The player height is derived
 * from the main page's width at construction time, so it reflects the width the page has at that
 * moment. The close button's tap is bound by name, so it takes its command from whatever binding
 * context the template instance receives.
 */
using System;
using MileTro.Controls;
using MileTro.CustomControls;
using MileTro.Interfaces;
using MileTro.Models;
using MileTro.PageModels;
using MileTro.Widgets.Scrolling;
using FormsControls.Base;
using Plugin.MtAdmob;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.PopupLayout;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VODVideoPage : ContentPage, IAnimationPage
    {
        public VODVideoPage()
        {
            _playerWidth = Application.Current.MainPage.Width;
            // Keeps a 16:9 ratio, e.g. a width of 360 gives 0.5625 × 360 = 202.5.
            _playerHeight = (9.0 / 16.0) * _playerWidth;

            // settingTap(param) is the can-execute check, so its result decides whether the
            // favourite command may run for that item.
            _addToFavoriteCommand = new Command<VodItem>(async (param) => await addFavoriteTapAsync(param), (param) => settingTap(param));
            _pageCloseCommand = new Command(async () => await closePageAsync());
            _presentSeasonPopupCommand = new Command(presentSeasonPopup);
            _selectSeasonChangedCommand = new Command(onSelectSeasonChangedAsync);
            _changeFavoriteCommand = new Command(async () => await changeFavoriteAsync());

            // Runs after every command field is assigned.
            initializeComponent();
        }

        private DataTemplate createGridCloseButtonTemplate()
        {
            // The factory runs once for each instance the template creates, so each instance gets
            // its own grid, image and gesture recognizer.
            return new DataTemplate(() =>
            {
                var closeTap = new TapGestureRecognizer();
                // The path is resolved against the instance's binding context, which must expose a
                // CloseGridViewCommand property for the tap to work.
                closeTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(CloseGridViewCommand));

                var gridCloseButton = new Image
                {
                    StyleId = "GridCloseButton",
                    Margin = new Thickness(0, 5, 0, 5),
                    BackgroundColor = Color.FromHex("#212121"),
                    HeightRequest = 28,
                    WidthRequest = 28,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Source = "back_white.png"
                };
                // Places the button in row 0, the grid's only occupied row.
                Grid.SetRow(gridCloseButton, 0);
                gridCloseButton.GestureRecognizers.Add(closeTap);

                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                grid.Children.Add(gridCloseButton);
                return grid;
            });
        }
    }
}
