/*
 * Handles taps on the video-on-demand list. A grid tile tap runs the connection, login,
 * pay-per-view and drm checks itself and then pushes VODVideoPage. A share icon tap only copies
 * the chosen item into fields and shows a popup. The popup's Share and Watch Now labels, wired in
 * GeneratePopupLayout, later read those fields, so they act on whichever icon was tapped last.
 * Guests tapping a tile get their selection written to Preferences under the vod_* keys before the
 * Login page is pushed.
 */
using MileTro.Services;
using MileTro.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Plugin.LatestVersion;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.PopupLayout;
using System.Data;
using System.Xml.Linq;
using System.ComponentModel;

namespace MileTro.Views
{
    public partial class ViewVideoOnDemand : ContentView, INotifyPropertyChanged
    {
        /// <summary>
        /// Runs when the share icon on a tile is tapped. It reads the item from the Image's first
        /// gesture recognizer, copies what the popup handlers need into fields, fills
        /// SelectedContent, and shows the popup. Nothing is navigated here; navigation happens only
        /// when a popup label is tapped.
        /// </summary>
        private void ContentPartnersVideoShare_Tapped (object sender, EventArgs e)
        {

            // Assumes the sender is an Image whose first recognizer is a TapGestureRecognizer
            // carrying a NewVideoOnDemandObject as CommandParameter. Any other sender type or
            // recognizer order throws here.
            TapGestureRecognizer tapImage = (TapGestureRecognizer)(sender as Image).GestureRecognizers[0];
            Models.NewVideoOnDemandObject Object = tapImage.CommandParameter as Models.NewVideoOnDemandObject;
            // Genre holds a partner permalink such as "Cp-pilipinas-hd". The share URL later
            // strips the "Cp-" prefix from it.
            RefreshPermalink = (tapImage.CommandParameter as Models.NewVideoOnDemandObject).Genre;
            // Only the exact Genre "Cp-pilipinas-hd" maps to the first name. Every other Genre,
            // including an unknown one, gets the second name.
            ContentPartnerName = (tapImage.CommandParameter as Models.NewVideoOnDemandObject).Genre == "Cp-pilipinas-hd" ? "PILIPINAS HD" : "ISLAND LIVING";
            
            // String.Replace is case-sensitive and replaces every occurrence, so "Cp-pilipinas-hd"
            // becomes "cp-pilipinas-hd". The Watch Now handler passes this lower-case form to
            // VODListViewModel.
            PermalinkContentPartner = (tapImage.CommandParameter as Models.NewVideoOnDemandObject).Genre.Replace("Cp", "cp");

            // These fields are read by the popup handlers after this method has returned. Tapping
            // another tile's icon overwrites all of them.
            PopupPermalink = (tapImage.CommandParameter as Models.NewVideoOnDemandObject).Permalink;
            PopupVideoTitle = (tapImage.CommandParameter as Models.NewVideoOnDemandObject).VideoTitle;
            ThisIsPpv = (tapImage.CommandParameter as Models.NewVideoOnDemandObject).IsPpv;
            ThisIsMuviID = (tapImage.CommandParameter as Models.NewVideoOnDemandObject).MuviID;
            SharedGATracking = (tapImage.CommandParameter as Models.NewVideoOnDemandObject).VODGATrackingID;
            // a new choice: Watch Now may open the player (or Login) again
            androidOpeningLogin = false;

            // Clearing first keeps SelectedContent at exactly one item, the one VODVideoPage
            // receives when Stream runs.
            SelectedContent.Clear();
            SelectedContent.Add(new Models.NewVideoOnDemandObject
            {
                ImageUrl = Object.ImageUrl,
                Permalink = Object.Permalink,
                VideoTitle = Object.VideoTitle,
                MuviID = Object.MuviID,
                VODGATrackingID = Object.VODGATrackingID,
                Name = Object.Name,
                Description = Object.Description,
                Genre = Object.Genre,
                Director = Object.Director,
                Cast = Object.Cast,
                EpisodeGenre = Object.EpisodeGenre,
                MuviUniqueID = Object.MuviUniqueID,
                MovieStreamUniqueID = Object.MovieStreamUniqueID
            });

            // The popup's content and tap handlers come from GeneratePopupLayout. Until that has
            // run, the popup has no Share or Watch Now labels.
            popupLayout.Show();
        }

