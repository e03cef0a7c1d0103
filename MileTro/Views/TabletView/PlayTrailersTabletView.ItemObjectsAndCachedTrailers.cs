using Xamarin.Forms.Xaml;
using Plugin.LatestVersion;
using System;
using System.Linq;
using Xamarin.Auth;
using Xamarin.Forms;
using MileTro.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FormsVideoLibrary;
using Plugin.Connectivity;
using Xamarin.Essentials;

using static Xamarin.Essentials.Permissions;
using Device = Xamarin.Forms.Device;
using FormsControls.Base;
namespace MileTro.Views.TabletView
{
    public partial class PlayTrailersTabletView : ContentPage, IAnimationPage
    {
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
            public string BannerUrl { get; set; }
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

        /// <summary>Stores the response content and timestamp of an API response.</summary>
        public class CacheObject
        {
            public string Content { get; set; }
            public string Timestamp { get; set; }
        }

#if ORIGINAL_DUPLICATE // one model for all pages: MileTro.Models.AlacarteDataStruct
        public class alacarteDataStruct
        {
            public string Email { get; set; }
            public string Name { get; set; }
            public string SubsName { get; set; }
            public string MuviID { get; set; }
            public string MuviName { get; set; }
        }
#endif

        async void ShareButtonTapped(object sender, EventArgs e)
        {
            var request = new ShareTextRequest
            {
                PresentationSourceBounds = new System.Drawing.Rectangle(
                    (int)Application.Current.MainPage.Width / 2 - 200, (int)Application.Current.MainPage.Height / 2, 0, 0),
                Text = "You should check out our Mobile App in Google Playstore and Appstore!",
                Uri = App.beamlink + "/trailer/" + Permalink,
                Title = "MileTro",
            };

            await Share.RequestAsync(request);

            //GA Tracking
            var secondaryName = "Visitor";
            if (Preferences.ContainsKey("UserData"))
            {
                secondaryName = ((JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty")))["Email"].ToString();
            }

            DependencyService.Get<App.IGAService>().Track_App_Event("Share", TrailerVideoName, secondaryName);

        }


        async void OnChannelListItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            beam.resetData(beam.FULLVID());
            recordAccumalation = false;
            if (authServices.CheckIfUserLoggedInT() && userIsSubscribed == false)
            {
                int totalsecs = secs + beam.getAccumulatedSecs();
                if (beam.saveData(beam.SECOND(), totalsecs, "none"))
                {
                    secs = 0;
                }
            }

            if (!CrossConnectivity.Current.IsConnected)
            {

                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());

            }
            else
            {
                if (authServices.CheckIfUserLoggedIn())
                {
                    await authServices.CheckIfUserSubscribed();

                    IsBusy.IsVisible = true;
                    IsBusy.IsRunning = true;
                    Content.IsEnabled = false;
                    page.BackgroundColor = Color.FromHex("#212121");

                    bool gg = await drm.checkDrmStatus();

                    if (gg)
                    {
                        IsBusy.IsVisible = false;
                        IsBusy.IsRunning = false;
                        Content.IsEnabled = true;
                        page.BackgroundColor = Color.FromHex("#102541");
                        drm.openGenericPrompt(false, false);
                    }
                    else
                    {

                        videoPlayer.Pause();

                        PlayLiveTvTabletView tvview = new PlayLiveTvTabletView(new UnivLiveTvModel
                        {
                            ImageUrl = (e.ItemData as LiveNowObject).ImageUrl,
                            VideoUrl = (e.ItemData as LiveNowObject).VideoUrl,
                            LiveChannelName = (e.ItemData as LiveNowObject).LiveChannelName,
                            Permalink = (e.ItemData as LiveNowObject).Permalink,
                            Description = (e.ItemData as LiveNowObject).Description,
                            ChannelStatus = "WATCHING NOW",
                            ColorStatus = "#ff4040",
                            OutlineColor = Color.FromHex("#ff4040"),
                        }.Permalink);

                        await Application.Current.MainPage.Navigation.PushAsync(tvview);

                        IsBusy.IsVisible = false;
                        IsBusy.IsRunning = false;
                        Content.IsEnabled = true;
                        page.BackgroundColor = Color.FromHex("#102541");
                    }
                }
                else
                {
                    toLoggedInPage = true;

                    await Application.Current.MainPage.Navigation.PushAsync(new MileTro.Views.Tablet.LogInSignUp(0));
                }
            }
        }


        private async System.Threading.Tasks.Task UserPrefProcess(string permalink)
        {
            try
            {
                //Determine if cache exists
                if (Application.Current.Properties.ContainsKey("trailerListCache"))
                {
                    //Get cached response
                    JContainer main = (JContainer)JsonConvert.DeserializeObject((string)Application.Current.Properties["trailerListCache"]);
                    var responseJson = JsonConvert.DeserializeObject<JContainer>((string)main["Content"]);

                    //Compare the timestamp of the cached data from the current time.
                    DateTime timestamp = DateTime.Parse(main["Timestamp"].ToString());
                    DateTime currenttime = DateTime.Now;

                    TimeSpan timediff = currenttime - timestamp;

                    if (timediff.TotalHours > 2)
                    {
                        //Make new data request, Cache is expired
                        await RequestTrailersContentDetails(permalink);
                    }
                    else
                    {
                        int trailerCache = 1;

                        foreach (var m in responseJson["data"])
                        {
                            var genre = "";
                            if (m["genre"].Count() > 0)
                            {
                                genre = m["genre"][0].ToString();
                            }

                            ContentPartnersTrailer.Add(new TrailersObject
                            {
                                ImageUrl = m["allposters"]["thumb"].ToString(),
                                VideoName = m["name"].ToString(),
                                VideoUrl = Application.Current.Properties["trailerListCache" + trailerCache++].ToString(),
                                VideoDuration = m["video_duration"].ToString(),
                                Permalink = m["permalink"].ToString(),
                                FullVideoPermalink = m["custom_meta_data"]["full_video_permalink"].ToString(),
                                Genre = genre,
                            });

                        }

                        TrailerList2.ItemsSource = ContentPartnersTrailer;
                        TrailerList.HeightRequest = TrailerList2.Height + 20;
                        TrailerList.ItemsSource = ContentPartnersTrailer;

                        TrailerList2.IsVisible = false;

                        TrailerList.SelectedItem = ContentPartnersTrailer.Where((p) => p.Permalink == permalink).FirstOrDefault();
                    }
                }
                else
                {
                    await RequestTrailersContentDetails(permalink);
                }
            }
            catch (Exception ex)
            {
                //Cached data unusable, request fresh data
                ContentPartnersTrailer.Clear();
                try
                {
                    await RequestTrailersContentDetails(permalink);
                }
                catch (Exception)
                {
                    //Ignored
                }
            }
        }
    }
}
