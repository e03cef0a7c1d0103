using FormsVideoLibrary;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayLiveTvTabletView : ContentPage, FormsControls.Base.IAnimationPage
    {
    }
}
