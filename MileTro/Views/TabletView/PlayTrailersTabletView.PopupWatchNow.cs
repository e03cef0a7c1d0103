/*
 * Handles the play button in the watch-now popup. It closes the popup, checks the network, checks
 * login, and reads the stored user record. Pay-per-view titles need either a subscription or a
 * purchase before the player opens. Every route to playback first checks DRM status and shows the
 * revocation prompt instead when that check returns true. The player or login page is pushed only
 * when that page is not already on top of the navigation stack, so repeated taps don't stack
 * copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MileTro.Views.Tablet;
using FormsControls.Base;

namespace MileTro.Views.TabletView
{
    public partial class PlayTrailersTabletView : ContentPage, IAnimationPage
    {
        
        private async void PlayTrailerBtn_Tapped(object sender, EventArgs e)
        {
            // The popup is dismissed before any await, so it closes whichever branch follows.
            popupLayout.Dismiss();
            if (CrossConnectivity.Current.IsConnected)
            {
                // The stack is read once here and checked before each push to compare the top
                // page's type.
                var navStack = Application.Current.MainPage.Navigation.NavigationStack;
                if(authServices.CheckIfUserLoggedIn())
                {
                    IsBusy.IsVisible = true;
                    IsBusy.IsRunning = true;
                    page.IsEnabled = false;
                    // The user record is stored as JSON under "UserData". The IsSubscribed, Email
                    // and Name fields are read from it below.
                    var pass = Preferences.Get("UserData", "Empty");
					JContainer data = (JContainer)JsonConvert.DeserializeObject(pass);
                    if (ThisIsPpv)
                    {
                        // IsSubscribed is compared as the string "0". Only that value sends the
                        // user through the purchase check, and any other value counts as
                        // subscribed.
                        if (data["IsSubscribed"].ToString().Equals("0"))
                        {
                            // The purchase lookup is keyed by the user's email and the title's
                            // MuviID. A true result continues to the DRM check and playback.
                            if (await checkIfContentIsBought(data["Email"].ToString(), ThisIsMuviID))
                            {
                                // The DRM check runs after the purchase check and before the push,
                                // so a revoked device never reaches the player even for a bought
                                // title.
                                if (await drm.checkDrmStatus())
                                {
                                    // The device was revoked
                                    IsBusy.IsVisible = false;
                                    IsBusy.IsRunning = false;
                                    page.IsEnabled = true;
                                    drm.openGenericPrompt(false, false);
                                }
                                else
                                {
                                    if (navStack.Count == 0 || navStack.Last().GetType() != typeof(PlayVODTabletView))
                                    {
                                        // Properties behaves as a dictionary, and Add fails on an
                                        // existing key, so any earlier title is removed first. The
                                        // player page picks up the popup's title through this
                                        // shared entry.
                                        if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                        {
                                            Application.Current.Properties.Remove("VODGAVideoTitle");
                                        }
                                        Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);
                                        // The player receives the popup's permalink, the content
                                        // partner permalink, the image URL and the partner name.
                                        await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(PopupPermalink, CPPermalink, ImageUrl, ContentPartnerName));
                                        IsBusy.IsVisible = false;
                                        IsBusy.IsRunning = false;
                                        page.IsEnabled = true;
                                    }
                                }
                            }
                            else
                            {
                                // The spinner is cleared before the purchase prompt opens so the
                                // page is usable behind it.
                                IsBusy.IsVisible = false;
                                IsBusy.IsRunning = false;
                                page.IsEnabled = true;
                                // The prompt is opened with the "Alacarte" option plus the user's
                                // email, name, the title's ID and its title.
                                openPremPrompt(data["Email"].ToString(), data["Name"].ToString(), "Alacarte", ThisIsMuviID, PopupVideoTitle);
                            }
                        }
                        else
                        {
                            // A subscribed user skips the purchase check on pay-per-view content
                            // and goes straight to the DRM check.
                            if (await drm.checkDrmStatus())
                            {
                                // The device was revoked
                                IsBusy.IsVisible = false;
                                IsBusy.IsRunning = false;
                                page.IsEnabled = true;
                                drm.openGenericPrompt(false, false);
                            }
                            else
                            {
                                if (navStack.Count == 0 || navStack.Last().GetType() != typeof(PlayVODTabletView))
                                {
                                    if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                    {
                                        Application.Current.Properties.Remove("VODGAVideoTitle");
                                    }
                                    Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);
                                    await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(PopupPermalink, CPPermalink, ImageUrl, ContentPartnerName));
                                }
                                IsBusy.IsVisible = false;
                                IsBusy.IsRunning = false;
                                page.IsEnabled = true;
                            }
                        }
                    }
                    else
                    {
                        // For content that is not pay-per-view, any logged-in user goes straight
                        // to the DRM check.
                        if (await drm.checkDrmStatus())
                        {
                            // The device was revoked
                            IsBusy.IsVisible = false;
                            IsBusy.IsRunning = false;
                            page.IsEnabled = true;
                            drm.openGenericPrompt(false, false);
                        }
                        else
                        {
                            if (navStack.Count == 0 || navStack.Last().GetType() != typeof(PlayVODTabletView))
                            {
                                if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                {
                                    Application.Current.Properties.Remove("VODGAVideoTitle");
                                }
                                Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);
                                await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(PopupPermalink, CPPermalink, ImageUrl, ContentPartnerName));
                            }
                            IsBusy.IsVisible = false;
                            IsBusy.IsRunning = false;
                            page.IsEnabled = true;
                        }
                    }
                }
                else
                {
                    // A logged-out user is sent to the login page, opened with 0. The busy state
                    // was never set on this path, so nothing is reset.
                    if (navStack.Count == 0 || navStack.Last().GetType() != typeof(LogInSignUp))
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new LogInSignUp(0), true);
                    } 
                }
            }
            else
            {
                // When offline, the no-connection page is shown modally rather than pushed onto
                // the stack.
                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
            }
        }
    }
}
