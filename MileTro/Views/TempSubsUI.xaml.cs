/*
 * Each time the page appears, it records itself as the open view and, on iOS only, pads itself by
 * the safe-area insets with the top fixed at 30.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TempSubsUI : ContentPage
	{
		public TempSubsUI()
		{
			InitializeComponent();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.currentOpenView = "Subscription";
            var safeInsets = On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
            // Only the top is replaced; left, right and bottom keep the device insets.
            safeInsets.Top = 30;
            if (Device.RuntimePlatform == "iOS")
            {
                this.Padding = safeInsets;
            }
        }
	}
}
