using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MileTro.Models;
using MileTro.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.LatestVersion;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MileTro.Views
{
    /// <summary>
    /// Base page for Home
    /// </summary>
    public partial class HomeSFNavigationDrawer
    {
        #region VOD List Side Menu

        /// <summary>
        /// Retrieves VOD list for side menu
        /// </summary>
        private async void GetVODSideMenuList()
        {
            // Runs on the main thread
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    //获取ContentList数据(From Cache)
                    // Checks if there are cache
                    if (Application.Current.Properties.ContainsKey("vodContentCache"))
                    {
                        // Displays data from cache and skips the request
                        try
                        {
                            JContainer vodListObject = (JContainer)JsonConvert.DeserializeObject((string)((JContainer)JsonConvert.DeserializeObject((string)Application.Current.Properties["vodContentCache"]))["Content"]);

                            // Clear list
                            videoOnDemandExpanderHeight.Children.Clear();
                            vodChannels.Clear();

                            // Loops API result
                            foreach (var vodListItem in vodListObject["data"])
                            {
                                // Stores to object class
                                chosenVOD = new ViewVideoOnDemand.VideoOnDemandObject
                                {
                                    ImageUrl = vodListItem["allposters"]["thumb"].ToString(),
                                    ContentPartnerName = vodListItem["name"].ToString(),
                                    Permalink = vodListItem["permalink"].ToString()
                                };

                                vodChannels.Add(chosenVOD);

                                // Prepares label
                                Label chosenLabel = new Label
                                {
                                    Text = vodListItem["name"].ToString(),
                                    TextColor = Color.White,
                                    FontFamily = Device.RuntimePlatform == "iOS" ? "CenturyGothicBold" : Device.RuntimePlatform == "Android" ? "CenturyGothicBold.ttf#Open Sans" : "Assets/Fonts/CenturyGothicBold.ttf#Open Sans",
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = Device.Idiom == TargetIdiom.Phone ? 16 : 25
                                };

                                // Allows label to be clicked and display vod data
                                TapGestureRecognizer chosenTap = new TapGestureRecognizer();
                                chosenTap.Tapped += PushViewVideoOnDemand;
                                chosenTap.CommandParameter = chosenVOD;

                                // Adds tap
                                chosenLabel.GestureRecognizers.Add(chosenTap);

                                // Adds label to stack layout
                                videoOnDemandExpanderHeight.Children.Add(chosenLabel);
                            }

                            int EachVODListHeight = Device.Idiom == TargetIdiom.Phone ? 30 : 40;
                            VODMenuHeight = vodListObject["data"].Count() * EachVODListHeight;

                            BindingContext = this;
                            return;
                        }
                        catch (Exception ex)
                        {
                            return;
                        }
                    }

                    // Gets API Response

                    try
                    {
                        HttpResponseMessage s = await App.hTTPClient.GetAsync(App.apiLink + "/content/get-content-list?permalink=movie&genre=content-partner");

                        // Checks if status code is between 200-299
                        if (s.IsSuccessStatusCode)
                        {
                            // Gets API content message
                            var finalContent = await s.Content.ReadAsStringAsync();

                            // Saves data to cache
                            // Prepares data to cache
                            ViewLiveTv.CacheObject dataToCache = new ViewLiveTv.CacheObject
                            {
                                Content = finalContent,
                                Timestamp = DateTime.Now.ToString()
                            };

                            string dataToSave = JsonConvert.SerializeObject(dataToCache);

                            // Checks if there are cache for vod list and remove if true
                            if (Application.Current.Properties.ContainsKey("vodContentCache"))
                            {
                                Application.Current.Properties.Remove("vodContentCache");
                            }

                            // Save to cache
                            Application.Current.Properties.Add("vodContentCache", dataToSave);

                            // Parses API result
                            JObject vodListObject = JObject.Parse(dataToCache.Content);
                            JContainer vodListJsonObject = (JContainer)JsonConvert.DeserializeObject(dataToCache.Content);

                            // Clear list
                            videoOnDemandExpanderHeight.Children.Clear();
                            vodChannels.Clear();

                            // Loops API result
                            foreach (var vodListItem in vodListObject["data"])
                            {
                                // Stores to object class
                                chosenVOD = new ViewVideoOnDemand.VideoOnDemandObject
                                {
                                    ImageUrl = vodListItem["allposters"]["thumb"].ToString(),
                                    ContentPartnerName = vodListItem["name"].ToString(),
                                    Permalink = vodListItem["permalink"].ToString()
                                };

                                vodChannels.Add(chosenVOD);

                                // Prepares label
                                Label chosenLabel = new Label
                                {
                                    Text = vodListItem["name"].ToString(),
                                    TextColor = Color.White,
                                    FontFamily = Device.RuntimePlatform == "iOS" ? "CenturyGothicBold" : Device.RuntimePlatform == "Android" ? "CenturyGothicBold.ttf#Open Sans" : "Assets/Fonts/CenturyGothicBold.ttf#Open Sans",
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = Device.Idiom == TargetIdiom.Phone ? 16 : 25
                                };

                                // Allows label to be clicked and display vod data
                                TapGestureRecognizer chosenTap = new TapGestureRecognizer();
                                chosenTap.Tapped += PushViewVideoOnDemand;
                                chosenTap.CommandParameter = chosenVOD;

                                // Adds tap
                                chosenLabel.GestureRecognizers.Add(chosenTap);

                                // Adds label to stack layout
                                videoOnDemandExpanderHeight.Children.Add(chosenLabel);
                            }

                            int EachVODListHeight = Device.Idiom == TargetIdiom.Phone ? 30 : 40;
                            VODMenuHeight = vodListJsonObject["data"].Count() * EachVODListHeight;

                            BindingContext = this;
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
                catch (Exception ex) { }
                finally
                {
                    if (Preferences.ContainsKey("UserData"))
                    {
                        var userData = Preferences.Get("UserData", "Empty");

                        JContainer loginDataListObject = (JContainer)JsonConvert.DeserializeObject(userData);
                    }
                }
            });
        }

        #endregion

        #region Show Prompts

        /// <summary>
        /// Shows subscription prompt when not subscribed
        /// </summary>
        private async void showPrompt(int ctr)
        {
            try
            {
                if (App.subsToken.IsCancellationRequested == false)
                {
                    // Waits for 120 seconds before execution
                    await Task.Delay(120000, App.subsToken.Token);

                    // Checks if prompt is currently being shown or not
                    if (App.currentOpenView == "Home" || App.currentOpenView == "LiveTVContentPage" || App.currentOpenView == "TrailersContentPage" || App.currentOpenView == "VODVideoPage" || App.currentOpenView == "VideoOnDemandContentPage")
                    {
                        // Close prompts if they are opened
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // Cancel prompt token to stop waiting
                            if (App.subsToken.IsCancellationRequested == false) { App.mustOpen = true; }
                            App.subsToken.Cancel();
                            try
                            {
                                throw new TaskCanceledException(App.TASK);
                            }
                            catch (Exception ex)
                            {

                            }
                        });
                    }
                    else
                    {
                        // Call this function again.
                        showPrompt(ctr);
                    }
                }
                else
                {
                    throw new TaskCanceledException(App.TASK);
                }
            }
            catch (Exception ex)
            {

            }
        }

        #endregion

        #region UI Interactions

        #region General

        // For activity indicator label. Do not remove.
        /// <summary>
        /// Called when loader button has been clicked
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void OnLabelClick(object sender, EventArgs e)
        {
            return;
        }

        // For checking new versions of the mobile app
        public async Task VersionChecker()
        {
            try
            {
                bool isLatest = await CrossLatestVersion.Current.IsUsingLatestVersion();

                string latestVersion = await CrossLatestVersion.Current.GetLatestVersionNumber();

                string installedVersion = CrossLatestVersion.Current.InstalledVersionNumber;

                // Checks if user does not downloaded the latest version
                if (!isLatest)
                {
                    // Prompts user
                    var answer = await DisplayAlert("New Version", "There is a new version of this app available. Would you like to update now?", "Yes", "No");
                    if (answer)
                    {
                        String gmail;

                        switch (Device.RuntimePlatform)
                        {
                            case "Android":
                                gmail = "https://play.google.com/store/apps/details?id=com.example.streamingapp";
                                break;
                            case "iOS":
                                gmail = "https://itunes.apple.com/us/app/streaming-app/id0000000000?ls=1&mt=8";
                                break;
                            default:
                                gmail = "";
                                break;
                        }

                        Device.OpenUri(new System.Uri(gmail));
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Gets expanded sections and header heights
        /// </summary>
        public System.Windows.Input.ICommand ExpandHideData
        {
            get
            {
                return new Command(p =>
                {
                    string command = p.ToString();

                    // Clicked Live TV Channels
                    if (command == "liveTvChannel")
                    {
                        // Transitions
                        if (liveTvChannelExpander.ClassId == "Close")
                        {
                            liveTvChannelExpander.Source = ImageSource.FromFile("up2.png");
                            liveTvChannelLabel.TextColor = Color.FromHex("#ff4040");
                            liveTvChannelExpander.ClassId = "Open";
                            liveTvChannelExpanderHeight.HeightRequest = LiveMenuHeight;
                            liveTvChannelExpanderHeight.IsVisible = true;
                        }
                        else
                        {
                            liveTvChannelExpander.Source = ImageSource.FromFile("down2.png");
                            liveTvChannelLabel.TextColor = Color.White;
                            liveTvChannelExpander.ClassId = "Close";
                            liveTvChannelExpanderHeight.IsVisible = false;
                            liveTvChannelExpanderHeight.HeightRequest = 0;
                        }
                    }
                    // Clicked video on demand
                    else if (command == "videoOnDemand")
                    {
                        // Transitions
                        if (videoOnDemandExpander.ClassId == "Close")
                        {
                            videoOnDemandExpander.Source = ImageSource.FromFile("up2.png");
                            videoOnDemandLabel.TextColor = Color.FromHex("#ff4040");
                            videoOnDemandExpander.ClassId = "Open";
                            videoOnDemandExpanderHeight.HeightRequest = VODMenuHeight;
                            videoOnDemandExpanderHeight.IsVisible = true;
                        }
                        else
                        {
                            videoOnDemandExpander.Source = ImageSource.FromFile("down2.png");
                            videoOnDemandLabel.TextColor = Color.White;
                            videoOnDemandExpander.ClassId = "Close";
                            videoOnDemandExpanderHeight.HeightRequest = 0;
                            videoOnDemandExpanderHeight.IsVisible = false;
                        }
                    }
                    // Click account
                    else if (command == "account")
                    {
                        // Transitions
                        if (accountExpander.ClassId == "Close")
                        {
                            accountExpander.Source = ImageSource.FromFile("up2.png");
                            accountLabel.TextColor = Color.FromHex("#ff4040");
                            accountExpander.ClassId = "Open";
                            int AccountMenuHeight = Device.Idiom == TargetIdiom.Phone ? 90 : 120;
                            accountExpanderHeight.HeightRequest = AccountMenuHeight;
                            accountExpanderHeight.IsVisible = true;
                        }
                        else
                        {
                            accountExpander.Source = ImageSource.FromFile("down2.png");
                            accountLabel.TextColor = Color.White;
                            accountExpander.ClassId = "Close";
                            accountExpanderHeight.HeightRequest = 0;
                            accountExpanderHeight.IsVisible = false;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Goes to page content
        /// </summary>
        public System.Windows.Input.ICommand GoToPage
        {
            get
            {
                return new Command(async p =>
                {
                    // Command ID
                    string command = p.ToString();

                    navigationDrawer.ToggleDrawer();

                    // Clicked home
                    if (command == "home")
                    {
                        navigationDrawer.ToggleDrawer();

                        // Goes to Home Page
                        await Application.Current.MainPage.Navigation.PopToRootAsync();
                    }
                    // Live TV Tap Actions
                    else if (command == "liveTvChannel-1" || command == "liveTvChannel-2" || command == "liveTvChannel-3" || command == "liveTvChannel-4" || command == "liveTvChannel-5" || command == "liveTvChannel-6" || command == "liveTvChannel-7" || command == "liveTvChannel-8" || command == "vivaMovies" || command == "accion" || command == "pilipinasHd" || command == "islandLiving" || command == "globeStudios" || command == "panahonTv")
                    {
                    }
                    // Clicked profile
                    else if (command == "profile")
                    {
                        // Goes to profile page
                        Navigation.PushAsync(new Account.MyProfilePage("prof"));
                    }
                    // Clicked my subscription
                    else if (command == "mySubscription")
                    {
                        // Goes to my subscriptions page
                        Navigation.PushAsync(new Account.MyProfilePage("sub"));
                    }
                    // Clicked log out
                    else if (command == "logout")
                    {
                        try
                        {
                            // If token is in waiting stage, cancel it
                            App.subsToken.Cancel();
                            App.ratingToken.Cancel();

                            try
                            {
                                throw new TaskCanceledException(App.TASK);
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                        catch (Exception ex)
                        {

                        }

                        // Clears userdata
                        Preferences.Remove("UserData");

                        // Clears subscribe prompt counter
                        if (Application.Current.Properties.ContainsKey("PromptRemaining"))
                        {
                            Application.Current.Properties.Remove("PromptRemaining");
                        }

                        await Application.Current.SavePropertiesAsync();

                        // Clears cache and functions
                        beam.resetData("all");
                        App.stopCheckForExpiration = false;

                        // Hides and prevents logout prompt to be opened
                        App.promptShowed = false;
                        App.taskIsRunning = false;
                        App.mustOpen = false;
                        App.mustClose = false;
                        checkedAlready = false;

                        // Changes account menu to show login and signup buttons
                        accountExpander.Source = ImageSource.FromFile("down2.png");
                        accountLabel.TextColor = Color.White;
                        accountExpander.ClassId = "Close";
                        accountExpanderHeight.HeightRequest = 0;
                        accountExpanderHeight.IsVisible = false;

                        AccountMenuList.IsVisible = false;
                        LoginSignupGrid.IsVisible = true;

                        // Change view
                        App.subsNowMustOpen = true;
                        
                        navigationDrawer.DrawerWidth = Device.Idiom == TargetIdiom.Phone ? 300 : 400;

                        await Application.Current.MainPage.Navigation.PopToRootAsync();
                    }
                    // Clicked who we are
                    else if (command == "whoWeAre")
                    {
                        // Goes to who we are page
                        Navigation.PushAsync(new Menus.WhoWeArePage());
                    }
                    // Clicked our networks
                    else if (command == "ourNetwork")
                    {
                        // Goes to our networks page
                        Navigation.PushAsync(new Menus.OurNetworkPage());
                    }
                    // Clicked update
                    else if (command == "update")
                    {
                        // Goes to update page
                        Navigation.PushAsync(new Menus.UpdatePage());
                    }
                    // Clicked join us
                    else if (command == "joinUs")
                    {
                        // Goes to join us page
                        Navigation.PushAsync(new Menus.JoinUsPage());
                    }
                    // Clicked contact us
                    else if (command == "contactUs")
                    {
                        // Validates for location permission
                        checkPermission();
                    }
                    // Clicked privacy policy
                    else if (command == "policy")
                    {
                        // Goes to privacy policy page
                        Navigation.PushAsync(new Menus.PolicyPage());
                    }
                    // Clicked terms and condition
                    else if (command == "terms")
                    {
                        // Goes to terms and condition page
                        Navigation.PushAsync(new Menus.TermsPage());
                    }
                });
            }
        }

        /// <summary>
        /// Check location permission for scanned page
        /// </summary>
        private async void checkPermission()
        {
            try
            {
                // Validates for location permission
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);

                // Checks if permission has been granted
                // Requests permission from user
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                    {
                        await DisplayAlert("Permission Denied", "Access to location is needed to display map locations.", "OK");
                    }

                    //Best practice to always check that the key exists
                    var result = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                    if (result.ContainsKey(Permission.Location))
                        status = result[Permission.Location];
                }

                // Checks status, Response codes are the same response codes in older versions - https://github.com/jamesmontemagno/PermissionsPlugin/blob/master/Plugin.Permissions/Abstractions/PermissionStatus.cs
                // 2 - Permission has been granted
                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    // Goes to contact us page
                    Navigation.PushAsync(new Menus.ContactUsPage());
                }
                else if (status != Plugin.Permissions.Abstractions.PermissionStatus.Unknown)
                {
                    await DisplayAlert("Permission Denied", "Access to location is needed to display map locations.", "OK");
                }
            }
            catch (Exception ex)
            {

            }
        }

        #endregion

        #region Prompt Buttons

        /// <summary>
        /// Subscribte explanation - Subscribe button clicked
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        async void btnSubNow_Clicked(object sender, EventArgs e)
        {
            // Hide popup
            popupLoadingView.IsVisible = false;

            if (Device.RuntimePlatform == "iOS")
            {
                // Goes to temporary subscription page for InApp Purchase testing
                await Navigation.PushModalAsync(new TempSubsUI());
            }
            else
            {
                // Goes to subscription page
                await Navigation.PushModalAsync(new Subscription(false));
            }
        }

        /// <summary>
        /// SUbscribte explanation - Not now clicked
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void btnNotNow_Clicked(object sender, EventArgs e)
        {
            // Hide popup
            popupLoadingView.IsVisible = false;
        }

        /// <summary>
        /// Still Processing order - OK Clicked
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void btnOkSP_Clicked(object sender, EventArgs e)
        {
            stillProcessing.IsVisible= false;
        }

        /// <summary>
        /// VOD REDIRECTION - OK CLICKED
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        async void btnOk_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Close prompt
                RedirectionPrompt.IsVisible = false;

                JContainer jsonPrompt = (JContainer)JsonConvert.DeserializeObject(beam.getFullVid());

                await redirection(jsonPrompt["RedirectTitle"].ToString(), jsonPrompt["PermalinkCP"].ToString(), jsonPrompt["Permalink"].ToString());
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// VOD REDIRECTION - CANCEL BUTTON CLICKED
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void btnNo_Clicked(object sender, EventArgs e)
        {
            RedirectionPrompt.IsVisible = false;
            beam.resetData(beam.FULLVID());
        }

        public VODListViewModel ViewModel { get; set; }
#if ORIGINAL_DUPLICATE
        // NewViewModel is declared in HomeSFNavigationDrawer.xaml.cs.
        public VODNewContentPageViewModel NewViewModel { get; set; }
#endif
        private async Task redirection(string title, string PermalinkCP, string Permalink)
        {
            try
            {
                // Show loading
                loader.IsVisible = true;

                // Get content details to check ppv
                HttpResponseMessage getContentDetailsContentPageResponse = await App.hTTPClient.GetAsync(App.apiLink + "/content/get-content-details?permalink=" + title);

                bool hasPPV = false;
                string MuviID = "";
                if (getContentDetailsContentPageResponse.IsSuccessStatusCode)
                {
                    var myContent = await getContentDetailsContentPageResponse.Content.ReadAsStringAsync();

                    // Store VOD all content details object
                    var contentObjectWithEpisode = JObject.Parse(myContent);
                    var contentObject = JObject.Parse(myContent);

                    // Check for ppv
                    hasPPV = contentObjectWithEpisode["data"]["is_ppv"].ToString() == "1";
                    MuviID = contentObjectWithEpisode["data"]["movie_id"].ToString();

                    SelectedContent.Clear();
                    SelectedContent.Add(new NewVideoOnDemandObject
                    {
                        ImageUrl = contentObject["data"]["allposters"]["thumb"].ToString(),
                        Permalink = contentObject["data"]["permalink"].ToString(),
                        VideoTitle = contentObject["data"]["name"].ToString(),
                        MuviID = contentObject["data"]["movie_id"].ToString(),
                        VODGATrackingID = contentObject["data"]["story"]["ga"].ToString(),
                        Name = contentObject["data"]["name"].ToString(),
                        Description = contentObject["data"]["story"]["desc"].ToString(),
                        Director = contentObject["data"]["custom_meta_data"]["director1"].ToString(),
                        Cast = contentObject["data"]["custom_meta_data"]["cast1"].ToString(),
                        EpisodeGenre = contentObject["data"]["custom_meta_data"]["episode_genre"].ToString(),
                        MuviUniqueID = contentObject["data"]["muvi_uniq_id"].ToString(),
                        MovieStreamUniqueID = contentObject["data"]["movie_stream_uniq_id"].ToString()
                    });
                }

                ViewModel = new VODListViewModel(PermalinkCP);

                // Get user data
                var userData = Preferences.Get("UserData", "Empty");
                JContainer json = (JContainer)JsonConvert.DeserializeObject(userData);

                if (hasPPV)
                {
                    // Check subs
                    HttpResponseMessage response = await App.hTTPClient.GetAsync(App.apiLink + "/auth/check_user_subscriptionV2?" +
                                                                                         "email=" + json["Email"]);

                    if (response.IsSuccessStatusCode)
                    {
                        if (await drm.checkDrmStatus() == true)
                        {
                            beam.resetData(beam.FULLVID());

                            drm.openGenericPrompt(true, false);
                            loader.IsVisible = false;

                            return;
                        }

                        // Go to the vod page
                        Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                        {
                            if (!ViewModel.IsBusy)
                            {
                                var movieIndex = ViewModel.VODListInfo.IndexOf(ViewModel.VODListInfo.Where(p => p.Permalink == title).FirstOrDefault());
                                openVODVideoPage(title, Permalink.ToUpper(), PermalinkCP, title);

                                return false;
                            }

                            return true;
                        });

                        return;
                    }
                    else
                    {
                        // Checks if user has bought the content
                        bool hasUserBoughtContent = await checkIfContentIsBought(json["Email"].ToString(), MuviID);

                        if (hasUserBoughtContent)
                        {
                            if (await drm.checkDrmStatus() == true)
                            {
                                beam.resetData(beam.FULLVID());

                                drm.openGenericPrompt(true, false);
                                loader.IsVisible = false;

                                return;
                            }

                            // Go to the vod page
                            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                            {
                                if (!ViewModel.IsBusy)
                                {
                                    var movieIndex = ViewModel.VODListInfo.IndexOf(ViewModel.VODListInfo.Where(p => p.Permalink == title).FirstOrDefault());
                                    openVODVideoPage(title, Permalink.ToUpper(), PermalinkCP, title);

                                    return false;
                                }

                                return true;
                            });

                            return;
                        }
                        else
                        {
                            // Checks if the order is on process, user bought the content but the status is still processing or pending
                            bool hasProcessing = await checkIfOnProcess(json["Email"].ToString(), MuviID, title);

                            if (hasProcessing)
                            {
                                loader.IsVisible = false;

                                beam.resetData(beam.FULLVID());

                                // Opens notification prompt
                                stillProcessing.IsVisible = true;
                            }
                            else
                            {
                                // Open pembili prompt
                                openPremPrompt(json["Email"].ToString(), json["Name"].ToString(), "Alacarte", MuviID, title);
                            }
                        }
                    }
                }
                else
                {
                    if (await drm.checkDrmStatus() == true)
                    {
                        beam.resetData(beam.FULLVID());

                        drm.openGenericPrompt(true, false);
                        loader.IsVisible = false;

                        return;
                    }

                    // Go to the vod page
                    Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                    {
                        if (!ViewModel.IsBusy)
                        {
                            var movieIndex = ViewModel.VODListInfo.IndexOf(ViewModel.VODListInfo.Where(p => p.Permalink == title).FirstOrDefault());
                            openVODVideoPage(title, Permalink.ToUpper(), PermalinkCP, title);

                            return false;
                        }

                        return true;
                    });

                    return;
                }
            }
            catch (Exception ex)
            {
                loader.IsVisible = false;
            }
        }

        // For Redirection
        private async void openVODVideoPage(string title, string Permalink, string PermalinkCP, string VODGATrackingID)
        {
            // Google analytics
            if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
            {
                Application.Current.Properties.Remove("VODGAVideoTitle");
            }

            Application.Current.Properties.Add("VODGAVideoTitle", title);


            // Google analytics
            if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
            {
                Application.Current.Properties.Remove("VODGATrackingID");
            }

            Application.Current.Properties.Add("VODGATrackingID", VODGATrackingID);

            await Application.Current.MainPage.Navigation.PushAsync(new VODVideoPage(title, SelectedContent, null, Permalink.Replace("-", " "), PermalinkCP, ViewModel));
            loader.IsVisible = false;
            beam.resetData(beam.FULLVID());
        }

        #endregion

        #endregion
    }
}
