/*
 * Shows the signed-in user's profile and subscription. It reads the name and email from the JSON
 * stored under the "UserData" preference, asks the API for the current subscription and the
 * subscription history, and switches between a profile panel and a subscription panel. The
 * constructor builds the UI, starts the data loads, sets the logged-in layout and picks the
 * starting panel, and OnAppearing reloads the details each time the page shows. GetUserDetails
 * fills userEmail and userIsSubscribed, and the account-deletion prompt and request then read
 * them. A successful deletion clears the stored user data and returns to the root page.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FormsControls.Base;

namespace MileTro.Views.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyProfile : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Used only after a successful account deletion, where resetData("all") is called on it.
        /// </summary>
        BEAM beam;
        /// <summary>
        /// Set to true only when the subscription check in GetUserDetails succeeds;
        /// ShowDeletePrompt reads it to choose which prompt to open.
        /// </summary>
        bool userIsSubscribed;
        /// <summary>
        /// Starts empty and is filled from the stored user data by GetUserDetails; DeleteAccount
        /// sends it as the email query value.
        /// </summary>
        string userEmail;

        /// <summary>
        /// Get-only property, so it can be assigned only in the constructor; it supplies the slide
        /// animation that the IAnimationPage interface asks for.
        /// </summary>
        public IPageAnimation PageAnimation { get; }

        /// <summary>
        /// Empty hooks the IAnimationPage interface requires; nothing happens at animation start or
        /// end.
        /// </summary>
        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        /// <summary>
        /// page must not be null, because Equals is called on it; "sub" opens the subscription
        /// panel and any other value opens the profile panel.
        /// </summary>
        public MyProfile(string page)
        {
            beam = new BEAM();
            userEmail = "";
            this.PageAnimation = new SlidePageAnimation
            {
                Duration = AnimationDuration.Short,
                Subtype = AnimationSubtype.FromLeft
            };

            // Must run before any named XAML element is touched by the calls below.
            InitializeComponent();

            // GetUserDetails is async void, so the constructor goes on before the HTTP reply
            // arrives and the labels are filled in later.
            GetUserDetails();
            CheckIfUserLoggedIn();

            // String.Equals here is case-sensitive and ordinal, so "Sub" would open the profile
            // panel.
            if (page.Equals("sub"))
            {
                sub();
            }
            else
            {
                profile();
            }

            // Also async void; history rows appear whenever the request completes.
            populateSubscriptionHistory();

            // Makes bindings in the XAML resolve against this page instance.
            this.BindingContext = this;
        }

        /// <summary>
        /// This method fetches the list of subscription history of the user.
        /// </summary>
        private async void populateSubscriptionHistory()
        {
            // With no stored user the history grid is left as defined in XAML.
            if (!Preferences.ContainsKey("UserData"))
            {
                return;
            }

            try
            {
            dynamic DeserData = JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));

            // The email is URL-escaped before being placed in the query string.
            HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/get/subscription-history?email=" + Uri.EscapeDataString(DeserData["Email"].ToString())));
            if (response.IsSuccessStatusCode)
            {
                dynamic deserializeData = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                // The success body is walked as a JSON array, and each element becomes one grid
                // row.
                foreach (dynamic data in deserializeData)
                {
                    // The count taken before adding gives the new row's index: with two existing
                    // row definitions, count is 2 and this record's three labels go into row 2.
                    int count = subscriptionHistory.RowDefinitions.Count();
                    // Each label below is placed by its column index, not by the order it is
                    // added: 0 is the date, 1 the remarks, 2 the amount.
                    subscriptionHistory.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                    //payment remarks column
                    subscriptionHistory.Children.Add(
                        new Label
                        {
                            Text = data["payment_remarks"].ToString(),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            HorizontalTextAlignment = TextAlignment.Center,
                            FontSize = 12,
                            Style = (Style)Application.Current.Resources["CenturyGothic"],
                            TextColor = Color.Gray
                        }, 1, count);

                    //date subscribed column
                    subscriptionHistory.Children.Add(
                        new Label
                        {
                            Text = data["subscribed_date"].ToString(),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            HorizontalTextAlignment = TextAlignment.Center,
                            FontSize = 12,
                            Style = (Style)Application.Current.Resources["CenturyGothic"],
                            TextColor = Color.Gray
                        }, 0, count);

                    //amount column
                    subscriptionHistory.Children.Add(
                        new Label
                        {
                            Text = data["payment_amount"].ToString(),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            HorizontalTextAlignment = TextAlignment.End,
                            FontSize = 12,
                            Style = (Style)Application.Current.Resources["CenturyGothic"],
                            TextColor = Color.Gray
                        }, 2, count);
                }
            }
            else
            {
                // On a non-success status the body is read as an object with a "msg" field, shown
                // as a single message row.
                dynamic deserializeData = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                subscriptionHistory.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                var label = new Label
                {
                    Text = deserializeData["msg"].ToString(),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 12,
                    Style = (Style)Application.Current.Resources["CenturyGothic"],
                    TextColor = Color.Gray
                };

                // The message goes into column 0 of row 1 and spans all three columns.
                subscriptionHistory.Children.Add(label, 0, 1);
                Grid.SetColumnSpan(label, 3);
            }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Invoked when "Subscribe Now" is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public async void subNowPressed(System.Object sender, System.EventArgs args)
        {
            // Opened modally with false as its argument.
            await Navigation.PushModalAsync(new Subscription(false));
        }

        /// <summary>
        /// sub and profile mirror each other, swapping the two buttons' colors and showing exactly
        /// one of FavoritesGrid and AllContactsGrid.
        /// </summary>
        private void sub()
        {
            SubsButton.TextColor = Color.FromHex("#102541");
            SubsButton.BackgroundColor = Color.White;

            AllContactsGrid.IsVisible = false;

            AboutButton.TextColor = Color.White;
            AboutButton.BackgroundColor = Color.FromHex("#102541");

            FavoritesGrid.IsVisible = true;
        }

        private void profile()
        {
            SubsButton.TextColor = Color.White;
            SubsButton.BackgroundColor = Color.FromHex("#102541");

            AllContactsGrid.IsVisible = true;

            AboutButton.TextColor = Color.FromHex("#102541");
            AboutButton.BackgroundColor = Color.White;

            FavoritesGrid.IsVisible = false;
        }

        /// <summary>
        /// Runs from the constructor and again from every OnAppearing, so on first display it is
        /// started twice. If no user is stored, nothing is requested and only the finally block
        /// runs.
        /// </summary>
        public async void GetUserDetails()
        {
            try
            {
                if (Preferences.ContainsKey("UserData"))
                {
                    dynamic DeserData = JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
                    FullName.Text = DeserData["Name"].ToString();
                    Email.Text = DeserData["Email"].ToString();

                    userEmail = DeserData["Email"].ToString();

                    HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/check_user_subscriptionV2?email=" + DeserData["Email"].ToString()));
                    if (response.IsSuccessStatusCode)
                    {
                        dynamic deserializeData = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                        Type.Text = deserializeData["payment_remarks"].ToString();
                        DateSubscribed.Text = deserializeData["date_subscribed"].ToString();
                        DueDate.Text = deserializeData["expiration_date"].ToString();
                        // An active subscription hides the "Subscribe Now" control and marks the
                        // user as subscribed for the delete prompt.
                        subNow.IsVisible = false;
                        userIsSubscribed = true;
                    }
                    else
                    {
                        // Any non-success status is treated as having no subscription, and the
                        // date labels are hidden.
                        Type.Text = "No Active Subscription";
                        DateSubscribed.IsVisible = false;
                        DueDate.IsVisible = false;
                        subNow.IsVisible = true;
                    }
                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                // Runs whatever the outcome above; any exception from Cancel is swallowed here, so
                // it cannot escape this async void method.
                try
                {
                    App.subsToken.Cancel();
                }
                catch (Exception ee)
                {

                }
            }
        }

        private void AboutButton_Pressed(System.Object sender, System.EventArgs e)
        {
            profile();
        }

        private void SubsButton_Pressed(System.Object sender, System.EventArgs e)
        {
            sub();
        }

        public void OpenSearchCommand(System.Object sender, System.EventArgs args)
        {
            this.Navigation.PushAsync(new Search(SearchValue.Text));
        }

        private void Login_Pressed(System.Object sender, System.EventArgs e)
        {
            this.Navigation.PushAsync(new LogInSignUp(0));
        }

        private void Signup_Pressed(System.Object sender, System.EventArgs e)
        {
            this.Navigation.PushAsync(new LogInSignUp(1));
        }

        /// <summary>
        /// Login state is judged only by whether the "UserData" preference exists; the return value
        /// mirrors the visibility that was set.
        /// </summary>
        private bool CheckIfUserLoggedIn()
        {
            bool IsLoggedIn = false;
            if (Preferences.ContainsKey("UserData"))
            {
                LoginSignupGrid.IsVisible = false;
                Searcher.IsVisible = true;
                IsLoggedIn = true;
            }
            else
            {
                LoginSignupGrid.IsVisible = true;
                Searcher.IsVisible = false;
                IsLoggedIn = false;
            }
            return IsLoggedIn;
        }

        /// <summary>
        /// Override the OnAppearing of the page
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Sends the "PreventPortrait" message with this page as sender, for any subscriber
            // registered for MyProfile.
            MessagingCenter.Send<MyProfile>(this, "PreventPortrait");
            GetUserDetails();
            // Records this page as the currently open view in shared App state.
            App.currentOpenView = "MyProfile";
        }

        /// <summary>
        /// This method shows the delete prompt when delete account button is clicked.
        /// </summary>
        private void ShowDeletePrompt(System.Object sender, System.EventArgs e)
        {
            // A subscribed user sees the existing-subscription prompt instead, so the delete
            // confirmation is reached only when userIsSubscribed is false.
            if (userIsSubscribed)
            {
                existingSubscriptionPrompt.IsVisible = true;
            }
            else
            {
                deleteAccountPrompt.IsVisible = true;
            }
        }

        /// <summary>
        /// This method deletes the account that is currently being used and clears all data associated with it.
        /// </summary>
        private async void DeleteAccount(System.Object sender, System.EventArgs e)
        {
            // Both a non-success status and any thrown exception end the same way: the loading
            // overlay is hidden and the same failure alert is shown.
            try
            {
                deleteAccountPrompt.IsVisible = false;
                LoadingView.IsVisible = true;
                IsBusyLoading.IsVisible = true;
                // Uses the userEmail value captured by GetUserDetails, escaped into the query
                // string.
                HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/delete_user?email=" + Uri.EscapeDataString(userEmail)));
                if (response.IsSuccessStatusCode)
                {
                    // Cancels both App tokens; anything raised here, including the explicit
                    // TaskCanceledException, is caught locally so the cleanup below still runs.
                    try
                    {
                        App.subsToken.Cancel();
                        App.ratingToken.Cancel();
                        throw new TaskCanceledException(App.TASK);
                    }
                    catch (Exception ee)
                    {

                    }
                    // Removing "UserData" is what CheckIfUserLoggedIn and the data loaders test
                    // for, so afterwards the app treats the user as logged out.
                    Preferences.Remove("UserData");
                    Application.Current.Properties.Remove("PromptRemaining");
                    // Writes the removal of "PromptRemaining" to storage; without the save it
                    // would change only in memory.
                    await Application.Current.SavePropertiesAsync();
                    beam.resetData("all");
                    LoadingView.IsVisible = false;
                    IsBusyLoading.IsVisible = false;
                    // The overlay is hidden before navigation, and the stack of
                    // Application.Current.MainPage is popped back to its root page.
                    await Application.Current.MainPage.Navigation.PopToRootAsync();
                }
                else
                {
                    LoadingView.IsVisible = false;
                    IsBusyLoading.IsVisible = false;
                    await DisplayAlert("Deletion Failed", "Please try again later.", "OK");
                }
            }
            catch (Exception ex)
            {
                LoadingView.IsVisible = false;
                IsBusyLoading.IsVisible = false;
                await DisplayAlert("Deletion Failed", "Please try again later.", "OK");
            }
        }

        /// <summary>
        /// Only hides the prompt; no request is made.
        /// </summary>
        private void CloseDeleteAccountPrompt(System.Object sender, System.EventArgs e)
        {
            deleteAccountPrompt.IsVisible = false;
        }

        /// <summary>
        /// Only hides the existing-subscription prompt, leaving the account untouched.
        /// </summary>
        private void CloseExistingSubsPrompt(System.Object sender, System.EventArgs e)
        {
            existingSubscriptionPrompt.IsVisible = false;
        }
    }
}
