#pragma warning disable IDE1006
#pragma warning disable RCS1037
#pragma warning disable RCS1016
#pragma warning disable RCS1118
#pragma warning disable RCS1036
#region Namespace
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Syncfusion.SfPopupLayout.XForms;
using CarouselView.FormsPlugin.Abstractions;
using System.Web;
using System.Net.Http;
using Plugin.Connectivity;
using MileTro.Model;
using MileTro.BindingModel;
using MileTro.Constant;
using MileTro.Common;
using MileTro.Database;
using MileTro.InAppBilling;
using Xamarin.Essentials;
using System.Security.Cryptography.X509Certificates;
using FormsControls.Base;
using FFImageLoading.Forms;
using Xamarin.CommunityToolkit.Effects;
using Syncfusion.ListView.XForms.Helpers;
#endregion

namespace MileTro.Views.TabletView
{
    public partial class PlayVODTabletView : ContentPage, IAnimationPage
    {
	}
}
