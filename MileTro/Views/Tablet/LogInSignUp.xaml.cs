/*
 * Code-behind for the tablet login/sign-up page, covering registration confirmation, password
 * reset, back navigation, links to Policy and Terms, and the terms checkbox. Registration and both
 * reset steps build a JSON body from the page's entry fields. Each posts it through the shared
 * App.hTTPClient to an endpoint under App.apiLink, then shows a success alert or the server's
 * "msg" text. Password reset takes two steps: ProcessResetPassword asks for a code and reveals
 * NewPasswordForm, and then ResetPasswordSubmit sends that code with the new password. The network
 * work runs inside Device.BeginInvokeOnMainThread, so entry values and alerts are handled on the
 * UI thread.
 */
using FormsControls.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;

namespace MileTro.Views.Tablet
{
    public partial class LogInSignUp : ContentPage, IAnimationPage
    {
        /// <summary>
        /// This returns as soon as the lambda is queued on the main thread, so awaiting it does not
        /// wait for the request or its alerts. Every outcome, including an exception, clears IsBusy
        /// and re-enables ActivationCodeSubmit.
        /// </summary>
        async Task toConfirmRegister()
        {

            Device.BeginInvokeOnMainThread(async () =>
            {

                try
                {
                    var content = new StringContent(JsonConvert.SerializeObject(new
                    {
                        email = this.SignupEmail.Text,
                        fname = this.SignupName.Text,
                        password = this.SignupPassword.Text,
                        activationcode = this.ActivationCode.Text
                    }));
                    HttpResponseMessage response = await App.hTTPClient.PostAsync(App.apiLink + "/register-submit-new", content);
                    // The body is parsed before the status check. A reply that is not JSON, on
                    // success or on failure, lands in the catch, which re-enables the button
                    // without showing any alert.
                    dynamic item = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                    if (response.IsSuccessStatusCode)
                    {
                        IsBusy = false;
                        await DisplayAlert("Success", "Registration Successfully", "OK");
                        ActivationCodeSubmit.IsEnabled = true;
                        await Application.Current.MainPage.Navigation.PopToRootAsync();
                    }
                    else
                    {
                        IsBusy = false;
                        await DisplayAlert("Opps..", $"{item["msg"]}", "OK");
                        ActivationCodeSubmit.IsEnabled = true;
                    }
                }
                catch (Exception)
                {
                    IsBusy = false;
                    ActivationCodeSubmit.IsEnabled = true;
                }
            });

        }

        public void BackToLogin_Pressed(object sender, EventArgs args)
        {
            // Selects the first tab of tabView without leaving the page.
            this.tabView.SelectedIndex = 0;
        }

