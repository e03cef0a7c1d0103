using MileTro.Helpers;
using MileTro.Models;
using MileTro.ViewModels;
using FFImageLoading.Forms;
using FormsControls.Base;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayVODTabletView : ContentPage, IAnimationPage
    {
        
    }
}
