/*
 * Builds the Share / Watch Now popup for a video tile and handles play and share requests from it.
 * CreatePopupContent places the page's shareLabel and watchLabel fields in a bordered,
 * semi-transparent frame and attaches the tapGestureRecognizer and watchNowPopup_Tapped
 * recognizers to them. Card_Front routes a play request to the no-connection page, the login page,
 * a DRM prompt, a premium purchase prompt or the PlayVODTabletView player, using the Popup* fields
 * held for the chosen video. The share handler sends that video's link to the share sheet and logs
 * it. Both handlers dismiss popupLayout first. While they await work, they show IsBusy and disable
 * page, and they restore both on every path that set them.
 */
using MileTro.Views.Tablet;
using FormsControls.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
    public partial class PlayLiveTvTabletView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Returns a new outer frame on each call, but the two labels inside are the page's own
        /// fields, and the recognizers are added to them on each call. The inner frame has a yellow
        /// border, a 25 corner radius and black at 0.65 alpha so content behind shows through. The
        /// outer frame adds 5 units of transparent padding around it.
        /// </summary>
        View CreatePopupContent()
        {
            var stackLayout = new StackLayout();

            Frame f = new Frame()
            {
                CornerRadius = 25f,
                BorderColor = Color.Yellow,
                BackgroundColor = new Color(0, 0, 0, 0.65),

            };

            stackLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            stackLayout.VerticalOptions = LayoutOptions.FillAndExpand;
          
            shareLabel.Text = "Share";
            shareLabel.TextColor = Color.White;
            shareLabel.FontSize = 18;
            shareLabel.HorizontalTextAlignment = TextAlignment.Center;

            // The font name comes from the application-level NormalFont resource via ToString,
            // whereas GetNormalFont checks the page's resources first.
            shareLabel.FontFamily = Application.Current.Resources["NormalFont"].ToString();

            shareLabel.GestureRecognizers.Add(tapGestureRecognizer);

            watchLabel.Text = "Watch Now";
            watchLabel.TextColor = Color.White;
            watchLabel.FontSize = 18;
            watchLabel.HorizontalTextAlignment = TextAlignment.Center;

            watchLabel.FontFamily = Application.Current.Resources["NormalFont"].ToString();
            watchLabel.GestureRecognizers.Add(watchNowPopup_Tapped);

            stackLayout.Children.Add(shareLabel);
            stackLayout.Children.Add(watchLabel);

            f.Content = stackLayout;

            Frame f1 = new Frame()
            {
                Padding = new Thickness(5)
            };
            f1.Content = f;
            f1.BackgroundColor = Color.Transparent;
            return f1;
        }

        //This function controls click events for live tv i.e. it checks for connectivity, drm prompt, goes to player, etc...
        async void Card_Front(object ss, EventArgs ee)
        {
            // The popup is dismissed before any checks, so it closes even when the tap ends at the
            // no-connection or login page.
            popupLayout.Dismiss();
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected == true)
            {
                var navigation = Application.Current.MainPage.Navigation.NavigationStack;

                // Only logged-in users reach the busy indicator and entitlement checks. Others are
                // sent to LogInSignUp, which is pushed only when it is not already on top of the
                // navigation stack.
                if (authServices.CheckIfUserLoggedIn())
                {
                    IsBusy.IsVisible = true;
                    IsBusy.IsRunning = true;
                    page.IsEnabled = false;

                    // The stored UserData JSON supplies IsSubscribed, Email and Name below; each
                    // lookup casts it to JContainer.
                    string txt = Preferences.Get("UserData", "Empty");
                    var UserData = JsonConvert.DeserializeObject(txt);

                    // Pay-per-view content can play when the user's IsSubscribed is anything other
                    // than "0", or when checkIfContentIsBought confirms a purchase of
                    // ThisIsMuviID. Otherwise the premium prompt opens with the Alacarte type.
                    if (ThisIsPpv)
                    {
                        
                        if (!((JContainer)UserData)["IsSubscribed"].ToString().Equals("0"))
                        {
                            // A true DRM status stops playback and opens the generic DRM prompt
                            // instead. The same check guards each of the three paths that can
                            // reach the player.
                            if (await drm.checkDrmStatus())
                            {
                                IsBusy.IsVisible = false;
                                IsBusy.IsRunning = false;
                                page.IsEnabled = true;
                                drm.openGenericPrompt(false, false);
                            }
                            else if (navigation.Count == 0 || navigation.Last().GetType() != typeof(PlayVODTabletView))
                            {
                                // Reached only when the top of the stack is not already a
                                // PlayVODTabletView, so repeated taps do not push a second player.
                                // The title key is removed before Add because Properties is a
                                // dictionary whose Add throws on an existing key; afterwards it
                                // holds this video's title.
                                if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                {
                                    Application.Current.Properties.Remove("VODGAVideoTitle");
                                }

                                Application.Current.Properties.Add(
                                    "VODGAVideoTitle",
                                    PopupVideoTitle
                                );

                                // The busy state is cleared only after PushAsync completes, so the
                                // page stays disabled while navigation is in progress.
                                await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(PopupPermalink, CPPermalink, ImageUrl, ContentPartnerName));

                                IsBusy.IsVisible = false;
                                IsBusy.IsRunning = false;
                                page.IsEnabled = true;
                            }
                            else
                            {
                                IsBusy.IsVisible = false;
                                IsBusy.IsRunning = false;
                                page.IsEnabled = true;
                            }
                        }
                        else
                        {
                            // Purchase lookup for a user without a subscription, keyed by the
                            // user's Email and ThisIsMuviID.
                            if (await checkIfContentIsBought(((JContainer)UserData)["Email"].ToString(), ThisIsMuviID) == true)
                            {
                                if (await drm.checkDrmStatus())
                                {
                                    IsBusy.IsVisible = false;
                                    IsBusy.IsRunning = false;
                                    page.IsEnabled = true;
                                    drm.openGenericPrompt(false, false);
                                }
                                else if (navigation.Count == 0 || navigation.Last().GetType() != typeof(PlayVODTabletView))
                                {
                                    if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                    {
                                        Application.Current.Properties.Remove("VODGAVideoTitle");
                                    }

                                    Application.Current.Properties.Add(
                                        "VODGAVideoTitle",
                                        PopupVideoTitle
                                    );

                                    await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(PopupPermalink, CPPermalink, ImageUrl, ContentPartnerName));

                                    IsBusy.IsVisible = false;
                                    IsBusy.IsRunning = false;
                                    page.IsEnabled = true;
                                }
                                else
                                {
                                    IsBusy.IsVisible = false;
                                    IsBusy.IsRunning = false;
                                    page.IsEnabled = true;
                                }
                            }
                            else
                            {
                                IsBusy.IsVisible = false;
                                IsBusy.IsRunning = false;
                                page.IsEnabled = true;
                                // The busy state is cleared before the prompt opens so the page is
                                // usable again. The prompt receives the user's Email and Name, the
                                // Alacarte type, the content id and the video title.
                                openPremPrompt(
                                    (((JContainer)UserData)["Email"]).ToString(),
                                    (((JContainer)UserData)["Name"]).ToString(),
                                    "Alacarte",
                                    ThisIsMuviID,
                                    PopupVideoTitle
                                    );
                            }
                        }
                    }
                    else
                    {
                        // Content that is not pay-per-view skips the subscription and purchase
                        // checks and goes straight to the DRM check.
                        if (await drm.checkDrmStatus())
                        {
                            IsBusy.IsVisible = false;
                            IsBusy.IsRunning = false;
                            page.IsEnabled = true;
                            drm.openGenericPrompt(false, false);
                        }
                        else if (navigation.Count == 0 || navigation.Last().GetType() != typeof(PlayVODTabletView))
                        {
                            if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                            {
                                Application.Current.Properties.Remove("VODGAVideoTitle");
                            }

                            Application.Current.Properties.Add(
                                "VODGAVideoTitle",
                                PopupVideoTitle
                            );

                            await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(PopupPermalink, CPPermalink, ImageUrl, ContentPartnerName));

                            IsBusy.IsVisible = false;
                            IsBusy.IsRunning = false;
                            page.IsEnabled = true;
                        }
                        else
                        {
                            IsBusy.IsVisible = false;
                            IsBusy.IsRunning = false;
                            page.IsEnabled = true;
                        }
                    }

                    UserData = null;
                }
                else
                {
                    if (navigation.Count == 0 || navigation.Last().GetType() != typeof(LogInSignUp))
                        await Application.Current.MainPage.Navigation.PushAsync(new LogInSignUp(), true); 
                }
            }
            else
            {
                // Without connectivity the no-connection page is pushed modally, and no login or
                // entitlement check runs.
                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
            }
        }

        /// <summary>
        /// Shares the selected video's VOD link for a logged-in user, and otherwise routes to
        /// LogInSignUp. Unlike Card_Front, it shows the busy indicator before the login check. It
        /// clears the indicator at the end on both paths, after the share sheet or the login push
        /// has completed.
        /// </summary>
        private async void shareLabel_TapGestureRecognizer_Tapped(object ss, EventArgs ee)
        {
            popupLayout.Dismiss();

            IsBusy.IsVisible = true;
            IsBusy.IsRunning = true;
            page.IsEnabled = false;
            var navigation = Application.Current.MainPage.Navigation.NavigationStack;

            if (authServices.CheckIfUserLoggedIn())
            {
                Label shareBtn = (Label)ss;
            
                // The URI is App.beamlink + /vod/ + ContentPartner + / + PopupPermalink; a partner
                // abc and permalink xyz give beamlink + "/vod/abc/xyz". The anchor rectangle uses
                // the same centre-offset placement as the channel share.
                await Share.RequestAsync(new ShareTextRequest
                {
                    PresentationSourceBounds = new System.Drawing.Rectangle((int)Application.Current.MainPage.Width / 2 - 200, (int)Application.Current.MainPage.Height / 2, 0, 0),
                    Text = "You should check out our Mobile App in Google Playstore and Appstore!",
                    Uri = "" + App.beamlink + "/vod/" + ContentPartner + "/" + PopupPermalink + "",
                    Title = "MileTro"
                });

                // Tracking runs after the share sheet returns; it reads Email from the stored
                // UserData and logs it against PopupVideoTitle.
                var UserData = JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));

                DependencyService.Get<App.IGAService>().Track_App_Event("Share", PopupVideoTitle,
                        ((JContainer)UserData)["Email"].ToString());
            }
            else
            {
                if (navigation.Count == 0 || navigation.Last().GetType() != typeof(LogInSignUp))
                    await Application.Current.MainPage.Navigation.PushAsync(new LogInSignUp(), true);
            }

            IsBusy.IsVisible = false;
            IsBusy.IsRunning = false;
            page.IsEnabled = true;
        }
    }
}
