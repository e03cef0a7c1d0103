/*
 * Shows the signed-in user's profile and subscription state, lists their payment history, and lets
 * them delete their account. The constructor reads the user JSON stored under the "UserData"
 * preference and starts two async void calls, GetUserDetails and populateSubscriptionHistory,
 * which fill labels and a grid when their HTTP responses arrive. The constructor does not wait for
 * either call. GetUserDetails sets userEmail and userIsSubscribed. ShowDeletePrompt and
 * DeleteAccount later read those fields, so they hold their initial values ("" and false) until
 * that request has completed.
 */
using FormsControls.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyProfilePage : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Used only by DeleteAccount, which calls resetData("all") after the server confirms
        /// deletion.
        /// </summary>
        BEAM beam;
        /// <summary>
        /// Becomes true only when the subscription check returns a success status; otherwise it
        /// stays false.
        /// </summary>
        bool userIsSubscribed;
        /// <summary>
        /// Starts as "" and is filled by GetUserDetails only when a "UserData" preference exists.
        /// </summary>
        string userEmail;

        /// <summary>
        /// Slide transition with a short duration, set once in the constructor; the two callbacks
        /// below do nothing.
        /// </summary>
        public IPageAnimation PageAnimation { get; }
        public void OnAnimationStarted(bool isPopAnimation) { }
        public void OnAnimationFinished(bool isPopAnimation) { }

        public MyProfilePage(string page)
        {
            beam = new BEAM();
            userEmail = "";
            PageAnimation = new SlidePageAnimation()
            {
                Duration = AnimationDuration.Short,
                Subtype = AnimationSubtype.Default

            };
            InitializeComponent();
            // This call returns at its first await, so the tab choice and binding below run before
            // any subscription data is shown.
            GetUserDetails();
            // page must be non-null: "sub" opens the history tab, and any other value opens the
            // profile tab.
            if (page.Equals("sub"))
            {
                sub();
            }
            else
            {
                profile();
            }
            populateSubscriptionHistory();
            BindingContext = this;
        }

        /// <summary>
        /// Appends one grid row per history entry returned for the stored email. If the server
        /// returns an error status, it shows the server's "msg" text instead.
        /// </summary>
        private async void populateSubscriptionHistory()
        {
            var UserProfileData = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
            try
            {
            // The email is URL-escaped, and a missing "Email" value is sent as an empty string.
            // Any exception from the request or from parsing is swallowed, so the grid can be left
            // partly filled with no message.
            HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/get/subscription-history?email=" + Uri.EscapeDataString(UserProfileData["Email"]?.ToString() ?? "")));
            if (response.IsSuccessStatusCode)
            {
                var value = (JContainer)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                foreach (JToken x in value)
                {
                    // Each new row index is the current row count, so entries follow any rows
                    // already in the grid (for example, two existing rows put the first entry at
                    // row 2).
                    int rowNum = subscriptionHistory.RowDefinitions.Count();
                    subscriptionHistory.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    // Column layout: remarks in column 1, date in column 0 and amount
                    // right-aligned in column 2.
                    subscriptionHistory.Children.Add(new Label { Text = x["payment_remarks"].ToString(), HorizontalOptions = LayoutOptions.FillAndExpand, 
                        HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center, FontSize = 12, Style = (Style)Application.Current.Resources["CenturyGothic"], TextColor = Color.Gray
                    }, 1, rowNum);
                    subscriptionHistory.Children.Add(new Label { Text = x["subscribed_date"].ToString(),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center, FontSize = 12, Style = (Style)Application.Current.Resources["CenturyGothic"], TextColor = Color.Gray }, 0, rowNum);
                    subscriptionHistory.Children.Add(new Label { Text = x["payment_amount"].ToString(),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End, FontSize = 12, Style = (Style)Application.Current.Resources["CenturyGothic"], 
                        TextColor = Color.Gray }, 2, rowNum);
                }
            }
            else
            {
                var errorString = (JContainer)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                subscriptionHistory.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                var errorLabel = new Label
                {
                    Text = errorString["msg"].ToString(),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                    FontSize = 12,
                    Style = (Style)Application.Current.Resources["CenturyGothic"],
                    TextColor = Color.Gray
                };
                // Placed at row 1 and spanning all three columns, so the message sits under the
                // first row across the whole table.
                subscriptionHistory.Children.Add(errorLabel, 0, 1);
                Grid.SetColumnSpan(errorLabel, 3);
            }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Shows the history tab by giving SubsButton dark text on white and swapping the colours
        /// on AboutButton; profile() does the exact reverse.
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
        /// Fills name and email from stored preferences, then asks the server whether this email
        /// has an active subscription. A success status is treated as subscribed, and its date
        /// fields are shown.
        /// </summary>
        public async void GetUserDetails()
        {
            if (Preferences.ContainsKey("UserData"))
            {
                var UserProfileData = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
                FullName.Text = UserProfileData["Name"].ToString();
                Email.Text = UserProfileData["Email"].ToString();
                userEmail = UserProfileData["Email"].ToString();

                try
                {
                HttpResponseMessage response = await App.hTTPClient.GetAsync(
                    new Uri(App.apiLink + "/auth/check_user_subscriptionV2?email=" + UserProfileData["Email"].ToString()));

                if (response.IsSuccessStatusCode)
                {
                    var value = (JContainer)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                    Type.Text = value["payment_remarks"].ToString();

                    DateSubscribed.Text = value["date_subscribed"].ToString();
                    DueDate.Text = value["expiration_date"].ToString();
                    // Subscribed users get no "subscribe now" button, and userIsSubscribed later
                    // routes the delete request to the existing-subscription prompt.
                    subNow.IsVisible = false;
                    userIsSubscribed = true;
                }
                else
                {
                    // Any non-success status counts as no subscription. The date labels are hidden
                    // and the subscribe button is offered on every platform.
                    Type.Text = "No Active Subscription";
                    DateSubscribed.IsVisible = false;
                    DueDate.IsVisible = false;
                    if (Device.RuntimePlatform == "iOS")
                    {
                        subNow.IsVisible = true;
                    }
                    else
                    {
                        subNow.IsVisible = true;
                    }
                }
                }
                catch (Exception) { }
            }
        }

        public async void subNowPressed(object sender, EventArgs args)
        {
            // Opens the Subscription page as a modal over this page, passing false.
            await Navigation.PushModalAsync(new Subscription(false));
        }

        public async void BackCommand(object sender, EventArgs args)
        {
            await Application.Current.MainPage.Navigation.PopAsync(true);
        }

        public async void OpenSearch(object sender, EventArgs args)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new SearchPage());
        }

        private void AboutButton_Pressed(object sender, EventArgs e)
        {
            profile();
        }

        private void SubsButton_Pressed(object sender, EventArgs e)
        {
            sub();
        }

        /// <summary>
        /// Users with an active subscription get a different prompt instead of the delete
        /// confirmation, so deletion cannot start from here while subscribed.
        /// </summary>
        private void ShowDeletePrompt(object sender, EventArgs e)
        {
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
        /// Hides the prompt and shows the loading overlay, then asks the server to delete the
        /// account for userEmail. The overlay is hidden again on every exit path.
        /// </summary>
        private async void DeleteAccount(object sender, EventArgs e)
        {
            try
            {
                deleteAccountPrompt.IsVisible = false;
                LoadingView.IsVisible = true;
                IsBusyLoading.IsVisible = true;
                HttpResponseMessage response = await App.hTTPClient.GetAsync(
                   new Uri(App.apiLink + "/auth/delete_user?email=" + Uri.EscapeDataString(userEmail)));
                if (response.IsSuccessStatusCode)
                {
                    // Cancelling the shared tokens sits in its own try, so nothing raised there
                    // stops the local cleanup that follows.
                    try
                    {
                        App.subsToken.Cancel();
                        App.ratingToken.Cancel();
                        throw new System.Threading.Tasks.TaskCanceledException(App.TASK);
                    }
                    catch (Exception f) { }
                    // Local state is cleared only after the server confirms: stored user data, the
                    // "PromptRemaining" property (saved straight away) and the beam data.
                    Preferences.Remove("UserData");
                    Application.Current.Properties.Remove("PromptRemaining");
                    await Application.Current.SavePropertiesAsync();
                    beam.resetData("all");
                    LoadingView.IsVisible = false;
                    IsBusyLoading.IsVisible = false;
                    // Returns to the root page of the main navigation stack once local data is
                    // gone.
                    await Application.Current.MainPage.Navigation.PopToRootAsync();
                }
                else
                {
                    LoadingView.IsVisible = false;
                    IsBusyLoading.IsVisible = false;
                    await DisplayAlert("Deletion Failed", "Please try again later.", "OK");
                }
            }
            catch (Exception f)
            {
                LoadingView.IsVisible = false;
                IsBusyLoading.IsVisible = false;
                await DisplayAlert("Deletion Failed", "Please try again later.", "OK");
            }
            
        }

        /// <summary>
        /// Dismisses the delete confirmation without contacting the server.
        /// </summary>
        private void CloseDeleteAccountPrompt(object sender, EventArgs e)
        {
            deleteAccountPrompt.IsVisible = false;
        }

        /// <summary>
        /// Dismisses the existing-subscription notice; the subscription is left unchanged.
        /// </summary>
        private void CloseExistingSubsPrompt(object sender, EventArgs e)
        {
            existingSubscriptionPrompt.IsVisible = false;
        }
    }
}
