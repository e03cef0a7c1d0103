/*
 * Makes ViewVideoOnDemand take its BindingContext from its parent whenever it is attached, so its
 * bindings read the host's data rather than the view itself that the constructor first binds to.
 */
using MileTro.Behaviors.ScrollViewBehavior;
using MileTro.Constan;
using MileTro.Models;
using MileTro.Utility;
using MileTro.Utility.Extensions;
using MileTro.ViewModels.Home;
using MileTro.ViewModels.Video;
using Syncfusion.SfListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewVideoOnDemand : ContentView
    {
        #region Protected Methods - Event Handler

        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent != null)
                this.BindingContext = Parent.BindingContext;
        }

        #endregion
    }
}
