/*
 * Builds the landing page from its XAML layout, then starts the connection check without waiting
 * for it; the XAML button's Pressed event calls Button_Pressed.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPage : ContentPage
    {
        public LandingPage()
        {
            // Must run first so the XAML-defined controls exist before later steps.
            InitializeComponent();

            CheckInternetConnection();
        }

        private async Task CheckInternetConnection()
        {
        }

        private void Button_Pressed(object sender, EventArgs e)
        {
        }
    }
}
