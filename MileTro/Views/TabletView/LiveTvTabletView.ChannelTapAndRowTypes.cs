/*
 * Handles taps on the tablet live TV view's live-now list and banner carousel, and declares the
 * plain data types for live-now rows, carousel banners, trailers, video-on-demand entries and
 * timestamped content. Both tap handlers reset through beam and check connectivity. For a
 * logged-in user they run DRM and subscription checks before pushing PlayLiveTvTabletView with the
 * item's permalink. A guest instead has that permalink stored under the "live_object" preference
 * and is sent to LogInSignUp(0), and with no connection NoConnectionPage is shown modally.
 * IsLoading marks the work in progress while these awaits run.
 */
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Syncfusion.SfPullToRefresh.XForms;
using System.Windows.Input;
using Newtonsoft.Json.Linq;


namespace MileTro.Views.TabletView
{
    public partial class LiveTvTabletView : ContentView
    {

        //Handling a carousel  item selected

        async public void OnCarouselLiveNow_Tapped(System.Object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // This runs before the connectivity and login checks, so it happens on every tap, even
            // when offline.
            beam.resetData(beam.FULLVID());


            // Every field comes from the tapped row cast to LiveNowObject. Only Permalink is used
            // below, as the key for both the player and the guest redirect.
            Models.UnivLiveTvModel liveTvObject = new Models.UnivLiveTvModel
            {
                ImageUrl = (e.ItemData as LiveNowObject).ImageUrl,
                VideoUrl = (e.ItemData as LiveNowObject).VideoUrl,
                LiveChannelName = (e.ItemData as LiveNowObject).LiveChannelName,
                Permalink = (e.ItemData as LiveNowObject).Permalink,
                Description = (e.ItemData as LiveNowObject).Description,
                ChannelStatus = "WATCHING NOW",
                ColorStatus = "#ff4040",
                OutlineColor = Color.FromHex("#ff4040")
            };


            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                var authService = new Services.AuthServices();

                if (authService.CheckIfUserLoggedInT())
                {
                    // IsLoading is turned on only here, for a logged-in user; the guest and
                    // offline branches just turn it off.
                    IsLoading = true;

                    // A subscribed user goes through the DRM check first, and if
                    // drm.checkDrmStatus() reports true the generic prompt opens instead of the
                    // player. A user without a subscription skips the DRM check and goes straight
                    // to the player.
                    if (await authService.CheckIfUserSubscribed())
                    {
                        if (await drm.checkDrmStatus())
                        {

                            IsLoading = false;
                            drm.openGenericPrompt(false, false);
                        }
                        else
                        {


                            var videoPlayerView = new PlayLiveTvTabletView(liveTvObject.Permalink);
                            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(videoPlayerView);
                            IsLoading = false;
                        }


                    }
                    else
                    {
                        var videoPlayerView = new PlayLiveTvTabletView(liveTvObject.Permalink);
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(videoPlayerView);
                        IsLoading = false;
                    }

                }


                else
                {


                    // For a guest, "Full Video" is cleared and the permalink is saved under
                    // "live_object", then LogInSignUp(0) is opened. Removing the key and then
                    // setting it gives the same result as a plain set, and LogInSignUp's
                    // BackCommand removes both keys again.
                    if (Preferences.ContainsKey("Full Video"))
                    {
                        Preferences.Remove("Full Video");
                    }

                    if (Preferences.ContainsKey("live_object"))
                    {
                        Preferences.Remove("live_object");
                        Preferences.Set("live_object", liveTvObject.Permalink);

                    }
                    else
                    {
                        Preferences.Set("live_object", liveTvObject.Permalink);

                    }

                    IsLoading = false;
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Views.Tablet.LogInSignUp(0));


                }
            }
            else
            {
                IsLoading = false;
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());

            }

        }


        /// <summary>
        /// This row type is read by OnCarouselLiveNow_Tapped through e.ItemData. A row of any other
        /// type makes those casts null, and the field reads then throw.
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
            public Xamarin.Forms.Color OutlineColor { get; set; }
            public string Muvi_ID { get; set; }
            public bool IsPremium { get; set; }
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

        /// <summary>
        /// Property names must match the carousel template's binding paths exactly, including the
        /// lowercase title and desc. Permalink is what OnCarouselTap plays or saves.
        /// </summary>
        public class CarouselObject
        {
            public string Banner { get; set; }
            public string Permalink { get; set; }
            public string title { get; set; }
            public string desc { get; set; }
            public string muvi_id { get; set; }
        }
        public class VideoOnDemandObject
        {
            public string ImageUrl { get; set; }
            public string ContentPartnerName { get; set; }
            public string Permalink { get; set; }
            public string GATrackingId { get; set; }
        }

        /// <summary>
        /// Timestamp is kept as a string, not a DateTime.
        /// </summary>
        public class CacheObject
        {
            public string Content { get; set; }
            public string Timestamp { get; set; }

        }

        /// <summary>
        /// Unlike OnCarouselLiveNow_Tapped, this handler runs the DRM check before the subscription
        /// check and applies it to every logged-in user. IsLoading is set at the start and cleared
        /// once, after whichever branch ran.
        /// </summary>
        async public void OnCarouselTap(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {

            IsLoading = true;
            beam.resetData(beam.FULLVID());

            var liveUrl = ((CarouselObject)e.Item).Permalink;
            var authService = new Services.AuthServices();


            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                if (authService.CheckIfUserLoggedInT())
                {
                    if (await drm.checkDrmStatus())
                    {
                        drm.openGenericPrompt(false, false);

                    }

                    else
                    {
                        // Both subscription outcomes push the same player page with the banner's
                        // permalink.
                        if (await authService.CheckIfUserSubscribed())
                        {
                            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new PlayLiveTvTabletView(liveUrl));


                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new PlayLiveTvTabletView(liveUrl));



                        }
                    }
                }
                else
                {
                    // Guest handling matches OnCarouselLiveNow_Tapped: the banner's permalink goes
                    // under "live_object" and LogInSignUp(0) is opened.
                    if (Preferences.ContainsKey("Full Video"))
                    {
                        Preferences.Remove("Full Video");
                    }

                    if (Preferences.ContainsKey("live_object"))
                    {
                        Preferences.Remove("live_object");
                        Preferences.Set("live_object", liveUrl);

                    }
                    else
                    {
                        Preferences.Set("live_object", liveUrl);

                    }
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Views.Tablet.LogInSignUp(0));

                }



            }
            else
            {
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());

            }
            IsLoading = false;

        }
    }
}