        /// <summary>
        /// Subscribed in GeneratePopupLayout. It never sets e.Cancel, so closing always proceeds.
        /// </summary>
        private void PopupLayout_Closing(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Subscribed in GeneratePopupLayout. It never sets e.Cancel, so opening always proceeds.
        /// </summary>
        private void PopupLayout_Opening(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Styles popupLayout and attaches the Share and Watch Now handlers. The two labels and
        /// their recognizers are created once and captured by the template lambda. Each time the
        /// template builds content, it reuses these same Label instances instead of making new
        /// ones.
        /// </summary>
        void GeneratePopupLayout()
        {
            // Attached to the Share label; its handler is set further down.
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();

            // Attached to the Watch Now label; its handler is set further down.
            TapGestureRecognizer watchNowPopup_Tapped = new TapGestureRecognizer();

            Label shareLabel = new Label();

            Label watchLabel = new Label();

            // Both handlers are empty, so these subscriptions have no effect on the popup's
            // behaviour.
            popupLayout.Opening += PopupLayout_Opening;
            popupLayout.Closing += PopupLayout_Closing;
            // Hiding the close button, header and footer leaves only the template content visible.
            // The transparent border, footer and accept-button colours keep leftover chrome from
            // showing.
            popupLayout.PopupView.ShowCloseButton = false;
            popupLayout.PopupView.ShowHeader = false;
            popupLayout.PopupView.ShowFooter = false;
            // Fixed popup size of 200 wide by 150 high. The label stack has to fit inside it.
            popupLayout.PopupView.HeightRequest = 150;
            popupLayout.PopupView.WidthRequest = 200;
            popupLayout.PopupView.PopupStyle.BorderColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.FooterBackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonBackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonTextColor = Color.Transparent;
            popupLayout.PopupView.BackgroundColor = Color.Transparent;

            popupLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            popupLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            // The factory returns an outer transparent frame with 5 units of padding. That frame
            // wraps the rounded, yellow-outlined frame holding the two labels.
            popupLayout.PopupView.ContentTemplate = new DataTemplate(() =>
            {
                StackLayout stackPopup = new StackLayout();
                Frame frame = new Frame();

                frame.CornerRadius = 25;
                frame.OutlineColor = Color.Yellow;
                // Black at alpha 0.65, so the list behind the popup shows through.
                frame.BackgroundColor = new Color(0, 0, 0, 0.65);

                stackPopup.HorizontalOptions = LayoutOptions.FillAndExpand;
                stackPopup.VerticalOptions = LayoutOptions.FillAndExpand;

                shareLabel.Text = "Share";
                shareLabel.TextColor = Color.White;
                shareLabel.FontSize = 18;
                shareLabel.HorizontalTextAlignment = TextAlignment.End;
                // Font family per platform: iOS takes the bare font name, Android a "file#family"
                // string, and any other platform an Assets path in the same form.
                shareLabel.FontFamily = Device.RuntimePlatform == "iOS" ? "CenturyGothic" : Device.RuntimePlatform == "Android" ? "CenturyGothic.ttf#Open Sans" : "Assets/Fonts/CenturyGothic.ttf#Open Sans";
                if (!shareLabel.GestureRecognizers.Contains(tapGestureRecognizer))
                    shareLabel.GestureRecognizers.Add(tapGestureRecognizer);

                watchLabel.Text = "Watch Now";
                watchLabel.TextColor = Color.White;
                watchLabel.FontSize = 18;
                watchLabel.HorizontalTextAlignment = TextAlignment.End;
                // Same per-platform font choice as the Share label, so both entries match.
                watchLabel.FontFamily = Device.RuntimePlatform == "iOS" ? "CenturyGothic" : Device.RuntimePlatform == "Android" ? "CenturyGothic.ttf#Open Sans" : "Assets/Fonts/CenturyGothic.ttf#Open Sans";
                if (!watchLabel.GestureRecognizers.Contains(watchNowPopup_Tapped))
                    watchLabel.GestureRecognizers.Add(watchNowPopup_Tapped);

                // Share is added first, so it sits above Watch Now in the stack.
                stackPopup.Children.Add(shareLabel);
                stackPopup.Children.Add(watchLabel);
                frame.Content = stackPopup;

                // The transparent outer frame adds a 5-unit margin between the popup's edge and
                // the rounded frame.
                Frame maxFrame = new Frame();
                maxFrame.Padding = new Thickness(5);
                maxFrame.Content = frame;
                maxFrame.BackgroundColor = Color.Transparent;

                return maxFrame;

            });

            // Share handler. It dismisses the popup first. A logged-in user gets the system share
            // sheet. The URL is App.beamlink + "/vod/" + RefreshPermalink without "Cp-" + "/" +
            // PopupPermalink; for example, Genre "Cp-pilipinas-hd" and permalink "ep1" give
            // beamlink + "/vod/pilipinas-hd/ep1". After sharing, an app event is tracked. A guest
            // is sent to Login instead.
            tapGestureRecognizer.Tapped += async (ss, ee) =>
            {
                popupLayout.Dismiss();
                // Snapshot of the navigation stack. Only the guest branch uses it, to avoid
                // pushing Login on top of Login.
                var tmpStack = Application.Current.MainPage.Navigation.NavigationStack;
                if (authServices.CheckIfUserLoggedIn())
                {
                    var label = (Label)ss;
                    await Share.RequestAsync(new ShareTextRequest
                    {
                        Text = "You should check out our Mobile App in Google Playstore and Appstore!",
                        Uri = App.beamlink + "/vod/" + RefreshPermalink.Replace("Cp-", string.Empty) + "/" + PopupPermalink,
                        Title = "MileTro"
                    });
                    // The stored UserData JSON supplies the Email that is sent with the event.
                    var UserObject = JsonConvert.DeserializeObject(Xamarin.Essentials.Preferences.Get("UserData", "Empty")) as JContainer;
                    // The event name "Share" and the popup's video title go to the platform
                    // IGAService implementation, resolved through DependencyService.
                    DependencyService.Get<App.IGAService>().Track_App_Event("Share", PopupVideoTitle, ((JContainer)UserObject)["Email"].ToString());
                    popupLayout.Dismiss();
                }
                else if (tmpStack.Count() == 0 || tmpStack.Last().GetType() != typeof(MileTro.Views.Account.Login))
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new Account.Login(), true);
                }
            };

            // Watch Now handler. It follows the same decision tree as GridContent_Tapped, but its
            // inputs are the fields saved by the share tap. Instead of pushing the player
            // directly, it waits for a fresh VODListViewModel to load and then calls Stream. On
            // UWP it only dismisses the popup.
            watchNowPopup_Tapped.Tapped += async (ss, ee) =>
            {
                popupLayout.Dismiss();

                // On UWP the whole body is skipped, so Watch Now does nothing there beyond closing
                // the popup.
                if (Device.RuntimePlatform != "UWP")
                {
                    var IsConnected = CrossConnectivity.Current.IsConnected;

                    if (IsConnected)
                    {
                        // A new view model for the partner permalink replaces the field. The
                        // timers below wait for its load to end, and Stream passes it on to
                        // VODVideoPage.
                        ViewModel = new VODListViewModel(PermalinkContentPartner);

                        // Application.Properties is a dictionary, and Add throws on an existing
                        // key. The old value is therefore removed before the new one is added.
                        if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
                        {
                            Application.Current.Properties.Remove("VODGATrackingID");
                        }
                        // The tracking id goes into the application-wide property dictionary,
                        // which outlives this view.
                        Application.Current.Properties.Add("VODGATrackingID", SharedGATracking);

                        if (authServices.CheckIfUserLoggedIn())
                        {
                            // While purchase and drm checks are awaited, the spinner shows and the
                            // grid is disabled so tiles cannot be tapped. Every branch below
                            // either clears this directly or clears it when its timer fires.
                            IsBusyLoading.IsRunning = true;
                            IsBusyLoading.IsVisible = true;
                            Gridlayout.IsEnabled = false;

                            var UserData = Xamarin.Essentials.Preferences.Get("UserData", "Empty");
                            var DeserializeUserData = JsonConvert.DeserializeObject(UserData) as JContainer;

                            // Decision tree: pay-per-view with IsSubscribed equal to "0" needs a
                            // purchase. Pay-per-view for any other IsSubscribed value, and all
                            // non-pay-per-view content, go straight to the drm check.
                            if (ThisIsPpv)
                            {
                                // This is a string comparison. Only the exact text "0" counts as
                                // not subscribed; any other value counts as subscribed.
                                if (((JContainer)DeserializeUserData)["IsSubscribed"].ToString().Equals("0"))
                                {
                                    // Checks the purchase for this user's email and MuviID. If it
                                    // is not bought, the else branch opens the premium prompt
                                    // instead of playing.
                                    if (await checkIfContentIsBought(((JContainer)DeserializeUserData)["Email"].ToString(), ThisIsMuviID))
                                    {
                                        // A true result blocks playback: the UI is unlocked and
                                        // the generic prompt is shown. A false result allows the
                                        // video to open.
                                        if (await drm.checkDrmStatus())
                                        {
                                            IsBusyLoading.IsRunning = false;
                                            IsBusyLoading.IsVisible = false;
                                            Gridlayout.IsVisible = true;
                                            Gridlayout.IsEnabled = true;
                                            drm.openGenericPrompt(false, false); 
                                        }
                                        else
                                        {
                                            // androidOpeningLogin is a guard. Until the next share
                                            // icon tap clears it, this branch does nothing, so a
                                            // second Watch Now tap cannot start another polling
                                            // timer. The guest branch sets the same flag.
                                            if (!androidOpeningLogin)
                                            {
                                                androidOpeningLogin = true;
                                                // Remove then Add, because Add throws when the key
                                                // is already present.
                                                if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                                {
                                                    Application.Current.Properties.Remove("VODGAVideoTitle");
                                                }
                                                Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);
                                                // The timer fires on the UI thread once a second.
                                                // Returning true keeps it running while
                                                // ViewModel is still loading. Once the load ends,
                                                // with items or none, it unlocks the grid, calls
                                                // Stream, and returns false to stop. The spinner
                                                // stays until the load ends.
                                                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                                                {
                                                    if (!ViewModel.IsBusy)
                                                    {
                                                        IsBusyLoading.IsRunning = false;
                                                        IsBusyLoading.IsVisible = false;
                                                        Gridlayout.IsVisible = true;
                                                        Gridlayout.IsEnabled = true;
                                                        // Stream pushes VODVideoPage using PopupPermalink
                                                        // and the fields set by the last share tap.
                                                        Stream(PopupPermalink);
                                                        return false;
                                                    }
                                                    else
                                                    {
                                                        return true;
                                                    }

                                                });
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Not bought: the busy state is cleared before the prompt
                                        // opens, so the list is usable again behind it.
                                        IsBusyLoading.IsRunning = false;
                                        IsBusyLoading.IsVisible = false;
                                        Gridlayout.IsVisible = true;
                                        Gridlayout.IsEnabled = true;
                                        // "Alacarte" is passed with the user's email and name,
                                        // plus the MuviID and title saved from the share tap.
                                        openPremiumPrompt(((JContainer)DeserializeUserData)["Email"].ToString(), ((JContainer)DeserializeUserData)["Name"].ToString(), "Alacarte", ThisIsMuviID, PopupVideoTitle);
                                    }
                                }
                                else
                                {
                                    // A subscribed user skips the purchase check and goes straight
                                    // to the drm check.
                                    if (await drm.checkDrmStatus())
                                    {
                                        IsBusyLoading.IsRunning = false;
                                        IsBusyLoading.IsVisible = false;
                                        Gridlayout.IsVisible = true;
                                        Gridlayout.IsEnabled = true;
                                        drm.openGenericPrompt(false, false);
                                    }
                                    else
                                    {
                                        // Same one-time guard and one-second polling as the
                                        // unsubscribed, bought branch.
                                        if (!androidOpeningLogin)
                                        {
                                            androidOpeningLogin = true;
                                            if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                            {
                                                Application.Current.Properties.Remove("VODGAVideoTitle");
                                            }
                                            Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);
                                            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                                            {
                                                if (!ViewModel.IsBusy)
                                                {
                                                    IsBusyLoading.IsRunning = false;
                                                    IsBusyLoading.IsVisible = false;
                                                    Gridlayout.IsVisible = true;
                                                    Gridlayout.IsEnabled = true;
                                                    Stream(PopupPermalink);
                                                    return false;
                                                }
                                                else
                                                {
                                                    return true;
                                                }

                                            });
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Content that is not pay-per-view goes straight to the drm check,
                                // whatever the subscription state.
                                if (await drm.checkDrmStatus())
                                {
                                    IsBusyLoading.IsRunning = false;
                                    IsBusyLoading.IsVisible = false;
                                    Gridlayout.IsVisible = true;
                                    Gridlayout.IsEnabled = true;
                                    drm.openGenericPrompt(false, false);
                                }
                                else
                                {
                                    // Same one-time guard and polling as the pay-per-view
                                    // branches.
                                    if (!androidOpeningLogin)
                                    {
                                        androidOpeningLogin = true;
                                        if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                        {
                                            Application.Current.Properties.Remove("VODGAVideoTitle");
                                        }
                                        Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);
                                        Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                                        {
                                            if (!ViewModel.IsBusy)
                                            {
                                                IsBusyLoading.IsRunning = false;
                                                IsBusyLoading.IsVisible = false;
                                                Gridlayout.IsVisible = true;
                                                Gridlayout.IsEnabled = true;
                                                Stream(PopupPermalink);
                                                return false;
                                            }
                                            else
                                            {
                                                return true;
                                            }

                                        });
                                    }
                                }
                            }

                        }
                        else
                        {
                            // Guest: Login is pushed once, guarded by androidOpeningLogin. Unlike
                            // the grid path, no selection is written to Preferences here.
                            if (!androidOpeningLogin)
                            {
                                androidOpeningLogin = true;
                                await Application.Current.MainPage.Navigation.PushAsync(new Account.Login());
                            }
                        }
                    }
                    else
                    {
                        // Offline: NoConnectionPage is pushed modally rather than onto the
                        // navigation stack.
                        await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
                    }
                }
            };

        }

