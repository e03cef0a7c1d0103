using System.ComponentModel;
using Xamarin.Forms;

namespace MileTro.Views
{
    public partial class ViewVideoOnDemand : ContentView, INotifyPropertyChanged
    {
    }
}
