using FormsControls.Base;
using Plugin.Connectivity;
using Syncfusion.SfTabView.XForms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace MileTro.Views.TabletView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayVODTabletView : ContentPage, IAnimationPage
    {
    }
}
