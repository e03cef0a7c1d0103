/*
 * Builds the side menus and pop-ups of the tablet home page. loadAsync sets login-dependent
 * visibility, starts the category-list fetch, and loads the live and on-demand side menus once per
 * page. Each menu is read from Application.Current.Properties first and fetched over HTTP when
 * missing or unreadable. Each menu item becomes a label whose first tap recognizer carries the
 * item object that LiveMenu_Tapped or VODMenu_Tapped reads back. The rest of the class shows two
 * static pop-ups, waits on App.subsToken to set App.mustOpen, watches connectivity to show or
 * remove a NoConnectionPage modal, and offers a store update after the category fetch.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.LatestVersion;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static MileTro.Views.ViewLiveTv;

namespace MileTro.Views
{
    public partial class HomeTabletView : ContentPage
    {
        /// <summary>
        /// Shows a centered message in a new pop-up on each call, so two calls open two separate
        /// pop-ups. Being static, it reads and writes no page state and can be called without a
        /// page instance.
        /// </summary>
        public static async void openGenericPrompt(String msg)
        {
            SfPopupLayout popupLayout = new SfPopupLayout();

            // The lambda captures msg, so the label shows the text passed to this call; the Frame
            // it returns is the whole visible body of the pop-up.
            DataTemplate template = new DataTemplate(() =>
            {
                var frame = new Frame()
                {
                    CornerRadius = 40,
                    BorderColor = Color.Yellow,
                    BackgroundColor = Color.FromHex("#03162D")
                };

                var stackerBase = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.FromHex("#03162D")
                };

                var popupContent = new Label()
                {
                    TextColor = Color.White,
                    Text = msg,
                    FontAttributes = FontAttributes.None,
                    FontSize = 18,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };

                stackerBase.Children.Add(popupContent);

                frame.Content = stackerBase;
                return frame;
            });

            // The header, border, footer, accept-button colours and background are hidden or
            // transparent, and the close button is off, so only the rounded dark frame from the
            // template shows, with no control of the pop-up's own.
            popupLayout.PopupView.ShowHeader = false;
            popupLayout.PopupView.PopupStyle.BorderColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.FooterBackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonBackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonTextColor = Color.Transparent;
            popupLayout.PopupView.BackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.CornerRadius = 40;
            popupLayout.PopupView.AnimationMode = AnimationMode.Zoom;
            popupLayout.PopupView.ShowCloseButton = false;
            popupLayout.PopupView.ContentTemplate = template;
            popupLayout.Show();

        }

        /// <summary>
        /// Refreshes the page on each call. Login-dependent visibility is set first; the side menus
        /// are fetched only the first time, guarded by checkSides.
        /// </summary>
        private async void loadAsync()
        {
            // Logged-in users see the search and account menu; everyone else sees only the login
            // and sign-up grid. These three views always end in opposite states.
            if(authServices.CheckIfUserLoggedInT())
            {
                LoginSignupGrid.IsVisible = false;
                Searcher.IsVisible = true;
                AccountMenuList.IsVisible = true;
            }
            else
            {
                AccountMenuList.IsVisible = false;
                LoginSignupGrid.IsVisible = true;
                Searcher.IsVisible = false;
            }

            if (Xamarin.Essentials.Preferences.ContainsKey("UserData"))
            {
                var dataResults = (JContainer)JsonConvert.DeserializeObject(Xamarin.Essentials.Preferences.Get("UserData", "Empty"));
            }

            // GetCategoryList only queues its work on the main thread and returns, so this await
            // does not wait for the category request or the version check that follows it.
            await GetCategoryList();

            // Live is awaited before VOD, so the VOD request starts only after the live menu is
            // built. checkSides is set even if either fetch failed quietly, so a failed menu is
            // not retried by later calls.
            if (!checkSides)
            {
                await GetLiveSideMenu();
                await GetVODSideMenu();
                checkSides = true;
            }
        }

        /// <summary>
        /// Waits two minutes (120000 ms), then sets App.mustOpen if one of the listed views is
        /// open. Otherwise it calls itself to wait another two minutes, until a listed view is open
        /// or App.subsToken is cancelled. ctr is passed along unchanged and not otherwise read.
        /// </summary>
        private async void showPrompt(int ctr)
        {
            try
            {
                if (!App.subsToken.IsCancellationRequested)
                {
                     // Cancelling App.subsToken during the wait makes Task.Delay throw
                     // TaskCanceledException. The outer catch swallows it, so the loop ends
                     // without any effect.
                     await Task.Delay(120000, App.subsToken.Token);

                    // App.currentOpenView must match one of these five strings exactly; any other
                    // value, including null, counts as not eligible.
                    if (App.currentOpenView == "Home" || App.currentOpenView == "PlayLiveTvTabletView" || App.currentOpenView == "PlayTrailersTabletView"
                        || App.currentOpenView == "PlayVODTabletView" || App.currentOpenView == "VODListTabletView")
                    {
                        // mustOpen is set only if the token was still live when this main-thread
                        // callback ran. The token is then cancelled, which ends every other
                        // showPrompt wait on it, so the flag is set at most once per token.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (!App.subsToken.IsCancellationRequested)
                            {
                                App.mustOpen = true;
                            }
                            App.subsToken.Cancel();

                            try
                            {
                                throw new TaskCanceledException(App.TASK);
                            }
                            catch (Exception e)
                            {

                            }
                            return;
                        });
                        return;
                    }
                    else
                    {
                        // The recursive call is not awaited. It starts its own two-minute delay
                        // and this call returns, so the chain continues through the new call.
                        showPrompt(ctr);
                    }
                }
                else
                {
                    // Already cancelled on entry: the exception goes straight to the catch below,
                    // so nothing is scheduled.
                    throw new TaskCanceledException(App.TASK);
                }

            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Shows a static offer pop-up with two buttons. The static goingToSubs field records which
        /// button was pressed.
        /// </summary>
        public static async void openSubscriptionPrompt()
        {
            SfPopupLayout popupLayout = new SfPopupLayout();

            DataTemplate template = new DataTemplate(() =>
            {
                var frame = new Frame()
                {
                    CornerRadius = 40,
                    BorderColor = Color.Yellow,
                    BackgroundColor = Color.FromHex("#03162D")
                };

                var stackerBase = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.FromHex("#03162D")
                };

                var popupContent = new Label()
                {
                    TextColor = Color.White,
                    Text = "Enjoy Ads Free Videos",
                    FontAttributes = FontAttributes.None,
                    FontSize = 18,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };

                // Only Android and iOS get the custom font name; other platforms keep the default
                // font. The same switch is repeated for both buttons.
                switch (Device.RuntimePlatform)
                {
                    case "Android":
                        popupContent.FontFamily = "CenturyGothic.ttf#Open Sans";
                        break;
                    case "iOS":
                        popupContent.FontFamily = "CenturyGothic";
                        break;
                }

                // Holds the two buttons side by side, 10 units apart, with Subscribe Now in column
                // 0 and Not Now in column 1.
                var buttonStackLayout = new Grid()
                {
                    ColumnSpacing = 10,
                    BackgroundColor = Color.FromHex("#03162D")
                };

                buttonStackLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                buttonStackLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var secondButton = new Button
                {
                    Text = "Not Now",
                    Padding = new Thickness(0, 0, 0, 0),
                    FontSize = 12,
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromHex("#6B6E70")
                };

                switch (Device.RuntimePlatform)
                {
                    case "Android":
                        secondButton.FontFamily = "CenturyGothic.ttf#Open Sans";
                        break;
                    case "iOS":
                        secondButton.FontFamily = "CenturyGothic";
                        break;
                }

                // Dismiss closes the pop-up and Dispose releases the layout. The layout is
                // captured from the enclosing call, so each pop-up disposes only itself.
                secondButton.Clicked += (sender, args) =>
                {

                    goingToSubs = false;
                    popupLayout.Dismiss();
                    popupLayout.Dispose();

                    return;
                };

                var firstButton = new Button
                {
                    Text = "Subscribe Now",
                    Padding = new Thickness(0, 0, 0, 0),
                    FontSize = 12,
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromHex("#175BAD")
                };

                switch (Device.RuntimePlatform)
                {
                    case "Android":
                        firstButton.FontFamily = "CenturyGothic.ttf#Open Sans";
                        break;
                    case "iOS":
                        firstButton.FontFamily = "CenturyGothic";
                        break;
                }

                // Order matters here: goingToSubs is set first, then the screen is forced to
                // portrait and the pop-up closed. The Subscription page is pushed as a modal only
                // after a half-second pause.
                firstButton.Clicked += async (sender, args) =>
                {
                    goingToSubs = true;
                   // Resolves the platform implementation of IOrientationService; Portrait is
                   // called before the Subscription page is shown.
                   DependencyService.Get<IOrientationService>().Portrait();
                    popupLayout.Dismiss();
                    popupLayout.Dispose();
                    await Task.Delay(500);
                    await Application.Current.MainPage.Navigation.PushModalAsync(new Subscription(false));
                    
                    return;
                };

                // The message label is added above the button grid, so the text sits over the
                // buttons inside the frame.
                buttonStackLayout.Children.Add(firstButton, 0, 0);
                buttonStackLayout.Children.Add(secondButton, 1, 0);
                stackerBase.Children.Add(popupContent);
                stackerBase.Children.Add(buttonStackLayout);
                frame.Content = stackerBase;
                return frame;
            });

            // The footer is on, but its background and the built-in accept button are transparent,
            // so only the template's own buttons act on the pop-up.
            popupLayout.PopupView.ShowHeader = false;
            popupLayout.PopupView.ShowFooter = true;
            popupLayout.PopupView.PopupStyle.BorderColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.FooterBackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonBackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonTextColor = Color.Transparent;
            popupLayout.PopupView.BackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.CornerRadius = 40;
            popupLayout.PopupView.AnimationMode = AnimationMode.Zoom;
            popupLayout.PopupView.ShowCloseButton = false;
            popupLayout.PopupView.ContentTemplate = template;
            popupLayout.Show();

        }


        /// <summary>
        /// Plain auto-properties with no change notification. Set by the menu loaders as item count
        /// times row height.
        /// </summary>
        public int LiveMenuHeight { get; set; }
        public int VODMenuHeight { get; set; }

        /// <summary>
        /// Rebuilds the live-channel side menu, reading the cached response when possible and
        /// otherwise fetching it over HTTP. It fills both liveChannels and
        /// liveTvChannelExpanderHeight.
        /// </summary>
        private async Task GetLiveSideMenu()
        {

            // All work, including the HTTP call, runs inside a main-thread callback because it
            // clears and adds children of on-screen layouts.
            await Device.InvokeOnMainThreadAsync(async () =>
            {


                try
                {
                    // The cache entry is a serialized CacheObject whose Content holds the raw API
                    // response, written by the network branch below. The entry is parsed twice:
                    // once for the wrapper and once for Content.
                    if (Xamarin.Forms.Application.Current.Properties.ContainsKey("liveTvBannerCache"))
                    {
                        try
                        {
                            string cacheT = (string)Xamarin.Forms.Application.Current.Properties["liveTvBannerCache"];
                            string contentCache = (string)((JContainer)JsonConvert.DeserializeObject(cacheT))["Content"];

                            var jsonObj = (JContainer)JsonConvert.DeserializeObject(contentCache);

                            // Both lists are cleared before filling, so repeated loads do not
                            // duplicate entries.
                            liveChannels.Clear();

                            liveTvChannelExpanderHeight.Children.Clear();

                            // Every item needs allposters.thumb, feed_url, name, permalink and
                            // story. A missing allposters object makes the index on null throw,
                            // which drops to the inner catch and then to the network fetch.
                            foreach (var jToken in jsonObj.SelectToken("data"))
                            {
                                chosenContent = new LiveNowObject()
                                {
                                    ImageUrl = jToken["allposters"]["thumb"].ToString(),
                                    VideoUrl = jToken["feed_url"].ToString(),
                                    LiveChannelName = jToken["name"].ToString(),
                                    Permalink = jToken["permalink"].ToString(),
                                    Description = jToken["story"].ToString(),
                                    ChannelStatus = "LIVE CHANNEL",
                                    ColorStatus = "#b4b4b4"
                                };
                                liveChannels.Add(chosenContent);

                                var channelLabel = new Label()
                                {
                                    Text = jToken["name"].ToString(),
                                    TextColor = Color.White,
                                    FontFamily = Device.RuntimePlatform == "iOS"
                                   ? "CenturyGothicBold" : Device.RuntimePlatform == "Android" ? "CenturyGothicBold.ttf#Open Sans"
                                    : "Assets/Fonts/CenturyGothicBold.ttf#Open Sans",
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = Device.Idiom == TargetIdiom.Phone ? 16 : 18
                                };

                                // LiveMenu_Tapped reads GestureRecognizers[0] and casts its
                                // CommandParameter to LiveNowObject, so this must stay the label's
                                // first recognizer.
                                var tapGestureRecognizer = new TapGestureRecognizer();
                                tapGestureRecognizer.Tapped += LiveMenu_Tapped;
                                tapGestureRecognizer.CommandParameter = chosenContent;

                                channelLabel.GestureRecognizers.Add(tapGestureRecognizer);
                                liveTvChannelExpanderHeight.Children.Add(channelLabel);
                            }

                            // Row height is 30 on phones and 35 elsewhere. For example, 8 channels
                            // on a tablet give LiveMenuHeight = 8 × 35 = 280.
                            int ctr = Device.Idiom == TargetIdiom.Phone ? 30 : 35;
                            LiveMenuHeight = jsonObj.SelectToken("data").Count() * ctr;

                            // Sets the page as its own BindingContext so any bindings resolve
                            // against its properties, such as LiveMenuHeight.
                            BindingContext = this;
                            return;
                        }
                        catch (Exception e)
                        {
                        }
                    }

                    // Reached when there is no cache entry or reading it threw. Items already
                    // added by a failed cache pass are cleared again below.
                    HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=tv"));

                    if (response.IsSuccessStatusCode)
                    {
                        var contentString = await response.Content.ReadAsStringAsync();

                        var cacheModel = new CacheObject()
                        {
                            Content = contentString,
                            Timestamp = DateTime.Now.ToString()
                        };

                        string myCacheContent = JsonConvert.SerializeObject(cacheModel);

                        // Application.Properties is a dictionary whose Add throws on an existing
                        // key, so the old entry is removed first. This way a fresh response always
                        // replaces the cache.
                        if (Xamarin.Forms.Application.Current.Properties.ContainsKey("liveTvBannerCache"))
                        {
                            Xamarin.Forms.Application.Current.Properties.Remove("liveTvBannerCache");
                        }
                        Xamarin.Forms.Application.Current.Properties.Add("liveTvBannerCache", myCacheContent);


                        // The items are read from the parsed JObject, while the count below comes
                        // from the separately deserialized copy of the same string.
                        var jObj = JObject.Parse(cacheModel.Content);

                        var jsonObj = (JContainer)JsonConvert.DeserializeObject(contentString);

                        liveChannels.Clear();

                        liveTvChannelExpanderHeight.Children.Clear();

                        foreach (var jToken in jObj["data"])
                        {
                            chosenContent = new LiveNowObject()
                            {
                                ImageUrl = jToken["allposters"]["thumb"].ToString(),
                                VideoUrl = jToken["feed_url"].ToString(),
                                LiveChannelName = jToken["name"].ToString(),
                                Permalink = jToken["permalink"].ToString(),
                                Description = jToken["story"].ToString(),
                                ChannelStatus = "LIVE CHANNEL",
                                ColorStatus = "#b4b4b4"
                            };
                            liveChannels.Add(chosenContent);

                            var channelLabel = new Label()
                            {
                                Text = jToken["name"].ToString(),
                                TextColor = Color.White,
                                FontFamily = Device.RuntimePlatform == "iOS"
                                   ? "CenturyGothicBold" : Device.RuntimePlatform == "Android" ? "CenturyGothicBold.ttf#Open Sans"
                                    : "Assets/Fonts/CenturyGothicBold.ttf#Open Sans",
                                FontAttributes = FontAttributes.Bold,
                                FontSize = Device.Idiom == TargetIdiom.Phone ? 16 : 18
                            };

                            var tapGestureRecognizer = new TapGestureRecognizer();
                            tapGestureRecognizer.Tapped += LiveMenu_Tapped;
                            tapGestureRecognizer.CommandParameter = chosenContent;

                            channelLabel.GestureRecognizers.Add(tapGestureRecognizer);
                            liveTvChannelExpanderHeight.Children.Add(channelLabel);
                        }

                        int ctr = Device.Idiom == TargetIdiom.Phone ? 30 : 35;
                        LiveMenuHeight = jsonObj.SelectToken("data").Count() * ctr;

                        BindingContext = this;
                    }
                    return;
                }
                catch (Exception e)
                {
                    // Any failure here, such as a network error, bad JSON or a missing field, ends
                    // the load quietly. Labels added before the failure stay in the menu.
                    return;
                }

            });
        }

        /// <summary>
        /// Same cache-then-network scheme as GetLiveSideMenu, for content partners. It uses the
        /// vodContentCache key and fills vodChannels and videoOnDemandExpanderHeight.
        /// </summary>
        private async Task GetVODSideMenu()
        {
            await Device.InvokeOnMainThreadAsync(async () =>
            {


                try
                {

                    if (Xamarin.Forms.Application.Current.Properties.ContainsKey("vodContentCache"))
                    {
                        try
                        {
                            string cacheT = (string)Xamarin.Forms.Application.Current.Properties["vodContentCache"];
                            string contentCache = (string)((JContainer)JsonConvert.DeserializeObject(cacheT))["Content"];

                            var jsonObj = (JContainer)JsonConvert.DeserializeObject(contentCache);

                            videoOnDemandExpanderHeight.Children.Clear();
                            vodChannels.Clear();

                            foreach (var jToken in jsonObj.SelectToken("data"))
                            {
                                // story must be an object with a ga field here; a plain string or
                                // missing story throws and sends the load to the network branch.
                                chosenVOD = new ViewVideoOnDemand.VideoOnDemandObject()
                                {
                                    ImageUrl = jToken["allposters"]["thumb"].ToString(),
                                    ContentPartnerName = jToken["name"].ToString(),
                                    Permalink = jToken["permalink"].ToString(),
                                    GATrackingId = jToken["story"]["ga"].ToString()
                                };
                                vodChannels.Add(chosenVOD);

                                var channelLabel = new Label()
                                {
                                    Text = jToken["name"].ToString(),
                                    TextColor = Color.White,
                                    FontFamily = Device.RuntimePlatform == "iOS"
                                   ? "CenturyGothicBold" : Device.RuntimePlatform == "Android" ? "CenturyGothicBold.ttf#Open Sans"
                                    : "Assets/Fonts/CenturyGothicBold.ttf#Open Sans",
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = Device.Idiom == TargetIdiom.Phone ? 16 : 18
                                };

                                var tapGestureRecognizer = new TapGestureRecognizer();
                                // VODMenu_Tapped casts GestureRecognizers[0].CommandParameter to
                                // VideoOnDemandObject and reads GATrackingId from it, so the
                                // recognizer order and parameter type must match.
                                tapGestureRecognizer.Tapped += VODMenu_Tapped;
                                tapGestureRecognizer.CommandParameter = chosenVOD;

                                channelLabel.GestureRecognizers.Add(tapGestureRecognizer);
                                videoOnDemandExpanderHeight.Children.Add(channelLabel);
                            }

                            int cHeight = Device.Idiom == TargetIdiom.Phone ? 30 : 35;
                            VODMenuHeight = jsonObj.SelectToken("data").Count() * cHeight;

                            BindingContext = this;
                            return;
                        }
                        catch (Exception e)
                        {
                        }

                    }

                    // Requests movie content with the content-partner genre; a non-success status
                    // skips the rebuild and leaves the menu as it was.
                    HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=movie&genre=content-partner"));

                    if (response.IsSuccessStatusCode)
                    {
                        var contentString = await response.Content.ReadAsStringAsync();

                        var cacheModel = new CacheObject()
                        {
                            Content = contentString,
                            Timestamp = DateTime.Now.ToString()
                        };

                        string myCacheContent = JsonConvert.SerializeObject(cacheModel);

                        // Added only when absent, so an existing entry, including one that just
                        // failed to parse, is kept and not overwritten.
                        if (!Xamarin.Forms.Application.Current.Properties.ContainsKey("vodContentCache"))
                        {
                            Xamarin.Forms.Application.Current.Properties.Add("vodContentCache", myCacheContent);
                        }

                        var jObj = JObject.Parse(cacheModel.Content);

                        var jsonObj = (JContainer)JsonConvert.DeserializeObject(contentString);

                        vodChannels.Clear();

                        videoOnDemandExpanderHeight.Children.Clear();

                        foreach (var jToken in jObj["data"])
                        {
                            chosenVOD = new ViewVideoOnDemand.VideoOnDemandObject()
                            {
                                ImageUrl = jToken["allposters"]["thumb"].ToString(),
                                ContentPartnerName = jToken["name"].ToString(),
                                Permalink = jToken["permalink"].ToString()
                            };
                            vodChannels.Add(chosenVOD);

                            var channelLabel = new Label()
                            {
                                Text = jToken["name"].ToString(),
                                TextColor = Color.White,
                                FontFamily = Device.RuntimePlatform == "iOS"
                                   ? "CenturyGothicBold" : Device.RuntimePlatform == "Android" ? "CenturyGothicBold.ttf#Open Sans"
                                    : "Assets/Fonts/CenturyGothicBold.ttf#Open Sans",
                                FontAttributes = FontAttributes.Bold,
                                FontSize = Device.Idiom == TargetIdiom.Phone ? 16 : 18
                            };

                            var tapGestureRecognizer = new TapGestureRecognizer();
                            tapGestureRecognizer.Tapped += VODMenu_Tapped;
                            tapGestureRecognizer.CommandParameter = chosenVOD;

                            channelLabel.GestureRecognizers.Add(tapGestureRecognizer);
                            videoOnDemandExpanderHeight.Children.Add(channelLabel);
                        }

                        int ctr = Device.Idiom == TargetIdiom.Phone ? 30 : 35;
                        // Same sizing as the live menu: for example, 5 partners on a phone give 5
                        // × 30 = 150.
                        VODMenuHeight = jsonObj.SelectToken("data").Count() * ctr;

                        BindingContext = this;
                    }
                    return;
                }
                catch (Exception e)
                {
                    return;
                }

            });
        }


        /// <summary>
        /// Each call subscribes one more handler to the shared connectivity event. The handler
        /// shows a NoConnectionPage modal when the connection drops and removes it when the
        /// connection returns.
        /// </summary>
        public async void CheckForConnection()
        {
            CrossConnectivity.Current.ConnectivityChanged += (Object sender, ConnectivityChangedEventArgs args) =>
            {
                if (args.IsConnected)
                {
                    // Pops only when the top modal is a NoConnectionPage, so any other modal page
                    // stays. The pop and push below are started without awaiting them.
                    if (Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() is NoConnectionPage)
                        Application.Current.MainPage.Navigation.PopModalAsync(true);
                }
                else
                {
                    Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
                }
            };
        }


        /// <summary>
        /// Fetches the category list once per app session, storing the raw response string with no
        /// CacheObject wrapper. The version check always runs afterwards. The outer Task completes
        /// as soon as the work is queued.
        /// </summary>
        private async Task GetCategoryList()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {

                    // On a cache hit nothing is fetched, and control goes straight to the finally
                    // block.
                    if (!Xamarin.Forms.Application.Current.Properties.ContainsKey("categoryListCache"))
                    {
                        try
                        {
                            HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-category-list"));
                            if (response.IsSuccessStatusCode)
                            {
                                var contentString = await response.Content.ReadAsStringAsync();

                                Xamarin.Forms.Application.Current.Properties.Add("categoryListCache", contentString);
                                var jObj = JObject.Parse(contentString);

                                var jsonObj = (JContainer)JsonConvert.DeserializeObject(contentString);

                            }
                            // Returning inside try still runs the finally block, so the version
                            // check follows a successful fetch too.
                            return;
                        }
                        catch (Exception e)
                        {
                            return;
                        }

                    }
                }
                catch (Exception e)
                {

                }
                finally
                {
                    // Runs on every path: cache hit, failed status, swallowed exception or
                    // success. The version prompt therefore appears once per loadAsync call
                    // whenever the installed build is out of date.
                    await VersionChecker();
                }
            });
        }

        /// <summary>
        /// Asks CrossLatestVersion whether the installed build is current. If it is not and the
        /// user taps Yes, the store page for the current platform is opened.
        /// </summary>
        public async Task VersionChecker()
        {
            try
            {
                bool isLatest = await CrossLatestVersion.Current.IsUsingLatestVersion();

                if (!isLatest)
                {
                    if (await DisplayAlert("New Version",
                        "There is a new version of this app available. Would you like to update now?", "Yes", "No")
                    )
                    {
                        // The link stays empty on platforms other than Android and iOS. Any
                        // exception from the check, the dialog or opening the link is caught and
                        // ignored.
                        string link = "";
                        switch (Device.RuntimePlatform)
                        {
                            case "Android":
                                link = "https://play.google.com/store/apps/details?id=ANDROID_PACKAGE_ID";
                                break;
                            case "iOS":
                                link = "https://itunes.apple.com/us/app/miletro/idAPPLE_APP_ID?ls=1&mt=8";
                                break;
                        }

                        // Device.OpenUri hands the link to the system, which opens the store
                        // outside the app.
                        Device.OpenUri(new Uri(link));
                    }
                }
            }
            catch (Exception e)
            {

            }
        }
    }
}
