using MileTro.Models;
using MileTro.Views.Tablet;
using System;
using Xamarin.Forms;

namespace MileTro.Views
{
    public partial class HomeTabletView : ContentPage
    {
        async void LiveMenu_Tapped(object sender, System.EventArgs e)
        {
            navigationDrawer.ToggleDrawer();
            beam.resetData(beam.FULLVID());
            if (authServices.CheckIfUserLoggedInT())
            {
                if (await authServices.CheckIfUserSubscribed())
                {
                    var item = (TapGestureRecognizer)((Label)sender).GestureRecognizers[0];
                    var IMAGE_URL = ((ViewLiveTv.LiveNowObject)item.CommandParameter).ImageUrl;
                    var VIDEOURL = ((ViewLiveTv.LiveNowObject)item.CommandParameter).VideoUrl;
                    var LIVETVNAME = ((ViewLiveTv.LiveNowObject)item.CommandParameter).LiveChannelName;
                    var CHANNELPERMALINK = ((ViewLiveTv.LiveNowObject)item.CommandParameter).Permalink;
                    var CHANNELDESCRIPTION = ((ViewLiveTv.LiveNowObject)item.CommandParameter).Description;

                    var livetvObj = new UnivLiveTvModel()
                    {
                        ImageUrl = IMAGE_URL,
                        VideoUrl = VIDEOURL,
                        LiveChannelName = LIVETVNAME,
                        Permalink = CHANNELPERMALINK,
                        Description = CHANNELDESCRIPTION,
                        ChannelStatus = "WATCHING NOW",
                        ColorStatus = "#ff4040",
                        OutlineColor = Color.FromHex("#ff4040")
                    };

                    var playLive = new MileTro.Views.TabletView.PlayLiveTvTabletView(livetvObj.Permalink);

                    await Application.Current.MainPage.Navigation.PushAsync(playLive);
                }
            }
            else
            {
                await Navigation.PushAsync(new LogInSignUp(0));
            }
        }

        async void VODMenu_Tapped(object sender, System.EventArgs e)
        {
            navigationDrawer.ToggleDrawer();
            beam.resetData(beam.FULLVID());
            if (authServices.CheckIfUserLoggedInT())
            {
                if (await authServices.CheckIfUserSubscribed())
                {
                    var item = (TapGestureRecognizer)((Label)sender).GestureRecognizers[0];
                    var IMAGE_URL = ((ViewVideoOnDemand.VideoOnDemandObject)item.CommandParameter).ImageUrl;
                    var CHANNEL_NAME = ((ViewVideoOnDemand.VideoOnDemandObject)item.CommandParameter).ContentPartnerName;
                    var MOVIE_NAME = ((ViewVideoOnDemand.VideoOnDemandObject)item.CommandParameter).Permalink;
                    var GA_TRACKING_ID = ((ViewVideoOnDemand.VideoOnDemandObject)item.CommandParameter).GATrackingId;

                    if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
                    {
                        Application.Current.Properties.Remove("VODGATrackingID");
                    }
                    Application.Current.Properties.Add("VODGATrackingID", GA_TRACKING_ID);

                    TabViewContent.SelectedIndex = 1;
                }
            }
            else
            {
                await Navigation.PushAsync(new LogInSignUp(0));
            }
        }

#if ORIGINAL_DUPLICATE
        // Joined into MileTro.Models.AlacarteDataStruct, which adsList holds.
        public class alacarteDataStruct
        {
            public string Email { get; set; }
            public string Name { get; set; }
            public string SubsName { get; set; }
            public string MuviID { get; set; }
            public string MuviName { get; set; }
        }
#endif
    }
}
