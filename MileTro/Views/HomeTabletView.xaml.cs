/*
 * A tablet page with a tab view and a navigation drawer that runs a set of account checks against
 * App.apiLink when it is built with a tab index and each time it appears, then resumes any
 * playback left pending in Preferences. Login state lives as JSON in the "UserData" preference.
 * CheckIfUserLoggedInAsync clears it once its DateCache is more than 24 hours old, and the
 * subscription, remaining-days and expiration checks each call the API only when their own
 * preference, Properties entry or App flag allows it. A pending full-video redirect saved under
 * the beam.FULLVID() key flows through btnOk_Clicked into redirection, which chooses between
 * opening PlayVODTabletView, a still-processing notice and a purchase prompt. The purchase prompt
 * stores one AlacarteDataStruct in adsList, which btnPremium_Clicked later reads to build the
 * payment address.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Converters;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System.Threading;
using Xamarin.Essentials;
using MileTro.Services;
using MileTro.Models;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeTabletView : ContentPage
    {
        
        private ViewLiveTv.LiveNowObject chosenContent = null;
        private ViewVideoOnDemand.VideoOnDemandObject chosenVOD = null;

        private bool checkSides = false;
        /// <summary>
        /// Limits the 24-hour session test in CheckIfUserLoggedInAsync to its first call on this
        /// instance; later calls only hide LoginSignupGrid.
        /// </summary>
        private bool checkedAlready = false;
        BEAM beam = new BEAM();
        DRM drm = new DRM();
        /// <summary>
        /// One-shot timer whose callback is CheckStatus; it must be assigned before CheckStatus
        /// runs, because CheckStatus calls Change on it.
        /// </summary>
        public Timer stateTimer;
        ObservableCollection<ViewLiveTv.LiveNowObject> liveChannels = new ObservableCollection<ViewLiveTv.LiveNowObject>();
        ObservableCollection<ViewVideoOnDemand.VideoOnDemandObject> vodChannels = new ObservableCollection<ViewVideoOnDemand.VideoOnDemandObject>();

        AuthServices authServices = new AuthServices();
        public static bool goingToSubs = false;
        /// <summary>
        /// Holds at most one entry, replaced each time openPremPrompt gets a successful response;
        /// btnPremium_Clicked reads index 0, so that click depends on the prompt having been filled
        /// first.
        /// </summary>
        List<AlacarteDataStruct> adsList = new List<AlacarteDataStruct>();

        public HomeTabletView()
        {
            InitializeComponent();
            HomeTitle = new FormattedString
            {
                Spans = {
                    new Span
                    {
                        Text = "NOVA ",
                        TextColor = Color.White
                    },
                    new Span 
                    {
                        Text = "TV",
                        TextColor = Color.Red
                    },
                }
            };
            // This constructor only sets the title and the connection check; the account checks
            // and content load run later from OnAppearing.
            CheckForConnection();
        }

        public HomeTabletView(int index)
        {
            InitializeComponent();
            TabViewContent.SelectedIndex = index;
            loadAsync();
            HomeTitle = new FormattedString
            {
                Spans = {
                    new Span
                    {
                        Text = "NOVA ",
                        TextColor = Color.White
                    },
                    new Span
                    {
                        Text = "TV",
                        TextColor = Color.Red
                    },
                }
            };
            CheckForConnection();
            // These are the same checks OnAppearing runs, so a page built with this constructor
            // performs them here and again when it appears.
            authServices.CheckIfUserLoggedInT();
            checkRemainingDays();
            // Started without awaiting, so the constructor does not wait for the logout path's
            // navigation to finish.
            CheckIfUserLoggedInAsync();
            checkSubsInfo();
        }
        public FormattedString HomeTitle { get; set; }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Closing the drawer on leave means the page comes back with it shut.
            if (navigationDrawer.IsOpen)
            {
                navigationDrawer.ToggleDrawer();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MileTro.App.currentOpenView = "Home";
            authServices.CheckIfUserLoggedInT();
            checkRemainingDays();
            CheckIfUserLoggedInAsync();
            checkSubsInfo();
            loadAsync();
            if (authServices.CheckIfUserLoggedIn())
            {
                // Any exception in this block, such as a missing SaveDateTime or a date that does
                // not parse, skips everything after it, including the live and VOD resume.
                try
                {
                    // The "None" default marks that no redirect is pending.
                    string json = Preferences.Get(beam.FULLVID(), "None");
                    if (json != "None")
                    {
                        var redirectData = (JContainer)JsonConvert.DeserializeObject(json);
                        // The age of the saved redirect decides the action: under 5 minutes it
                        // redirects at once, from 5 minutes to under 3 hours it asks through
                        // RedirectionPrompt, and at 3 hours or more it drops the data. For
                        // example, an entry saved 90 minutes ago gives TotalMinutes 90 and
                        // TotalHours 1.5, so the prompt is shown.
                        var timeTaken = DateTime.Now - DateTime.Parse(redirectData["SaveDateTime"].ToString());
                        
                        headerText.Text = "to the full video of " + redirectData["TrailerTitle"] + "?";

                        if (timeTaken.TotalMinutes >= 5)
                        {
                            if (timeTaken.TotalHours >= 3)
                            {
                                beam.resetData(beam.FULLVID());
                            }
                            else
                            {
                                RedirectionPrompt.IsVisible = true;
                            }
                        }
                        else
                        {
                            // A throwaway Button is passed as sender because btnOk_Clicked ignores
                            // its arguments and reads the redirect from beam.getFullVid().
                            var btn = new Button();
                            btnOk_Clicked(btn, new EventArgs());
                        }
                    }

                    // A pending live channel takes precedence over a pending VOD. Each key set is
                    // removed after the push, so the playback resumes only once.
                    bool liveExists = Preferences.ContainsKey("live_object");
                    bool vodExists = Preferences.ContainsKey("vod_permalink");

                    if (liveExists)
                    {
                        string liveData = Preferences.Get("live_object", "");
                        Application.Current.MainPage.Navigation.PushAsync(new TabletView.PlayLiveTvTabletView(liveData));
                        Preferences.Remove("live_object");
                    }
                    else if (vodExists)
                    {
                        string permalink = Preferences.Get("vod_permalink", "");
                        string genre = Preferences.Get("vod_genre", "");
                        string img = Preferences.Get("vod_image_url", "");
                        string cp = Preferences.Get("vod_partner_name", "");

                        Application.Current.MainPage.Navigation.PushAsync(new TabletView.PlayVODTabletView(permalink, genre, img, cp));
                        Preferences.Remove("vod_permalink");
                        Preferences.Remove("vod_genre");
                        Preferences.Remove("vod_image_url");
                        Preferences.Remove("vod_partner_name");
                    }
                }
                catch(Exception ex) { } 
            }

            // The rating prompt opens on every appearance for as long as the "ShowRateUsPrompt"
            // flag stays true.
            if (Preferences.ContainsKey("ShowRateUsPrompt") && Preferences.Get("ShowRateUsPrompt", false))
            {
                OpenRating();
            }
        }

        /// <summary>
        /// Chooses between showing the login grid and keeping the session. When the cached
        /// DateCache is too old, it cancels App.subsToken, clears saved data and App flags, reloads
        /// content and pops to the root page.
        /// </summary>
        async Task CheckIfUserLoggedInAsync()
        {     
            if (Preferences.ContainsKey("UserData"))
            {
                var userData = Preferences.Get("UserData", "Empty");
                var json2 = (JContainer)JsonConvert.DeserializeObject(userData);
                var timediff = DateTime.Now - DateTime.Parse(json2["DateCache"].ToString());
                var timeTaken = timediff;
                
                if (!checkedAlready)
                {
                    // A DateCache 25 hours old gives TotalHours 25 and takes the logout path; one
                    // 23 hours old keeps the session.
                    if (timeTaken.TotalHours > 24)
                    {
                        try
                        {
                            // The empty catch lets the logout continue if cancelling throws.
                            App.subsToken.Cancel();
                        }
                        catch (Exception e) { }
                        if (navigationDrawer.IsOpen)
                        {
                            navigationDrawer.ToggleDrawer();
                        }
                        LoginSignupGrid.IsVisible = true;

                        beam.resetData("all");
                        accountExpander.Source = "down2.png";
                        accountLabel.TextColor = Color.White;
                        accountExpander.ClassId = "Close";
                        accountExpanderHeight.HeightRequest = 0;
                        accountExpanderHeight.IsVisible = false;
                        // Resetting stopCheckForExpiration lets checkIfExpire call the API again
                        // after the next login.
                        App.stopCheckForExpiration = false;

                        checkedAlready = false;
                        App.promptShowed = false;
                        App.taskIsRunning = false;
                        App.mustOpen = false;
                        App.mustClose = false;
                        App.subsNowMustOpen = true;

                        Preferences.Remove("UserData");
                        // Removing "PromptRemaining" lets checkRemainingDays query the remaining
                        // days again after the next login.
                        Application.Current.Properties.Remove("PromptRemaining");
                        loadAsync();

                        await Application.Current.MainPage.Navigation.PopToRootAsync();
                    }
                    // Set even when the session is still fresh, so the age test runs only once per
                    // page instance.
                    checkedAlready = true;
                }
                else
                {
                    LoginSignupGrid.IsVisible = false;
                }

            }
            else
            {
                LoginSignupGrid.IsVisible = true;
            }
        }

        /// <summary>
        /// Skipped on iOS. On other platforms it asks the API about the stored email's subscription
        /// at most once a day, tracked by the ModifiedDate in the "Subscriptions" preference.
        /// </summary>
        void checkSubsInfo()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Device.RuntimePlatform != "iOS")
                {
                    if (Preferences.ContainsKey("UserData"))
                    {
                        var stuff = Preferences.Get("UserData", "Empty");
                        var json = (JContainer)JsonConvert.DeserializeObject(stuff);

                        // With no "Subscriptions" entry this stays at DateTime.MinValue, so the
                        // difference exceeds one day and the call runs. An entry written 30 hours
                        // ago gives TotalDays 1.25 and also runs it, while one written 20 hours
                        // ago gives about 0.83 and skips it.
                        var modifiedDate = new DateTime();

                        if (Preferences.ContainsKey("Subscriptions"))
                        {
                            var json2 = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("Subscriptions", ""));
                            modifiedDate = DateTime.Parse(json2["ModifiedDate"].ToString());
                        }

                        var diff = DateTime.Now - modifiedDate;

                        Console.WriteLine("DIFF TIME: " + diff.TotalMilliseconds.ToString());

                        if (diff.TotalDays > 1)
                        {
                            HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/check_user_subscriptionV2?email=" + json["Email"].ToString()));
                            // On success the stored date is refreshed and "HasSub" is set to "no"
                            // without reading the response body. A failed call leaves both
                            // unchanged, so the next call retries.
                            if (response.IsSuccessStatusCode)
                            {
                                Preferences.Set("Subscriptions", JsonConvert.SerializeObject(new
                                {
                                    ModifiedDate = DateTime.Now
                                }));
                                Preferences.Set("HasSub", "no");
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Timer callback that runs the expiration check, then re-arms the timer for one more run
        /// 60000 ms later only while "UserData" exists, so removing it ends the cycle.
        /// </summary>
        public  void CheckStatus(Object stateInfo)
        {
            Console.WriteLine("HERE!\n{0} Checking status {1,2}.",
                     DateTime.Now.ToString("h:mm:ss.fff"),
                     1.ToString());
            checkIfExpire();
            if (Preferences.ContainsKey("UserData"))
            {
                stateTimer.Change(60000, Timeout.Infinite);
            }
        }
        

        /// <summary>
        /// Does its work on the main thread. After one successful API call it sets
        /// App.stopCheckForExpiration, which blocks later calls until the logout path in
        /// CheckIfUserLoggedInAsync clears it; exceptions are swallowed.
        /// </summary>
        async void checkIfExpire()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (Preferences.ContainsKey("UserData"))
                    {
                        if (!App.stopCheckForExpiration)
                        {
                            var userData = Preferences.Get("UserData", "Empty");
                            var json = (JContainer)JsonConvert.DeserializeObject(userData);

                            HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/check_expirationprompt_status?email=" + json["Email"]?.ToString()));
                            if (response.IsSuccessStatusCode)
                            {
                                JObject o = JObject.Parse(await response.Content.ReadAsStringAsync());
                                // The response's msg is shown as a prompt, and its reference_code
                                // is posted back with the email through updateExpireStats.
                                openGenericPrompt(o["msg"].ToString());
                                updateExpireStats(json["Email"].ToString(), o["reference_code"].ToString());

                                App.stopCheckForExpiration = true;
                            }
                        }
                    }
                }
                catch (Exception e) { }
            });
        }

        /// <summary>
        /// Posts the email and reference code. On success it rewrites "UserData" with IsSubscribed
        /// set to "0" and every other field copied. On a non-success status it calls itself again
        /// with the same arguments, repeating until a success or an exception.
        /// </summary>
        async void updateExpireStats(String Email, string refcode)
        {
            
            try
            {
                var postData = new StringContent(JsonConvert.SerializeObject(
                new
                {
                    Email = Email,
                    ReferenceCode = refcode
                }));
                var temp = await postData.ReadAsStringAsync();

                HttpResponseMessage res = await App.hTTPClient.PostAsync(App.apiLink + "/auth/update_expirationprompt_status", postData);
                var content = await res.Content.ReadAsStringAsync();
                if (res.IsSuccessStatusCode)
                {
                    var userData = Preferences.Get("UserData", "Empty");
                    var json = (JContainer)JsonConvert.DeserializeObject(userData);
                    var userDatas = JsonConvert.SerializeObject(new Account.Login.LoginDetails
                    {
                        Token = json["Token"].ToString(),
                        UserId = json["UserId"].ToString(),
                        Email = json["Email"].ToString(),
                        Name = json["Name"].ToString(),
                        ProfileImage = json["ProfileImage"].ToString(),
                        IsSubscribed = "0",
                        IsRated = json["IsRated"].ToString(),
                        UniqueID = json["UniqueID"].ToString(),
                        DateCache = json["DateCache"].ToString(),
                    });
                    // Rewrites only if the entry still exists, so a logout that removed "UserData"
                    // during the request is not undone.
                    if (Preferences.ContainsKey("UserData"))
                    {
                        Preferences.Remove("UserData");
                        Preferences.Set("UserData", userDatas);
                    }
                }
                else
                {
                    updateExpireStats(Email, refcode);
                }
            } catch(Exception e) {
            }
            
        }

        /// <summary>
        /// Asks the API for the remaining subscription days once. The "PromptRemaining" property
        /// marks the check as done and is added only after a successful response, so a failed call
        /// is tried again on the next appearance.
        /// </summary>
        async void checkRemainingDays()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (Preferences.ContainsKey("UserData"))
                    {
                        var userData = Preferences.Get("UserData", "Empty");
                        var json = (JContainer)JsonConvert.DeserializeObject(userData);
                        if (!Application.Current.Properties.ContainsKey("PromptRemaining"))
                        {
                            HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/check_subscription_days?email=" + json["Email"].ToString()));
                            if (response.IsSuccessStatusCode)
                            {
                                JObject o = JObject.Parse(await response.Content.ReadAsStringAsync());
                                Application.Current.Properties.Add("PromptRemaining", "Done");
                                // A msg of "none" in any letter case means there is nothing to
                                // show; any other text is shown as a prompt.
                                if(!o["msg"].ToString().ToLower().Equals("none"))
                                    openGenericPrompt(o["msg"].ToString());
                            }
                        }
                    }
                }
                catch(Exception e) { }
            });

        }

        /// <summary>
        /// Works out how to open the saved title. Non-pay-per-view content, and pay-per-view
        /// content for a user whose subscription call succeeds or who has bought it, pass a DRM
        /// check before the player opens. Otherwise a pending purchase shows stillProcessing and
        /// anything else opens the purchase prompt.
        /// </summary>
        async Task redirection(String title, String PermalinkCP, String Permalink)
        {
            try
            {
                loader.IsVisible = true;
                string imgUrl = "wala e";

                // If this request fails, isPPV stays false, MuviID stays empty and imgUrl keeps
                // its initial text, so the content takes the non-pay-per-view path.
                HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-details?permalink=" + title));
                bool isPPV = false;
                string MuviID = "";

                if (response.IsSuccessStatusCode)
                {
                    var json = JObject.Parse(await response.Content.ReadAsStringAsync());
                    isPPV = json["data"]["is_ppv"].ToString() == "1";
                    MuviID = json["data"]["movie_id"].ToString();
                    imgUrl = json["data"]["allposters"]["thumb"].ToString();
                }

                // If "UserData" is missing, the default "Empty" is not valid JSON, so
                // deserializing throws and the catch only hides the loader.
                var userData = Preferences.Get("UserData", "Empty");
                var jsons = (JContainer)JsonConvert.DeserializeObject(userData);

                if (isPPV)
                {
                    var response1 = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/check_user_subscriptionV2?email=" + jsons["Email"]?.ToString()));
                    // A success status from the subscription check is enough to allow playback;
                    // its body is not read.
                    if (response1.IsSuccessStatusCode)
                    {
                        // When checkDrmStatus returns true, playback is refused: the saved
                        // redirect is cleared and the DRM prompt is shown instead.
                        if (await drm.checkDrmStatus())
                        {
                            beam.resetData(beam.FULLVID());
                            drm.openGenericPrompt(true, false);
                            loader.IsVisible = false;
                            return;
                        }

                        // Arguments map onto openVODVideoPage's parameters as follows: title,
                        // Permalink from PermalinkCP, img, VODGATrackingID from title, and cpName
                        // from Permalink.
                        openVODVideoPage(title, PermalinkCP, imgUrl, title, Permalink);
                        return;
                    }
                    else
                    {
                        if (await checkIfContentIsBought(jsons["Email"].ToString(), MuviID))
                        {
                            if (await drm.checkDrmStatus())
                            {
                                beam.resetData(beam.FULLVID());
                                drm.openGenericPrompt(true, false);
                                loader.IsVisible = false;
                                return;
                            }

                            openVODVideoPage(title, PermalinkCP, imgUrl, title, Permalink);
                            return;
                        }
                        else
                        {
                            if (await checkIfOnProcess(jsons["Email"].ToString(), MuviID, title))
                            {
                                loader.IsVisible = false;
                                beam.resetData(beam.FULLVID());
                                stillProcessing.IsVisible = true;
                                return;
                            }
                            else
                            {
                                openPremPrompt(jsons["Email"].ToString(), jsons["Name"].ToString(), "Alacarte", MuviID, title);
                                return;
                            }
                        }
                    }
                }
                else
                {
                    if (await drm.checkDrmStatus())
                    {
                        beam.resetData(beam.FULLVID());
                        drm.openGenericPrompt(true, false);
                        loader.IsVisible = false;
                        return;
                    }

                    openVODVideoPage(title, PermalinkCP, imgUrl, title, Permalink);
                    return;
                }
            } catch (Exception e) {
                loader.IsVisible = false;
            }
        }

        void OnTapClose(object sender, EventArgs args)
        {
            premiumPrompt.IsVisible = false;
            beam.resetData(beam.FULLVID());
        }

        /// <summary>
        /// Shows the purchase prompt at once, then loads the subscription list and sets the buy
        /// button to the price of the entry named "Alacarte"; if several entries match, the last
        /// one wins.
        /// </summary>
        public async void openPremPrompt(string email, string name, string subsName, string muviID, string muviName)
        {
            try
            {
                loader.IsVisible = false;
                premiumPrompt.IsVisible = true;

                var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/get/subscription-details"));

                if (response.IsSuccessStatusCode)
                {
                    var json = (JContainer)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                    string alacartePrice = "";
                    foreach (var data in json)
                    {
                        if (data["name"].ToString() == "Alacarte")
                        {
                            alacartePrice = data["price"].ToString();
                        }
                    }
                    btnPremium.Text = "BUY NOW! PHP " + Math.Floor(Convert.ToDouble(alacartePrice)).ToString();
                    adsList.Clear();
                    adsList.Add(new AlacarteDataStruct
                    {
                        Email = email,
                        Name = name,
                        SubsName = subsName,
                        MuviID = muviID,
                        MuviName = muviName
                    });


                    premPromptLoader.IsVisible = false;
                    premPromptLoader.IsRunning = false;
                    btnPremium.IsVisible = true;
                    this.Content.IsEnabled = true;
                }
            }
            catch(Exception e) { }
            
        }

        /// <summary>
        /// iOS opens TempSubUITab modally. Other platforms build the payment address from the
        /// single adsList entry, with Email, Name, SubsName, MuviID and MuviName each as one path
        /// segment in that order.
        /// </summary>
        public async void btnPremium_Clicked(System.Object sender, System.EventArgs e)
        {
            if (Device.RuntimePlatform == "iOS")
            {
                await Navigation.PushModalAsync(new TabletView.TempSubUITab());
            }
            else
            {
                string url = "https://www.streamshop.example/alacarte-payment/" +
                    adsList[0].Email + "/" +
                    adsList[0].Name + "/" +
                    adsList[0].SubsName + "/" +
                    adsList[0].MuviID + "/" +
                    adsList[0].MuviName;

                await Application.Current.MainPage.Navigation.PushAsync(new PaymentWebView(url));

            }
            premiumPrompt.IsVisible = false;
        }

        /// <summary>
        /// Returns true when the API reports a transaction under way: a success body whose msg
        /// lacks "No" counts as pending, and a failed request counts as none.
        /// </summary>
        async Task<Boolean> checkIfOnProcess(String email, String muvi_id, String muvi_name)
        {
            HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/check/existing-transaction?email=" + email + "&muvi_id=" + muvi_id + "&muvi_name=" + muvi_name));
            if (response.IsSuccessStatusCode)
            {
                var json = (JContainer)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                if (json["msg"].ToString().Contains("No"))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Only the status code decides ownership; the body is not read.
        /// </summary>
        async Task<Boolean> checkIfContentIsBought(String email, String muviID)
        {
            HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/check/alacarte?email=" + email + "&muviID=" + muviID));

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Removing first keeps Add from throwing when the keys are left over from an earlier
        /// video.
        /// </summary>
        async void openVODVideoPage(String title, String Permalink, String img, String VODGATrackingID, String cpName)
        {
            if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
            {
                Application.Current.Properties.Remove("VODGAVideoTitle");
            }
            Application.Current.Properties.Add("VODGAVideoTitle", title);
            if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
            {
                Application.Current.Properties.Remove("VODGATrackingID");
            }
            Application.Current.Properties.Add("VODGATrackingID", VODGATrackingID);
            
            // Hyphens in cpName become spaces, so "some-partner" is passed as "some partner". The
            // loader is hidden and the saved redirect cleared only after the push completes.
            await Application.Current.MainPage.Navigation.PushAsync(new TabletView.PlayVODTabletView(title, Permalink, img, cpName.Replace("-", " ")));
            

            loader.IsVisible = false;
            beam.resetData(beam.FULLVID());
        }

        /// <summary>
        /// Reads the redirect from beam.getFullVid() instead of from the sender, so the same
        /// handler serves both the prompt's button and the direct call from OnAppearing; parse
        /// errors are swallowed.
        /// </summary>
        async void btnOk_Clicked(object sender, EventArgs e)
        {
            try
            {
                RedirectionPrompt.IsVisible = false;
                JContainer redirectData = (JContainer)JsonConvert.DeserializeObject(beam.getFullVid());
                await redirection(redirectData["RedirectTitle"].ToString(), redirectData["PermalinkCP"].ToString(), redirectData["Permalink"].ToString());
            } catch (Exception ex) { }
        }

        /// <summary>
        /// Declining clears the saved redirect, so it is not offered again on the next appearance.
        /// </summary>
        void btnNo_Clicked(object sender, EventArgs e)
        {
            RedirectionPrompt.IsVisible = false;
            beam.resetData(beam.FULLVID());
        }

        /// <summary>
        /// Hides the popup before opening the subscription screen modally: TempSubUITab on iOS and
        /// Subscription(false) on other platforms.
        /// </summary>
        async void btnSubNow_Clicked(object sender, EventArgs args)
        {
            popupLoadingView.IsVisible = false;
            if (Device.RuntimePlatform == "iOS")
            {
                await Navigation.PushModalAsync(new TabletView.TempSubUITab());
            }
            else
            {
                await Navigation.PushModalAsync(new Subscription(false));
            }

        }

        void btnNotNow_Clicked(System.Object sender, System.EventArgs e)
        {
            popupLoadingView.IsVisible = false;
        }

        void btnOkSP_Clicked(System.Object sender, System.EventArgs e)
        {
            stillProcessing.IsVisible = false;
        }

    }
}
