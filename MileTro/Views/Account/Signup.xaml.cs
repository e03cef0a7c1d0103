/*
 * Drives a two-step sign-up. Submit_Pressed requires the terms checkbox, then toRegister validates
 * e-mail, name and password and posts them to the register endpoint. Any success message other
 * than the duplicate-email one swaps the submit button for the activation-code section.
 * Confirm_Register then resends the same fields plus the code and pops to the root page on
 * success. The page is its own binding context, so IsBusy drives the spinner, and every outcome
 * clears it and re-enables the button that started it.
 */
namespace MileTro.Views.Account {
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Signup : global::Xamarin.Forms.ContentPage {

		/// <summary>
		/// Set only by CheckBox_StateChanged; Submit_Pressed refuses to register while it is false.
		/// </summary>
		private bool isTermAccepted;
		public Signup()
		{
			InitializeComponent();
			// Binding the page to itself lets the spinner's IsVisible and IsRunning bindings
			// follow the page's own IsBusy.
			this.BindingContext = this;

			// On iOS the entries get the page's background colour, #102541, so they blend with it.
			if (Device.RuntimePlatform == "iOS")
            {
				Email.BackgroundColor = Color.FromHex("#102541");
				Name.BackgroundColor = Color.FromHex("#102541");
				ConfirmPassword.BackgroundColor = Color.FromHex("#102541");
				Password.BackgroundColor = Color.FromHex("#102541");
				ActivationCode.BackgroundColor = Color.FromHex("#102541");
            }

			IsBusy = false;
		}

		private async void Login_Pressed(object sender, EventArgs e)
		{
			await Application.Current.MainPage.Navigation.PopModalAsync(true);
			await Application.Current.MainPage.Navigation.PushAsync(new Login());
		}

		/// <summary>
		/// SubmitButton is disabled before the one-second delay, so a second press cannot start
		/// another registration; toRegister re-enables it on every exit.
		/// </summary>
		private async void Submit_Pressed(object sender, EventArgs e)
		{
			if (!isTermAccepted)
			{
				await DisplayAlert("Opps..", "Please indicate that you have read and agree to the Terms and Conditions and Privacy Policy.", "OK");
				return;
			}

			try
			{
				IsBusy = true;
				SubmitButton.IsEnabled = false;
				await Task.Delay(1000);
				await toRegister().ConfigureAwait(false);
			}
			catch (Exception er)
			{
				IsBusy = false;
				Device.BeginInvokeOnMainThread(() => SubmitButton.IsEnabled = true);
			}
		}

		private async void Confirm_Register(object sender, EventArgs e)
        {
			try
			{
				IsBusy = true;
				ActivationCodeSubmit.IsEnabled = false;
				await Task.Delay(1000);
				await toConfirmRegister().ConfigureAwait(false);
			}
			catch (Exception er)
			{
				IsBusy = false;
			}
		}

		/// <summary>
		/// Checks run in order and stop at the first failure, showing one alert and restoring
		/// IsBusy and the button. Example: the name "Ann-Marie" fails because a hyphen is not a
		/// letter, dot, comma or whitespace, and the password "abc12345" has exactly 8 characters,
		/// so it passes the length check.
		/// </summary>
		async Task toRegister()
        {
			if (Email.Text == "" || Email.Text == null)
			{
				await DisplayAlert("Email is required", "Please input your email address", "OK");
				IsBusy = false;
				SubmitButton.IsEnabled = true;
				return;
			}

			// With the 250 ms timeout, a slow match throws RegexMatchTimeoutException, which
			// reaches the catch in Submit_Pressed.
			if (!System.Text.RegularExpressions.Regex.IsMatch(Email.Text, @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", System.Text.RegularExpressions.RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
			{
				await DisplayAlert("Email is not valid", "Please input a valid email address", "OK");
				IsBusy = false;
				SubmitButton.IsEnabled = true;
				return;
			}

			// A null name becomes "", so the match returns false instead of throwing.
			if (!System.Text.RegularExpressions.Regex.IsMatch(Name.Text ?? "", @"^[a-zA-Z.,\s]+$", System.Text.RegularExpressions.RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
			{
				await DisplayAlert("Full Name is not valid", "Please input a valid full name", "OK");
				IsBusy = false;
				SubmitButton.IsEnabled = true;
				return;
			}

			if (Password.Text == "" || Password.Text == null)
			{
				await DisplayAlert("Password is required", "Please input your password", "OK");
				IsBusy = false;
				SubmitButton.IsEnabled = true;
				return;
			}

			if (Password.Text.Length < 8)
			{
				await DisplayAlert("Password Validation", "Please input 8 characters or more for your password", "OK");
				IsBusy = false;
				SubmitButton.IsEnabled = true;
				return;
			}

			if (Password.Text != ConfirmPassword.Text)
			{
				await DisplayAlert("Password not matched", "Please check your password", "OK");
				IsBusy = false;
				SubmitButton.IsEnabled = true;
				return;
			}

			// The request is queued to the main thread, so toRegister returns before the server
			// answers; the queued block itself clears IsBusy and re-enables the button.
			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					StringContent param = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new { email = Email.Text, name = Name.Text, password = Password.Text }));
					HttpResponseMessage response = await App.hTTPClient.PostAsync(App.apiLink + "/register", param);

					JContainer o = (JContainer)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
					if (response.IsSuccessStatusCode)
					{
						// A success status can still carry the "Email already exist" message, so
						// only other messages move on to the activation step. The fill-up fields
						// stay shown but disabled, keeping their values for the second request.
						if (!object.Equals(o["msg"].ToString(), "Email already exist"))
						{
							await DisplayAlert("Success", o["msg"].ToString(), "OK");
							IsBusy = false;
							RegisterButton.IsVisible = false;
							FillupForm.IsEnabled = false;
							ConfirmRegisterForm.IsVisible = true;
							SubmitButton.IsEnabled = true;
						}
						else
						{
							await DisplayAlert("Oopps", o["msg"].ToString(), "OK");
							IsBusy = false;
							SubmitButton.IsEnabled = true;
						}
					}
					else
					{
						IsBusy = false;
						await DisplayAlert("Opps..", o["msg"].ToString(), "OK");
						SubmitButton.IsEnabled = true;
					}
				}
				catch (Exception er)
				{
					IsBusy = false;
					SubmitButton.IsEnabled = true;
					await DisplayAlert("Opps..", "Registration failed. Please try again.", "OK");
				}
			});
        }

