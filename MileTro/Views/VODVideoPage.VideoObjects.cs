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
using Xamarin.Essentials;

namespace MileTro.Views
{
#if ORIGINAL_DUPLICATE // the class carries this attribute once, in its main piece
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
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
        public static readonly BindableProperty NavTitleProperty = BindableProperty.Create(
            "NavTitle",
            typeof(FormattedString),
            typeof(VODVideoPage),
            FormatedNavTitle,
            BindingMode.TwoWay);
    }
}
