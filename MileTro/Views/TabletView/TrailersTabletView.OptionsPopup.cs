/*
 * Builds a popup anchored to a tapped list item that offers two actions, Share and Watch Now. Both
 * tap handlers dismiss the popup first and then check whether the user is logged in through
 * authServices; a logged-out user is sent to LogInSignUp. Share opens the system share sheet with
 * a link built from App.beamlink, ContentPartner and PopupPermalink, then logs a "Share" analytics
 * event. Watch Now requires a connection, then gates pay-per-view content on subscription or
 * purchase, and all content on the DRM check, before pushing PlayVODTabletView. The handlers share
 * the class's popupLayout, IsBusy, LiveContent and IsLoading members and the Popup, CP and
 * ImageUrl values of the selected item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MileTro.Views.Tablet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MileTro.Views.TabletView
{
    public partial class TrailersTabletView : ContentView
    {
        /// <summary>
        /// A new popup tree is built on every call. Any exception thrown while building or showing
        /// it is caught below and ignored, so in that case no popup appears.
        /// </summary>
        private void OpenOptionsPopup(Syncfusion.ListView.XForms.ItemTappedEventArgs obj)
        {
            try
            {
                StackLayout stack = new StackLayout();
                // Inner frame with rounded corners, a yellow border and a black background at 0.65
                // alpha, so the list stays partly visible behind it.
                Frame frame = new Frame();
                frame.CornerRadius = 25;
                frame.BorderColor = Color.Yellow;
                frame.BackgroundColor = new Color(0, 0, 0, 0.65);
                stack.HorizontalOptions = LayoutOptions.FillAndExpand;
                stack.VerticalOptions = LayoutOptions.FillAndExpand;

                Label shareLabel = new Label();
                shareLabel.Text = "Share";
                shareLabel.TextColor = Color.White;
                shareLabel.FontSize = 18;
                shareLabel.HorizontalTextAlignment = TextAlignment.Center;
                // The resource indexer throws if "NormalFont" is not defined, which would end up
                // in the outer catch.
                shareLabel.FontFamily = Application.Current.Resources["NormalFont"].ToString();

                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += async (ss, ee) =>
                {
                    // The popup is dismissed before any awaited work, so it is not left open over
                    // the share sheet or a pushed page.
                    popupLayout.Dismiss();
                    // Show Busy Indicator
                    IsBusy.IsVisible = true;
                    IsBusy.IsRunning = true;
                    //Disable Entire View 
                    LiveContent.IsEnabled = false;
                    // The navigation stack is captured before any push, so the duplicate-page
                    // check below sees the stack as it was at tap time.
                    IReadOnlyList<Page> currentStack = Application.Current.MainPage.Navigation.NavigationStack;

                    if (authServices.CheckIfUserLoggedIn())
                    {
                        Label watchButton = (Label)ss;

                        // The share anchor is a zero-size rectangle 200 points left of the page's
                        // horizontal centre, at its vertical centre; for a 1024x768 page this
                        // gives (312, 384).
                        ShareTextRequest request = new ShareTextRequest
                        {
                            PresentationSourceBounds = new System.Drawing.Rectangle((int)Application.Current.MainPage.Width / 2 - 200, (int)Application.Current.MainPage.Height / 2, 0, 0),
                            Text = "You should check out our Mobile App in Google Playstore and Appstore!",
                            Uri = App.beamlink + "/vod/" + ContentPartner + "/" + PopupPermalink,
                            Title = "MileTro"
                        };

                        // The handler awaits the share sheet before logging the analytics event.
                        await Share.RequestAsync(request);

                        // Reads the stored user record, saved as JSON under "UserData", to get the
                        // Email for the event.
                        var df = JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty")) as JContainer;

                        // The event carries the action name, the popup's video title and the
                        // user's email.
                        DependencyService.Get<App.IGAService>().Track_App_Event("Share", PopupVideoTitle, df["Email"].ToString());

                    }
                    else
                    {

                        // The login page is pushed only when the stack is empty or its top page is
                        // not already LogInSignUp, so repeated taps do not stack login pages.
                        if ((currentStack.Count() == 0 || currentStack.Last().GetType() != typeof(MileTro.Views.Tablet.LogInSignUp)))
                        {
                            //Go To SignIn Page
                            await Application.Current.MainPage.Navigation.PushAsync(new MileTro.Views.Tablet.LogInSignUp(0), true);
                        }
                    }

                    // Hide Busy Indicator
                    IsBusy.IsVisible = false;
                    IsBusy.IsRunning = false;
                    //Enables View
                    LiveContent.IsEnabled = true;
                };
                shareLabel.GestureRecognizers.Add(tapGestureRecognizer);

                Label watchLabel = new Label();
                watchLabel.Text = "Watch Now";
                watchLabel.TextColor = Color.White;
                watchLabel.FontSize = 18;
                watchLabel.HorizontalTextAlignment = TextAlignment.Center;
                watchLabel.FontFamily = Application.Current.Resources["NormalFont"].ToString();

                var watchNowPopup_Tapped = new TapGestureRecognizer();
                watchNowPopup_Tapped.Tapped += async (ss, ee) =>
                {
                    popupLayout.Dismiss();
                    // Without a connection, NoConnectionPage is shown modally and no login or
                    // playback check runs.
                    if (CrossConnectivity.Current.IsConnected)
                    {

                        IReadOnlyList<Page> currentStack = Application.Current.MainPage.Navigation.NavigationStack;

                        if (authServices.CheckIfUserLoggedIn())
                        {
                            // IsLoading is set before the awaited purchase and DRM checks, and the
                            // branches below reset it.
                            IsLoading = true;
                            string usr_isSubscribe = Preferences.Get("UserData", "Empty");

                            var df = JsonConvert.DeserializeObject(usr_isSubscribe) as JContainer;

                            //IF PPV
                            if (ThisIsPpv)
                            {
                                // The purchase check runs only when IsSubscribed is the string
                                // "0". Any other value skips straight to the DRM check under the
                                // else branch.
                                if (df["IsSubscribed"].ToString().Equals("0"))
                                {
                                    // The purchase is looked up by email and ThisIsMuviID. If it
                                    // is not bought, openPremPrompt is shown with the "Alacarte"
                                    // option.
                                    if (await checkIfContentIsBought(df["Email"].ToString(), ThisIsMuviID))
                                    {
                                        // When checkDrmStatus returns true, the generic DRM prompt
                                        // is opened instead of starting playback.
                                        if (await drm.checkDrmStatus())
                                        {
                                            IsLoading = false;
                                            //DRM PROMPT
                                            drm.openGenericPrompt(false, false);
                                        }
                                        else
                                        {
                                            // The player is pushed only if it is not already the
                                            // top page, which avoids opening a second player on a
                                            // double tap.
                                            if ((currentStack.Count() == 0 || currentStack.Last().GetType() != typeof(PlayVODTabletView)))
                                            {
                                                //DELETE Player GA event
                                                if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                                {
                                                    // Application.Current.Properties is a dictionary,
                                                    // and Add throws on an existing key, so the old
                                                    // title is removed first.
                                                    Application.Current.Properties.Remove("VODGAVideoTitle");
                                                }

                                                //Store name for GA Events
                                                Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);

                                                // The player receives the selected item's permalink,
                                                // category permalink, image and partner name.
                                                await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(PopupPermalink, CPPermalink, ImageUrl, ContentPartnerName));
                                                IsLoading = false;
                                            }

                                        }
                                    }
                                    else
                                    {
                                        IsLoading = false;
                                        // The prompt receives the user's email and name, the
                                        // purchase type, the content id and the title.
                                        openPremPrompt(df["Email"].ToString(), df["Name"].ToString(), "Alacarte", ThisIsMuviID, PopupVideoTitle);
                                    }
                                }
                                else
                                {
                                    // Subscribed users of pay-per-view content go through the same
                                    // DRM check and player push as free content.
                                    if (await drm.checkDrmStatus())
                                    {
                                        IsLoading = false;
                                        //DRM PROMPT
                                        drm.openGenericPrompt(false, false);
                                    }
                                    else
                                    {
                                        // The same duplicate-player guard applies. Here IsLoading
                                        // is reset after the if, whether or not a push happened.
                                        if ((currentStack.Count() == 0 || currentStack.Last().GetType() != typeof(PlayVODTabletView)))
                                        {
                                            //DELETE Player GA event
                                            if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                            {
                                                Application.Current.Properties.Remove("VODGAVideoTitle");
                                            }

                                            //Store name for GA Events
                                            Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);

                                            // Same player arguments as the purchased pay-per-view
                                            // path.
                                            await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(PopupPermalink, CPPermalink, ImageUrl, ContentPartnerName));
                                        }
                                        IsLoading = false;

                                    }
                                }
                            }
                            else
                            { //IF FREE

                                // Content that is not pay-per-view skips the subscription and
                                // purchase checks; only the DRM status decides between the prompt
                                // and playback.
                                if (await drm.checkDrmStatus())
                                {
                                    IsLoading = false;
                                    //DRM PROMPT
                                    drm.openGenericPrompt(false, false);
                                }
                                else
                                {
                                    // Same stack guard and GA title replacement as the paid paths.
                                    if ((currentStack.Count() == 0 || currentStack.Last().GetType() != typeof(PlayVODTabletView)))
                                    {
                                        //DELETE Player GA event
                                        if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                        {
                                            Application.Current.Properties.Remove("VODGAVideoTitle");
                                        }

                                        //Store name for GA Events
                                        Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);

                                        await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(PopupPermalink, CPPermalink, ImageUrl, ContentPartnerName));
                                    }
                                    IsLoading = false;
                                }


                            }

                            df = null;

                        }
                        else
                        {
                            // Both branches leave the same four values stored for the current
                            // selection. The first branch removes the old keys before setting the
                            // new ones.
                            if (Preferences.ContainsKey("vod_permalink"))
                            {
                                Preferences.Remove("vod_permalink");
                                Preferences.Remove("vod_genre");
                                Preferences.Remove("vod_image_url");
                                Preferences.Remove("vod_partner_name");

                                // The keys store the permalink, the category permalink as
                                // "vod_genre", the image URL and the partner name.
                                Preferences.Set("vod_permalink", PopupPermalink);
                                Preferences.Set("vod_genre", CPPermalink);
                                Preferences.Set("vod_image_url", ImageUrl);
                                Preferences.Set("vod_partner_name", ContentPartnerName);

                            }
                            else
                            {
                                Preferences.Set("vod_permalink", PopupPermalink);
                                Preferences.Set("vod_genre", CPPermalink);
                                Preferences.Set("vod_image_url", ImageUrl);
                                Preferences.Set("vod_partner_name", ContentPartnerName);
                            }

                            // Same guard as in Share, so only one login page is pushed however
                            // many times the option is tapped.
                            if ((currentStack.Count() == 0 || currentStack.Last().GetType() != typeof(MileTro.Views.Tablet.LogInSignUp)))
                            {
                                //Go To SignIn Page
                                await Application.Current.MainPage.Navigation.PushAsync(new MileTro.Views.Tablet.LogInSignUp(0), true);
                            }
                        }
                    }
                    else
                    {
                        // The offline page is pushed modally, on top of the current navigation
                        // stack.
                        await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
                    }
                };
                watchLabel.GestureRecognizers.Add(watchNowPopup_Tapped);

                // Share is listed above Watch Now in the popup.
                stack.Children.Add(shareLabel);
                stack.Children.Add(watchLabel);

                frame.Content = stack;

                // A transparent outer frame with 5 units of padding wraps the styled frame,
                // leaving a margin around its rounded border.
                Frame frame2 = new Frame();
                frame2.Padding = new Thickness(5);
                frame2.Content = frame;

                frame2.BackgroundColor = Color.Transparent;

                // The popup is centred on the tapped item's view with zero offsets and null width
                // and height, and frame2 is passed as its content.
                popupLayout.ShowRelativeToView(obj.View, Syncfusion.XForms.PopupLayout.RelativePosition.AlignCenter, 0, 0, null, null, frame2);

            }
            catch (Exception ex)
            {
            }
        }

    }
}