        /// <summary>
        /// Grid tile handler. The UI is locked at the start. The final lines re-enable it on every
        /// path except the "SOON" early return, which unlocks on its own. Because those lines run
        /// after the awaited push or prompt, the list is usable again when the user comes back.
        /// </summary>
        async void GridContent_Tapped(object sender, EventArgs e)
        {

            // Disabling the scroll view and grid keeps further taps from starting a second run
            // while this one awaits.
            WholePageScrollView.IsEnabled = false;
            Gridlayout.IsEnabled = false;
            loadingIcon.IsVisible = true;
            IsBusyLoading.IsVisible = true;
            IsBusyLoading.IsRunning = true;

            // On UWP all checks are skipped and execution falls straight through to the unlock at
            // the end.
            if (Device.RuntimePlatform != "UWP")
            {
                var IsConnected = CrossConnectivity.Current.IsConnected;

                if (IsConnected)
                {
                    IsBusyLoading.IsVisible = true;
                    IsBusyLoading.IsRunning = true;

                    // Same assumption as the share path, but for a Grid: its first recognizer must
                    // carry the item as CommandParameter.
                    TapGestureRecognizer tapImage = (TapGestureRecognizer)(sender as Grid).GestureRecognizers[0];
                    Models.NewVideoOnDemandObject Object = tapImage.CommandParameter as Models.NewVideoOnDemandObject;

                    // One-item list. This path also copies DateUpload, ViewCount, BorderColor and
                    // IsPpv into the item passed to VODVideoPage.
                    SelectedContent.Clear();
                    SelectedContent.Add(new Models.NewVideoOnDemandObject
                    {
                        ImageUrl = Object.ImageUrl,
                        Permalink = Object.Permalink,
                        VideoTitle = Object.VideoTitle,
                        DateUpload = Object.DateUpload,
                        ViewCount = Object.ViewCount,
                        BorderColor = Object.BorderColor,
                        IsPpv = Object.IsPpv,
                        MuviID = Object.MuviID,
                        VODGATrackingID = Object.VODGATrackingID,
                        Name = Object.Name,
                        Description = Object.Description,
                        Genre = Object.Genre,
                        Director = Object.Director,
                        Cast = Object.Cast,
                        EpisodeGenre = Object.EpisodeGenre,
                        MuviUniqueID = Object.MuviUniqueID,
                        MovieStreamUniqueID = Object.MovieStreamUniqueID
                    });

                    // Same derivations as in ContentPartnersVideoShare_Tapped: the partner name
                    // comes from the exact Genre match, and the lower-case "cp" permalink from
                    // Replace.
                    RefreshPermalink = (tapImage.CommandParameter as Models.NewVideoOnDemandObject).Genre;
                    ContentPartnerName = (tapImage.CommandParameter as Models.NewVideoOnDemandObject).Genre == "Cp-pilipinas-hd" ? "PILIPINAS HD" : "ISLAND LIVING";

                    PermalinkContentPartner = (tapImage.CommandParameter as Models.NewVideoOnDemandObject).Genre.Replace("Cp", "cp");

                    var permalink = Object.Permalink;

                    // Remove before Add, since Add on an existing key of Application.Properties
                    // throws.
                    if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
                    {
                        Application.Current.Properties.Remove("VODGATrackingID");
                    }
                    Application.Current.Properties.Add("VODGATrackingID", Object.VODGATrackingID);

                    // A tile whose VideoTitle is exactly "SOON" is not playable. The UI is
                    // unlocked and the method returns before any login, purchase or drm check.
                    if (Object.VideoTitle == "SOON")
                    {
                        WholePageScrollView.IsEnabled = true;
                        Gridlayout.IsEnabled = true;
                        loadingIcon.IsVisible = false;
                        IsBusyLoading.IsVisible = false;
                        IsBusyLoading.IsRunning = false;
                        return;
                    }

                    // Logged-in users go through the same tree as Watch Now, but here VODVideoPage
                    // is pushed directly with the existing ViewModel field instead of polling a
                    // new one.
                    if (authServices.CheckIfUserLoggedIn())
                    {
                        WholePageScrollView.IsEnabled = false;
                        Gridlayout.IsEnabled = false;
                        IsBusyLoading.IsVisible = true;
                        IsBusyLoading.IsRunning = true;

                        var UserData = Xamarin.Essentials.Preferences.Get("UserData", "Empty");
                        var DeserializeUserData = JsonConvert.DeserializeObject(UserData) as JContainer;
                        // This uses the tapped object's own IsPpv and MuviID, not the fields saved
                        // by the share tap.
                        if (Object.IsPpv)
                        {
                            if (((JContainer)DeserializeUserData)["IsSubscribed"].ToString().Equals("0"))
                            {
                                // Purchase check keyed by the stored Email and the tile's MuviID.
                                if (await checkIfContentIsBought(((JContainer)DeserializeUserData)["Email"].ToString(), Object.MuviID))
                                {
                                    // When drm blocks playback, only the spinner is cleared here.
                                    // The grid and scroll view are re-enabled by the method's
                                    // final lines after the prompt call returns.
                                    if (await drm.checkDrmStatus())
                                    {
                                        IsBusyLoading.IsVisible = false;
                                        IsBusyLoading.IsRunning = false;
                                        drm.openGenericPrompt(false, false);
                                    }
                                    else
                                    {
                                        if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                        {
                                            Application.Current.Properties.Remove("VODGAVideoTitle");
                                        }
                                        // The title is stored app-wide under the same key the
                                        // Watch Now path uses, replacing any earlier value.
                                        Application.Current.Properties.Add("VODGAVideoTitle", Object.VideoTitle);
                                        // The push is awaited, so the unlock at the end of the
                                        // method runs after the player page has been pushed.
                                        await Application.Current.MainPage.Navigation.PushAsync(new VODVideoPage(permalink, SelectedContent, VODContentCollection, ContentPartnerName, RefreshPermalink, ViewModel), true);
                                    }
                                }
                                else
                                {
                                    IsBusyLoading.IsVisible = false;
                                    IsBusyLoading.IsRunning = false;
                                    Gridlayout.IsVisible = true;
                                    Gridlayout.IsEnabled = true;
                                    // Not bought: "Alacarte" is passed with the user's email,
                                    // name, the tile's MuviID and title.
                                    openPremiumPrompt(((JContainer)DeserializeUserData)["Email"].ToString(), ((JContainer)DeserializeUserData)["Name"].ToString(), "Alacarte", Object.MuviID, Object.VideoTitle);
                                }
                            }
                            else
                            {
                                // Subscribed pay-per-view skips the purchase check and only needs
                                // the drm check to pass.
                                if (await drm.checkDrmStatus())
                                {
                                    IsBusyLoading.IsVisible = false;
                                    IsBusyLoading.IsRunning = false;
                                    Gridlayout.IsVisible = true;
                                    Gridlayout.IsEnabled = true;
                                    drm.openGenericPrompt(false, false);
                                }
                                else
                                {
                                    if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                    {
                                        Application.Current.Properties.Remove("VODGAVideoTitle");
                                    }
                                    Application.Current.Properties.Add("VODGAVideoTitle", Object.VideoTitle);
                                    await Application.Current.MainPage.Navigation.PushAsync(new VODVideoPage(permalink, SelectedContent, VODContentCollection, ContentPartnerName, RefreshPermalink, ViewModel), true);
                                }
                            }
                        }
                        else
                        {
                            // Non-pay-per-view content needs only the drm check.
                            if (await drm.checkDrmStatus())
                            {
                                IsBusyLoading.IsVisible = false;
                                IsBusyLoading.IsRunning = false;
                                Gridlayout.IsVisible = true;
                                Gridlayout.IsEnabled = true;
                                drm.openGenericPrompt(false, false);
                            }
                            else
                            {
                                if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                {
                                    Application.Current.Properties.Remove("VODGAVideoTitle");
                                }
                                Application.Current.Properties.Add("VODGAVideoTitle", Object.VideoTitle);
                                await Application.Current.MainPage.Navigation.PushAsync(new VODVideoPage(permalink, SelectedContent, VODContentCollection, ContentPartnerName, RefreshPermalink, ViewModel), true);
                            }
                        }
                    }
                    else
                    {
                        // Guest: the "Full Video" preference is cleared. Then the tile, the
                        // collection, the partner name, the refresh permalink and the serialized
                        // view model are saved under six vod_* keys before Login is pushed.
                        if (Xamarin.Essentials.Preferences.ContainsKey("Full Video"))
                            Xamarin.Essentials.Preferences.Remove("Full Video");

                        // Whether vod_permalink exists picks a branch. If it does, all six keys
                        // are removed and then set again; if not, they are simply set. Either way
                        // the keys end up holding this selection and Login is pushed.
                        var vod_stream_last_link = Xamarin.Essentials.Preferences.ContainsKey("vod_permalink");
                        var serializeContent = JsonConvert.SerializeObject(SelectedContent);
                        var serializeCollection = JsonConvert.SerializeObject(VODContentCollection);
                        // Json.NET serializes the view model's public properties into a string so
                        // it can be stored in Preferences, which only holds simple values.
                        var serializeViewmodel = JsonConvert.SerializeObject(ViewModel);

                        if (vod_stream_last_link)
                        {
                            Xamarin.Essentials.Preferences.Remove("vod_permalink");
                            Xamarin.Essentials.Preferences.Remove("vod_selected_content");
                            Xamarin.Essentials.Preferences.Remove("vod_collection");
                            Xamarin.Essentials.Preferences.Remove("vod_partner_name");
                            Xamarin.Essentials.Preferences.Remove("vod_refresh_permalink");
                            Xamarin.Essentials.Preferences.Remove("vod_viewmodel");

                            Xamarin.Essentials.Preferences.Set("vod_permalink", permalink);
                            Xamarin.Essentials.Preferences.Set("vod_selected_content", serializeContent);
                            Xamarin.Essentials.Preferences.Set("vod_collection", serializeCollection);
                            Xamarin.Essentials.Preferences.Set("vod_partner_name", ContentPartnerName);
                            Xamarin.Essentials.Preferences.Set("vod_refresh_permalink", RefreshPermalink);
                            Xamarin.Essentials.Preferences.Set("vod_viewmodel", serializeViewmodel);

                            await Application.Current.MainPage.Navigation.PushAsync(new Account.Login());
                        }
                        else
                        {
                            Xamarin.Essentials.Preferences.Set("vod_permalink", permalink);
                            Xamarin.Essentials.Preferences.Set("vod_selected_content", serializeContent);
                            Xamarin.Essentials.Preferences.Set("vod_collection", serializeCollection);
                            Xamarin.Essentials.Preferences.Set("vod_partner_name", ContentPartnerName);
                            Xamarin.Essentials.Preferences.Set("vod_refresh_permalink", RefreshPermalink);
                            Xamarin.Essentials.Preferences.Set("vod_viewmodel", serializeViewmodel);

                            await Application.Current.MainPage.Navigation.PushAsync(new Account.Login());
                        }
                    }
                }
                else
                {
                    // Offline: NoConnectionPage is pushed modally, and the unlock below runs after
                    // that push completes.
                    await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
                }
            }

            // Reached after every branch except the "SOON" return, including prompts, Login pushes
            // and player pushes, so the list is never left disabled by this handler.
            WholePageScrollView.IsEnabled = true;
            Gridlayout.IsEnabled = true;
            loadingIcon.IsVisible = false;
            IsBusyLoading.IsVisible = false;
            IsBusyLoading.IsRunning = false;
        }

