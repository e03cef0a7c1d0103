using MileTro.Helpers;
using MileTro.Services;
using MileTro.ViewModels;
using MileTro.ViewModels.TabletViewModel;
using FFImageLoading;
using FFImageLoading.Forms;
using FormsControls.Base;
using Syncfusion.SfPopupLayout.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayVODTabletView : ContentPage, IAnimationPage
    {
    }
}
