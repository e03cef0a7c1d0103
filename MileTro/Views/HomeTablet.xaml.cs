/*
 * Code-behind for the tablet home page, covering the side drawer, three collapsible menu sections,
 * the live, VOD and trailers tabs, login and logout, and a one-time rating popup. Drawer menu
 * items reach pages either through the GoToPage command's string parameter or through per-item tap
 * handlers, and both usually toggle the drawer before navigating. Collapsible sections keep their
 * open or closed state in each expander image's ClassId, as "Open" or "Close". Signed-in user data
 * lives as a JSON string under the "UserData" preference, which the rating popup reads and
 * rewrites. Logout resets static App flags and cancels App's cancellation tokens before clearing
 * all preferences and popping to the root page.
 */
using static MileTro.Views.Account.Login;
using MileTro.Services;
using MileTro.Views.Tablet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.InAppBilling;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.TabView;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Frame = Xamarin.Forms.Frame;
using Device = Xamarin.Forms.Device;
using Permission = Plugin.Permissions.Abstractions.Permission;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace MileTro.Views
{
    public partial class HomeTabletView : ContentPage
    {
        /// <summary>
        /// Shows a rating popup built in code, and only when the IsRated value in the stored
        /// "UserData" JSON is blank. A successful submit rewrites that value to "1", so later calls
        /// skip the popup. The "ShowRateUsPrompt" preference is removed on every call.
        /// </summary>
        public static void OpenRating()
        {
            // The "UserData" JSON is parsed fresh here, and parsed again in the tap handler, so
            // the handler sees whatever is stored at tap time.
            if (((JToken)JsonConvert.DeserializeObject<dynamic>(Preferences.Get("UserData", "Empty")))["IsRated"].ToString() == "")
            {
                Syncfusion.XForms.PopupLayout.SfPopupLayout popupLayout = new Syncfusion.XForms.PopupLayout.SfPopupLayout();
                // One recognizer is attached to both the "Ok" label and its frame, so a tap on
                // either runs the same submit handler.
                TapGestureRecognizer Rate_Tapped = new TapGestureRecognizer();
                Syncfusion.SfRating.XForms.SfRating rating = new Syncfusion.SfRating.XForms.SfRating();
                Label Rate = new Label();
                Frame RateFrame = new Frame();
                popupLayout.PopupView.ShowCloseButton = false;
                popupLayout.PopupView.ShowHeader = false;
                popupLayout.PopupView.WidthRequest = 300;
                popupLayout.PopupView.PopupStyle.BorderColor = Color.Transparent;
                popupLayout.PopupView.PopupStyle.FooterBackgroundColor = Color.Transparent;
                popupLayout.PopupView.PopupStyle.AcceptButtonBackgroundColor = Color.Transparent;
                popupLayout.PopupView.PopupStyle.AcceptButtonTextColor = Color.Transparent;
                popupLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                popupLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                // The template lambda fills in the rating control, label and frame declared above
                // rather than new ones, and the handlers below rely on those same instances.
                popupLayout.PopupView.ContentTemplate = new DataTemplate(() =>
                {
                    StackLayout layout = new StackLayout();
                    layout.HorizontalOptions = LayoutOptions.FillAndExpand;
                    layout.VerticalOptions = LayoutOptions.FillAndExpand;
                    var titleLabel = new Label();
                    // ItemSize, Margin and WidthRequest size the stars. Settings below make rated
                    // stars filled yellow and unrated stars yellow-outlined.
                    rating.ItemSize = 35;
                    rating.Margin = 20;
                    rating.HorizontalOptions = LayoutOptions.Center;
                    rating.VerticalOptions = LayoutOptions.Center;
                    rating.WidthRequest = 200;
                    Syncfusion.SfRating.XForms.SfRatingSettings settings = new Syncfusion.SfRating.XForms.SfRatingSettings();
                    settings.HorizontalOptions = LayoutOptions.Center;
                    settings.VerticalOptions = LayoutOptions.Center;
                    settings.RatedFill = Color.Yellow;
                    settings.RatedStroke = Color.Yellow;
                    settings.UnRatedStroke = Color.Yellow;
                    settings.Margin = 20;
                    rating.RatingSettings = settings;
                    Frame frameView = new Frame()
                    {
                        CornerRadius = 25,
                        BackgroundColor = Color.Black,
                        BorderColor = Color.Yellow
                    };
                    titleLabel.Text = "Rate Us!";
                    titleLabel.TextColor = Color.White;
                    titleLabel.FontSize = 18;
                    titleLabel.HorizontalTextAlignment = TextAlignment.Center;
                    titleLabel.VerticalOptions = LayoutOptions.Start;
                    titleLabel.FontFamily = Application.Current.Resources["NormalFont"].ToString();
                    layout.Children.Add(titleLabel);
                    layout.Children.Add(rating);
                    StackLayout horizontalStack = new StackLayout();
                    horizontalStack.Spacing = 0;
                    RateFrame.CornerRadius = 10;
                    RateFrame.Padding = new Thickness(50, 0);
                    RateFrame.Margin = new Thickness(50, 0);
                    RateFrame.BackgroundColor = Color.RoyalBlue;
                    Rate.Text = "Ok";
                    Rate.TextColor = Color.White;
                    Rate.FontSize = 18;
                    Rate.FontAttributes = FontAttributes.Bold;
                    Rate.HorizontalTextAlignment = TextAlignment.Center;
                    Rate.VerticalTextAlignment = TextAlignment.Center;
                    Rate.Margin = new Thickness(0, 10);
                    Rate.FontFamily = Application.Current.Resources["NormalFont"].ToString();
                    Rate.GestureRecognizers.Add(Rate_Tapped);
                    horizontalStack.Children.Add(Rate);
                    RateFrame.Content = horizontalStack;
                    // The Ok button starts hidden and is shown by the rating PropertyChanged
                    // handler once a value above zero is picked.
                    RateFrame.IsVisible = false;
                    RateFrame.GestureRecognizers.Add(Rate_Tapped);
                    layout.Children.Add(RateFrame);
                    frameView.Content = layout;

                    return frameView;
                });
                // Show returns before the user interacts, so the handlers below are wired after
                // the popup is already on screen.
                popupLayout.Show();
                // Runs on any property change of the control, not only Value, and each time it
                // re-derives visibility. A value of 3 shows the button, and a value back at 0
                // hides it.
                rating.PropertyChanged += delegate (object s, System.ComponentModel.PropertyChangedEventArgs e) {
                    if (rating.Value > 0)
                    {
                        RateFrame.IsVisible = true;
                    }
                    else
                    {
                        RateFrame.IsVisible = false;
                    }
                };
                Rate_Tapped.Tapped += async delegate (object ss, EventArgs ee) {
                    // Repeats the value check, so a tap on a zero rating does nothing.
                    if (rating.Value > 0)
                    {
                        if (Preferences.ContainsKey("UserData"))
                        {
                            var userdata = Preferences.Get("UserData", "Empty");
                            dynamic userData = JsonConvert.DeserializeObject<dynamic>(userdata);
                            // The email is URI-escaped and the rating value is appended as text,
                            // for example "&rating=4". Only the RequestUri of this message is
                            // sent, through the shared App client.
                            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(App.apiLink + "/auth/update-user-rating?email=" + Uri.EscapeDataString(((JToken)userData)["Email"].ToString()) + "&rating=" + rating.Value.ToString()));
                            HttpResponseMessage response;
                            try
                            {
                                response = await App.hTTPClient.GetAsync((request.RequestUri));
                            }
                            catch (Exception)
                            {
                                // A network exception ends the handler silently and leaves the
                                // popup open, so the user can tap again.
                                return;
                            }
                            // A non-success status also leaves the popup open, and the stored data
                            // is left unchanged.
                            if (response.IsSuccessStatusCode)
                            {
                                // Rebuilds the stored login record from the current JSON, changing
                                // only IsRated. UniqueID is read with a null-conditional so a
                                // missing key gives null, while every other key is expected to be
                                // present.
                                var userInfos = JsonConvert.SerializeObject(new LoginDetails
                                {
                                    Token = ((JToken)userData)["Token"].ToString(),
                                    UserId = ((JToken)userData)["UserId"].ToString(),
                                    Email = ((JToken)userData)["Email"].ToString(),
                                    Name = ((JToken)userData)["Name"].ToString(),
                                    ProfileImage = ((JToken)userData)["ProfileImage"].ToString(),
                                    IsSubscribed = ((JToken)userData)["IsSubscribed"].ToString(),
                                    IsRated = "1",
                                    UniqueID = ((JToken)userData)["UniqueID"]?.ToString(),
                                    DateCache = ((JToken)userData)["DateCache"].ToString(),
                                });
                                Preferences.Remove("UserData");
                                Preferences.Set("UserData", userInfos);
                                // The popup is dismissed only after a successful update.
                                popupLayout.Dismiss();
                            }
                        }
                    }
                };
            }
            // This runs right after the popup is shown, or immediately when the user has already
            // rated, so the flag is cleared without waiting for a rating.
            Preferences.Remove("ShowRateUsPrompt");
        }
        /// <summary>
        /// A new Command is created on every read. The parameter names the section, as
        /// "liveTvChannel", "videoOnDemand" or "account"; any other value does nothing.
        /// </summary>
        public ICommand ExpandHideData
        {
            get {
                return new Command(async (parameter) =>
                {
                    // parameter.ToString() means a null command parameter throws inside the
                    // command.
                    string Parameter = parameter.ToString();
                    if (Parameter == "liveTvChannel")
                    {
                        // ClassId serves as the toggle flag: "Close" opens the section, and any
                        // other value closes it.
                        if(liveTvChannelExpander.ClassId == "Close")
                        {
                            liveTvChannelExpander.Source = ImageSource.FromFile("up2.png");
                            liveTvChannelLabel.TextColor = Color.FromHex("#ff4040");
                            liveTvChannelExpander.ClassId = "Open";
                            // The live section also toggles IsVisible along with its height. The
                            // other two sections only change HeightRequest.
                            liveTvChannelExpanderHeight.HeightRequest = LiveMenuHeight;
                            liveTvChannelExpanderHeight.IsVisible = true;
                        }
                        else
                        {
                            liveTvChannelExpander.Source = ImageSource.FromFile("down2.png");
                            liveTvChannelLabel.TextColor = Color.White;
                            liveTvChannelExpander.ClassId = "Close";
                            liveTvChannelExpanderHeight.IsVisible = false;
                            liveTvChannelExpanderHeight.HeightRequest = 0;
                        }
                    }
                    else if(Parameter == "videoOnDemand")
                    {
                        if (videoOnDemandExpander.ClassId == "Close")
                        {
                            videoOnDemandExpander.Source = ImageSource.FromFile("up2.png");
                            videoOnDemandLabel.TextColor = Color.FromHex("#ff4040");
                            videoOnDemandExpander.ClassId = "Open";
                            videoOnDemandExpanderHeight.HeightRequest = VODMenuHeight;
                        }
                        else
                        {
                            videoOnDemandExpander.Source = ImageSource.FromFile("down2.png");
                            videoOnDemandLabel.TextColor = Color.White;
                            videoOnDemandExpander.ClassId = "Close";
                            videoOnDemandExpanderHeight.HeightRequest = 0;
                        }
                    }
                    else if(Parameter == "account")
                    {
                        if (accountExpander.ClassId == "Close")
                        {
                            accountExpander.Source = ImageSource.FromFile("up2.png");
                            accountLabel.TextColor = Color.FromHex("#ff4040");
                            accountExpander.ClassId = "Open";
                            // The account section opens to 90 on phones and 120 on every other
                            // idiom.
                            int accountMenuHeight = Device.Idiom == TargetIdiom.Phone ? 90 : 120;
                            accountExpanderHeight.HeightRequest = accountMenuHeight;
                        }
                        else
                        {
                            accountExpander.Source = ImageSource.FromFile("down2.png");
                            accountLabel.TextColor = Color.White;
                            accountExpander.ClassId = "Close";
                            accountExpanderHeight.HeightRequest = 0;
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Maps a string parameter to a navigation action. The drawer is toggled first for every
        /// parameter, including unknown ones.
        /// </summary>
        public ICommand GoToPage
        {
            get {
                return new Command(async (parameter) =>
                {
                    string Parameter = parameter.ToString();
                    navigationDrawer.ToggleDrawer();
                    if(Parameter == "home")
                    {
                        await Application.Current.MainPage.Navigation.PopToRootAsync();
                    }
                    else if(Parameter== "liveTvChannel-1" || Parameter== "liveTvChannel-2" || Parameter== "liveTvChannel-3" || Parameter== "liveTvChannel-4" || Parameter== "liveTvChannel-5" || Parameter== "liveTvChannel-6" || Parameter== "liveTvChannel-7" || Parameter== "liveTvChannel-8" || Parameter== "vivaMovies" || Parameter== "accion" || Parameter== "pilipinasHd" || Parameter== "islandLiving" || Parameter== "globeStudios" || Parameter== "panahonTv")
                    {

                    }
                    else if (Parameter == "profile")
                    {
                        // profile and mySubscription both open MyProfile, and only the string
                        // argument passed in differs.
                        Navigation.PushAsync(new MyProfile("profile"));
                    }
                    else if (Parameter == "mySubscription")
                    {
                        Navigation.PushAsync(new MyProfile("sub"));
                    }
                    else if (Parameter == "logout")
                    {
                        // Logout resets App's static prompt and task flags and this page's
                        // checkedAlready, so the next session starts with them cleared.
                        App.promptShowed = false;
                        App.taskIsRunning = false;
                        App.mustOpen = false;
                        App.mustClose = false;
                        checkedAlready = false;
                        // The drawer was already toggled above, so this second toggle only runs if
                        // it is still open.
                        if (navigationDrawer.IsOpen)
                        {
                            navigationDrawer.ToggleDrawer();
                        }
                        // The thrown TaskCanceledException is caught at once by the empty catch.
                        // Any exception from the two Cancel calls is swallowed too, so logout
                        // always continues.
                        try
                        {
                            App.subsToken.Cancel();
                            App.ratingToken.Cancel();
                            throw new TaskCanceledException(App.TASK);
                        }
                        catch (Exception ex)
                        {
                            
                        }
                        Application.Current.Properties.Remove("PromptRemaining");
                        // Every stored preference is removed, including "UserData", before the
                        // login check below.
                        Preferences.Clear();
                        // The login check runs after preferences are cleared, and its result picks
                        // between the account menu with search and the login/signup grid.
                        if (authServices.CheckIfUserLoggedInT())
                        {
                            LoginSignupGrid.IsVisible = false;
                            Searcher.IsVisible = true;
                            AccountMenuList.IsVisible = true;
                        }
                        else
                        {
                            AccountMenuList.IsVisible = false;
                            LoginSignupGrid.IsVisible = true;
                            Searcher.IsVisible = false;
                        }
                        await Application.Current.MainPage.Navigation.PopToRootAsync();
                    }
                    else if (Parameter == "whoWeAre")
                    {
                        Application.Current.MainPage.Navigation.PushAsync(new WhoWeAre());
                    }
                    else if (Parameter == "ourNetwork")
                    {
                        Application.Current.MainPage.Navigation.PushAsync(new OurNetwork());
                    }
                    else if (Parameter == "update")
                    {
                        Application.Current.MainPage.Navigation.PushAsync(new Update());
                    }
                    else if (Parameter == "joinUs")
                    {
                        Application.Current.MainPage.Navigation.PushAsync(new JoinUs());
                    }
                    else if (Parameter == "contactUs")
                    {
                        Application.Current.MainPage.Navigation.PushAsync(new ContactUs());
                    }
                    else if (Parameter == "policy")
                    {
                        Application.Current.MainPage.Navigation.PushAsync(new Policy());
                    }
                    else if (Parameter == "terms")
                    {
                        Application.Current.MainPage.Navigation.PushAsync(new Terms());
                    }
                });
            }
        }
        /// <summary>
        /// Tap handler that reads the section key from the CommandParameter of the sender
        /// StackLayout's first gesture recognizer. It then toggles sections exactly as
        /// ExpandHideData does, so a change to the heights or colors must be made in both places.
        /// </summary>
        private void ExpandHideList(object sender, EventArgs e)
        {
            // The sender must be a StackLayout whose first recognizer is a TapGestureRecognizer,
            // otherwise the casts throw.
            var parameter = ((TapGestureRecognizer)((StackLayout)sender).GestureRecognizers[0]).CommandParameter;
            if(parameter == "liveTvChannel")
            {
                if (liveTvChannelExpander.ClassId == "Close")
                {
                    liveTvChannelExpander.Source = ImageSource.FromFile("up2.png");
                    liveTvChannelLabel.TextColor = Color.FromHex("#ff4040");
                    liveTvChannelExpander.ClassId = "Open";
                    liveTvChannelExpanderHeight.HeightRequest = LiveMenuHeight;
                    liveTvChannelExpanderHeight.IsVisible = true;
                }
                else
                {
                    liveTvChannelExpander.Source = ImageSource.FromFile("down2.png");
                    liveTvChannelLabel.TextColor = Color.White;
                    liveTvChannelExpander.ClassId = "Close";
                    liveTvChannelExpanderHeight.IsVisible = false;
                    liveTvChannelExpanderHeight.HeightRequest = 0;
                }
            }
            else if(parameter == "videoOnDemand")
            {
                if (videoOnDemandExpander.ClassId == "Close")
                {
                    videoOnDemandExpander.Source = ImageSource.FromFile("up2.png");
                    videoOnDemandLabel.TextColor = Color.FromHex("#ff4040");
                    videoOnDemandExpander.ClassId = "Open";
                    videoOnDemandExpanderHeight.HeightRequest = VODMenuHeight;
                }
                else
                {
                    videoOnDemandExpander.Source = ImageSource.FromFile("down2.png");
                    videoOnDemandLabel.TextColor = Color.White;
                    videoOnDemandExpander.ClassId = "Close";
                    videoOnDemandExpanderHeight.HeightRequest = 0;
                }
            }
            else if(parameter == "account")
            {
                if (accountExpander.ClassId == "Close")
                {
                    accountExpander.Source = ImageSource.FromFile("up2.png");
                    accountLabel.TextColor = Color.FromHex("#ff4040");
                    accountExpander.ClassId = "Open";
                    // The height is the same 90/120 idiom split as in ExpandHideData.
                    int accountMenuHeight = Device.Idiom == TargetIdiom.Phone ? 90 : 120;
                    accountExpanderHeight.HeightRequest = accountMenuHeight;
                }
                else
                {
                    accountExpander.Source = ImageSource.FromFile("down2.png");
                    accountLabel.TextColor = Color.White;
                    accountExpander.ClassId = "Close";
                    accountExpanderHeight.HeightRequest = 0;
                }
            }
        }
        private void OpenSideMenu(object sender, EventArgs e)
        {
            navigationDrawer.ToggleDrawer();
        }
        /// <summary>
        /// Each of these three handlers only sets the tab index (0 live, 1 VOD, 2 trailers). The
        /// icons are recolored in Handle_PositionSelected.
        /// </summary>
        public void OnTappedLive(object sender, EventArgs args)
        {
            TabViewContent.SelectedIndex = 0;
        }
        public void OnTappedVOD(object sender, EventArgs args)
        {
            TabViewContent.SelectedIndex = 1;
        }
        public void OnTappedTrailers(object sender, EventArgs args)
        {
            TabViewContent.SelectedIndex = 2;
        }
        /// <summary>
        /// Shows the yellow icon for the selected tab and white icons for the other two. An index
        /// outside 0 to 2 leaves all icons as they were.
        /// </summary>
        void Handle_PositionSelected(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {
            switch (e.Index)
            {
                case 0:
                    LiveIcon.Source = ImageSource.FromFile("yellow_live");
                    VODIcon.Source = ImageSource.FromFile("white_vod");
                    TrailerIcon.Source = ImageSource.FromFile("white_trailers");
                    break;
                case 1:
                    LiveIcon.Source = ImageSource.FromFile("white_live");
                    VODIcon.Source = ImageSource.FromFile("yellow_vod");
                    TrailerIcon.Source = ImageSource.FromFile("white_trailers");
                    break;
                case 2:
                    LiveIcon.Source = ImageSource.FromFile("white_live");
                    VODIcon.Source = ImageSource.FromFile("white_vod");
                    TrailerIcon.Source = ImageSource.FromFile("yellow_trailers");
                    break;
            }
        }
        /// <summary>
        /// The search box text is passed as it stands, with no trimming or empty check.
        /// </summary>
        public void OpenSearch(object sender, EventArgs args)
        {
            Navigation.PushAsync(new Search(SearchValue.Text));
        }
        private void Login_Pressed(object sender, EventArgs e)
        {
            // LogInSignUp is given 0 here and 1 from Signup_Pressed, and both push onto this
            // page's own navigation stack.
            Navigation.PushAsync(new LogInSignUp(0));
        }
        private void Signup_Pressed(object sender, EventArgs e)
        {
            Navigation.PushAsync(new LogInSignUp(1));
        }
        /// <summary>
        /// These drawer handlers close the drawer before navigating, and they push onto the main
        /// page's navigation rather than this page's.
        /// </summary>
        private async void GoToHome(object sender, EventArgs e)
        {
            navigationDrawer.ToggleDrawer();
            await Application.Current.MainPage.Navigation.PopToRootAsync();
        }
        private async void GoToProfile(object sender, EventArgs e)
        {
            navigationDrawer.ToggleDrawer();
            await Application.Current.MainPage.Navigation.PushAsync(new MyProfile("profile"));
        }
        private async void GoToSubscription(object sender, EventArgs e)
        {
            navigationDrawer.ToggleDrawer();
            await Application.Current.MainPage.Navigation.PushAsync(new MyProfile("sub"));
        }
        /// <summary>
        /// Full logout used by the drawer's tap handler. It does more than the "logout" branch of
        /// GoToPage: it resets beam data, collapses the account section, and sets the expiration
        /// and subscription flags for the next session.
        /// </summary>
        private async void Logout(object sender, EventArgs e)
        {
            App.promptShowed = false;
            App.taskIsRunning = false;
            App.mustOpen = false;
            App.mustClose = false;
            checkedAlready = false;
            if (navigationDrawer.IsOpen)
            {
                navigationDrawer.ToggleDrawer();
            }
            // As in GoToPage, the exception thrown here is caught immediately by the empty catch,
            // and any exception from Cancel is swallowed with it.
            try
            {
                App.subsToken.Cancel();
                App.ratingToken.Cancel();
                throw new TaskCanceledException(App.TASK);
            }
            catch (Exception ex)
            {

            }
            // The account section is collapsed and its ClassId set to "Close", so the next tap
            // opens it again.
            beam.resetData("all");
            accountExpander.Source = ImageSource.FromFile("down2.png");
            accountLabel.TextColor = Color.White;
            accountExpander.ClassId = "Close";
            accountExpanderHeight.HeightRequest = 0;
            // The expiration check is allowed to run again, and the subscription prompt is marked
            // to open, for whoever signs in next.
            App.stopCheckForExpiration = false;
            App.subsNowMustOpen = true;
            Application.Current.Properties.Remove("PromptRemaining");
            Preferences.Clear();
            // loadAsync runs after the preferences are cleared and before the pop to root, and it
            // is not awaited here.
            loadAsync();
            await Application.Current.MainPage.Navigation.PopToRootAsync();
        }
        private async void GoToWhoWeAre(object sender, EventArgs e)
        {
            navigationDrawer.ToggleDrawer();
            await Application.Current.MainPage.Navigation.PushAsync(new WhoWeAre());
        }
        private async void GoToOurNetwork(object sender, EventArgs e)
        {
            navigationDrawer.ToggleDrawer();
            await Application.Current.MainPage.Navigation.PushAsync(new OurNetwork());
        }
        private async void GoToUpdate(object sender, EventArgs e)
        {
            navigationDrawer.ToggleDrawer();
            await Application.Current.MainPage.Navigation.PushAsync(new Update());
        }
        private async void GoToJoinUs(object sender, EventArgs e)
        {
            navigationDrawer.ToggleDrawer();
            await Application.Current.MainPage.Navigation.PushAsync(new JoinUs());
        }
        private async void GoToPrivacy(object sender, EventArgs e)
        {
            navigationDrawer.ToggleDrawer();
            await Application.Current.MainPage.Navigation.PushAsync(new Policy());
        }
        private async void GoToTerms(object sender, EventArgs e)
        {
            navigationDrawer.ToggleDrawer();
            await Application.Current.MainPage.Navigation.PushAsync(new Terms());
        }
        /// <summary>
        /// Contact us goes through the location permission check instead of navigating directly.
        /// checkPermission is async void, so this handler returns before the check finishes.
        /// </summary>
        private async void GoToContact(object sender, EventArgs e)
        {
            navigationDrawer.ToggleDrawer();
            checkPermission();
        }
        /// <summary>
        /// Navigates to ContactUs only when location permission ends up Granted. An Unknown status
        /// does nothing, and every other status shows the denial alert.
        /// </summary>
        private async void checkPermission()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                if (status != PermissionStatus.Granted)
                {
                    // When the platform asks for a rationale, an alert is shown and awaited before
                    // the system request.
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                    {
                        await DisplayAlert("Permission Denied", "Access to location is needed to display map locations.", "OK");
                    }
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                    // The status is replaced only if the request results contain a location entry;
                    // otherwise the earlier non-granted status is kept.
                    if (results.ContainsKey(Permission.Location))
                        status = results[Permission.Location];
                }

                if (status == PermissionStatus.Granted)
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new ContactUs());
                }
                else if (status != PermissionStatus.Unknown)
                {
                    await DisplayAlert("Permission Denied", "Access to location is needed to display map locations.", "OK");
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
