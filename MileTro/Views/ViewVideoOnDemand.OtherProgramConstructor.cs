/*
 * Builds the video-on-demand view, binding it to Vod while two named children bind to the view
 * itself.
 */
using MileTro.Services;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewVideoOnDemand : ContentView, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ViewVideoOnDemand()
        {
            // Must run first, because it creates the named children used below.
            InitializeComponent();
            this.BindingContext = Vod;
            // Setting an explicit context stops these children from inheriting Vod, so their
            // bindings read this view's members.
            this.genrecategoryview.BindingContext = this;
            this.VideoOnDemandLive.BindingContext = this;
        }
    }
}
