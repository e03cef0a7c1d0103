/*
 * Hands a list's newly assigned items source, cast to LiveTv, to the page's view model after
 * giving it this page.
 */
using MileTro.Services;
using FFImageLoading.Forms;
using FormsControls.Base;
using Plugin.Connectivity;
using Plugin.MtAdmob;
using Syncfusion.DataSource;
using Syncfusion.DataSource.Extensions;
using Syncfusion.SfListView.XForms;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MileTro.Views
{
    public partial class LiveTvContentPage : ContentPage, IAnimationPage
    {
     
        private void BindLiveProgram(Syncfusion.ListView.XForms.ItemsSourceChangedEventArgs obj)
        {
            // A null source is ignored; a non-null source that isn't LiveTv makes the cast throw.
            if (obj.NewValue != null)
            {
                // Set first so the page reference is already in place when BindLiveProgram runs.
                this.viewmodel.view = this;
                this.viewmodel.BindLiveProgram((LiveTv)obj.NewValue);
            }
        }
    }
}
