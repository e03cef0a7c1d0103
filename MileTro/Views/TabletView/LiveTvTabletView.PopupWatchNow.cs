/*
 * Handles the popup's Watch Now choice for the item whose details ContentPartnersVideoShare_Tapped
 * stored in the view's popup properties. When offline, it shows a modal no-connection page.
 * Signed-in users pass an optional pay-per-view purchase check and then a DRM check before the VOD
 * player page is pushed. Signed-out users have the item's details saved to Preferences and are
 * sent to the login page. While the checks run, the busy indicator is shown and LiveContent is
 * disabled; both are restored when a branch finishes its action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MileTro.Views.Tablet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Syncfusion.SfRating.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
    public partial class LiveTvTabletView : ContentView
    {
        async void handleAdContinue(object sender, EventArgs e)
        {
            // The popup is dismissed first, so it closes even when the checks below fail or
            // navigate away.
            popupLayout.Dismiss();
            if (CrossConnectivity.Current.IsConnected)
            {
                // Captured once. The guards below compare its last entry against the page type
                // about to be pushed.
                var navStack = Application.Current.MainPage.Navigation.NavigationStack;
                if (authServices.CheckIfUserLoggedIn())
                {
                    IsBusy.IsVisible = true;
                    IsBusy.IsRunning = true;
                    LiveContent.IsEnabled = false;
                    // The stored user record is parsed as JSON; its "IsSubscribed", "Email" and
                    // "Name" fields decide the branches below.
                    var values = Preferences.Get("UserData", "Empty");
                    JContainer json =
                        (JContainer)JsonConvert.DeserializeObject(values); //convert data to JSON to access
                    // For pay-per-view items, subscribers ("IsSubscribed" other than "0") go
                    // straight to the DRM check. Other users must already have bought the item;
                    // otherwise the premium prompt opens.
                    if (ThisIsPpv)
                    {
                        if (json["IsSubscribed"].ToString().Equals("0"))
                        {
                            if (await checkIfContentIsBought(json["Email"].ToString(),
                                ThisIsMuviID))
                            {
                                // When checkDrmStatus returns true, the generic DRM prompt is
                                // shown instead of playback.
                                if (await drm.checkDrmStatus())
                                {
                                    IsBusy.IsVisible = false;
                                    IsBusy.IsRunning = false;
                                    LiveContent.IsEnabled = true;
                                    drm.openGenericPrompt(false, false);
                                }
                                else
                                {
                                    // The player is not pushed a second time if it is already the
                                    // top page.
                                    if (!(navStack.Count() != 0 &&
                                          navStack.Last().GetType() == typeof(PlayVODTabletView)))
                                    {
                                        // Properties.Add throws if the key already exists, so the
                                        // previous title is removed first.
                                        if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                        {
                                            Application.Current.Properties.Remove("VODGAVideoTitle");
                                        }

                                        Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);
                                        await Application.Current.MainPage.Navigation.PushAsync(
                                            new PlayVODTabletView(PopupPermalink, CPPermalink, ImageUrl,
                                                ContentPartnerName));

                                        IsBusy.IsVisible = false;
                                        IsBusy.IsRunning = false;
                                        LiveContent.IsEnabled = true;
                                    }
                                }
                            }
                            else
                            {
                                IsBusy.IsVisible = false;
                                IsBusy.IsRunning = false;
                                LiveContent.IsEnabled = true;
                                // openPremPrompt stores these values in ads, where
                                // btnPremium_Clicked reads them to start the purchase.
                                openPremPrompt(json["Email"].ToString(), json["Name"].ToString(), "Alacarte",
                                    ThisIsMuviID, PopupVideoTitle);
                            }
                        }
                        else
                        {
                            if (await drm.checkDrmStatus())
                            {
                                IsBusy.IsVisible = false;
                                IsBusy.IsRunning = false;
                                LiveContent.IsEnabled = true;
                                drm.openGenericPrompt(false, false);
                            }
                            else
                            {
                                if (!(navStack.Count() != 0 &&
                                      navStack.Last().GetType() == typeof(PlayVODTabletView)))
                                {
                                    if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                    {
                                        Application.Current.Properties.Remove("VODGAVideoTitle");
                                    }

                                    Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);
                                    await Application.Current.MainPage.Navigation.PushAsync(
                                        new PlayVODTabletView(PopupPermalink, CPPermalink, ImageUrl,
                                            ContentPartnerName));
                                }

                                IsBusy.IsVisible = false;
                                IsBusy.IsRunning = false;
                                LiveContent.IsEnabled = true;
                            }
                        }
                    }
                    else
                    {
                        // Items that are not pay-per-view skip the purchase check and only go
                        // through the DRM check.
                        if (await drm.checkDrmStatus())
                        {
                            IsBusy.IsVisible = false;
                            IsBusy.IsRunning = false;
                            LiveContent.IsEnabled = true;
                            drm.openGenericPrompt(false, false);
                        }
                        else
                        {
                            if (!(navStack.Count() != 0 && navStack.Last().GetType() == typeof(PlayVODTabletView)))
                            {
                                if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                {
                                    Application.Current.Properties.Remove("VODGAVideoTitle");
                                }

                                Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);
                                await Application.Current.MainPage.Navigation.PushAsync(
                                    new PlayVODTabletView(PopupPermalink, CPPermalink, ImageUrl,
                                        ContentPartnerName));
                            }

                            IsBusy.IsVisible = false;
                            IsBusy.IsRunning = false;
                            LiveContent.IsEnabled = true;
                        }
                    }

                    json = null;
                }
                else
                {
                    // Either branch leaves the same four keys holding this item's permalink,
                    // genre, image URL and partner name.
                    if (Preferences.ContainsKey("vod_permalink"))
                    {
                        Preferences.Remove("vod_permalink");
                        Preferences.Remove("vod_genre");
                        Preferences.Remove("vod_image_url");
                        Preferences.Remove("vod_partner_name");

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

                    // The login page is pushed only when it is not already on top.
                    if (!(navStack.Count() != 0 && navStack.Last()
                        .GetType() == typeof(MileTro.Views.Tablet.LogInSignUp)))
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(
                            new MileTro.Views.Tablet.LogInSignUp(0), true);
                    }
                }

                navStack = null;
            }
            else
            {
                // Offline users get the no-connection page as a modal, without any of the checks
                // above.
                await Application.Current.MainPage.Navigation.PushModalAsync(
                    new NoConnectionPage());
            }
        }
    }
}