        /// <summary>
        /// This is the first step of a reset, and only the email is sent. On success the server's
        /// msg is shown, NewPasswordForm is revealed and ResetPasswordButton is hidden, so the user
        /// continues with ResetPasswordSubmit. Failures and exceptions leave the form as it was and
        /// show either the server's msg or the exception message.
        /// </summary>
        private void ProcessResetPassword(object sender, EventArgs e)
        {

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var content = new StringContent(JsonConvert.SerializeObject(new
                    {
                        Email = Email.Text
                    }));
                    HttpResponseMessage response = await App.hTTPClient.PostAsync(App.apiLink + "/auth/reset", content);
                    if (response.IsSuccessStatusCode)
                    {

                        dynamic item = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());

                        await DisplayAlert("Success", $"{item["msg"]}", "OK");
                        NewPasswordForm.IsVisible = true;
                        ResetPasswordButton.IsVisible = false;

                    }
                    else
                    {
                        dynamic item = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                        IsBusy = false;
                        await DisplayAlert("Opps..", $"{item["msg"]}", "OK");

                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Opps..", ex.Message, "OK");
                }
            });


        }

        private void ResetPasswordSubmit(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Each required field is rejected when null or empty, but whitespace-only text
                    // passes and is sent as typed. The checks run in form order, so only the first
                    // missing field is reported.
                    if (this.ResetCode.Text == "" || this.ResetCode.Text == null)
                    {
                        await DisplayAlert("Opps..", "Reset Code field is required", "OK");
                        return;
                    }
                    if (this.NewPassword.Text == "" || this.NewPassword.Text == null)
                    {
                        await DisplayAlert("Opps..", "New Password field is required", "OK");
                        return;
                    }
                    if (this.RetypePassword.Text == "" || this.RetypePassword.Text == null)
                    {
                        await DisplayAlert("Opps..", "Retype Password field is required", "OK");
                        return;
                    }

                    // Email is read from the same entry that ProcessResetPassword sent. If it is
                    // edited between the two steps, a different address goes out with the code.
                    var content = new StringContent(JsonConvert.SerializeObject(new
                    {
                        Email = Email.Text,
                        resetCode = ResetCode.Text,
                        newPassword = NewPassword.Text,
                        retypePassword = RetypePassword.Text,

                    }));
                    HttpResponseMessage response = await App.hTTPClient.PostAsync(App.apiLink + "/auth/reset_submit", content);
                    if (response.IsSuccessStatusCode)
                    {

                        dynamic item = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());

                        await DisplayAlert("Success", $"{item["msg"]}", "OK");
                        // The unanimated PopAsync removes this page first, and PopToRootAsync then
                        // clears whatever is left above the root.
                        await Application.Current.MainPage.Navigation.PopAsync(false);
                        await Application.Current.MainPage.Navigation.PopToRootAsync();

                    }
                    else
                    {
                        dynamic item = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());

                        IsBusy = false;
                        await DisplayAlert("Opps..", $"{item["msg"]}", "OK");

                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Opps..", ex.Message, "OK");
                }
            });

        }

        /// <summary>
        /// Sends the "d" message with this page as sender, then removes stored preference keys
        /// before popping. Among them is "live_object", which the live TV tap handlers set before
        /// sending a guest here. The four vod_* keys are removed only when vod_permalink exists.
        /// </summary>
        public async void BackCommand(object sender, EventArgs args)
        {
            MessagingCenter.Send(this, "d");
            if (Preferences.ContainsKey("Full Video"))
            {
                Preferences.Remove("Full Video");
            }
            if (Preferences.ContainsKey("live_object"))
            {
                Preferences.Remove("live_object");
            }
            if (Preferences.ContainsKey("vod_permalink"))
            {
                Preferences.Remove("vod_permalink");
                Preferences.Remove("vod_genre");
                Preferences.Remove("vod_image_url");
                Preferences.Remove("vod_partner_name");
            }
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        /// <summary>
        /// Pops this page and then pushes Policy onto the stack that remains. Policy takes this
        /// page's place, so going back from it skips this page.
        /// </summary>
        private async void toPolicy(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopAsync();

            await Application.Current.MainPage.Navigation.PushAsync(new Policy());
        }

        /// <summary>
        /// Same replace-in-place navigation as toPolicy, but for Terms.
        /// </summary>
        private async void toTerms(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopAsync();

            await Application.Current.MainPage.Navigation.PushAsync(new Terms());
        }

        /// <summary>
        /// e.IsChecked is nullable: true sets isTermAccepted to true, while false and null
        /// (indeterminate) both set it to false. For example, a box that goes from true to
        /// indeterminate ends with isTermAccepted false.
        /// </summary>
        private void CheckBox_StateChanged(object sender, StateChangedEventArgs e)
        {
            if (e.IsChecked != null)
            {
                if (e.IsChecked == true)
                {
                    isTermAccepted = true;
                }
            }
            if (e.IsChecked != null)
            {

                if (e.IsChecked == false)
                {
                    isTermAccepted = false;
                }
            }
            else
                isTermAccepted = false;

        }
    }
}
