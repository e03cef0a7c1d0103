using MileTro;
using MileTro.Views;
using static MileTro.Views.Account.Login;
using FormsControls.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Auth.XamarinForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Essentials.Permissions;
using static Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application;
using System.Net;
using System.Net.Sockets;
using AppTrackingTransparency;
using Syncfusion.Licensing;

namespace MileTro
{
    public partial class App : Xamarin.Forms.Application
    {
        public static CancellationTokenSource subsToken, ratingToken;
        public static bool mustOpen, mustClose, promptShowed;
        public static Task TASK;
        public static bool taskIsRunning = false;
        public static bool stopCheckForExpiration = false;
        public const string LoggedInKey = "LoggedIn";
        public const string AppleUserIdKey = "AppleUserIdKey";
        string userId;
        public System.Threading.Timer stateTimer;
        public static Xamarin.Forms.MasterDetailPage MasterDetail { get; set; }

        public static async Task NavigateMasterDetail(Xamarin.Forms.Page page)
        {
            MasterDetail.IsPresented = false;
            await MasterDetail.Navigation.PushAsync(page);
        }
        BEAM beam = new BEAM();
        public App()
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");

            InitializeComponent();
            InitializeCodeResources();
            hTTPClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));




            beam.resetData("Seconds");

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    HttpResponseMessage responseBody = await hTTPClient.GetAsync(new Uri(apiLink + "/analytics/get-tracking-id"));
                    if (responseBody.IsSuccessStatusCode)
                    {
                        var contentresult = await responseBody.Content.ReadAsStringAsync();
                        JContainer json = (JContainer)Newtonsoft.Json.JsonConvert.DeserializeObject(contentresult);
                        if (Xamarin.Forms.Application.Current.Properties.ContainsKey("GATrackingID"))
                        {
                            Xamarin.Forms.Application.Current.Properties.Remove("GATrackingID");
                        }
                        Xamarin.Forms.Application.Current.Properties.Add("GATrackingID", json["msg"].ToString());
                    }
                }
                catch (Exception e)
                {
                }

            });

            Task.Delay(3000);
            if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone)
            {
                MainPage = new AnimationNavigationPage((Page)Activator.CreateInstance(typeof(HomeSFNavigationDrawer)));
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                MainPage = new AnimationNavigationPage((Page)Activator.CreateInstance(typeof(HomeTabletView)));
            }
            if (CrossConnectivity.Current.IsConnected == false)
            {
                Task.Delay(1000);
                MainPage.Navigation.PushModalAsync(new NoConnectionPage());
            }
            CrossConnectivity.Current.ConnectivityChanged += (sender, args) =>
            {
                if (args.IsConnected == true && MainPage.Navigation.ModalStack.LastOrDefault() is NoConnectionPage)
                {
                    Task.Delay(3000);
                    if (Device.Idiom == TargetIdiom.Phone) { MainPage.Navigation.PopModalAsync(); }
                    else if (Device.Idiom == TargetIdiom.Tablet) { MainPage.Navigation.PopModalAsync(); }
                }
            };
        }
        private void checkSubsInfo()
        {

            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>

            {
                try
                {


                    if (Xamarin.Essentials.Preferences.ContainsKey("UserData"))
                    {
                        var daaa = Xamarin.Essentials.Preferences.Get("UserData", "Empty");
                        JContainer json = (JContainer)Newtonsoft.Json.JsonConvert.DeserializeObject(daaa);
                        var response = await hTTPClient.GetAsync(new Uri(apiLink + "/auth/check_user_subscriptionV2?email=" + json["Email"]));
                        if (response.IsSuccessStatusCode)
                        {
                            var newData = Newtonsoft.Json.JsonConvert.SerializeObject(new { Token = json["Token"].ToString(), UserId = json["UserId"].ToString(), Email = json["Email"].ToString(), Name = json["Name"].ToString(), ProfileImage = json["ProfileImage"].ToString(), IsSubscribed = "1", IsRated = json["IsRated"].ToString(), UniqueID = json["UniqueID"].ToString(), DateCache = json["DateCache"].ToString() });
                            Xamarin.Essentials.Preferences.Remove("UserData");
                            Xamarin.Essentials.Preferences.Set("UserData", newData);
                        }
                        else
                        {
                            var newData = Newtonsoft.Json.JsonConvert.SerializeObject(new { Token = json["Token"].ToString(), UserId = json["UserId"].ToString(), Email = json["Email"].ToString(), Name = json["Name"].ToString(), ProfileImage = json["ProfileImage"].ToString(), IsSubscribed = "0", IsRated = json["IsRated"].ToString(), UniqueID = json["UniqueID"].ToString(), DateCache = json["DateCache"].ToString() });
                            Xamarin.Essentials.Preferences.Remove("UserData");
                            Xamarin.Essentials.Preferences.Set("UserData", newData);
                        }
                    }
                }
                catch (Exception e)
                {

                }


            });

        }

        public void CheckStatus(Object stateInfo)
        {
            Console.WriteLine("HERE!\n{0} Checking status in APP.XAML.CS {1,2}.",
                DateTime.Now.ToString("h:mm:ss.fff"),
                1.ToString());
            checkIfExpire();
            stateTimer.Change(1000, Timeout.Infinite);
        }
        private async void checkIfExpire()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>

            {
                try
                {

                    if (Xamarin.Essentials.Preferences.ContainsKey("UserData"))
                    {
                        var daaa = Xamarin.Essentials.Preferences.Get("UserData", "Empty");
                        JContainer json = (JContainer)Newtonsoft.Json.JsonConvert.DeserializeObject(daaa);
                        var response = await hTTPClient.GetAsync(new Uri(apiLink + "/auth/check_user_subscriptionV2?email=" + json["Email"]));
                        if (response.IsSuccessStatusCode)
                        {
                            var newData = Newtonsoft.Json.JsonConvert.SerializeObject(new LoginDetails { Token = json["Token"].ToString(), UserId = json["UserId"].ToString(), Email = json["Email"].ToString(), Name = json["Name"].ToString(), ProfileImage = json["ProfileImage"].ToString(), IsSubscribed = "1", IsRated = json["IsRated"].ToString(), UniqueID = json["UniqueID"].ToString(), DateCache = json["DateCache"].ToString() });
                            Xamarin.Essentials.Preferences.Remove("UserData");
                            Xamarin.Essentials.Preferences.Set("UserData", newData);
                        }
                        else
                        {
                            var newData = Newtonsoft.Json.JsonConvert.SerializeObject(new LoginDetails { Token = json["Token"].ToString(), UserId = json["UserId"].ToString(), Email = json["Email"].ToString(), Name = json["Name"].ToString(), ProfileImage = json["ProfileImage"].ToString(), IsSubscribed = "0", IsRated = json["IsRated"].ToString(), UniqueID = json["UniqueID"].ToString(), DateCache = json["DateCache"].ToString() });
                            Xamarin.Essentials.Preferences.Remove("UserData");
                            Xamarin.Essentials.Preferences.Set("UserData", newData);
                        }
                    }
                }
                catch (Exception e)
                {

                }


            });
        }
        public static string GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            throw new Exception("No network adapters with an IPv4 address in the system!");
        }
        protected override async void OnStart()
        {
            if(Device.RuntimePlatform == "iOS")
            {
                var appleSignInService = DependencyService.Get<IAppleSignInService>();
                if (appleSignInService != null)
                {
                    userId = await SecureStorage.GetAsync(AppleUserIdKey);

                    bool recored = Preferences.Get("AppleIdRecorded", false);

                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        if (appleSignInService.IsAvailable && !string.IsNullOrEmpty(userId) && recored)
                        {

                            var credentialState = await appleSignInService.GetCredentialStateAsync(userId);
                            switch (credentialState)
                            {
                                case Models.AppleSignInCredentialState.Authorized:
                                    break;

                                case Models.AppleSignInCredentialState.Revoked:
                                case Models.AppleSignInCredentialState.NotFound:
                                case Models.AppleSignInCredentialState.Transferred:
                                    SecureStorage.Remove(AppleUserIdKey);
                                    Preferences.Set(LoggedInKey, false);
                                    if (Device.Idiom == TargetIdiom.Phone)
                                    {
                                        MainPage = new NavigationPage((Page)Activator.CreateInstance(typeof(HomeSFNavigationDrawer)));
                                    }
                                    else if (Device.Idiom == TargetIdiom.Tablet)
                                    {
                                        MainPage = new NavigationPage((Page)Activator.CreateInstance(typeof(HomeTabletView)));
                                    }
                                    break;
                            }
                        }
                    }
                    else
                    {
                        if (appleSignInService.IsAvailable && !string.IsNullOrEmpty(userId))
                        {

                            var credentialState = await appleSignInService.GetCredentialStateAsync(userId);
                            switch (credentialState)
                            {
                                case Models.AppleSignInCredentialState.Authorized:
                                    break;

                                case Models.AppleSignInCredentialState.Revoked:
                                case Models.AppleSignInCredentialState.NotFound:
                                case Models.AppleSignInCredentialState.Transferred:
                                    SecureStorage.Remove(AppleUserIdKey);
                                    Preferences.Set(LoggedInKey, false);
                                    if (Device.Idiom == TargetIdiom.Phone)
                                    {
                                        MainPage = new NavigationPage((Page)Activator.CreateInstance(typeof(HomeSFNavigationDrawer)));
                                    }
                                    else if (Device.Idiom == TargetIdiom.Tablet)
                                    {
                                        MainPage = new NavigationPage((Page)Activator.CreateInstance(typeof(HomeTabletView)));
                                    }
                                    break;
                            }
                        }
                    }

                }

                ATTrackingManager.RequestTrackingAuthorization((status) =>
                {

                });
                ATTrackingManagerAuthorizationStatus att = ATTrackingManager.TrackingAuthorizationStatus;
            }
        }
        protected override void OnSleep()
        {
        }
        protected override void OnResume()
        {

            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var daaa = Xamarin.Essentials.Preferences.Get("UserData", "Empty");
                    JContainer json = (JContainer)Newtonsoft.Json.JsonConvert.DeserializeObject(daaa);
                    var response = await hTTPClient.GetAsync(new Uri(apiLink + "/auth/check_user_subscriptionV2?email=" + json["Email"].ToString()));
                    if (response.IsSuccessStatusCode)
                    {
                        var newData = Newtonsoft.Json.JsonConvert.SerializeObject(new LoginDetails { Token = json["Token"].ToString(), UserId = json["UserId"].ToString(), Email = json["Email"].ToString(), Name = json["Name"].ToString(), ProfileImage = json["ProfileImage"].ToString(), IsSubscribed = "1", IsRated = json["IsRated"].ToString(), UniqueID = json["UniqueID"].ToString(), DateCache = json["DateCache"].ToString() });
                        Xamarin.Essentials.Preferences.Remove("UserData");
                        Xamarin.Essentials.Preferences.Set("UserData", newData);
                    }
                }
                catch (Exception e)
                {

                }

            });
        }

        public static string StripHTML(string input)
        {
            return Regex.Replace(input, "<.*?>", String.Empty);
        }

        public async void BackCommand(object sender, EventArgs args)
        {
            if (MainPage.Navigation.ModalStack.Count() >= 1)
            {
                await MainPage.Navigation.PopModalAsync(true);
            }
            else
            {
                await MainPage.Navigation.PopAsync(true);
            }
        }





        public void SideMenu(object sender, EventArgs args)
        {


        }
        async void PopAsyncCommand(object sender, EventArgs e)
        {
            await MainPage.Navigation.PopModalAsync(true);

        }

        public bool DoBack { get { return true; } }



        public void OpenSearch(object sender, EventArgs args)
        {
            MainPage.Navigation.PushAsync(new SearchPage());
        }
        public void OnTappedLive(object sender, EventArgs args)
        {
            MainPage = new NavigationPage((Page)Activator.CreateInstance(typeof(HomeTabletView), 0));
        }
        public void OnTappedVOD(object sender, EventArgs args)
        {
            MainPage = new NavigationPage((Page)Activator.CreateInstance(typeof(HomeTabletView), 1));
        }
        public void OnTappedTrailers(object sender, EventArgs args)
        {
            MainPage = new NavigationPage((Page)Activator.CreateInstance(typeof(HomeTabletView), 2));
        }
#if ORIGINAL_DUPLICATE
        // apiLink and hTTPClient are declared once, in App.cs (with the API address).
        public static string apiLink;
        public static HttpClient hTTPClient = new HttpClient();
#endif

    }

}
