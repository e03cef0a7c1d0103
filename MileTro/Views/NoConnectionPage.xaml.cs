/*
 * Closes itself once the connection returns: the constructor builds the layout, then subscribes to
 * connectivity changes, and a reported connection pops this page while it is the top modal page.
 */
using System.Linq;
using MileTro.Views;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoConnectionPage : ContentPage
    {
        public NoConnectionPage()
        {
            InitializeComponent();
            CheckForConnection();
        }

        public void CheckForConnection()
        {
            CrossConnectivity.Current.ConnectivityChanged -= OnConnectivityChanged;
            CrossConnectivity.Current.ConnectivityChanged += OnConnectivityChanged;
        }

        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs args)
        {
            // Events reporting a lost connection are ignored.
            if (args.IsConnected)
            {
                CrossConnectivity.Current.ConnectivityChanged -= OnConnectivityChanged;
                // Pops the top modal of the main page's stack only while that is this page, so
                // a modal above it or one left after another handler closed it stays.
                if (Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() == this)
                    Application.Current.MainPage.Navigation.PopModalAsync();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CheckForConnection();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            CrossConnectivity.Current.ConnectivityChanged -= OnConnectivityChanged;
        }
    }
}
