using System;
using System.Net.Http;
using Xamarin;
using Xamarin.Forms;
using Newtonsoft.Json;
using Xamarin.Auth;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FormsControls.Base;
using FormsVideoLibrary;
using Plugin.InAppBilling;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.SfListView.XForms;

namespace MileTro.Views
{
    public partial class LiveTvContentPage : ContentPage, IAnimationPage
    {
        static DateTime today = DateTime.Today;

        public static readonly BindableProperty NavTitleProperty =
            BindableProperty.Create(propertyName: "NavTitle",
                returnType: typeof(FormattedString),
                declaringType: typeof(LiveTvContentPage),
                defaultValue: FormatedNavTitle);

        public static readonly BindableProperty IsNavVisibleProperty =
            BindableProperty.Create(propertyName: "IsNavVisible",
                returnType: typeof(bool),
                declaringType: typeof(LiveTvContentPage),
                defaultValue: ShowNavBar);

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

        public class LiveNowObjectFromSearch
        {
            public string ImageUrl { get; set; }

            public string LiveChannelName { get; set; }
            public string Permalink { get; set; }
        }

        public class ScheduleObject
        {
            public string Time { get; set; }
            public string ProgramName { get; set; }
        }
    }
}
