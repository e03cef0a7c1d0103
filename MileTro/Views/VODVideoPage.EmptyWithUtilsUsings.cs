using System.ComponentModel;
using MileTro.Controls;
using MileTro.Interfaces;
using MileTro.Models;
using MileTro.Utils;
using MileTro.ViewModels;
using FFImageLoading.Forms;
using FormsControls.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.SfNavigationDrawer.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VODVideoPage : ContentPage, INotifyPropertyChanged, IAnimationPage
    {
    }
}
