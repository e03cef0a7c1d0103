/*
 * Handles taps on the live-channel list and the on-demand list of the tablet trailers view, and
 * defines the small model classes those lists use. Both handlers check connectivity, login and a
 * DRM status before they navigate. A logged-in user is sent to PlayLiveTvTabletView or
 * PlayVODTabletView, while a guest's choice is saved in Preferences and the login page is pushed.
 * Pay-per-view videos also need a subscription or a purchase, or else a premium prompt opens.
 * PlayIfDeviceAllowed and OpenVideoOnDemand form the shared last steps of the on-demand path, and
 * IsLoading is raised during the checks and cleared again before each of those paths ends.
 */
using FFImageLoading;
using FFImageLoading.Transformations;
using MileTro.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using PopupLayout = Syncfusion.XForms.PopupLayout;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.ListView.XForms;
using Syncfusion.SfRating.XForms;
using MileTro.Views.Tablet;

namespace MileTro.Views.TabletView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrailersTabletView :
        ContentView
    {
        /// <summary>
        /// Opens a tapped live channel. The item is copied into a UnivLiveTvModel marked as
        /// watching now, but only its Permalink is used below: it is passed to
        /// PlayLiveTvTabletView, or saved under live_object for a guest.
        /// </summary>
        private async void ChannelListView1_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            IReadOnlyList<Page> navigationStack = Application.Current.MainPage.Navigation.NavigationStack;
            beam.resetData(beam.FULLVID());

            LiveNowObject tappedChannel = e.ItemData as LiveNowObject;
            UnivLiveTvModel selectedChannel = new UnivLiveTvModel
            {
                ImageUrl = tappedChannel.ImageUrl,
                VideoUrl = tappedChannel.VideoUrl,
                LiveChannelName = tappedChannel.LiveChannelName,
                Permalink = tappedChannel.Permalink,
                Description = tappedChannel.Description,
                ChannelStatus = "WATCHING NOW",
                ColorStatus = "#ff4040",
                OutlineColor = Color.FromHex("#ff4040")
            };

            if (CrossConnectivity.Current.IsConnected)
            {
                IsLoading = true;
                // The subscription status is refreshed and awaited before the DRM check. When
                // checkDrmStatus returns true, the generic prompt opens instead of the player.
                if (authServices.CheckIfUserLoggedIn())
                {
                    await authServices.CheckIfUserSubscribed();
                    if (await drm.checkDrmStatus())
                    {
                        IsLoading = false;
                        drm.openGenericPrompt(false, false);
                    }
                    else
                    {
                        PlayLiveTvTabletView playPage = new PlayLiveTvTabletView(selectedChannel.Permalink);
                        await Application.Current.MainPage.Navigation.PushAsync(playPage);
                        IsLoading = false;
                    }
                }
                else
                {
                    // For a guest, any stored "Full Video" entry is removed and the channel
                    // permalink is stored under live_object. Both branches below leave the same
                    // value stored.
                    if (Preferences.ContainsKey("Full Video"))
                    {
                        Preferences.Remove("Full Video");
                    }

                    if (Preferences.ContainsKey("live_object"))
                    {
                        Preferences.Remove("live_object");
                        Preferences.Set("live_object", selectedChannel.Permalink);
                    }
                    else
                    {
                        Preferences.Set("live_object", selectedChannel.Permalink);
                    }

                    IsLoading = false;
                    // Pushes the login page only when it is not already on top, so repeated taps
                    // do not stack several login pages. The stack was read at the start of the
                    // handler.
                    if (navigationStack.Count == 0 || navigationStack.Last().GetType() != typeof(LogInSignUp))
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new LogInSignUp(0), true);
                    }
                }
            }
            else
            {
                // An offline tap opens NoConnectionPage modally and changes nothing else.
                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
            }
        }

        /// <summary>
        /// Opens a tapped on-demand video. Connectivity is checked before anything else here, so an
        /// offline tap never reads the tapped item.
        /// </summary>
        private async void VODList_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
                return;
            }

            IReadOnlyList<Page> navigationStack = Application.Current.MainPage.Navigation.NavigationStack;
            NewVideoOnDemandObject tappedVideo = e.ItemData as NewVideoOnDemandObject;

            if (authServices.CheckIfUserLoggedIn())
            {
                IsLoading = true;
                // Properties.Add throws on a key that already exists, so any previous tracking ID
                // is removed first. The same pattern is used for VODGAVideoTitle.
                if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
                {
                    Application.Current.Properties.Remove("VODGATrackingID");
                }
                Application.Current.Properties.Add("VODGATrackingID", tappedVideo.VODGATrackingID);

                string userData = Preferences.Get("UserData", "Empty");
                JContainer user = (JContainer)JsonConvert.DeserializeObject(userData);

                // A pay-per-view video for a user whose stored IsSubscribed is "0" plays only if
                // checkIfContentIsBought confirms a purchase; otherwise the premium prompt opens
                // with "Alacarte". Subscribed users and videos that are not pay-per-view go
                // straight to PlayIfDeviceAllowed.
                if (tappedVideo.IsPpv)
                {
                    if (user["IsSubscribed"].ToString().Equals("0"))
                    {
                        if (await checkIfContentIsBought(user["Email"].ToString(), tappedVideo.MuviID))
                        {
                            if (await drm.checkDrmStatus())
                            {
                                IsLoading = false;
                                drm.openGenericPrompt(false, false);
                            }
                            else if (navigationStack.Count == 0 || navigationStack.Last().GetType() != typeof(PlayVODTabletView))
                            {
                                await OpenVideoOnDemand(tappedVideo);
                                IsLoading = false;
                            }
                            else
                            {
                                IsLoading = false;
                            }
                        }
                        else
                        {
                            IsLoading = false;
                            openPremPrompt(user["Email"].ToString(), user["Name"].ToString(), "Alacarte", tappedVideo.MuviID, tappedVideo.VideoTitle);
                        }
                    }
                    else
                    {
                        await PlayIfDeviceAllowed(tappedVideo, navigationStack);
                    }
                }
                else
                {
                    await PlayIfDeviceAllowed(tappedVideo, navigationStack);
                }
            }
            else
            {
                // Example: Genre "Cp-island-living" becomes "ISLAND LIVING". For a guest, the
                // video's permalink, genre, image and this name are stored before the login page
                // is pushed, and both branches store the same four values.
                string partnerName = tappedVideo.Genre.Replace("Cp-", "").Replace("-", " ").ToUpper();
                if (Preferences.ContainsKey("vod_permalink"))
                {
                    Preferences.Remove("vod_permalink");
                    Preferences.Remove("vod_genre");
                    Preferences.Remove("vod_image_url");
                    Preferences.Remove("vod_partner_name");
                    Preferences.Set("vod_permalink", tappedVideo.Permalink);
                    Preferences.Set("vod_genre", tappedVideo.Genre);
                    Preferences.Set("vod_image_url", tappedVideo.ImageUrl);
                    Preferences.Set("vod_partner_name", partnerName);
                }
                else
                {
                    Preferences.Set("vod_permalink", tappedVideo.Permalink);
                    Preferences.Set("vod_genre", tappedVideo.Genre);
                    Preferences.Set("vod_image_url", tappedVideo.ImageUrl);
                    Preferences.Set("vod_partner_name", partnerName);
                }

                // Same guard as in the channel handler: the login page is pushed only when it is
                // not already on top. IsLoading is not touched on this guest path.
                if (navigationStack.Count == 0 || navigationStack.Last().GetType() != typeof(LogInSignUp))
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new LogInSignUp(0), true);
                }
            }
        }

        /// <summary>
        /// Shared last steps of the on-demand path. A true DRM status shows the generic prompt and
        /// returns; otherwise the video opens unless a PlayVODTabletView is already on top.
        /// IsLoading ends false in both cases.
        /// </summary>
        private async Task PlayIfDeviceAllowed(NewVideoOnDemandObject video, IReadOnlyList<Page> navigationStack)
        {
            if (await drm.checkDrmStatus())
            {
                IsLoading = false;
                drm.openGenericPrompt(false, false);
                return;
            }

            if (navigationStack.Count == 0 || navigationStack.Last().GetType() != typeof(PlayVODTabletView))
            {
                await OpenVideoOnDemand(video);
            }
            IsLoading = false;
        }

        /// <summary>
        /// Stores the title under VODGAVideoTitle, then pushes a new player page. The arguments map
        /// onto the PlayVODTabletView constructor: Genre becomes its list permalink, from which it
        /// strips "Cp-", and the image URL becomes its banner source.
        /// </summary>
        private async Task OpenVideoOnDemand(NewVideoOnDemandObject video)
        {
            if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
            {
                Application.Current.Properties.Remove("VODGAVideoTitle");
            }
            Application.Current.Properties.Add("VODGAVideoTitle", video.VideoTitle);

            string partnerName = video.Genre.Replace("Cp-", "").Replace("-", " ").ToUpper();
            await Application.Current.MainPage.Navigation.PushAsync(new PlayVODTabletView(video.Permalink, video.Genre, video.ImageUrl, partnerName));
        }

        /// <summary>
        /// Item type of the live channel list. ImageUrl and LiveChannelName match the bindings of
        /// the channel tile template, and the tap handler reads the other fields when it builds its
        /// model.
        /// </summary>
        public class LiveNowObject
        {
            public string ImageUrl { get; set; }
            public string VideoUrl { get; set; }
            public string LiveChannelName { get; set; }
            public string Permalink { get; set; }
            public string Description { get; set; }
            public string ChannelStatus { get; set; }
            public string ColorStatus { get; set; }
            public Color OutlineColor { get; set; }
        }

        public class TrailersObject
        {
            public string ImageUrl { get; set; }
            public string VideoName { get; set; }
            public string VideoDuration { get; set; }
            public string Permalink { get; set; }
            public string VideoUrl { get; set; }
            public string FullVideoPermalink { get; set; }
            public string Genre { get; set; }
        }

        public class CarouselObject
        {
            public string Banner { get; set; }
            public string Permalink { get; set; }
        }

        public class VideoOnDemandObject
        {
            public string ImageUrl { get; set; }
            public string ContentPartnerName { get; set; }
            public string Permalink { get; set; }
            public string GATrackingId { get; set; }
        }

        /// <summary>
        /// Holds content and its timestamp together, both as plain strings; nothing here parses the
        /// timestamp.
        /// </summary>
        public class CacheObject
        {
            public string Content { get; set; }
            public string Timestamp { get; set; }
        }
    }
}
