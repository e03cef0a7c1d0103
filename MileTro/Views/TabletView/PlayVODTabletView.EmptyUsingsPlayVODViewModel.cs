using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MileTro.Abstraction;
using MileTro.Models;
using MileTro.ViewModels.TabletViewModel;
using MileTro.Helpers;
using Syncfusion.SfPopupLayout.XForms;
using static MileTro.ViewModels.TabletViewModel.PlayVODTabletViewModel;
using MileTro.ViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Plugin.LatestVersion;
using MileTro.UIComponents;
using MileTro.Utils;
using Newtonsoft.Json;

namespace MileTro.Views.TabletView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayVODTabletView : ContentPage, FormsControls.Base.IAnimationPage
    {
    }
}
