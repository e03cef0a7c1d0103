/*
 * Closes itself once the connection returns: the constructor builds the layout, then subscribes to
 * connectivity changes, and a reported connection pops the top modal page.
 */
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
            CrossConnectivity.Current.ConnectivityChanged += delegate (object sender, ConnectivityChangedEventArgs args)
            {
                // Events reporting a lost connection are ignored.
                if (args.IsConnected)
                {
                    // Pops the top modal of the main page's stack, so this page closes itself only
                    // when it was pushed modally.
                    Application.Current.MainPage.Navigation.PopModalAsync();
                }
            };
        }
    }
}
