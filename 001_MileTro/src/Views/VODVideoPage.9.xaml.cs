using System;
using System.ComponentModel;
using Xamarin.Forms;

using FormsVideoLibrary;

using Syncfusion.XForms.PopupLayout;

using Xamarin.Forms.Xaml;
using System.Dynamic;
using Syncfusion.SfRating.XForms;

using Syncfusion.ListView.XForms;
using System.IO;
using Xamarin.Auth;
using MileTro.CustomViews;
using Plugin.Connectivity;

using Syncfusion.XForms.Buttons;
using MileTro.Views;
using System.Net.Http;
using MarcTron.Plugin;
using MarcTron.Plugin.Controls;
using FormsControls.Base;
using System.Runtime.CompilerServices;
using Syncfusion.SfNavigationDrawer.XForms;
using DLToolkit.Forms.Controls;
using MileTro.Models;
using FFImageLoading.Forms;
using FFImageLoading;
using MileTro.CustomComponents;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Extensions;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VODVideoPage : ContentPage, INotifyPropertyChanged, IAnimationPage
    {
        public class SelectedVideoObject
        {
            public SelectedVideoObject() { }

            public string ImageUrl { get; set; }

            public string Permalink { get; set; }

            public string VideoTitle { get; set; }

            public DateTime DateUpload { get; set; }

            public int ViewCount { get; set; }
        }

        public class SelectedVideoObjectFromSearch
        {
            public SelectedVideoObjectFromSearch() { }

            public string ImageUrl { get; set; }

            public string VideoTitle { get; set; }

            public string Permalink { get; set; }

            public string Genre { get; set; }
        }

        public class VideoProfile
        {
            public string VideoUrl { get; set; }

            public string VideoLabel { get; set; }
        }

        public class alacarteDataStruct
        {
            public string Email { get; set; }

            public string Name { get; set; }

            public string SubsName { get; set; }

            public string MuviID { get; set; }

            public string MuviName { get; set; }
        }
        public static readonly BindableProperty NavTitleProperty = BindableProperty.Create(
            "NavTitle",
            typeof(FormattedString),
            typeof(VODVideoPage),
            FormatedNavTitle,
            BindingMode.TwoWay);
    }
}
