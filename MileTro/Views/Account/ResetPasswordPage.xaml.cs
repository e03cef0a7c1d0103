/*
 * Runs a two-step password reset against the app's shared HTTP client and API base address. The
 * first button posts the entered email to /auth/reset. On success it shows the server's "msg" and
 * swaps the request button for the new-password form. The second button posts the email, code and
 * both passwords to /auth/reset_submit. On success it closes the modal and returns the main page's
 * navigation to its root. Both handlers show the loader and disable the form while a request is in
 * flight, and report failures in an alert.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;

namespace MileTro.Views.Account
{
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ResetPasswordPage : global::Xamarin.Forms.ContentPage
    {
        public ResetPasswordPage()
        {
            InitializeComponent();
            // Only on iOS are the four entries given this dark background; other platforms keep
            // whatever the XAML sets.
            if (Device.RuntimePlatform == "iOS")
            {
                Email.BackgroundColor = Color.FromHex("#102541");
                ResetCode.BackgroundColor = Color.FromHex("#102541");
                NewPassword.BackgroundColor = Color.FromHex("#102541");
                RetypePassword.BackgroundColor = Color.FromHex("#102541");
            }
        }

        void ResetPassword(object sender, EventArgs e)
        {
            // The async lambda runs on the UI thread, so the handler returns at once while the
            // request and alerts continue afterwards.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    loader.IsVisible = true;
                    mainForm.IsEnabled = false;
                    // Only the email is sent at this step; an empty or null entry is serialized as
                    // it stands.
                    var passwords =
                        new
                        {
                            email = Email.Text
                        };
                    // StringContent built from a bare string goes out as UTF-8 text/plain, not
                    // application/json.
                    StringContent queryString = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(passwords));
                    HttpResponseMessage responseString = await App.hTTPClient.PostAsync(App.apiLink + "/auth/reset", queryString);
                    // Both branches expect a JSON object carrying "msg"; a body that isn't one, or
                    // lacks that key, throws and ends in the catch, which shows the exception
                    // message instead.
                    if (responseString.IsSuccessStatusCode)
                    {
                        //operation success
                        var response = (Newtonsoft.Json.Linq.JContainer)Newtonsoft.Json.JsonConvert.DeserializeObject(await responseString.Content.ReadAsStringAsync());
                        await DisplayAlert("Success", response["msg"].ToString(), "OK");

                        // Hiding the request button keeps step one from being posted again once
                        // the code form is showing.
                        NewPasswordForm.IsVisible = true;
                        ResetPasswordButton.IsVisible = false;
                        
                    }
                    else
                    {
                        var response = (Newtonsoft.Json.Linq.JContainer)Newtonsoft.Json.JsonConvert.DeserializeObject(await responseString.Content.ReadAsStringAsync());
                        await DisplayAlert("Opps..", response["msg"].ToString(), "OK");
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Opps..", ex.Message, "OK");
                }
                finally
                {
                    // The finally block undoes the busy state on every exit, including a failed
                    // request or a thrown exception.
                    loader.IsVisible = false;
                    mainForm.IsEnabled = true;
                }
            });
        }

        void ResetPasswordSubmit(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    loader.IsVisible = true;
                    mainForm.IsEnabled = false;

                    // An early return inside the try still runs the finally, so the form is
                    // re-enabled after each of these three alerts.
                    if (ResetCode.Text == "" || ResetCode.Text == null)
                    {
                        await DisplayAlert("Opps..", "Reset Code field is required", "OK");
                        return;
                    }
                    if (NewPassword.Text == "" || NewPassword.Text == null)
                    {
                        await DisplayAlert("Opps..", "New Password field is required", "OK");
                        return;
                    }
                    if (RetypePassword.Text == "" || RetypePassword.Text == null)
                    {
                        await DisplayAlert("Opps..", "Retype Password field is required", "OK");
                        return;
                    }
                    // The email is sent again from the still-visible entry, and the two passwords
                    // are not compared here; whether they match is left to the server's reply.
                    var resetPassword =
                        new
                        {
                            email = Email.Text,
                            code = ResetCode.Text,
                            password = NewPassword.Text,
                            confirmpassword = RetypePassword.Text
                        };
                    StringContent queryString = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(resetPassword));
                    HttpResponseMessage responseString = await App.hTTPClient.PostAsync(App.apiLink + "/auth/reset_submit", queryString);
                    if (responseString.IsSuccessStatusCode)
                    {
                        //operation success
                        var response = (Newtonsoft.Json.Linq.JContainer)Newtonsoft.Json.JsonConvert.DeserializeObject(await responseString.Content.ReadAsStringAsync());
                        await DisplayAlert("Success", response["msg"].ToString(), "OK");
                        // The modal is popped first, then the main page's own stack is cleared
                        // back to its root.
                        await Application.Current.MainPage.Navigation.PopModalAsync(true);
                        await Application.Current.MainPage.Navigation.PopToRootAsync();
                    }
                    else
                    {
                        var response = (Newtonsoft.Json.Linq.JContainer)Newtonsoft.Json.JsonConvert.DeserializeObject(await responseString.Content.ReadAsStringAsync());
                        await DisplayAlert("Opps..", response["msg"].ToString(), "OK");
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Opps..", ex.Message, "OK");
                }
                finally
                {
                    loader.IsVisible = false;
                    mainForm.IsEnabled = true;
                }
            });
        }
    }
}
