using Xamarin.Essentials;
using Newtonsoft.Json;
using MileTro.Models;
using MileTro.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using FFImageLoading.Forms;
using DLToolkit.Forms.Controls;
using System.ComponentModel;
using MileTro.Services;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VODVideoPage : ContentPage, INotifyPropertyChanged, FormsControls.Base.IAnimationPage
    {
    }
}
