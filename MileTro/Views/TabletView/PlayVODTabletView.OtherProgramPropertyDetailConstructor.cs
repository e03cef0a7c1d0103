/*
 * Builds the tablet page that shows a property's details, loading the compiled XAML layout first
 * and then keeping the given SKU and page type, plus a new user information model, for the page's
 * other members.
 */
using MileTro.Helpers;
using MileTro.Models;
using MileTro.Services;
using MileTro.ViewModels;
using FormsControls.Base;
using Plugin.InAppBilling;
using Plugin.MtAdmob;
using Syncfusion.SfListView.XForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.PopupLayout;

namespace MileTro.Views.TabletView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayVODTabletView : ContentPage, IAnimationPage
    {
        #region Declarations
        bool isdescription = false;
        string bandID = null;
        private string PageType;
        #endregion

        #region Constructor


        public PlayVODTabletView(string sku, string pagetype)
        {
            // Must run first so the XAML-defined controls exist before any later step touches the
            // page.
            InitializeComponent();
            VODmodel = new UserInformationModel();
            Title = "Property Detail";
            SKU = sku;
            // Keeps the pagetype argument for the page's lifetime; nothing else in this
            // constructor reads it.
            this.PageType = pagetype;
            VODmodel = new UserInformationModel();
        }
        #endregion
    }
}
