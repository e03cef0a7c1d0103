using MileTro.Models;
using FormsVideoLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.CompilerServices;
using System.Timers;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
#if ORIGINAL_DUPLICATE // the class carries this attribute once, in its main piece
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class PlayVODTabletView : ContentPage, FormsControls.Base.IAnimationPage
    {
        /// <summary>
        /// Initialize the XAML elements into the code structure.
        /// </summary>
        private void __InitComponentRuntime()
        {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(MileTro.Views.TabletView.PlayVODTabletView));
            page = this.FindByName<Xamarin.Forms.Grid>("page");
            Navibar = this.FindByName<Xamarin.Forms.Grid>("Navibar");
            Searcher = this.FindByName<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>("Searcher");
            SearchValue = this.FindByName<Xamarin.Forms.Entry>("SearchValue");
            LoginSignupGrid = this.FindByName<Xamarin.Forms.StackLayout>("LoginSignupGrid");
            Content = this.FindByName<Xamarin.Forms.ScrollView>("Content");
            VideoGrid = this.FindByName<Xamarin.Forms.Grid>("VideoGrid");
            UpperGrid = this.FindByName<Xamarin.Forms.Grid>("UpperGrid");
            videoContainter = this.FindByName<Xamarin.Forms.StackLayout>("videoContainter");
            videoPlayer = this.FindByName<FormsVideoLibrary.VideoPlayer>("videoPlayer");
            videoPlayButton = this.FindByName<Xamarin.Forms.Button>("videoPlayButton");
            videoControlButton = this.FindByName<Xamarin.Forms.Grid>("videoControlButton");
            videoPlayButton2 = this.FindByName<Xamarin.Forms.Button>("videoPlayButton2");
            VideoSlider = this.FindByName<FormsVideoLibrary.PositionSlider>("VideoSlider");
            videoGearButton = this.FindByName<Xamarin.Forms.Button>("videoGearButton");
            videoFullscreenButton = this.FindByName<Xamarin.Forms.Button>("videoFullscreenButton");
            overLay = this.FindByName<Xamarin.Forms.StackLayout>("overLay");
            VideoContainerForAds = this.FindByName<Xamarin.Forms.Grid>("VideoContainerForAds");
            VideoForAdsRowHeight = this.FindByName<Xamarin.Forms.RowDefinition>("VideoForAdsRowHeight");
            videoPlayerForAds = this.FindByName<FormsVideoLibrary.VideoPlayer>("videoPlayerForAds");
            AdSkipButton = this.FindByName<Xamarin.Forms.Grid>("AdSkipButton");
            ad_link_label = this.FindByName<Xamarin.Forms.Label>("ad_link_label");
            ad_redirection_link = this.FindByName<Xamarin.Forms.Span>("ad_redirection_link");
            skip_button = this.FindByName<Xamarin.Forms.Button>("skip_button");
            SideContent = this.FindByName<Xamarin.Forms.StackLayout>("SideContent");
            channelBanner = this.FindByName<FFImageLoading.Forms.CachedImage>("channelBanner");
            ads = this.FindByName<MarcTron.Plugin.Controls.MTAdView>("ads");
            ScheduleTab = this.FindByName<Xamarin.Forms.StackLayout>("ScheduleTab");
            title = this.FindByName<Xamarin.Forms.Label>("title");
            description = this.FindByName<FFImageLoading.Forms.CachedImage>("description");
            genre = this.FindByName<FFImageLoading.Forms.CachedImage>("genre");
            _desc = this.FindByName<Xamarin.Forms.StackLayout>("_desc");
            _LiveChannelName = this.FindByName<MileTro.CustomLabel>("_LiveChannelName");
            _genre = this.FindByName<Xamarin.Forms.StackLayout>("_genre");
            SelectedVideoDuration = this.FindByName<Xamarin.Forms.Span>("SelectedVideoDuration");
            SelectedVideoGenre = this.FindByName<Xamarin.Forms.Span>("SelectedVideoGenre");
            SelectedVideoCast = this.FindByName<Xamarin.Forms.Span>("SelectedVideoCast");
            SelectedVideoDirector = this.FindByName<Xamarin.Forms.Span>("SelectedVideoDirector");
            Production = this.FindByName<Xamarin.Forms.Span>("Production");
            LowerGrid = this.FindByName<Xamarin.Forms.Grid>("LowerGrid");
            VODLatestRow = this.FindByName<Syncfusion.ListView.XForms.SfListView>("VODLatestRow");
            VODMostWatchedRow = this.FindByName<Syncfusion.ListView.XForms.SfListView>("VODMostWatchedRow");
            VODRecommendedRow = this.FindByName<Syncfusion.ListView.XForms.SfListView>("VODRecommendedRow");
            PilipinasHDGridButton = this.FindByName<Xamarin.Forms.Image>("PilipinasHDGridButton");
            VODPilipinasHDRow = this.FindByName<Syncfusion.ListView.XForms.SfListView>("VODPilipinasHDRow");
            IslandLivingGridButton = this.FindByName<Xamarin.Forms.Image>("IslandLivingGridButton");
            VODIslandLivingRow = this.FindByName<Syncfusion.ListView.XForms.SfListView>("VODIslandLivingRow");
            IsBusy = this.FindByName<Xamarin.Forms.ActivityIndicator>("IsBusy");
            popupLoadingView = this.FindByName<Xamarin.Forms.ContentView>("popupLoadingView");
            premiumPrompt = this.FindByName<Xamarin.Forms.ContentView>("premiumPrompt");
            premPromptLoader = this.FindByName<Xamarin.Forms.ActivityIndicator>("premPromptLoader");
            btnPremium = this.FindByName<Xamarin.Forms.Button>("btnPremium");
        }

        public class VideoOnDemandListObject
        {
            public string ImageUrl { get; set; }
            public string Permalink { get; set; }
            public string VideoTitle { get; set; }
            public DateTime DateUpload { get; set; }
            public int ViewCount { get; set; }
            public Color BorderColor { get; set; }
            public bool IsPpv { get; set; }
            public string MuviID { get; set; }
        }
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
        public class CacheObject
        {
            public string Content { get; set; }
            public string Timestamp { get; set; }
        }
#if ORIGINAL_DUPLICATE // one class for this: MileTro.Models.AlacarteDataStruct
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
