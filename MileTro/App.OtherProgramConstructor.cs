/*
 * Shows the home master page, wrapped in the menu navigation page, as the app's first screen.
 */
using MileTro.Models;
using MileTro.Services;
using MileTro.Views;
using Xamarin.Forms;
using Newtonsoft.Json;
using MileTro.Utility;

namespace MileTro
{
    public partial class App : Application
        {
			public App ()
            {
                InitializeComponent();
                // Setting MainPage in the constructor decides which screen appears when the app
                // starts.
                MainPage = new MenuNavigationPage(new HomeMasterPage(), false);
            }
        }
}
