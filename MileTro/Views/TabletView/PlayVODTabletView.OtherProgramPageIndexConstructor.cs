/*
 * Constructs the PlayVOD tablet page, setting its page index before the compiled XAML layout is
 * built.
 */
using MileTro.Helpers;
using MileTro.ViewModels.Detail;
using Plugin.Connectivity;
using Syncfusion.XForms.PopupLayout;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayVODTabletView : ContentPage, FormsControls.Base.IAnimationPage
    {
        public PlayVODTabletView()
        {
            // The index is set before InitializeComponent, so it already holds 10 while the
            // XAML-defined controls are created.
            PageIndex = 10;
            InitializeComponent();
        }
    }
}
