/*
 * Builds the root page with a side menu and a navigation-wrapped home page, then exposes itself
 * through App.MasterDetail.
 */
using System;
using MileTro.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TalreVan : MasterDetailPage
    {
        public TalreVan()
        {            
            InitializeComponent();
            LoadDefaults();
        }
        private async void LoadDefaults()
        {
            Master = new SideMenu();

            // Activator.CreateInstance needs a public parameterless constructor on
            // HomeSFNavigationDrawer, or startup throws.
            Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(HomeSFNavigationDrawer)));
            App.MasterDetail = this;
        }
    }
}
