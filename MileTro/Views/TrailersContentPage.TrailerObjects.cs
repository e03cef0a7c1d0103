using System;
using System.Linq;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.IO;
using System.Runtime.Serialization.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Syncfusion.SfNavigationDrawer.XForms;
using Newtonsoft.Json.Linq;
using Xamarin.Auth;
using Xamarin.Essentials;
using Syncfusion.ListView.XForms;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using CarouselView.FormsPlugin.Abstractions;
using FormsControls.Base;

namespace MileTro.Views
{
#if ORIGINAL_DUPLICATE // the attribute stands once, in TrailersContentPage.xaml.cs
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class TrailersContentPage : ContentPage, IAnimationPage
    {
#if ORIGINAL_DUPLICATE // NavTitle and FormatedNavTitle stand, fuller, in TrailersContentPage.xaml.cs
        public FormattedString NavTitle { get; set; }
        public static FormattedString FormatedNavTitle { get; set; }
#endif
        public static readonly BindableProperty NavTitleProperty = BindableProperty.Create("NavTitle", typeof(FormattedString), typeof(LiveTvContentPage), FormatedNavTitle, BindingMode.TwoWay);
        public class RedirectionStructure
        {
            public string PermalinkCP { get; set; }
            public string Permalink { get; set; }
            public string RedirectTitle { get; set; }
            public string TrailerTitle { get; set; }
            public string SaveDateTime { get; set; }
        }
#if ORIGINAL_DUPLICATE // shadowed ViewTrailers.TrailersObject, the row type this page's lists hold
        public class TrailersObject
        {
            public string ImageUrl { get; set; }
            public string VideoName { get; set; }
            public string VideoDuration { get; set; }
        }
#endif

        public class TrailersObjectFromSearch
        {                                                                               //This structure is used when video is opened from search
            public string ImageUrl { get; set; }
            public string TrailerName { get; set; }
            public string Permalink { get; set; }
        }

        public class VideoProfile
        {                                                           //This structure is used to store video urls and sizes
            public string VideoUrl { get; set; }
            public string VideoLabel { get; set; }
        }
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

        private async void ShareTrailer(object sender, EventArgs e)
        {
            fullVideoView.IsVisible = false;                                    //Hide the video options
            executingShare = true;
            await Share.RequestAsync(new ShareTextRequest
            {                                          //Share the trailer link
                Text = "You should check out our Mobile App in Google Playstore and Appstore!",
                Uri = App.beamlink + "/trailer/" + PERMALINK,
                Title = "MileTro"
            });
            string SHAREMETHOD = "Visitor";

            //-----------------------Google Analytics
            if (Preferences.ContainsKey("UserData") == true)
            {
                SHAREMETHOD = JsonConvert.DeserializeObject<dynamic>(Preferences.Get("UserData", "Empty"))["Email"].ToString();
            }
            DependencyService.Get<App.IGAService>().Track_App_Event("Share", trailersListObject.VideoName, SHAREMETHOD);

            IsBusy.IsVisible = false;
            IsBusy.IsRunning = false;
            TrailerListView.IsEnabled = true;
        }
    }
}
