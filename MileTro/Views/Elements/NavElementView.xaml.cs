/*
 * Drives a collapsible navigation panel through two commands that each take a string key.
 * ExpandHideData treats the arrow text of each section as its only open-or-closed state, and it
 * changes the label color, the arrow and the container height in one step. GoToPage either
 * rebuilds the app's master-detail root for the home key or closes the panel and pushes an
 * information page. Both properties build a new Command every time they are read, so no state
 * lives in the commands themselves.
 */
using MileTro.Views.Menus;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.Elements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavElementView : ContentView
    {
        public NavElementView()
        {
            // This creates the named elements from the markup, such as liveTvChannelExpander and
            // accountExpanderHeight, that both commands read and write, so it must run before
            // either command executes.
            InitializeComponent();
        }

        public System.Windows.Input.ICommand ExpandHideData
        {
            get
            {
                return new Command((p) =>
                {
                    // A null parameter throws at ToString, and a key that matches no case leaves
                    // the panel unchanged.
                    switch (p.ToString())
                    {
                        case "liveTvChannel":
                            // A "^" arrow means the section is collapsed, so this branch opens it
                            // by turning the label and arrow red, flipping the arrow to "v" and
                            // setting the height to 240. The else branch restores white, "^" and a
                            // height of 0, which hides the rows. For example, two taps open the
                            // section and then close it again.
                            if (liveTvChannelExpander.Text == "^")
                            {
                                liveTvChannelLabel.TextColor = Color.FromHex("#ff4040");
                                liveTvChannelExpander.TextColor = Color.FromHex("#ff4040");
                                liveTvChannelExpander.Text = "v";
                                liveTvChannelExpanderHeight.HeightRequest = 240;
                            }
                            else
                            {
                                liveTvChannelLabel.TextColor = Color.White;
                                liveTvChannelExpander.TextColor = Color.White;
                                liveTvChannelExpander.Text = "^";
                                liveTvChannelExpanderHeight.HeightRequest = 0;
                            }
                            break;

                        case "videoOnDemand":
                            if (videoOnDemandExpander.Text == "^")
                            {
                                videoOnDemandLabel.TextColor = Color.FromHex("#ff4040");
                                videoOnDemandExpander.TextColor = Color.FromHex("#ff4040");
                                videoOnDemandExpander.Text = "v";
                                // This follows the same toggle pattern with a height of 180.
                                // Sections toggle independently, so opening this one leaves the
                                // other sections as they were.
                                videoOnDemandExpanderHeight.HeightRequest = 180;
                            }
                            else
                            {
                                videoOnDemandLabel.TextColor = Color.White;
                                videoOnDemandExpander.TextColor = Color.White;
                                videoOnDemandExpander.Text = "^";
                                videoOnDemandExpanderHeight.HeightRequest = 0;
                            }
                            break;

                        case "account":
                            if (accountExpander.Text == "^")
                            {
                                accountLabel.TextColor = Color.FromHex("#ff4040");
                                accountExpander.TextColor = Color.FromHex("#ff4040");
                                accountExpander.Text = "v";
                                // The account section uses the same toggle with a height of 90.
                                accountExpanderHeight.HeightRequest = 90;
                            }
                            else
                            {
                                accountLabel.TextColor = Color.White;
                                accountExpander.TextColor = Color.White;
                                accountExpander.Text = "^";
                                accountExpanderHeight.HeightRequest = 0;
                            }
                            break;
                    }
                });
            }
        }

        public System.Windows.Input.ICommand GoToPage
        {
            get
            {
                return new Command((g) =>
                {
                    switch (g.ToString())
                    {
                        case "home":
                            // The home key closes the panel, replaces the menu with a new SideMenu
                            // and wraps a fresh MainPage in a new NavigationPage, so any pages
                            // pushed earlier are dropped. Activator.CreateInstance requires
                            // MainPage to have a public parameterless constructor.
                            App.MasterDetail.IsPresented = false;
                            App.MasterDetail.Master = new SideMenu();
                            App.MasterDetail.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(MainPage)));

                            break;

                        // These keys end the switch at break, so selecting them changes neither
                        // the panel nor the page.
                        case "liveTvChannel-1":
                        case "liveTvChannel-2":
                        case "liveTvChannel-3":
                        case "liveTvChannel-4":
                        case "liveTvChannel-5":
                        case "liveTvChannel-6":
                        case "liveTvChannel-7":
                        case "liveTvChannel-8":
                        case "vivaMovies":
                        case "accion":
                        case "pilipinasHd":
                        case "islandLiving":
                        case "globeStudios":
                        case "panahonTv":
                        case "profile":
                        case "mySubscription":
                        case "logout":
                            break;

                        case "whoWeAre":
                            // Closing the panel before pushing keeps the new page from opening
                            // behind it. The task from PushAsync is not awaited, so the command
                            // returns before the navigation finishes, and the same applies to the
                            // cases below.
                            App.MasterDetail.IsPresented = false;
                            Navigation.PushAsync(new WhoWeArePage());
                            break;

                        case "ourNetwork":
                            App.MasterDetail.IsPresented = false;
                            Navigation.PushAsync(new OurNetworkPage());
                            break;

                        case "update":
                            App.MasterDetail.IsPresented = false;
                            Navigation.PushAsync(new UpdatePage());
                            break;

                        case "joinUs":
                            App.MasterDetail.IsPresented = false;
                            Navigation.PushAsync(new JoinUsPage());
                            break;

                        case "contactUs":
                            App.MasterDetail.IsPresented = false;
                            Navigation.PushAsync(new ContactUsPage());
                            break;
                    }
                });
            }
        }
    }
}
