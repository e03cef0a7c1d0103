using Plugin.Connectivity;
using Syncfusion.SfNavigationDrawer.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MileTro.Views.Account;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Auth;
using System.Threading;
using Syncfusion.ListView.XForms;
using System.ComponentModel;
using MileTro.Models;
using System.Net.Http;
using MileTro.Services;
using System.Data;
using System.Globalization;

namespace MileTro.Views
{    
    public partial class HomeSFNavigationDrawer : ContentPage
    {
#if ORIGINAL_DUPLICATE
        // The same class stands as ViewLiveTv.LiveNowObject, which the drawer's lists hold.
        public class LiveNowObject
        {
            public string ImageUrl { get; set; }
            public string VideoUrl { get; set; }
            public string LiveChannelName { get; set; }
            public string Permalink { get; set; }
            public string Description { get; set; }
            public string ChannelStatus { get; set; }
            public string ColorStatus { get; set; }
    }
#endif
        async void PushPushLiveTv(System.Object sender, System.EventArgs e)
        {
            navigationDrawer.ToggleDrawer();
            beam.resetData(beam.FULLVID());
            if (authServices.CheckIfUserLoggedIn())
            {
                var isSubscribed = await authServices.CheckIfUserSubscribed();
                var tapRecognizer = (TapGestureRecognizer)((Label)sender).GestureRecognizers[0];
                string ImageUrl = ((ViewLiveTv.LiveNowObject)tapRecognizer.CommandParameter).ImageUrl;
                string VideoUrl = ((ViewLiveTv.LiveNowObject)tapRecognizer.CommandParameter).VideoUrl;
                string LiveChannelName = ((ViewLiveTv.LiveNowObject)tapRecognizer.CommandParameter).LiveChannelName;
                string Permalink = ((ViewLiveTv.LiveNowObject)tapRecognizer.CommandParameter).Permalink;
                string Description = ((ViewLiveTv.LiveNowObject)tapRecognizer.CommandParameter).Description;
                ViewLiveTv.LiveNowObject chosenContent = new ViewLiveTv.LiveNowObject()
                {
                    ImageUrl = ImageUrl,
                    VideoUrl = VideoUrl,
                    LiveChannelName = LiveChannelName,
                    Permalink = Permalink,
                    Description = Description,
                    ChannelStatus = "WATCHING NOW",
                    ColorStatus = "#ff4040"
                };

                // logic so that the chosen live stream will always be on top.
                liveChannels.Remove(liveChannels.Where(i => i.LiveChannelName == chosenContent.LiveChannelName).ToList().Single());
                liveChannels.Shuffle();
                liveChannels.Add(chosenContent);
                var recent = liveChannels.Reverse().ToList();
                liveChannels = new ObservableCollection<ViewLiveTv.LiveNowObject>(recent);
                LiveTvContentPage liveTvContentPage = new LiveTvContentPage(chosenContent, liveChannels);
                await Navigation.PushAsync(liveTvContentPage);
            }
            else
            {
                await Navigation.PushAsync(new MileTro.Views.Account.Login());
            }
        }
        async void PushViewVideoOnDemand(System.Object sender, System.EventArgs e)
        {
            navigationDrawer.ToggleDrawer();
            beam.resetData(beam.FULLVID());
            if (authServices.CheckIfUserLoggedIn())
            {
                var isSubscribed = await authServices.CheckIfUserSubscribed();
                var tapRecognizer = (TapGestureRecognizer)((Label)sender).GestureRecognizers[0];
                string ImageUrl = ((ViewVideoOnDemand.VideoOnDemandObject)tapRecognizer.CommandParameter).ImageUrl;
                string ContentPartnerName = ((ViewVideoOnDemand.VideoOnDemandObject)tapRecognizer.CommandParameter).ContentPartnerName;
                string Permalink = ((ViewVideoOnDemand.VideoOnDemandObject)tapRecognizer.CommandParameter).Permalink;
                var chosenContent = new ViewVideoOnDemand.VideoOnDemandObject();
                chosenContent.ImageUrl = ImageUrl;
                chosenContent.ContentPartnerName = ContentPartnerName;
                chosenContent.Permalink = Permalink;
                TabViewContent.SelectedIndex = 1;
                LiveIcon.Source = ImageSource.FromFile("white_live.png");
                VODIcon.Source = ImageSource.FromFile("yellow_vod.png");
                TrailerIcon.Source = ImageSource.FromFile("white_trailers.png");
            }
            else
            {
                await Navigation.PushAsync(new MileTro.Views.Account.Login());
            }
        }
        async void StartStatusTimer()
        {
            try
            {
                if (Preferences.ContainsKey("UserData"))
                {
                    stateTimer = new Timer(CheckStatus, null, 60000, Timeout.Infinite);
                }
            }
            catch { }
        }
    }
    public class ExapantionIndicatorConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                var value2 = (bool)value;

                if (value2)
                {
                    return "up2.png";
                }
            }
            return "down2.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
    public class LabelIndicatorConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                var value2 = (bool)value;

                if (value2)
                {
                    return Color.White;
                }
            }
            return Color.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
