using System;
using System.Net.Http;
using Xamarin;
using Xamarin.Forms;
using Newtonsoft.Json;
using Xamarin.Auth;
using Xamarin.Essentials;
using FFImageLoading.Forms;
using FormsControls.Base;
using FormsVideoLibrary;
using Plugin.InAppBilling;
using Syncfusion.SfPullToRefresh.XForms;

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

#if ORIGINAL_DUPLICATE // one row type with ViewLiveTv.LiveNowObject, so list rows and taps agree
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
#endif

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
