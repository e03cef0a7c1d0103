using System.ComponentModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using MileTro.CollectionViewModel;
using MileTro.Controller;
using MileTro.HttpClientCall;
using MileTro.Interfaces;
using MileTro.Model;
using Newtonsoft.Json;
using Syncfusion.SfNavigationDrawer.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewVideoOnDemand : ContentView, INotifyPropertyChanged
    {
    }
}
