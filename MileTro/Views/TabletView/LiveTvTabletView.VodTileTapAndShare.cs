/*
 * Handles the taps that start on-demand playback or sharing from this view. A tap on a list item
 * checks connectivity and login. For pay-per-view items it then checks the user's subscription
 * flag and purchase state, and finally asks drm whether to show its prompt or push
 * PlayVODTabletView. A logged-out tap saves the item to Preferences and pushes the login page.
 * CreatePopupContent builds the share and watch-now popup body from labels and recognizers the
 * caller supplies, and SharePopup_Tapped serves its share option. Both tap handlers read the main
 * page's navigation stack so they do not push a page that is already on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.InAppBilling;
using Plugin.Permissions;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using MileTro.Models;
using MileTro.Views.Tablet;

namespace MileTro.Views.TabletView
{
    public partial class LiveTvTabletView : ContentView
    {
        /// <summary>
        /// Watch live call back, if nobody has logged in, it will navigate to login, if user is login, if can navigate to a player
        /// </summary>
        /// <param name="e"></param>
        private async void LiveTvListView_ItemTapped(Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Raised before any await and cleared only at the very end, after the awaited
            // navigation or prompt call returns.
            IsLoading = true;
            if (CrossConnectivity.Current.IsConnected)
            {
                // This is the main page's NavigationStack, not a modal stack; it is read later to
                // see whether the player or login page is already on top.
                IReadOnlyList<Page> modalStack = Application.Current.MainPage.Navigation.NavigationStack;
                if (authServices.CheckIfUserLoggedIn())
                {
                    // Properties.Add throws on an existing key, so the old tracking id is removed
                    // before the new one is added; VODGAVideoTitle follows the same pattern.
                    if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
                    {
                        Application.Current.Properties.Remove("VODGATrackingID");
                    }
                    Application.Current.Properties.Add("VODGATrackingID", (e.ItemData as NewVideoOnDemandObject).VODGATrackingID);

                    // UserData holds the signed-in user's JSON; its IsSubscribed, Email and Name
                    // fields are read below.
                    var userdataresult = Preferences.Get("UserData", "Empty");
                    JObject jsondata = (JObject)JsonConvert.DeserializeObject(userdataresult);
                    // Only pay-per-view items go through the subscription and purchase checks;
                    // other items go straight to the DRM check in the last else branch.
                    if ((e.ItemData as NewVideoOnDemandObject).IsPpv)
                    {
                        // IsSubscribed is compared as a string, so only the exact value "0" takes
                        // the purchase path and any other value counts as subscribed.
                        if (jsondata["IsSubscribed"].ToString().Equals("0")) //if user is not subscribed
                        {
                            // Awaited purchase lookup keyed on the user's email and the item's
                            // MuviID.
                            var isBought = await checkIfContentIsBought(jsondata["Email"].ToString(), (e.ItemData as NewVideoOnDemandObject).MuviID);

                            if (isBought)//if already bought, search for drm, if drm is already there, validate.
                            {
                                //Drm_Status if exist, then validate. Else go on popup..
                                if (await drm.checkDrmStatus())
                                {
                                    // When checkDrmStatus returns true, the generic prompt opens
                                    // and no player is pushed.
                                    drm.openGenericPrompt(false, false);
                                }
                                else
                                {
                                    // If PlayVODTabletView is already the top page nothing is
                                    // pushed, so repeated taps do not stack a second player.
                                    if (modalStack.Count != 0 && modalStack.Last().GetType() == typeof(PlayVODTabletView))
                                    {

                                    }
                                    else
                                    {
                                        if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                        {
                                            Application.Current.Properties.Remove("VODGAVideoTitle");
                                        }
                                        // Stores whatever PopupVideoTitle last held, not this
                                        // item's VideoTitle.
                                        Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);

                                        // Derives a display name from the genre:
                                        // "Cp-island-living" loses "Cp-", becomes "island living",
                                        // then "ISLAND LIVING".
                                        string PartnerName = (e.ItemData as NewVideoOnDemandObject).Genre.Replace("Cp-", "").Replace("-", " ").ToUpper();
                                        await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView((e.ItemData as NewVideoOnDemandObject).Permalink, (e.ItemData as NewVideoOnDemandObject).Genre, (e.ItemData as NewVideoOnDemandObject).ImageUrl, PartnerName)); //navigate to onlyvod player
                                    }
                                }
                            }
                            else //if not bought, show buy popup
                            {
                                // Opens the purchase prompt for a single-item purchase, passing
                                // the user's email and name with the item's MuviID and title.
                                openPremPrompt(jsondata["Email"].ToString(), jsondata["Name"].ToString(), "Alacarte", (e.ItemData as NewVideoOnDemandObject).MuviID, (e.ItemData as NewVideoOnDemandObject).VideoTitle);
                            }
                        }
                        else  // if user is subscribed, search for drm
                        {
                            //Drm_Status if exist, then validate. Else go on popup..
                            if (await drm.checkDrmStatus())
                            {
                                drm.openGenericPrompt(false, false);
                            }
                            else
                            {
                                if (modalStack.Count != 0 && modalStack.Last().GetType() == typeof(PlayVODTabletView))
                                {

                                }
                                else
                                {
                                    if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                    {
                                        Application.Current.Properties.Remove("VODGAVideoTitle");
                                    }
                                    Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);

                                    string PartnerName = (e.ItemData as NewVideoOnDemandObject).Genre.Replace("Cp-", "").Replace("-", " ").ToUpper();
                                    await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView((e.ItemData as NewVideoOnDemandObject).Permalink, (e.ItemData as NewVideoOnDemandObject).Genre, (e.ItemData as NewVideoOnDemandObject).ImageUrl, PartnerName)); //navigate to onlyvod player
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-pay-per-view path: the same DRM check and duplicate-player guard as
                        // the branches above.
                        if (await drm.checkDrmStatus())
                        {
                            drm.openGenericPrompt(false, false);
                        }
                        else
                        {
                            if (modalStack.Count != 0 && modalStack.Last().GetType() == typeof(PlayVODTabletView))
                            {

                            }
                            else
                            {
                                if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                {
                                    Application.Current.Properties.Remove("VODGAVideoTitle");
                                }
                                Application.Current.Properties.Add("VODGAVideoTitle", PopupVideoTitle);

                                string PartnerName = (e.ItemData as NewVideoOnDemandObject).Genre.Replace("Cp-", "").Replace("-", " ").ToUpper();
                                await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView((e.ItemData as NewVideoOnDemandObject).Permalink, (e.ItemData as NewVideoOnDemandObject).Genre, (e.ItemData as NewVideoOnDemandObject).ImageUrl, PartnerName)); //navigate to onlyvod player
                            }
                        }
                    }
                    jsondata = null;
                }
                else  // if not login say login now!
                {
                    // Logged-out path: the item's permalink, genre, image URL and derived partner
                    // name go into Preferences before the login page is pushed.
                    string PartnerName = (e.ItemData as NewVideoOnDemandObject).Genre.Replace("Cp-", "").Replace("-", " ").ToUpper();
                    // Both branches end with the same four Set calls; the removals run only when
                    // vod_permalink already exists.
                    if (Preferences.ContainsKey("vod_permalink"))
                    {
                        Preferences.Remove("vod_permalink");
                        Preferences.Remove("vod_genre");
                        Preferences.Remove("vod_image_url");
                        Preferences.Remove("vod_partner_name");
                        Preferences.Set("vod_permalink", (e.ItemData as NewVideoOnDemandObject).Permalink);
                        Preferences.Set("vod_genre", (e.ItemData as NewVideoOnDemandObject).Genre);
                        Preferences.Set("vod_image_url", (e.ItemData as NewVideoOnDemandObject).ImageUrl);
                        Preferences.Set("vod_partner_name", PartnerName);
                    }
                    else
                    {
                        Preferences.Set("vod_permalink", (e.ItemData as NewVideoOnDemandObject).Permalink);
                        Preferences.Set("vod_genre", (e.ItemData as NewVideoOnDemandObject).Genre);
                        Preferences.Set("vod_image_url", (e.ItemData as NewVideoOnDemandObject).ImageUrl);
                        Preferences.Set("vod_partner_name", PartnerName);
                    }

                    // Skips the push when LogInSignUp is already on top, so a second tap does not
                    // stack another login page.
                    if (modalStack.Count != 0 && modalStack.Last().GetType() == typeof(LogInSignUp))
                    {

                    }
                    else
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new LogInSignUp(0), true);
                    }

                }
                modalStack = null;
            }
            else
            {
                // Without a connection, the no-connection page is pushed modally and nothing is
                // stored.
                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
            }
            IsLoading = false;
        }

        /// <summary>
        /// Builds the popup content holding the share and watch now options
        /// </summary>
        private View CreatePopupContent(Label shareLabel, TapGestureRecognizer tapGestureRecognizer, Label watchLabel, TapGestureRecognizer watchNowPopup_Tapped)
        {
            // The inner frame is the visible box, with 25-unit corners, a yellow border and a
            // black background at 65% opacity, so content behind it shows through.
            StackLayout stackLayout = new StackLayout();
            Frame innerFrame = new Frame();
            innerFrame.CornerRadius = 25;
            innerFrame.BorderColor = Color.Yellow;
            innerFrame.BackgroundColor = new Color(0, 0, 0, 0.65);
            stackLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            stackLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            shareLabel.Text = "Share";
            shareLabel.TextColor = Color.White;
            shareLabel.FontSize = 18;
            shareLabel.HorizontalTextAlignment = TextAlignment.End;
            shareLabel.FontFamily = Application.Current.Resources["NormalFont"].ToString();
            // The labels and recognizers come from the caller; this method only styles them and
            // attaches each recognizer, with Share stacked above Watch Now.
            shareLabel.GestureRecognizers.Add(tapGestureRecognizer);

            watchLabel.Text = "Watch Now";
            watchLabel.TextColor = Color.White;
            watchLabel.FontSize = 18;
            watchLabel.HorizontalTextAlignment = TextAlignment.End;
            watchLabel.FontFamily = Application.Current.Resources["NormalFont"].ToString();
            watchLabel.GestureRecognizers.Add(watchNowPopup_Tapped);

            stackLayout.Children.Add(shareLabel);
            stackLayout.Children.Add(watchLabel);
            innerFrame.Content = stackLayout;

            // A transparent outer frame with 5 units of padding wraps the box, leaving a margin
            // around its border.
            Frame outerFrame = new Frame();
            outerFrame.Padding = new Thickness(5);
            outerFrame.Content = innerFrame;
            outerFrame.BackgroundColor = Color.Transparent;
            return outerFrame;
        }

        /// <summary>
        /// Share call back of the popup, shares the video link if a user is logged in, else navigates to login
        /// </summary>
        private async void SharePopup_Tapped(object sender, EventArgs e)
        {
            // The popup closes first, then the busy indicator shows and LiveContent stays disabled
            // until the share or navigation finishes.
            popupLayout.Dismiss();
            IsBusy.IsVisible = true;
            IsBusy.IsRunning = true;
            LiveContent.IsEnabled = false;
            // Read now so the login branch can check whether LogInSignUp is already on top.
            IReadOnlyList<Page> modalStack = Application.Current.MainPage.Navigation.NavigationStack;
            if (authServices.CheckIfUserLoggedIn())
            {
                ShareTextRequest shareRequest = new ShareTextRequest();
                // Anchors the share sheet to a zero-size point. With a 1024 by 768 main page, the
                // width is cast to int before halving, giving x = 512 - 200 = 312 and y = 384.
                shareRequest.PresentationSourceBounds = new System.Drawing.Rectangle((int)Application.Current.MainPage.Width / 2 - 200, (int)Application.Current.MainPage.Height / 2, 0, 0);
                shareRequest.Text = "You should check out our Mobile App in Google Playstore and Appstore!";
                // Built from the ContentPartner and PopupPermalink fields, so both must describe
                // the item the popup was opened for.
                shareRequest.Uri = App.beamlink + "/vod/" + ContentPartner + "/" + PopupPermalink;
                shareRequest.Title = "MileTro";
                await Share.RequestAsync(shareRequest);

                JObject jsondata = (JObject)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
                // The share event is tracked only after the share sheet call returns, labelled
                // with PopupVideoTitle and the user's email from UserData.
                DependencyService.Get<App.IGAService>().Track_App_Event("Share", PopupVideoTitle, jsondata["Email"].ToString());
            }
            else
            {
                if (modalStack.Count != 0 && modalStack.Last().GetType() == typeof(LogInSignUp))
                {

                }
                else
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new LogInSignUp(0), true);
                }
            }
            // Reached on both paths, so the busy indicator and LiveContent are restored after
            // either a share or a login push.
            IsBusy.IsVisible = false;
            IsBusy.IsRunning = false;
            LiveContent.IsEnabled = true;
        }
    }
}
