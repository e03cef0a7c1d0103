using MileTro.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SideMenuView : ContentView
    {
        AuthServices authServices = new AuthServices();

        ObservableCollection<ViewLiveTv.LiveNowObject> liveChannels = new ObservableCollection<ViewLiveTv.LiveNowObject>();

        ObservableCollection<ViewVideoOnDemand.VideoOnDemandObject> vodChannels = new ObservableCollection<ViewVideoOnDemand.VideoOnDemandObject>();

        public ViewLiveTv.LiveNowObject chosenContent { get; set; }        
        public ViewVideoOnDemand.VideoOnDemandObject chosenVOD { get; set; }
        public SideMenuView()
        {
            InitializeComponent();

            GetLiveTvSideMenuList();

            GetVODSideMenuList();

            if (authServices.CheckIfUserLoggedIn())
            {
                AccountMenuList.IsVisible = true;                
            }
            else
            {
                AccountMenuList.IsVisible = false;                
            }

            BindingContext = this;
        }

        public int LiveMenuHeight { get; set; }

        public int VODMenuHeight { get; set; }

#if ORIGINAL_DUPLICATE
        // The same class stands as ViewLiveTv.LiveNowObject, which this menu's lists hold.
        public class LiveNowObject
        {
            public string ImageUrl { get; set; }
            public string VideoUrl { get; set; }
            public string LiveChannelName { get; set; }
            public string Permalink { get; set; }
            public string Description { get; set; }
            public string ChannelStatus { get; set; }
            public string ColorStatus { get; set; }
        }
#endif


        async void GetLiveTvSideMenuList()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (Application.Current.Properties.ContainsKey("liveTvBannerCache"))
                    {
                        try
                        {
                            JContainer jsonToPopulateContent = (JContainer)JsonConvert.DeserializeObject((string)((JContainer)JsonConvert.DeserializeObject(Application.Current.Properties["liveTvBannerCache"].ToString()))["Content"]);

                            foreach (JToken item in jsonToPopulateContent["data"])
                            {
                                chosenContent = new ViewLiveTv.LiveNowObject
                                {
                                    ImageUrl = item["allposters"]["thumb"].ToString(),
                                    VideoUrl = item["feed_url"].ToString(),
                                    LiveChannelName = item["name"].ToString(),
                                    Permalink = item["permalink"].ToString(),
                                    Description = item["story"].ToString(),
                                    ChannelStatus = "LIVE CHANNEL",
                                    ColorStatus = "#b4b4b4"
                                };

                                liveChannels.Add(chosenContent);

                                var ItemList = new Label
                                {
                                    Text = item["name"].ToString(),
                                    TextColor = Color.White,
                                    FontFamily = Device.RuntimePlatform == "iOS" ? "CenturyGothicBold" : Device.RuntimePlatform == "Android" ? "CenturyGothicBold.ttf#Open Sans" : "Assets/Fonts/CenturyGothicBold.ttf#Open Sans",
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = 16
                                };

                                var tapEventLiveTvLabel = new TapGestureRecognizer();

                                tapEventLiveTvLabel.Tapped += TapGestureRecognizer_Tapped;

                                tapEventLiveTvLabel.CommandParameter = chosenContent;

                                ItemList.GestureRecognizers.Add(tapEventLiveTvLabel);

                                liveTvChannelExpanderHeight.Children.Add(ItemList);

                            }

                            LiveMenuHeight = jsonToPopulateContent["data"].Count() * 30;
                            
                            BindingContext = this;
                        }
                        catch (Exception e) { System.Diagnostics.Debug.WriteLine(e.Message); }
                        return;
                    }
                    else
                    {
                        try
                        {
                            using (var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=tv")))

                            if (response.IsSuccessStatusCode)
                            {
                                var content = await response.Content.ReadAsStringAsync();

                                if (!Application.Current.Properties.ContainsKey("liveTvBannerCache"))
                                {
                                    Application.Current.Properties.Add("liveTvBannerCache", JsonConvert.SerializeObject(new ViewLiveTv.CacheObject { Content = content, Timestamp = DateTime.Now.ToString() }));
                                }

                                var newJson = JObject.Parse(content);

                                JContainer jsonToPopulateContent = (JContainer)JsonConvert.DeserializeObject(content);

                                foreach (JToken item in newJson["data"])
                                {
                                    chosenContent = new ViewLiveTv.LiveNowObject
                                    {
                                        ImageUrl = item["allposters"]["thumb"].ToString(),
                                        VideoUrl = item["feed_url"].ToString(),
                                        LiveChannelName = item["name"].ToString(),
                                        Permalink = item["permalink"].ToString(),
                                        Description = item["story"].ToString(),
                                        ChannelStatus = "LIVE CHANNEL",
                                        ColorStatus = "#b4b4b4"
                                    };

                                    liveChannels.Add(chosenContent);

                                    var ItemList = new Label
                                    {
                                        Text = item["name"].ToString(),
                                        TextColor = Color.White,
                                        FontFamily = Device.RuntimePlatform == "iOS" ? "CenturyGothicBold" : Device.RuntimePlatform == "Android" ? "CenturyGothicBold.ttf#Open Sans" : "Assets/Fonts/CenturyGothicBold.ttf#Open Sans",
                                        FontAttributes = FontAttributes.Bold,
                                        FontSize = 16

                                    };

                                    var tapEventLiveTvLabel = new TapGestureRecognizer();

                                    tapEventLiveTvLabel.Tapped += TapGestureRecognizer_Tapped;

                                    tapEventLiveTvLabel.CommandParameter = chosenContent;

                                    ItemList.GestureRecognizers.Add(tapEventLiveTvLabel);

                                    liveTvChannelExpanderHeight.Children.Add(ItemList);
                                }

                                LiveMenuHeight = jsonToPopulateContent["data"].Count() * 30;
                                
                                BindingContext = this;
                            }
                        }
                        catch (Exception e) { System.Diagnostics.Debug.WriteLine(e.Message); }
                        return;
                    }
                }
                catch (Exception e) { }
            });
        }


        async void GetVODSideMenuList()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (Application.Current.Properties.ContainsKey("vodContentCache"))
                    {
                        try
                        {
                            JContainer jsonToPopulateContent = (JContainer)JsonConvert.DeserializeObject((string)((JContainer)JsonConvert.DeserializeObject(Application.Current.Properties["vodContentCache"].ToString()))["Content"]);

                            foreach (JToken item in jsonToPopulateContent["data"])
                            {
                                chosenVOD = new ViewVideoOnDemand.VideoOnDemandObject
                                {
                                    ImageUrl = item["allposters"]["thumb"].ToString(),
                                    ContentPartnerName = item["name"].ToString(),
                                    Permalink = item["permalink"].ToString()
                                };

                                vodChannels.Add(chosenVOD);

                                var ItemList = new Label
                                {
                                    Text = item["name"].ToString(),
                                    TextColor = Color.White,
                                    FontFamily = Device.RuntimePlatform == "iOS" ? "CenturyGothicBold" : Device.RuntimePlatform == "Android" ? "CenturyGothicBold.ttf#Open Sans" : "Assets/Fonts/CenturyGothicBold.ttf#Open Sans",
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = 16
                                };

                                var tapEventVODLabel = new TapGestureRecognizer();

                                tapEventVODLabel.Tapped += VODListMenu_Tapped;

                                tapEventVODLabel.CommandParameter = chosenVOD;

                                ItemList.GestureRecognizers.Add(tapEventVODLabel);

                                videoOnDemandExpanderHeight.Children.Add(ItemList);
                            }

                            VODMenuHeight = jsonToPopulateContent["data"].Count() * 30;
                            
                            BindingContext = this;
                        }
                        catch (Exception e) { System.Diagnostics.Debug.WriteLine(e.Message + " VOD"); VODMenuHeight = videoOnDemandExpanderHeight.Children.Count * 30; }

                        return;
                    }
                    else
                    {
                        try
                        {
                            using (var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=movie&genre=content-partner")))

                            if (response.IsSuccessStatusCode)
                            {
                                var content = await response.Content.ReadAsStringAsync();

                                if (!Application.Current.Properties.ContainsKey("vodContentCache"))
                                {
                                    Application.Current.Properties.Add("vodContentCache", JsonConvert.SerializeObject(new ViewLiveTv.CacheObject { Content = content, Timestamp = DateTime.Now.ToString() }));
                                }

                                var newJson = JObject.Parse(content);

                                JContainer jsonToPopulateContent = (JContainer)JsonConvert.DeserializeObject(content);

                                foreach (JToken item in newJson["data"])
                                {
                                    chosenVOD = new ViewVideoOnDemand.VideoOnDemandObject
                                    {
                                        ImageUrl = item["allposters"]["thumb"].ToString(),
                                        ContentPartnerName = item["name"].ToString(),
                                        Permalink = item["permalink"].ToString()
                                    };

                                    vodChannels.Add(chosenVOD);

                                    var ItemList = new Label
                                    {
                                        Text = item["name"].ToString(),
                                        TextColor = Color.White,
                                        FontFamily = Device.RuntimePlatform == "iOS" ? "CenturyGothicBold" : Device.RuntimePlatform == "Android" ? "CenturyGothicBold.ttf#Open Sans" : "Assets/Fonts/CenturyGothicBold.ttf#Open Sans",
                                        FontAttributes = FontAttributes.Bold,
                                        FontSize = 16
                                    };

                                    var tapEventVODLabel = new TapGestureRecognizer();

                                    tapEventVODLabel.Tapped += VODListMenu_Tapped;

                                    tapEventVODLabel.CommandParameter = chosenVOD;

                                    ItemList.GestureRecognizers.Add(tapEventVODLabel);

                                    videoOnDemandExpanderHeight.Children.Add(ItemList);
                                }

                                VODMenuHeight = jsonToPopulateContent["data"].Count() * 30;
                                
                                BindingContext = this;
                            }
                        }
                        catch (Exception e) { System.Diagnostics.Debug.WriteLine(e.Message + " VOD"); VODMenuHeight = videoOnDemandExpanderHeight.Children.Count * 30; }
                        return;
                    }
                }
                catch (Exception e) { }
            });
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e) //Live TV Channels Event
        {
            TapGestureRecognizer tapEventLiveTvLabel = (TapGestureRecognizer)((Label)sender).GestureRecognizers[0];

            string ImageUrl = ((ViewLiveTv.LiveNowObject)tapEventLiveTvLabel.CommandParameter).ImageUrl, VideoChannelUrl = ((ViewLiveTv.LiveNowObject)tapEventLiveTvLabel.CommandParameter).VideoUrl, liveChannelName = ((ViewLiveTv.LiveNowObject)tapEventLiveTvLabel.CommandParameter).LiveChannelName, permalinkUrl = ((ViewLiveTv.LiveNowObject)tapEventLiveTvLabel.CommandParameter).Permalink, descriptionLiveNow = ((ViewLiveTv.LiveNowObject)tapEventLiveTvLabel.CommandParameter).Description;

            if (authServices.CheckIfUserLoggedIn())
            {
                if (await authServices.CheckIfUserSubscribed())
                {
                    ViewLiveTv.LiveNowObject chosenContent = new ViewLiveTv.LiveNowObject
                    {
                        ImageUrl = ImageUrl,
                        VideoUrl = VideoChannelUrl,
                        LiveChannelName = liveChannelName,
                        Permalink = permalinkUrl,
                        Description = descriptionLiveNow,
                        ChannelStatus = "WATCHING NOW",
                        ColorStatus = "#ff4040"
                    };
                    
                    liveChannels.Remove(liveChannels.Where(i => i.LiveChannelName == chosenContent.LiveChannelName).Single());

                    ShuffleExtension.Shuffle(liveChannels);

                    liveChannels.Add(chosenContent);

                    liveChannels = new ObservableCollection<ViewLiveTv.LiveNowObject>(liveChannels.Reverse());

                    LiveTvContentPage liveTvContentPage = new LiveTvContentPage(chosenContent, liveChannels);
                    
                    App.MasterDetail.IsPresented = false;                    
                    await App.MasterDetail.Detail.Navigation.PushAsync(liveTvContentPage);
                }
                else
                {
                    App.MasterDetail.IsPresented = false;                    
                    await App.MasterDetail.Detail.Navigation.PushAsync(new Views.Account.Login());
                }
            }
            else
            {
                App.MasterDetail.IsPresented = false;
                await App.MasterDetail.Detail.Navigation.PushAsync(new Views.Account.Login());
            }
        }


        private async void VODListMenu_Tapped(object sender, EventArgs e) //To Video On Demand Sidemenu
        {
            TapGestureRecognizer tapEventVODLabel = (TapGestureRecognizer)((Label)sender).GestureRecognizers[0];

            string GetVODImageUrl = ((ViewVideoOnDemand.VideoOnDemandObject)tapEventVODLabel.CommandParameter).ImageUrl, GetVODContentParnerName = ((ViewVideoOnDemand.VideoOnDemandObject)tapEventVODLabel.CommandParameter).ContentPartnerName, GetVODPermalink = ((ViewVideoOnDemand.VideoOnDemandObject)tapEventVODLabel.CommandParameter).Permalink;

            if (authServices.CheckIfUserLoggedIn())
            {
                if (await authServices.CheckIfUserSubscribed())
                {
                    ViewVideoOnDemand.VideoOnDemandObject chosenVOD = new ViewVideoOnDemand.VideoOnDemandObject
                    {
                        ImageUrl = GetVODImageUrl,
                        ContentPartnerName = GetVODContentParnerName,
                        Permalink = GetVODPermalink
                    };
                    
                    App.MasterDetail.IsPresented = false;
                    await App.MasterDetail.Detail.Navigation.PushAsync(new VideoOnDemandContentPage(chosenVOD));
                }
                else
                {
                    App.MasterDetail.IsPresented = false;
                    await App.MasterDetail.Detail.Navigation.PushAsync(new Views.Account.Login());
                }
            }
            else
            {
                App.MasterDetail.IsPresented = false;
                await App.MasterDetail.Detail.Navigation.PushAsync(new Views.Account.Login());
            }
        }

        private void OnLabelClick(object sender, EventArgs e)
        {

        }        

        //Expander Logic
        public ICommand ExpandHideData
        {
            get
            {
                return new Command((p) =>
                {
                    switch (p.ToString())
                    {
                        case "liveTvChannel":
                            break;
                        case "videoOnDemand":
                            if (videoOnDemandExpander.ClassId == "Close")
                            {
                                videoOnDemandLabel.TextColor = Color.FromHex("#ff4040");
                                videoOnDemandExpander.Source = ImageSource.FromFile("up.png");
                                videoOnDemandExpander.ClassId = "Open";

                                videoOnDemandExpanderHeight.HeightRequest = VODMenuHeight;
                            }
                            else
                            {
                                videoOnDemandLabel.TextColor = Color.White;
                                videoOnDemandExpander.Source = ImageSource.FromFile("down.png");
                                videoOnDemandExpander.ClassId = "Close";

                                videoOnDemandExpanderHeight.HeightRequest = 0;
                            }
                            break;
                        case "account":
                            if (accountExpander.ClassId == "Close")
                            {
                                accountLabel.TextColor = Color.FromHex("#ff4040");
                                accountExpander.Source = ImageSource.FromFile("up.png");
                                accountExpander.ClassId = "Open";

                                accountExpanderHeight.HeightRequest = 90;
                            }
                            else
                            {
                                accountLabel.TextColor = Color.White;
                                accountExpander.Source = ImageSource.FromFile("down.png");
                                accountExpander.ClassId = "Close";

                                accountExpanderHeight.HeightRequest = 0;
                            }
                            break;
                    }
                });
            }
        }

        //To Page From the Menu
        public ICommand GoToPage
        {
            get
            {
                return new Command(async (p) =>
                {
                    switch (p.ToString())
                    {
                        case "home":
                            App.MasterDetail.IsPresented = false;
                            (App.MasterDetail).Master = new SideMenu();
                            (App.MasterDetail).Detail = new NavigationPage(new MainPageCarousel());
                            break;                        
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
                            break;
                        case "logout":
                            App.promptShowed = false;

                            App.taskIsRunning = false;

                            App.mustOpen = false;
                            App.mustClose = false;

                            try
                            {
                                App.subsToken.Cancel();
                                App.ratingToken.Cancel();

                                throw new TaskCanceledException(App.TASK);
                            }
                            catch (Exception)
                            {
                            }
                            
                            Preferences.Remove("UserData");

                            Application.Current.Properties.Remove("PromptRemaining");
                            await Application.Current.SavePropertiesAsync();

                            await Application.Current.MainPage.Navigation.PopToRootAsync();
  
                            App.MasterDetail.IsPresented = false;
                            (App.MasterDetail).Master = new SideMenu();
                            (App.MasterDetail).Detail = new NavigationPage(new MainPageCarousel());
                            break;
                        case "whoWeAre":
                            var whoWeArePage = new Menus.WhoWeArePage();

                            App.MasterDetail.IsPresented = false;
                            App.MasterDetail.Detail.Navigation.PushAsync(whoWeArePage);
                            break;
                        case "ourNetwork":
                            var ourNetworkPage = new Menus.OurNetworkPage();

                            App.MasterDetail.IsPresented = false;
                            App.MasterDetail.Detail.Navigation.PushAsync(ourNetworkPage);
                            break;
                        case "update":
                            var updatePage = new Menus.UpdatePage();

                            App.MasterDetail.IsPresented = false;
                            App.MasterDetail.Detail.Navigation.PushAsync(updatePage);
                            break;
                        case "joinUs":
                            var joinUsPage = new Menus.JoinUsPage();

                            App.MasterDetail.IsPresented = false;
                            App.MasterDetail.Detail.Navigation.PushAsync(joinUsPage);
                            break;
                        case "contactUs":
                            var contactUsPage = new Menus.ContactUsPage();

                            App.MasterDetail.IsPresented = false;
                            App.MasterDetail.Detail.Navigation.PushAsync(contactUsPage);
                            break;
                    }
                });

            }
        }
    }
}
