/*
 * Builds a fixed two-level side menu for a Xamarin.Forms flyout and handles navigation from it.
 * The constructor fills three groups of InnerObject entries and wraps each group in an OuterObject
 * with a title and a height string. It then exposes the groups through OuterCollection for
 * binding. GoToPage maps a string parameter to a page change on App.MasterDetail. For "home" it
 * replaces the Detail stack, and for the other keys it pushes a page onto it; each case closes the
 * flyout first.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using MileTro.Views.Menus;

namespace MileTro.Views
{
    public class SideMenuViewModel
    {
        /// <summary>
        /// Null until the constructor assigns it. The setter raises no property-change event, so
        /// only changes inside the collection itself are observable.
        /// </summary>
        ObservableCollection<OuterObject> outerObjects;
        public ObservableCollection<OuterObject> OuterCollection
        {
            get
            {
                return outerObjects;
            }

            set
            {
                outerObjects = value;
            }
        }

        public SideMenuViewModel()
        {
            ObservableCollection<InnerObject> channels = new ObservableCollection<InnerObject>();
            // Runs for 1 through 8 inclusive, giving the titles "LIVE Channel 1" to "LIVE Channel
            // 8".
            for (int number = 1; number <= 8; number++)
            {
                channels.Add(new InnerObject
                {
                    InnerTitle = "LIVE Channel " + number
                });
            }

            ObservableCollection<InnerObject> vodMovies = new ObservableCollection<InnerObject>();
            vodMovies.Add(new InnerObject { InnerTitle = "VIVA MOVIES" });
            vodMovies.Add(new InnerObject { InnerTitle = "ACCION" });
            vodMovies.Add(new InnerObject { InnerTitle = "PILIPINAS HD" });
            vodMovies.Add(new InnerObject { InnerTitle = "ISLAND LIVING" });
            vodMovies.Add(new InnerObject { InnerTitle = "GLOBE STUDIOS" });
            vodMovies.Add(new InnerObject { InnerTitle = "PANAHON TV" });
            vodMovies.Add(new InnerObject { InnerTitle = "LIFE TV" });


            ObservableCollection<InnerObject> live = new ObservableCollection<InnerObject>();
            live.Add(new InnerObject { InnerTitle = "PROFILE" });
            live.Add(new InnerObject { InnerTitle = "MY SUBSCRIPTION" });
            live.Add(new InnerObject { InnerTitle = "LOGOUT" });

            // Built after all inner collections are filled, so each Count is final when RowHeight
            // is computed. RowHeight is 25 per inner item: 8 channels give "200", 7 VOD entries
            // give "175", and 3 LIVE entries give "75". Items added later do not change it.
            OuterCollection = new ObservableCollection<OuterObject>
            {
                new OuterObject
                {
                    OuterTitle = "LIVE TV CHANNELS",
                    InnerCollection = channels,
                    RowHeight = (25*channels.Count).ToString(),
                    IsArray = true,
                },
                new OuterObject
                {
                    OuterTitle = "VOD",
                    InnerCollection = vodMovies,
                    RowHeight = (25*vodMovies.Count).ToString(),
                    IsArray = true,
                },
                new OuterObject
                {
                    OuterTitle = "LIVE",
                    InnerCollection = live,
                    RowHeight = (25*live.Count).ToString(),
                    IsArray = true,
                }
            };
        }

        /// <summary>
        /// The expression body creates a new Command each time the property is read. The parameter
        /// must be non-null, because p.ToString() is called on it directly. A string matching no
        /// case does nothing.
        /// </summary>
        public ICommand GoToPage => new Command((p) =>
        {
            var navigate = p.ToString();
            switch (navigate)
            {
                
                case "home":
                    {
                        // Hides the flyout and installs a fresh SideMenu. It then replaces Detail
                        // with a new NavigationPage rooted at MainPageCarousel, which drops the
                        // previous navigation stack. Activator.CreateInstance needs a public
                        // parameterless constructor on MainPageCarousel.
                        App.MasterDetail.IsPresented = false;
                        App.MasterDetail.Flyout = new SideMenu();
                        App.MasterDetail.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(MainPageCarousel)));
                        break;
                    };
                    case "whoWeAre":
                    {
                        App.MasterDetail.IsPresented = false;
                        // PushAsync is not awaited, so the command returns before navigation
                        // finishes. Each tap pushes onto the current Detail stack, so repeated
                        // taps stack duplicate pages.
                        App.MasterDetail.Detail.Navigation.PushAsync(new WhoWeArePage());
                        break;
                       
                    };
                case "ourNetwork":
                    {
                        App.MasterDetail.IsPresented = false;
                        App.MasterDetail.Detail.Navigation.PushAsync(new OurNetworkPage());
                        break;

                    };
                case "update":
                    {
                        App.MasterDetail.IsPresented = false;
                        App.MasterDetail.Detail.Navigation.PushAsync(new UpdatePage());
                        break;

                    };
                case "joinUs":
                    {
                        App.MasterDetail.IsPresented = false;
                        App.MasterDetail.Detail.Navigation.PushAsync(new JoinUsPage());
                        break;

                    };
                  case "contactUs":
                    {
                        App.MasterDetail.IsPresented = false;
                        App.MasterDetail.Detail.Navigation.PushAsync(new ContactUsPage());
                        break;

                    };
            };
        }); 
        
    }

    public class OuterObject
    {
        public string OuterTitle { get; set; }
        public ObservableCollection<InnerObject> InnerCollection { get; set; }
        /// <summary>
        /// Holds a number as text, for example "200" for eight items.
        /// </summary>
        public string RowHeight { get; set; }
        /// <summary>
        /// The constructor sets this to true for all three groups.
        /// </summary>
        public bool IsArray { get; set; }

        public OuterObject()
        {
        }
    }

    public class InnerObject
    {
        public string InnerTitle { get; set; }

        public InnerObject()
        {
        }
    }
}
