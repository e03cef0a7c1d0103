/*
 * Hosts a web view that opens a fixed portal address and keeps the device in landscape, asking the
 * orientation service again at construction and on every navigation event. While a page loads, a
 * busy indicator sized to the main page is shown; once loaded it is hidden and shrunk to zero.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabletWebView : ContentPage
    {
        private async void Handle_Navigated(object sender, WebNavigatedEventArgs e)
        {
            BusyIndicator.IsVisible = false;
            Browser.IsVisible = true;
            BusyIndicator.HeightRequest = 0;
            BusyIndicator.WidthRequest = 0;
            DependencyService.Get<IOrientationService>().Landscape();
        }

        private async void Handle_Navigating(object sender, WebNavigatingEventArgs e)
        {
            BusyIndicator.HeightRequest = Xamarin.Forms.Application.Current.MainPage.Height;
            BusyIndicator.WidthRequest = Xamarin.Forms.Application.Current.MainPage.Width;
            BusyIndicator.IsVisible = true;
            DependencyService.Get<IOrientationService>().Landscape();
            // The navigation bar is hidden inside the portal and shown for any other address,
            // giving access to the back button.
            if (e.Url.StartsWith("https://www.tvportal.example/"))
            {
                NaviBar.IsVisible = false;
            }
            else
            {
                NaviBar.IsVisible = true;
            }
        }

        public async void BackCommand(object sender, EventArgs args)
        {
            // Does nothing when the browser has no history.
            if (Browser.CanGoBack)
            {
                Browser.GoBack();
            }
        }


        public TabletWebView()
        {
            InitializeComponent();
            DependencyService.Get<IOrientationService>().Landscape();
            
           

            // Assigning the source starts the first load, which raises the navigating and
            // navigated handlers.
            Browser.Source = "https://www.tvportal.example/";

        }
    }
}
