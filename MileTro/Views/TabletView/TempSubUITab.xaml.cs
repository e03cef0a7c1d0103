/*
 * Code-behind for the subscription page: when shown, it records "Subscription" in the shared
 * App.currentOpenView and, on iOS only, applies safe-area padding with its top fixed at 30.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace MileTro.Views.TabletView
{
    public partial class TempSubUITab : ContentPage
    {
        public TempSubUITab()
        {
            InitializeComponent();
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.currentOpenView = "Subscription";
            var padding = On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
            // Thickness is a struct, so this changes only the local copy; the other three sides
            // keep the reported safe-area insets.
            padding.Top = 30;
            if (Device.RuntimePlatform == "iOS")
            {
                Padding = padding;
            }

        }
    }
}
