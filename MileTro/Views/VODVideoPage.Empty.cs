using FormsControls.Base;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace MileTro.Views
{
    public partial class VODVideoPage : ContentPage, INotifyPropertyChanged, FormsControls.Base.IAnimationPage
    {
    }
}