		async Task toConfirmRegister()
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					// Email, name and password are read again from the disabled fill-up fields, so
					// they must keep their text after the first step.
					StringContent param = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new { email = Email.Text, name = Name.Text, password = Password.Text, activationCode = ActivationCode.Text }));
					HttpResponseMessage response = await App.hTTPClient.PostAsync(App.apiLink + "/register-submit-new", param);

					JContainer o = (JContainer)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
					if (response.IsSuccessStatusCode)
					{
						IsBusy = false;
						await DisplayAlert("Success", "Registration Successfully", "OK");
						ActivationCodeSubmit.IsEnabled = true;
						await Application.Current.MainPage.Navigation.PopModalAsync(true);
						await Application.Current.MainPage.Navigation.PopToRootAsync();
					}
					else
					{
						IsBusy = false;
						await DisplayAlert("Opps..", o["msg"].ToString(), "OK");
						ActivationCodeSubmit.IsEnabled = true;
					}
				}
				catch (Exception er)
				{
					IsBusy = false;
					ActivationCodeSubmit.IsEnabled = true;
				}
			});
		}

		private async void toPolicy(object sender, EventArgs e)
		{
			await Application.Current.MainPage.Navigation.PopModalAsync();
			await Application.Current.MainPage.Navigation.PushAsync(new Menus.PolicyPage());
		}

		private async void toTerms(object sender, EventArgs e)
		{
			await Application.Current.MainPage.Navigation.PopModalAsync();
			await Application.Current.MainPage.Navigation.PushAsync(new Menus.TermsPage());
		}
		/// <summary>
		/// A null state counts as not accepted, the same as an unchecked box.
		/// </summary>
		private void CheckBox_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
		{
			if (e.IsChecked != null && e.IsChecked == true)
				isTermAccepted = true;
			else if (e.IsChecked != null && e.IsChecked == false)
				isTermAccepted = false;
			else
				isTermAccepted = false;
		}
    }
}