        /// <summary>
        /// Opens the player for a permalink using the shared fields: SelectedContent,
        /// VODContentCollection, ContentPartnerName, RefreshPermalink and ViewModel. It is async
        /// void, so callers such as the polling timer do not wait for it.
        /// </summary>
        async void Stream(string permalink)
        {
            WholePageScrollView.IsEnabled = false;
            Gridlayout.IsEnabled = false;
            loadingIcon.IsVisible = true;
            IsBusyLoading.IsVisible = true;
            IsBusyLoading.IsRunning = true;

            try
            {
                // If this push throws, the empty catch swallows the exception. The return does not
                // skip the finally block, so the UI is unlocked on success and on failure alike.
                await Application.Current.MainPage.Navigation.PushAsync(new VODVideoPage(permalink, SelectedContent, VODContentCollection, ContentPartnerName, RefreshPermalink, ViewModel), true);
                return;
            }
            catch (Exception)
            {
            }
            finally
            {
                // The finally block always restores the scroll view, the grid and the spinners to
                // the idle state locked at the top of Stream.
                WholePageScrollView.IsEnabled = true;
                Gridlayout.IsEnabled = true;
                loadingIcon.IsVisible = false;
                IsBusyLoading.IsVisible = false;
                IsBusyLoading.IsRunning = false;
            }
        }
    }
}
