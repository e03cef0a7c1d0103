using FormsControls.Base;
using Xamarin.Forms;

namespace MileTro.Views.TabletView
{
    public partial class PlayVODTabletView : ContentPage, IAnimationPage
    {
    }
}
