/*
 * Shows a grid of video-on-demand items supplied by the caller and decides, on each tap, whether
 * the current user may play the chosen item. Tapping an item, or tapping "Watch Now" in the popup,
 * runs the same checks in order: connectivity, login, and for pay-per-view items either the stored
 * subscription flag or a server purchase check, then a DRM status check. Only after these checks
 * does it play the item, either by sending a "VODDetail" message and popping back (when opened
 * from the play page) or by pushing a new play page. The popup's Share and Watch Now actions read
 * fields saved by the share icon's tap handler, so that handler must run before them. Unpaid items
 * open a premium prompt: on Android it is priced from the server, on iOS from the app store, and
 * the buy button then opens a payment web page or starts an in-app purchase.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using MileTro.ViewModels;
using MileTro.Services;
using System.Linq;
using Plugin.LatestVersion;
using Xamarin.Essentials;
using Plugin.Connectivity;
using Syncfusion.XForms.PopupLayout;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MileTro.Models;
using System.Net.Http;
using Xamarin.Auth;
using FormsControls.Base;
using System.ComponentModel;
using Syncfusion.ListView.XForms;
using Plugin.InAppBilling;

namespace MileTro.Views.TabletView
{
    public partial class VODTabletGridView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Answers the login check in all three tap handlers. This is separate from this page's own
        /// CheckIfUserLoggedIn, which only looks for the "UserData" preference and toggles header
        /// controls.
        /// </summary>
        AuthServices authServices = new AuthServices();
        /// <summary>
        /// When checkDrmStatus returns true, every play path stops, clears the loader and shows
        /// drm.openGenericPrompt(false, false) instead of playing.
        /// </summary>
        DRM drm = new DRM();
        BEAM beam = new BEAM();
        /// <summary>
        /// Holds only the lowercased Genre of the item whose share icon was tapped. It stays null
        /// until ContentPartnersVideoShare_Tapped runs, and the Share action builds its URL from
        /// it.
        /// </summary>
        private VODTabletView.VideoOnDemandObject videoOnDemandObject; // To get the link for sharing

        // POPUP
        private string PopupPermalink = "";
        /// <summary>
        /// The popup fields below are filled by ContentPartnersVideoShare_Tapped. The popup's Watch
        /// Now and Share handlers use them instead of reading the item again.
        /// </summary>
        private string PopupVideoTitle = "";
        /// <summary>
        /// Chooses the pay-per-view branch in watchNowPopup_Tapped.
        /// </summary>
        private bool ThisIsPpv;
        /// <summary>
        /// Sent to the purchase check and to the premium prompt for the popup's item.
        /// </summary>
        private string ThisIsMuviID;
        /// <summary>
        /// Created once with the page and configured once in GeneratePopupLayout. Every share tap
        /// reuses this same popup instance.
        /// </summary>
        private SfPopupLayout popupLayout = new SfPopupLayout();
        /// <summary>
        /// Backing store for VODContentCollection. The constructor binds the grid directly to the
        /// caller's collection, so this field keeps its empty initial collection unless the
        /// property setter is used.
        /// </summary>
        private ObservableCollection<NewVideoOnDemandObject> vodContentCollection = new ObservableCollection<NewVideoOnDemandObject>();

        /// <summary>
        /// When true, a permitted play broadcasts the selection and pops this page instead of
        /// pushing a new play page.
        /// </summary>
        private bool isFromPlayVODPage;
        /// <summary>
        /// Cleared and then filled with exactly one entry each time openPremPrompt gets its data.
        /// btnPremium_Clicked reads ads[0], so the buy button needs that entry to exist, or it
        /// throws.
        /// </summary>
        private List<AlacarteDataStruct> ads = new List<AlacarteDataStruct>();
        /// <summary>
        /// Filled only on the iOS path of openPremPrompt, and only when the store returns the
        /// "Alacarte" product. It stays null otherwise.
        /// </summary>
        private string SubsPlan;
        /// <summary>
        /// The store's localized price with any leading or trailing '₱' or '$' removed. It is
        /// posted with the iOS purchase.
        /// </summary>
        private string AlacartePrice;

        // ANIMATION
        public IPageAnimation PageAnimation { get; } = new SlidePageAnimation
        {
            Duration = AnimationDuration.Medium,
            Subtype = AnimationSubtype.FromBottom
        };
        /// <summary>
        /// IAnimationPage requires this callback; the page does nothing when the slide animation
        /// starts.
        /// </summary>
        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        /// <summary>
        /// Also required by IAnimationPage; nothing runs when the animation ends.
        /// </summary>
        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        // View Model
        public VODListViewModel ViewModel { get; set; }

        // Collection Item Source
        public ObservableCollection<NewVideoOnDemandObject> VODContentCollection
        {
            get
            {
                return vodContentCollection;
            }
            set
            {
                vodContentCollection = value;
                // The string must match the property name exactly, or bindings to
                // VODContentCollection will not refresh.
                OnPropertyChanged("VODContentCollection");
            }
        }

        // Is From Play VOD Page
        public bool IsFromPlayVODPage
        {
            get
            {
                return isFromPlayVODPage;
            }
            set
            {
                isFromPlayVODPage = value;
                // Raises change notification so XAML bound to IsFromPlayVODPage updates when the
                // flag is set in the constructor.
                OnPropertyChanged("IsFromPlayVODPage");
            }
        }

        // On Load Event
        public VODTabletGridView(ObservableCollection<NewVideoOnDemandObject> ContentPartnerCollection, bool IsFromPlayVODTabletView, string Header, string Permalink = null)
        {
            // Must run first: the calls below touch named XAML elements such as LoginSignupGrid,
            // Searcher and HeaderTitle, which are null before this.
            InitializeComponent();

            // Wires the popup's two tap handlers once per page. Calling it again would add a
            // second set of handlers.
            GeneratePopupLayout();
            // The returned bool is discarded. Only the side effect matters here: the login/signup
            // grid or the search box is shown.
            CheckIfUserLoggedIn();

            // Binding to the page itself lets the XAML read page properties such as
            // IsFromPlayVODPage.
            BindingContext = this;

            // Binds the caller's collection directly. Later changes the caller makes to that
            // collection appear in the grid.
            VODContentPartnerCollection.ItemsSource = ContentPartnerCollection;

            // Is From Play VOD
            IsFromPlayVODPage = IsFromPlayVODTabletView;
            HeaderTitle.Text = Header;

            // Is from Play VOD
            if(IsFromPlayVODTabletView == true)
            {
                // Preselects the item whose Permalink equals the argument. FirstOrDefault gives
                // null when nothing matches, including when Permalink is left at its null default
                // and no item has a null Permalink.
                VODContentPartnerCollection.SelectedItem = ContentPartnerCollection.Where(p => p.Permalink == Permalink).FirstOrDefault();
            }
        }

        // Back Command
        public void BackCommand(object sender, EventArgs args)
        {
            // The pop is started without awaiting it.
            Navigation.PopAsync(true);
        }

        // Open Search Command
        public void OpenSearchCommand(object sender, EventArgs args)
        {
            // Opens the tablet search page with whatever is currently typed in SearchValue, which
            // may be empty.
            Navigation.PushAsync(new MileTro.Views.Tablet.Search(SearchValue.Text));
        }

        // Stream Login
        void Login_Pressed(object sender, EventArgs e)
        {
            // The login button passes 0 to LogInSignUp, while the signup button below passes 1.
            // The tap handlers also open the page with 0.
            Navigation.PushAsync(new MileTro.Views.Tablet.LogInSignUp(0), true);
        }

        void Signup_Pressed(object sender, EventArgs e)
        {
            Navigation.PushAsync(new MileTro.Views.Tablet.LogInSignUp(1), true);
        }

        // Check if there is a cached login
        private bool CheckIfUserLoggedIn()
        {
            // Only the presence of the key is checked, not its contents. Any stored "UserData"
            // value counts as logged in.
            if (Preferences.ContainsKey("UserData") == true)
            {
                LoginSignupGrid.IsVisible = false;
                Searcher.IsVisible = true;

                return true;
            }
            else
            {
                LoginSignupGrid.IsVisible = true;
                Searcher.IsVisible = false;

                return false;
            }

        }

        // Check if Alacarte is bought
        private async System.Threading.Tasks.Task<bool> checkIfContentIsBought(string email, string muviID)
        {
            // The email and id are joined into the query string as given. A success status code
            // means the item is treated as bought. Any other status, including a server error,
            // returns false, which sends callers to the payment prompt. An exception from GetAsync
            // reaches the async void caller.
            HttpResponseMessage request = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/check/alacarte?email=" + email + "&muviID=" + muviID));

            if (request.IsSuccessStatusCode == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Handles a tap on a grid item. All item data comes from e.ItemData, so unlike the popup's
        /// Watch Now it does not depend on the share icon having been tapped first.
        /// </summary>
        private async void ContentPartnersVideoGridView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Without a connection, a modal NoConnectionPage is shown and nothing else runs.
            if (CrossConnectivity.Current.IsConnected)
            {
                // The navigation stack is read once, before any await. Later checks see the stack
                // as it was at tap time.
                var navStack = Application.Current.MainPage.Navigation.NavigationStack;

                if (authServices.CheckIfUserLoggedIn() == true)
                {
                    // The spinner is shown and LiveContent is disabled so further taps are blocked
                    // during the checks. Every exit path below must undo these three settings.
                    activityIndicator.IsVisible = true;
                    activityIndicator.IsRunning = true;
                    LiveContent.IsEnabled = false;

                    var Selected_Permalink = (e.ItemData as NewVideoOnDemandObject).Permalink;
                    var Selected_CPPermalink = (e.ItemData as NewVideoOnDemandObject).Genre;
                    var Selected_ImageUrl = (e.ItemData as NewVideoOnDemandObject).ImageUrl;

                    // Builds a display name from Genre. For example, "Cp-news-today" becomes
                    // "news-today" and then "NEWS TODAY". A null Genre throws
                    // NullReferenceException here.
                    string beforeRemove1 = (e.ItemData as NewVideoOnDemandObject).Genre.Replace("Cp-", "");
                    string Selected_ContentPartnerName = beforeRemove1.Replace("-", " ").ToUpper();



                    // For GA Checker
                    VODDetail vODDetail = new VODDetail();
                    vODDetail.Permalink = Selected_Permalink;
                    vODDetail.CPPermalink = Selected_CPPermalink;
                    vODDetail.ImageUrl = Selected_ImageUrl;
                    vODDetail.ContentPartnerName = Selected_ContentPartnerName;

                    // Properties.Add throws on a duplicate key, so any earlier value is removed
                    // first.
                    if (Application.Current.Properties.ContainsKey("VODGATrackingID") == true)
                        Application.Current.Properties.Remove("VODGATrackingID");

                    Application.Current.Properties.Add("VODGATrackingID", (e.ItemData as MileTro.Models.NewVideoOnDemandObject).VODGATrackingID);

                    // The stored user JSON supplies IsSubscribed, Email and Name below. A missing
                    // key makes the indexer return null, and the ToString calls then throw.
                    var current_user = Preferences.Get("UserData", "Empty");
                    var Obj = JsonConvert.DeserializeObject<JContainer>(current_user);

                    if ((e.ItemData as MileTro.Models.NewVideoOnDemandObject).IsPpv == true)
                    {
                        // IsSubscribed is compared as a string: only "0" counts as unsubscribed,
                        // and any other value skips the purchase check.
                        if (((JToken)Obj)["IsSubscribed"].ToString().Equals("0") == true)
                        {
                            if (await checkIfContentIsBought(((JToken)Obj)["Email"].ToString(), (e.ItemData as NewVideoOnDemandObject).MuviID) == true)
                            {
                                // A true DRM status blocks playback even for a bought item.
                                if (await drm.checkDrmStatus())
                                {
                                    activityIndicator.IsVisible = false;
                                    activityIndicator.IsRunning = false;
                                    LiveContent.IsEnabled = true;

                                    drm.openGenericPrompt(false, false);
                                }
                                else
                                {
                                    // If a play page is already on top, playback is skipped. This
                                    // branch resets the loader itself because the return skips the
                                    // reset at the end of the method.
                                    if (navStack.Count != 0 && navStack.Last().GetType() == typeof(PlayVODTabletView))
                                    {
                                        activityIndicator.IsVisible = false;
                                        activityIndicator.IsRunning = false;
                                        LiveContent.IsEnabled = true;
                                        return;
                                    }

                                    if (Application.Current.Properties.ContainsKey("VODGAVideoTitle") == true)
                                        Application.Current.Properties.Remove("VODGAVideoTitle");

                                    // Stores the title under "VODGAVideoTitle", next to the
                                    // tracking id stored above, so other pages can read both from
                                    // Application.Current.Properties.
                                    Application.Current.Properties.Add("VODGAVideoTitle", (e.ItemData as NewVideoOnDemandObject).VideoTitle);

                                    // If from the main page of play vod tablet then BROADCAST
                                    if (IsFromPlayVODPage == true)
                                    {
                                        // Sends the selection for a "VODDetail" subscriber on the
                                        // play page underneath, then pops back to it, instead of
                                        // stacking a second play page.
                                        MessagingCenter.Send(this, "VODDetail", vODDetail);
                                        await Application.Current.MainPage.Navigation.PopAsync();
                                    }
                                    else
                                        await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(Selected_Permalink, Selected_CPPermalink, Selected_ImageUrl, Selected_ContentPartnerName), true);
                                }
                            }
                            else
                            {
                                // Not bought: the loader is cleared before the prompt so the
                                // prompt is usable.
                                activityIndicator.IsVisible = false;
                                activityIndicator.IsRunning = false;
                                LiveContent.IsEnabled = true;

                                // Payment
                                openPremPrompt(((JToken)Obj)["Email"].ToString(), ((JToken)Obj)["Name"].ToString(), "Alacarte", (e.ItemData as NewVideoOnDemandObject).MuviID, (e.ItemData as NewVideoOnDemandObject).VideoTitle);
                            }
                        }
                        else
                        {
                            // Subscribed users skip the purchase check but still go through the
                            // DRM check.
                            if (await drm.checkDrmStatus())
                            {
                                activityIndicator.IsVisible = false;
                                activityIndicator.IsRunning = false;
                                LiveContent.IsEnabled = true;

                                drm.openGenericPrompt(false, false);
                            }
                            else if (navStack.Count == 0 || navStack.Last().GetType() != typeof(PlayVODTabletView))
                            {
                                if (Application.Current.Properties.ContainsKey("VODGAVideoTitle") == true)
                                    Application.Current.Properties.Remove("VODGAVideoTitle");

                                Application.Current.Properties.Add("VODGAVideoTitle", (e.ItemData as NewVideoOnDemandObject).VideoTitle);

                                // If from the main page of play vod tablet then BROADCAST
                                if (IsFromPlayVODPage == true)
                                {
                                    MessagingCenter.Send(this, "VODDetail", vODDetail);
                                    await Application.Current.MainPage.Navigation.PopAsync();
                                }
                                else
                                    await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(Selected_Permalink, Selected_CPPermalink, Selected_ImageUrl, Selected_ContentPartnerName), true);
                            }
                        }
                    }
                    else
                    {
                        // Non-pay-per-view items need only the DRM check and the duplicate
                        // play-page guard.
                        if (await drm.checkDrmStatus())
                        {
                            activityIndicator.IsVisible = false;
                            activityIndicator.IsRunning = false;
                            LiveContent.IsEnabled = true;

                            drm.openGenericPrompt(false, false);
                        }
                        else if (navStack.Count == 0 || navStack.Last().GetType() != typeof(PlayVODTabletView))
                        {
                            if (Application.Current.Properties.ContainsKey("VODGAVideoTitle") == true)
                                Application.Current.Properties.Remove("VODGAVideoTitle");

                            Application.Current.Properties.Add("VODGAVideoTitle", (e.ItemData as NewVideoOnDemandObject).VideoTitle);

                            // If from the main page of play vod tablet then BROADCAST
                            if (IsFromPlayVODPage == true)
                            {
                                MessagingCenter.Send(this, "VODDetail", vODDetail);
                                await Application.Current.MainPage.Navigation.PopAsync();
                            }
                            else
                                await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(Selected_Permalink, Selected_CPPermalink, Selected_ImageUrl, Selected_ContentPartnerName), true);
                        }
                    }

                    // This reset also runs after the awaited push or pop finishes. It restores the
                    // page in case the user navigates back to it.
                    activityIndicator.IsVisible = false;
                    activityIndicator.IsRunning = false;
                    LiveContent.IsEnabled = true;
                }
                else
                {
                    // Same display-name derivation as above, done in one chain. For example,
                    // "Cp-news-today" becomes "NEWS TODAY".
                    string beforeRemove = (e.ItemData as NewVideoOnDemandObject).Genre.Replace("Cp-", "").Replace("-", " ").ToUpper();

                    // Both branches end with the same four vod_* preferences set to the tapped
                    // item. Preferences.Set alone would overwrite any earlier values.
                    if (Preferences.ContainsKey("vod_permalink") == true)
                    {
                        Preferences.Remove("vod_permalink");
                        Preferences.Remove("vod_genre");
                        Preferences.Remove("vod_image_url");
                        Preferences.Remove("vod_partner_name");

                        Preferences.Set("vod_permalink", (e.ItemData as NewVideoOnDemandObject).Permalink);
                        Preferences.Set("vod_genre", (e.ItemData as NewVideoOnDemandObject).Genre);
                        Preferences.Set("vod_image_url", (e.ItemData as NewVideoOnDemandObject).ImageUrl);
                        Preferences.Set("vod_partner_name", beforeRemove);
                    }
                    else
                    {
                        Preferences.Set("vod_permalink", (e.ItemData as NewVideoOnDemandObject).Permalink);
                        Preferences.Set("vod_genre", (e.ItemData as NewVideoOnDemandObject).Genre);
                        Preferences.Set("vod_image_url", (e.ItemData as NewVideoOnDemandObject).ImageUrl);
                        Preferences.Set("vod_partner_name", beforeRemove);
                    }

                    // Only pushes the login page when it is not already on top, so repeated taps
                    // don't stack it.
                    if (navStack.Count == 0 || navStack.Last().GetType() != typeof(MileTro.Views.Tablet.LogInSignUp))
                        await Application.Current.MainPage.Navigation.PushAsync(new MileTro.Views.Tablet.LogInSignUp(0), true);
                }
            }
            else
                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
        }

        // VOD Detail for GA Checker
        public class VODDetail
        {
            public string Permalink { get; set; }

            public string CPPermalink { get; set; }

            public string ImageUrl { get; set; }

            public string ContentPartnerName { get; set; }
        }

        // Public Accesors for Send Message above
        public string Selected_Permalink { get; set; }

        public string Selected_CPPermalink { get; set; }

        public string Selected_ImageUrl { get; set; }

        public string Selected_ContentPartnerName { get; set; }

        // VOD CONTENT SHARE
        public VODDetail VODContentDetail { get; set; }

        /// <summary>
        /// Handles the share icon on a grid item. It records the item for the popup actions and
        /// then opens the popup.
        /// </summary>
        private void ContentPartnersVideoShare_Tapped(object sender, EventArgs e)
        {
            // The item is taken from the CommandParameter of the first gesture recognizer on the
            // tapped Image. A sender that isn't an Image, or one with no recognizer at index 0,
            // throws here.
            TapGestureRecognizer tapGestureRecognizer = (TapGestureRecognizer)((Image)sender).GestureRecognizers[0];

            PopupPermalink = ((NewVideoOnDemandObject)tapGestureRecognizer.CommandParameter).Permalink;
            PopupVideoTitle = ((NewVideoOnDemandObject)tapGestureRecognizer.CommandParameter).VideoTitle;
            ThisIsPpv = ((NewVideoOnDemandObject)tapGestureRecognizer.CommandParameter).IsPpv;
            ThisIsMuviID = ((NewVideoOnDemandObject)tapGestureRecognizer.CommandParameter).MuviID;

            Selected_Permalink = (tapGestureRecognizer.CommandParameter as NewVideoOnDemandObject).Permalink;
            Selected_CPPermalink = (tapGestureRecognizer.CommandParameter as NewVideoOnDemandObject).Genre;
            Selected_ImageUrl = (tapGestureRecognizer.CommandParameter as NewVideoOnDemandObject).ImageUrl;

            string beforeRemove1 = (tapGestureRecognizer.CommandParameter as NewVideoOnDemandObject).Genre.Replace("Cp-", "");
            Selected_ContentPartnerName = beforeRemove1.Replace("-", " ").ToUpper();
            // Lowercasing makes "Cp-news" become "cp-news", which the Share handler's
            // case-sensitive Replace("cp-", ...) then strips.
            videoOnDemandObject = new VODTabletView.VideoOnDemandObject { Permalink = Selected_CPPermalink.ToLower() };

            // For GA Checker
            VODDetail vODDetail = new VODDetail();
            vODDetail.Permalink = Selected_Permalink;
            vODDetail.CPPermalink = Selected_CPPermalink;
            vODDetail.ImageUrl = Selected_ImageUrl;
            vODDetail.ContentPartnerName = Selected_ContentPartnerName;
            VODContentDetail = vODDetail;

            // Both popup actions now read the fields set above, so they always act on the item
            // whose icon was tapped last.
            popupLayout.Show();
        }

        /// <summary>
        /// Builds the Share / Watch Now popup. The labels and recognizers are created here, outside
        /// the template, so every run of the template reuses these same two label instances and
        /// their handlers.
        /// </summary>
        private void GeneratePopupLayout()
        {
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            TapGestureRecognizer watchNowGestureRecognizer = new TapGestureRecognizer();
            Label shareLabel = new Label();
            Label watchLabel = new Label();

            popupLayout.Opening += PopupLayout_Opening;
            popupLayout.Closing += PopupLayout_Closing;

            popupLayout.PopupView.ShowCloseButton = false;
            popupLayout.PopupView.ShowHeader = false;
            popupLayout.PopupView.ShowFooter = false;
            // Fixed 200x150 popup. Its border, footer and background are made transparent so only
            // the framed labels show.
            popupLayout.PopupView.HeightRequest = 150;
            popupLayout.PopupView.WidthRequest = 200;
            popupLayout.PopupView.PopupStyle.BorderColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.FooterBackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonBackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonTextColor = Color.Transparent;
            popupLayout.PopupView.BackgroundColor = Color.Transparent;

            popupLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            popupLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            // The template nests the labels in a rounded, yellow-bordered frame, which sits inside
            // an outer transparent frame with 5 units of padding.
            popupLayout.PopupView.ContentTemplate = new DataTemplate(() =>
            {
                StackLayout stackLayout = new StackLayout();
                Frame shareFrame = new Frame();

                shareFrame.CornerRadius = 25;
                shareFrame.BorderColor = Color.Yellow;
                // Black at 65% opacity behind the white label text.
                shareFrame.BackgroundColor = new Color(0, 0, 0, 0.65);

                stackLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                stackLayout.VerticalOptions = LayoutOptions.FillAndExpand;

                shareLabel.Text = "Share";
                shareLabel.TextColor = Color.White;
                shareLabel.FontSize = 18;
                shareLabel.HorizontalTextAlignment = TextAlignment.End;
                // Throws if the app resources have no "NormalFont" entry when the template is
                // built.
                shareLabel.FontFamily = Application.Current.Resources["NormalFont"].ToString();

                shareLabel.GestureRecognizers.Add(tapGestureRecognizer);

                watchLabel.Text = "Watch Now";
                watchLabel.TextColor = Color.White;
                watchLabel.FontSize = 18;
                watchLabel.HorizontalTextAlignment = TextAlignment.End;
                watchLabel.FontFamily = Application.Current.Resources["NormalFont"].ToString();
                watchLabel.GestureRecognizers.Add(watchNowGestureRecognizer);

                stackLayout.Children.Add(shareLabel);
                stackLayout.Children.Add(watchLabel);

                shareFrame.Content = stackLayout;

                Frame frame = new Frame();
                frame.Padding = new Thickness(5);
                frame.Content = shareFrame;
                frame.BackgroundColor = Color.Transparent;

                return frame;
            });

            // Share goes to tapGestureRecognizer_Tapped and Watch Now goes to
            // watchNowPopup_Tapped.
            tapGestureRecognizer.Tapped += tapGestureRecognizer_Tapped;
            watchNowGestureRecognizer.Tapped += watchNowPopup_Tapped;
        }

        // First Popup Result
        private async void watchNowPopup_Tapped(object ss, EventArgs ee)
        {
            // The popup is closed before any check, so it is gone whatever the outcome.
            popupLayout.Dismiss();

            if (CrossConnectivity.Current.IsConnected)
            {
                var navStack = Application.Current.MainPage.Navigation.NavigationStack;

                if (authServices.CheckIfUserLoggedIn())
                {
                    activityIndicator.IsVisible = true;
                    activityIndicator.IsRunning = true;
                    LiveContent.IsEnabled = false;

                    var current_user = Preferences.Get("UserData", "Empty");
                    var Obj = JsonConvert.DeserializeObject<JContainer>(current_user);

                    // The pay-per-view flag, id and title come from ThisIsPpv, ThisIsMuviID and
                    // PopupVideoTitle.
                    if (ThisIsPpv == true)
                    {
                        if(((JToken)Obj)["IsSubscribed"].ToString().Equals("0") == true)
                        {
                            if(await checkIfContentIsBought(((JToken)Obj)["Email"].ToString(), ThisIsMuviID) == true)
                            {
                                if (await drm.checkDrmStatus())
                                {
                                    activityIndicator.IsVisible = false;
                                    activityIndicator.IsRunning = false;
                                    LiveContent.IsEnabled = true;

                                    drm.openGenericPrompt(false, false);
                                }
                                else
                                {
                                    // A play page already on top ends the handler here after
                                    // clearing the loader, the same as in the item-tap path.
                                    if (navStack.Count != 0 && navStack.Last().GetType() == typeof(PlayVODTabletView))
                                    {
                                        activityIndicator.IsVisible = false;
                                        activityIndicator.IsRunning = false;
                                        LiveContent.IsEnabled = true;
                                        return;
                                    }

                                    if (Application.Current.Properties.ContainsKey("VODGAVideoTitle") == true)
                                        Application.Current.Properties.Remove("VODGAVideoTitle");

                                    Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);

                                    // If from the main page of play vod tablet then BROADCAST
                                    if (IsFromPlayVODPage == true)
                                    {
                                        // Sends VODContentDetail, built during the share tap,
                                        // rather than a freshly built VODDetail.
                                        MessagingCenter.Send(this, "VODDetail", VODContentDetail);
                                        await Application.Current.MainPage.Navigation.PopAsync();
                                    }
                                    else
                                        await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(Selected_Permalink, Selected_CPPermalink, Selected_ImageUrl, Selected_ContentPartnerName), true);
                                }
                            }
                            else
                            {
                                activityIndicator.IsVisible = false;
                                activityIndicator.IsRunning = false;
                                LiveContent.IsEnabled = true;

                                // Payment
                                openPremPrompt(((JToken)Obj)["Email"].ToString(), ((JToken)Obj)["Name"].ToString(), "Alacarte", ThisIsMuviID, PopupVideoTitle);
                            }
                        }
                        else
                        {
                            if (await drm.checkDrmStatus())
                            {
                                activityIndicator.IsVisible = false;
                                activityIndicator.IsRunning = false;
                                LiveContent.IsEnabled = true;

                                drm.openGenericPrompt(false, false);
                            }
                            else if (navStack.Count == 0 || navStack.Last().GetType() != typeof(PlayVODTabletView))
                            {
                                if (Application.Current.Properties.ContainsKey("VODGAVideoTitle") == true)
                                    Application.Current.Properties.Remove("VODGAVideoTitle");

                                Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);

                                // If from the main page of play vod tablet then BROADCAST
                                if (IsFromPlayVODPage == true)
                                {
                                    MessagingCenter.Send(this, "VODDetail", VODContentDetail);
                                    await Application.Current.MainPage.Navigation.PopAsync();
                                }
                                else
                                    await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(Selected_Permalink, Selected_CPPermalink, Selected_ImageUrl, Selected_ContentPartnerName), true);
                            }
                        }
                    }
                    else
                    {
                        if (await drm.checkDrmStatus())
                        {
                            activityIndicator.IsVisible = false;
                            activityIndicator.IsRunning = false;
                            LiveContent.IsEnabled = true;

                            drm.openGenericPrompt(false, false);
                        }
                        else if (navStack.Count == 0 || navStack.Last().GetType() != typeof(PlayVODTabletView))
                        {
                            if (Application.Current.Properties.ContainsKey("VODGAVideoTitle") == true)
                                Application.Current.Properties.Remove("VODGAVideoTitle");

                            Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);

                            // If from the main page of play vod tablet then BROADCAST
                            if (IsFromPlayVODPage == true)
                            {
                                MessagingCenter.Send(this, "VODDetail", VODContentDetail);
                                await Application.Current.MainPage.Navigation.PopAsync();
                            }
                            else
                                await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(Selected_Permalink, Selected_CPPermalink, Selected_ImageUrl, Selected_ContentPartnerName), true);
                        }
                    }

                    // Restores the spinner and LiveContent after whichever branch ran.
                    activityIndicator.IsVisible = false;
                    activityIndicator.IsRunning = false;
                    LiveContent.IsEnabled = true;
                }
                else
                {
                    // Logged out: stores the Selected_* values from the share tap under the same
                    // vod_* keys as the item-tap path.
                    if (Preferences.ContainsKey("vod_permalink") == true)
                    {
                        Preferences.Remove("vod_permalink");
                        Preferences.Remove("vod_genre");
                        Preferences.Remove("vod_image_url");
                        Preferences.Remove("vod_partner_name");

                        Preferences.Set("vod_permalink", Selected_Permalink);
                        Preferences.Set("vod_genre", Selected_CPPermalink);
                        Preferences.Set("vod_image_url", Selected_ImageUrl);
                        Preferences.Set("vod_partner_name", Selected_ContentPartnerName);
                    }
                    else
                    {
                        Preferences.Set("vod_permalink", Selected_Permalink);
                        Preferences.Set("vod_genre", Selected_CPPermalink);
                        Preferences.Set("vod_image_url", Selected_ImageUrl);
                        Preferences.Set("vod_partner_name", Selected_ContentPartnerName);
                    }

                    // Avoids pushing a second login page on top of an existing one.
                    if (navStack.Count == 0 || navStack.Last().GetType() != typeof(MileTro.Views.Tablet.LogInSignUp))
                        await Application.Current.MainPage.Navigation.PushAsync(new MileTro.Views.Tablet.LogInSignUp(0), true);
                }
            }
            else
                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
        }

        // Second Popup Result
        private async void tapGestureRecognizer_Tapped(object ss, EventArgs ee)
        {
            popupLayout.Dismiss();
            
            activityIndicator.IsVisible = true;
            activityIndicator.IsRunning = true;
            // Unlike Watch Now, this handler does not check connectivity before sharing.
            LiveContent.IsEnabled = false;

            var navStack = Application.Current.MainPage.Navigation.NavigationStack;

            if (authServices.CheckIfUserLoggedIn())
            {
                var videoResultLinkLastPart = PopupPermalink;

                // The bounds are a zero-size point that Xamarin.Essentials uses on iPad to anchor
                // the share sheet. For a 1024x768 page the point is x = 512 - 200 = 312, y = 384.
                // The Uri joins beamlink, "/vod/", the genre without "cp-" and the item permalink;
                // for example genre "cp-news" and permalink "ep1" give ".../vod/news/ep1".
                await Share.RequestAsync(new ShareTextRequest
                {
                    PresentationSourceBounds = new System.Drawing.Rectangle((int)Application.Current.MainPage.Width / 2 - 200, (int)Application.Current.MainPage.Height / 2, 0, 0),
                    Text = "You should check out our Mobile App in Google Playstore and Appstore!",
                    Uri = App.beamlink + "/vod/" + videoOnDemandObject.Permalink.Replace("cp-", string.Empty) + "/" + videoResultLinkLastPart,
                    Title = "Vidora"
                });

                var current_user = Preferences.Get("UserData", "Empty");
                var Obj = JsonConvert.DeserializeObject<JContainer>(current_user);

                // SHARING
                DependencyService.Get<App.IGAService>().Track_App_Event("Share", PopupVideoTitle, ((JToken)Obj)["Email"].ToString());
            }
            else
            {
                // Logged out users are sent to login instead of sharing, and only if login isn't
                // already on top.
                if (navStack.Count == 0 || navStack.Last().GetType() != typeof(MileTro.Views.Tablet.LogInSignUp))
                    await Application.Current.MainPage.Navigation.PushAsync(new MileTro.Views.Tablet.LogInSignUp(0), true);
            }

            activityIndicator.IsVisible = false;
            activityIndicator.IsRunning = false;
            LiveContent.IsEnabled = true;
        }

        /// <summary>
        /// Subscribed in GeneratePopupLayout; it does nothing, so the popup always opens.
        /// </summary>
        private void PopupLayout_Opening(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Subscribed in GeneratePopupLayout; it does nothing, so the popup always closes.
        /// </summary>
        private void PopupLayout_Closing(object sender, CancelEventArgs e)
        {

        }

        // PAYMENTS
        public async void openPremPrompt(string email, string name, string subsName, string muviID, string muviName)
        {
            // Android prices come from the app's server, iOS prices from the store. On any other
            // platform the method does nothing.
            if (Xamarin.Forms.Device.RuntimePlatform == "Android")
            {
                // ANDROID
                try
                {
                    // On Android the prompt is shown before the price request, so a failed request
                    // leaves the prompt visible with its loader still running.
                    premiumPrompt.IsVisible = true;

                    // Expects a JSON array of objects, each with "name" and "price" fields.
                    HttpResponseMessage request = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/get/subscription-details"));

                    if (request.IsSuccessStatusCode)
                    {
                        var readJSON = await request.Content.ReadAsStringAsync();
                        var obj = JsonConvert.DeserializeObject(readJSON) as JContainer;

                        string alacarte_price = "";

                        foreach (var item in obj)
                        {
                            if (item["name"].ToString() == "Alacarte")
                            {
                                alacarte_price = item["price"].ToString();
                            }
                        }

                        // Drops the fraction: a price of "149.75" shows as "BUY NOW! PHP 149".
                        this.btnPremium.Text = "BUY NOW! PHP " + Math.Floor(Convert.ToDouble(alacarte_price)).ToString();

                        // Replaces any earlier entry, so ads[0] always refers to the item most
                        // recently prompted for.
                        ads.Clear();
                        ads.Add(new AlacarteDataStruct()
                        {
                            Email = email,
                            Name = name,
                            SubsName = subsName,
                            MuviID = muviID,
                            MuviName = muviName
                        });
                        // Close Loader
                        premPromptLoader.IsVisible = false;
                        premPromptLoader.IsRunning = false;
                        btnPremium.IsVisible = true;
                    }
                }
                catch (Exception e)
                {

                }
            }
            else if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
            {
                {
                    // iOS path: reads the price from the store, then shows the prompt only after
                    // that succeeds.
                    IInAppBilling billing = CrossInAppBilling.Current;
                    try
                    {
                        string[] productIds = new string[1] { "Alacarte"};

                        // If the store can't be reached, the method returns silently without
                        // showing the prompt. The finally block still disconnects.
                        var connected = await billing.ConnectAsync(true);
                        if (!connected)
                        {
                            //Couldn't connect to billing, could be offline
                            return;
                        }

                        // The "Alacarte" id is queried as a subscription item type, and the same
                        // type is used when purchasing.
                        var products = await billing.GetProductInfoAsync(ItemType.Subscription, productIds);
                        // Trim removes these symbols only at the ends. For example, "₱149.00"
                        // becomes "149.00" and "$1.99" becomes "1.99".
                        char[] removeSymbols = { '₱', '$' };
                        foreach (var product in products)
                        {
                            if (product.ProductId == "Alacarte")
                            {
                                // The button shows the store's localized price string unchanged.
                                btnPremium.Text = "BUY NOW! " + product.LocalizedPrice;
                                SubsPlan = product.ProductId;
                                AlacartePrice = product.LocalizedPrice.Trim(removeSymbols);
                            }
                        }

                        ads.Clear();
                        ads.Add(new AlacarteDataStruct()
                        {
                            Email = email,
                            Name = name,
                            SubsName = subsName,
                            MuviID = muviID,
                            MuviName = muviName
                        });
                        // Close Loader
                        premPromptLoader.IsVisible = false;
                        premPromptLoader.IsRunning = false;
                        // Unlike Android, the prompt becomes visible only after product data and
                        // ads are ready.
                        premiumPrompt.IsVisible = true;
                        btnPremium.IsVisible = true;
                    }
                    catch (InAppBillingPurchaseException purchaseEx)
                    {
                        // Maps four known purchase errors to text. Whatever the message, the
                        // method then ends without showing the prompt.
                        string message = string.Empty;
                        switch (purchaseEx.PurchaseError)
                        {
                            case PurchaseError.AppStoreUnavailable:
                                message = "Currently the app store seems to be unavailable. Try again later.";
                                break;
                            case PurchaseError.BillingUnavailable:
                                message = "Billing seems to be unavailable, please try again later.";
                                break;
                            case PurchaseError.PaymentInvalid:
                                message = "Payment seems to be invalid, please try again.";
                                break;
                            case PurchaseError.PaymentNotAllowed:
                                message = "Payment does not seem to be enabled/allowed, please try again.";
                                break;
                        }

                        if (String.IsNullOrWhiteSpace(message))
                            return;
                    }
                    catch (Exception ex)
                    {
                    }
                    finally
                    {
                        // Runs on every exit from the try block, including the early return when
                        // the store couldn't connect.
                        await billing.DisconnectAsync();
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Buy button. On iOS it starts a store purchase and posts the details to the server. On
        /// other platforms it opens a payment web page built from ads[0].
        /// </summary>
        public async void btnPremium_Clicked(object sender, EventArgs e)
        {
            if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
            {
                IInAppBilling billing = CrossInAppBilling.Current;
                // A new HttpClient is used here, not App.hTTPClient, and the same API base path is
                // used.
                HttpClient httpClient = new HttpClient();
                try
                {
                    // The prompt is hidden before the purchase starts and stays hidden whatever
                    // the result.
                    premiumPrompt.IsVisible = false;

                    var user_json = Xamarin.Essentials.Preferences.Get("UserData", "Empty");

                    // The stored user JSON supplies Name and Email. Both are JTokens and are
                    // serialized as JSON values.
                    var obj = JsonConvert.DeserializeObject<JContainer>(user_json);

                    // Uses SubsPlan and AlacartePrice from openPremPrompt's iOS path and ads[0]
                    // for the item. If ads is empty, reading ads[0] throws and the catch swallows
                    // it.
                    var InAppPurchaseItems = new
                    {
                        Name = obj["Name"],
                        Email = obj["Email"],
                        SubscriptionName = SubsPlan,
                        Price = AlacartePrice,
                        MuviID = ads[0].MuviID,
                        MuviName = ads[0].MuviName,
                    };
                    // Purchase details to post
                    var InAppPurchaseItemsToPost = new StringContent(JsonConvert.SerializeObject(InAppPurchaseItems));

                    // Without a store connection the purchase is not tried. The finally block
                    // still disconnects.
                    var connected = await billing.ConnectAsync(true);
                    if (!connected)
                    {
                        //we are offline or can't connect, don't try to purchase
                        return;
                    }

                    var verification = DependencyService.Get<IInAppBillingVerifyPurchase>();
                    // Buys the product id saved in SubsPlan. If openPremPrompt found no "Alacarte"
                    // product, SubsPlan is null here.
                    var purchase = await billing.PurchaseAsync(SubsPlan, ItemType.Subscription);

                    HttpResponseMessage request = null;

                    // The purchase details are posted only when the store returns a purchase. The
                    // server response is not examined afterwards.
                    if (purchase != null)
                    {
                        request = await httpClient.PostAsync(App.apiLink + "/payment/alacarte-payment-inapp", InAppPurchaseItemsToPost);
                    }

                }
                catch (InAppBillingPurchaseException purchaseEx)
                {
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    // Disconnects from the store after success, failure or the offline return.
                    await billing.DisconnectAsync();
                }
            }
            else
            {
                // Joins the five ads[0] fields as path segments, in the order email, name,
                // subscription name, id, title, and opens the result in PaymentWebView.
                var sendRequest = "https://www.streaming.example/alacarte-payment/" + ads[0].Email + "/" + ads[0].Name + "/" + ads[0].SubsName + "/" + ads[0].MuviID + "/" + ads[0].MuviName;
                await Application.Current.MainPage.Navigation.PushAsync(new PaymentWebView(sendRequest));
            }
            // Hides the prompt after either platform's path.
            premiumPrompt.IsVisible = false;
        }

        void OnTapClose(System.Object sender, System.EventArgs args)
        {
            // Close action for the premium prompt. Only visibility changes; ads and the button
            // text keep their values for the next prompt.
            premiumPrompt.IsVisible = false;
        }
    }
}
