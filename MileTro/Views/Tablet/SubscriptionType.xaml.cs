/*
 * Builds a payment address from the tapped plan and the viewer's stored account details, then
 * opens a payment web view. Each plan button, or the label area over it, ends in Button_Pressed.
 * That method maps the button's CommandParameter to a cost and mode string and reads the
 * "UserData" preference. It then closes the topmost modal page and pushes PaymentWebView with the
 * address.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubscriptionType : ContentPage
    {
        public SubscriptionType()
        {
            InitializeComponent();
        }
        void Handle_Navigated(object sender, WebNavigatedEventArgs e) { }

        void Handle_Navigating(object sender, WebNavigatingEventArgs e) { }

        public async void BackCommand(object sender, EventArgs args)
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        }
        private async void Button_Pressed(object sender, EventArgs e)
        {
            Button b = sender as Button;

            // The plan is always taken from the sender button's CommandParameter, which is "1",
            // "2" or "3" for BP1 to BP3.
            object CommandParameter = b.CommandParameter;
            // Assumes the "UserData" preference holds a JSON object with Email, Name and UserId
            // keys.
            JContainer json = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
            
            string cost = "990.00";
            string mode = "Annual Subscription";
            // For example, "2" gives cost "1.00" and mode "Quarterly Subscription", while any
            // other value falls to the default branch.
            switch (CommandParameter as string)
            {
                case "1":
                    {
                        cost = "1.00";
                        mode = "Monthly Subscription";
                        break;
                    }
                case "2":
                    {
                        cost = "1.00";
                        mode = "Quarterly Subscription";
                        break;
                    }
                case "3":
                    {
                        cost = "50.00";
                        mode = "Annually Subscription";
                        break;
                    }
                default:
                    {
                        cost = "990.00";
                        mode = "Annually Subscription";
                        break;
                    }
            }
            // With parameter "3", the address ends in /PHP/50.00/Annually Subscription/3.
            string url = "https://www.streaming-payments.example/mobile-payment/" + json["Email"].ToString() + "/" + json["Name"].ToString() +
                "/" + json["UserId"].ToString() + "/PHP/"  +
                cost + "/" + mode + "/" + CommandParameter;

            // The topmost modal page is popped before PaymentWebView is pushed onto the main
            // page's stack.
            await Application.Current.MainPage.Navigation.PopModalAsync();
            await Application.Current.MainPage.Navigation.PushAsync(new PaymentWebView(url));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Keeps the iOS safe-area insets but sets the top to 20 on every appearance.
            var safeInsets = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());
            safeInsets.Top = 20;
            Padding = safeInsets;
        }

        void Handle_Tapped1(object sender, EventArgs e)
        {
            // Only the sender is read, so passing null for the event arguments is enough.
            Button_Pressed(BP1, null);
        }

        void Handle_Tapped2(object sender, EventArgs e)
        {
            Button_Pressed(BP2, null);
        }

        void Handle_Tapped3(object sender, EventArgs e)
        {
            Button_Pressed(BP3, null);
        }
    }
}
