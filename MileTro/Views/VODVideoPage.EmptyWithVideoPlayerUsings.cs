using MileTro.Helpers;
using MileTro.Models;
using CarouselView.FormsPlugin.Abstractions;
using FormsControls.Base;
using Plugin.Connectivity;
using DorsaRelVideoPlayer.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VODVideoPage : ContentPage, IAnimationPage
    {
    }
}
