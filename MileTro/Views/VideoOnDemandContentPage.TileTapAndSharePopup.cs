/*
 * Handles taps on on-demand video tiles and on the options popup each tile opens. A tile tap
 * highlights the tile's list, checks connectivity and login, then uses the stored user JSON and,
 * for premium titles, a server purchase check to choose between a purchase prompt, the DRM prompt,
 * or opening the video page through processGAPlusPermalink. The "more" icon handler saves the
 * tapped item in the Popup and ThisIs fields, because the Share and Watch Now handlers built by
 * GeneratePopupLayout receive no item and read those fields instead. The popup shows these two
 * options only after GeneratePopupLayout has set its content template.
 */
using MileTro.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MileTro.Models;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    public partial class VideoOnDemandContentPage : ContentPage
    {
        /// <summary>
        /// Tile tap handler wired up by both tile templates. It runs through connectivity,
        /// placeholder, highlight, login, premium and DRM checks in that order, and every logged-in
        /// branch either restores the busy overlay at once or restores it in the timer callback.
        /// </summary>
        async void GridContent_Tapped(object sender, EventArgs e)
        {
            // On UWP a tile tap does nothing at all.
            if (Device.RuntimePlatform != "UWP")
            {
                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    // Set Grid Background.
                    var gg = (sender as Grid).GestureRecognizers[0] as TapGestureRecognizer;
                    // The templates bind the first recognizer's CommandParameter to ".", so it
                    // holds the tile's own item. The as-cast yields null for any other item type.
                    NewVideoOnDemandObject thisObject = gg.CommandParameter as NewVideoOnDemandObject;

                    // Tiles titled "SOON" are ignored before any highlighting or login check takes
                    // place.
                    if (thisObject.VideoTitle == "SOON")
                    {
                        return;
                    }

                    // ClassId marks which of the three lists the tile belongs to:
                    // CreateVideoItemTemplate sets "1" and LoadDataTemplate sets "3". Only that
                    // list gets the red selection color and the other two become transparent. An
                    // unknown id leaves all three unchanged.
                    switch (gg.ClassId)
                    {
                        case "1":
                            this.ContentPartnersVideoGridView.SelectionBackgroundColor = Color.FromHex("#ff4040");
                            this.MostWatchedVideoGridView.SelectionBackgroundColor = Color.Transparent;
                            this.RecommendedVideoGridView.SelectionBackgroundColor = Color.Transparent;
                            break;
                        case "2":
                            this.ContentPartnersVideoGridView.SelectionBackgroundColor = Color.Transparent;
                            this.MostWatchedVideoGridView.SelectionBackgroundColor = Color.FromHex("#ff4040");
                            this.RecommendedVideoGridView.SelectionBackgroundColor = Color.Transparent;
                            break;
                        case "3":
                            this.ContentPartnersVideoGridView.SelectionBackgroundColor = Color.Transparent;
                            this.MostWatchedVideoGridView.SelectionBackgroundColor = Color.Transparent;
                            this.RecommendedVideoGridView.SelectionBackgroundColor = Color.FromHex("#ff4040");
                            break;
                        default:
                            break;
                    }

                    if (authServices.CheckIfUserLoggedIn())
                    {
                        // Shows the spinner and blocks input on the page while the checks below
                        // run asynchronously.
                        this.IsBusy.IsRunning = true;
                        this.IsBusy.IsVisible = true;
                        this.VODParentContent.IsEnabled = false;

                        // The IsSubscribed, Email and Name keys are read from this stored JSON.
                        string data = Preferences.Get("UserData", "Empty");
                        JContainer json = (JContainer)JsonConvert.DeserializeObject(data);

                        if (thisObject.IsPpv)
                        {
                            // IsSubscribed is compared as text. Only "0" counts as unsubscribed,
                            // and any other value, such as "1", takes the subscriber branch
                            // further down.
                            if (json["IsSubscribed"].ToString().Equals("0"))
                            {
                                // Unsubscribed users can still play a premium title if they bought
                                // it on its own.
                                var isBought = await checkIfContentIsBought(json["Email"].ToString(), thisObject.MuviID);

                                if (isBought)
                                {
                                    // A true DRM status blocks playback. The overlay is cleared
                                    // first so the generic prompt can be used.
                                    if (await drm.checkDrmStatus())
                                    {
                                        this.IsBusy.IsRunning = false;
                                        this.IsBusy.IsVisible = false;
                                        this.VODParentContent.IsVisible = true;
                                        this.VODParentContent.IsEnabled = true;

                                        drm.openGenericPrompt(false, false);
                                    }
                                    else
                                    {
                                        // Properties.Add throws on a key that already exists, so
                                        // the previous title is removed first. The key then holds
                                        // the title of the video being opened.
                                        if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                        {
                                            Application.Current.Properties.Remove("VODGAVideoTitle");

                                        }
                                        Application.Current.Properties.Add("VODGAVideoTitle", thisObject.VideoTitle);

                                        var permalink = thisObject.Permalink;
                                        // Checks once per second. Returning true keeps the timer
                                        // running and false stops it, so navigation waits for
                                        // ViewModel.IsBusy to turn false. For example, if it stays
                                        // true for three ticks, the page opens on the fourth,
                                        // about four seconds after the tap.
                                        Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                                        {
                                            if (!this.ViewModel.IsBusy)
                                            {
                                                this.IsBusy.IsRunning = false;
                                                this.IsBusy.IsVisible = false;
                                                this.VODParentContent.IsVisible = true;
                                                this.VODParentContent.IsEnabled = true;
                                                processGAPlusPermalink(permalink);
                                                return false;
                                            }
                                            return true;
                                        });
                                    }
                                }
                                else
                                {
                                    // No purchase was found, so the overlay is cleared before the
                                    // a la carte purchase prompt is offered for this MuviID and
                                    // title.
                                    this.IsBusy.IsRunning = false;
                                    this.IsBusy.IsVisible = false;
                                    this.VODParentContent.IsVisible = true;
                                    this.VODParentContent.IsEnabled = true;

                                    openPremPrompt(json["Email"].ToString(), json["Name"].ToString(), "Alacarte", thisObject.MuviID, thisObject.VideoTitle);
                                }
                            }
                            else
                            {
                                // Subscribers skip the purchase check and go straight to the DRM
                                // check.
                                if (await drm.checkDrmStatus())
                                {
                                    this.IsBusy.IsRunning = false;
                                    this.IsBusy.IsVisible = false;
                                    this.VODParentContent.IsVisible = true;
                                    this.VODParentContent.IsEnabled = true;

                                    drm.openGenericPrompt(false, false);
                                }
                                else
                                {
                                    if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                    {
                                        Application.Current.Properties.Remove("VODGAVideoTitle");

                                    }
                                    Application.Current.Properties.Add("VODGAVideoTitle", thisObject.VideoTitle);

                                    var permalink = thisObject.Permalink;
                                    Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                                    {
                                        if (!this.ViewModel.IsBusy)
                                        {
                                            this.IsBusy.IsRunning = false;
                                            this.IsBusy.IsVisible = false;
                                            this.VODParentContent.IsVisible = true;
                                            this.VODParentContent.IsEnabled = true;
                                            processGAPlusPermalink(permalink);
                                            return false;
                                        }
                                        return true;
                                    });
                                }
                            }
                        }
                        else
                        {
                            // Non-premium titles follow the same DRM-then-open sequence without
                            // any subscription check.
                            if (await drm.checkDrmStatus())
                            {
                                this.IsBusy.IsRunning = false;
                                this.IsBusy.IsVisible = false;
                                this.VODParentContent.IsVisible = true;
                                this.VODParentContent.IsEnabled = true;

                                drm.openGenericPrompt(false, false);
                            }
                            else
                            {
                                if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
                                {
                                    Application.Current.Properties.Remove("VODGAVideoTitle");

                                }
                                Application.Current.Properties.Add("VODGAVideoTitle", thisObject.VideoTitle);

                                var permalink = thisObject.Permalink;
                                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                                {
                                    if (!this.ViewModel.IsBusy)
                                    {
                                        this.IsBusy.IsRunning = false;
                                        this.IsBusy.IsVisible = false;
                                        this.VODParentContent.IsVisible = true;
                                        this.VODParentContent.IsEnabled = true;
                                        processGAPlusPermalink(permalink);
                                        return false;
                                    }
                                    return true;
                                });
                            }
                        }
                    }
                    else
                    {
                        // A user who is not logged in is sent to Login. The busy overlay is never
                        // shown on this path.
                        await Application.Current.MainPage.Navigation.PushAsync(new Views.Account.Login());
                    }
                }
                else
                {
                    // When offline, a modal no-connection page is shown instead.
                    await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
                }
            }
        }

        /// <summary>
        /// Asks the API whether this email has bought this title.
        /// </summary>
        private async Task<bool> checkIfContentIsBought(string email, string muviID)
        {
            // Both values are URL-escaped, and null becomes an empty string.
            var boughtContentResponse = await App.hTTPClient.GetAsync(App.apiLink + "/check/alacarte?email=" + Uri.EscapeDataString(email ?? string.Empty) + "&muviID=" + Uri.EscapeDataString(muviID ?? string.Empty));

            // Any success status counts as bought and the response body is not read. Every other
            // status means not bought.
            if (boughtContentResponse.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the video page for one permalink.
        /// </summary>
        private async void processGAPlusPermalink(string permalink)
        {
            // Collects the partner-list items with this permalink, usually one, and passes them to
            // VODVideoPage together with the full list and partner context.
            var selected = new ObservableCollection<NewVideoOnDemandObject>(ContentPartnersVideo.Where(v => v.Permalink == permalink));
            await Application.Current.MainPage.Navigation.PushAsync(new VODVideoPage(permalink, selected, ContentPartnersVideo, ContentPartnerName, RefreshPermalink, ViewModel), true);
        }

        // the cached list is stale or unreadable: fetch the partner's list again
        void RefreshData()
        {
            // The key is built from RefreshPermalink, so "cp-abc" gives "VODcp-abcCache". Removing
            // an absent key does nothing.
            Application.Current.Properties.Remove("VOD" + RefreshPermalink + "Cache");
            ContentPartnersVideo.Clear();
            vodListInfo.Clear();
            // GetVideoListAsync is not awaited, so RefreshData returns while the lists are still
            // empty.
            GetVideoListAsync(RefreshPermalink);
        }

        // the "more" icon of a tile: remember the tile, then offer Share / Watch Now
        void ContentPartnersVideoShare_Tapped(object sender, EventArgs e)
        {
            // The sender is the "more" image, and its first recognizer's CommandParameter is bound
            // to the tile's item.
            var item = ((TapGestureRecognizer)((Image)sender).GestureRecognizers[0]).CommandParameter as NewVideoOnDemandObject;
            // These four fields persist after the tap and are what the popup's Share and Watch Now
            // handlers read later.
            PopupPermalink = item.Permalink;
            PopupVideoTitle = item.VideoTitle;
            ThisIsPpv = item.IsPpv;
            ThisIsMuviID = item.MuviID;
            popupLayout.Show();
        }

        /// <summary>
        /// Builds the popup's two actions and its look. Both actions dismiss the popup first and
        /// send users who are not logged in to Login.
        /// </summary>
        void GeneratePopupLayout()
        {
            var share = new TapGestureRecognizer();
            share.Tapped += async (s, e) =>
            {
                popupLayout.Dismiss();
                if (!authServices.CheckIfUserLoggedIn())
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new Views.Account.Login(), true);
                    return;
                }
                // "cp-" is stripped from the partner permalink. RefreshPermalink "cp-abc" with
                // PopupPermalink "xyz" gives beamlink + "/vod/abc/xyz".
                await Share.RequestAsync(new ShareTextRequest
                {
                    Text = "You should check out our Mobile App in Google Playstore and Appstore!",
                    Uri = App.beamlink + "/vod/" + RefreshPermalink.Replace("cp-", string.Empty) + "/" + PopupPermalink,
                    Title = "Share Web Link"
                });
                JContainer user = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
                // The share event is tracked after the share sheet call returns, using the user's
                // email.
                DependencyService.Get<App.IGAService>().Track_App_Event("Share", PopupVideoTitle, user["Email"].ToString());
            };
            var watchNow = new TapGestureRecognizer();
            watchNow.Tapped += async (s, e) =>
            {
                popupLayout.Dismiss();
                if (!authServices.CheckIfUserLoggedIn())
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new Views.Account.Login(), true);
                    return;
                }
                JContainer user = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
                // The condition short-circuits, so the purchase request is sent only for premium
                // titles when the user is unsubscribed. Unlike the tile tap, this path opens the
                // video directly, with no busy overlay, no wait for ViewModel.IsBusy and no stored
                // title.
                if (ThisIsPpv && user["IsSubscribed"].ToString().Equals("0") && !await checkIfContentIsBought(user["Email"].ToString(), ThisIsMuviID))
                    openPremPrompt(user["Email"].ToString(), user["Name"].ToString(), "Alacarte", ThisIsMuviID, PopupVideoTitle);
                else if (await drm.checkDrmStatus())
                    drm.openGenericPrompt(false, false);
                else
                    processGAPlusPermalink(PopupPermalink);
            };
            // Fixed 200 by 150 popup with no header or footer, so the template's frame makes up
            // the whole visible content.
            popupLayout.PopupView.ShowHeader = false;
            popupLayout.PopupView.ShowFooter = false;
            popupLayout.PopupView.HeightRequest = 150;
            popupLayout.PopupView.WidthRequest = 200;
            // Each time the template is created, it attaches the same two recognizer instances
            // built above.
            popupLayout.PopupView.ContentTemplate = new DataTemplate(() =>
            {
                var shareLabel = new Label { Text = "Share", TextColor = Color.White, FontSize = 18 };
                shareLabel.GestureRecognizers.Add(share);
                var watchLabel = new Label { Text = "Watch Now", TextColor = Color.White, FontSize = 18 };
                watchLabel.GestureRecognizers.Add(watchNow);
                return new Frame { CornerRadius = 25, BorderColor = Color.Yellow, BackgroundColor = new Color(0, 0, 0, 0.65), Content = new StackLayout { Children = { shareLabel, watchLabel } } };
            });
        }

        /// <summary>
        /// Stores the position of the newly selected item in the grid's displayed order.
        /// </summary>
        void ContentPartnersVideoGridView__SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            var addedItems = e.AddedItems;
            // IndexOf returns -1 if the item is not among DisplayItems.
            int index = ContentPartnersVideoGridView.DataSource.DisplayItems.IndexOf(addedItems[0]);
            selected_index = index;
        }

        public void OpenSearch(object sender, EventArgs args)
        {
            // The push is started but not awaited.
            Application.Current.MainPage.Navigation.PushAsync(new SearchPage());
        }

        public void BackCommand(object sender, EventArgs args)
        {
            // The pop is started but not awaited, so the handler returns before the page closes.
            Application.Current.MainPage.Navigation.PopAsync(true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Each time the page appears, the Android login flag is cleared and this view is
            // recorded as the current one.
            androidOpeningLogin = false;
            App.currentOpenView = "VideoOnDemandContentPage";
        }

        private async void btnSubNow_Clicked(object sender, EventArgs e)
        {
            // Hides the offer panel before the subscription page opens.
            this.popupLoadingView.IsVisible = false;

            // iOS uses TempSubsUI and other platforms use Subscription(false).
            if (Device.RuntimePlatform == "iOS")
            {
                await this.Navigation.PushModalAsync(new TempSubsUI());
            }
            else
            {
                await this.Navigation.PushModalAsync(new Subscription(false));
            }
            // Cleared only after the modal push completes.
            App.mustOpen = false;
        }

        private void btnNotNow_Clicked(object sender, EventArgs e)
        {
            // Dismissing the offer only hides the panel and nothing else changes.
            this.popupLoadingView.IsVisible = false;
        }
    }
}
