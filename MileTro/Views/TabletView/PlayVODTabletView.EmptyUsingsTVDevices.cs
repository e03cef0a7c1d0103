using MileTro.Interfaces;
using MileTro.Interfaces.TabInterface;
using MileTro.Models.ADModal;
using MileTro.Services;
using MileTro.Share;
using MileTro.TVDevicesControllerPages;
using MileTro.ViewModels;
using DLToolkit.Forms.Controls;
using FFImageLoading.Forms;
using FormsControls.Base;
using Plugin.LatestVersion;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
namespace MileTro.Views.TabletView
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class PlayVODTabletView : ContentPage, IAnimationPage
  {
  }
}
