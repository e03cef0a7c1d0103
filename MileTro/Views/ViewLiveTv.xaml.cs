/*
 * Shows a list of live channels. The list comes from a cached response kept in the application
 * properties for up to two hours, or from the content-list endpoint, and is reloaded from the
 * network when the user pulls to refresh. The loader and the refresh parse the same JSON shape
 * into LiveNowObject rows in one shared observable collection, which is bound to the list view.
 * Both also write the response back to the cache with a fresh timestamp. A tap first checks
 * connectivity. It then either saves the choice to preferences and opens the login page, or runs
 * the DRM status check and then shows the off-air notice or pushes the player page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MileTro.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ListView = Xamarin.Forms.ListView;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewLiveTv : ContentView
    {
        /// <summary>
        /// Date captured once when the type is first used; the off-air window below is built on it.
        /// </summary>
        private static readonly DateTime today = DateTime.Today;
        DRM drm = new DRM();
        BEAM beam = new BEAM();
        /// <summary>
        /// Set to true only by the tap handler when a signed-in user taps a row; OnSelectedChannel
        /// reads it to decide whether the off-air window applies.
        /// </summary>
        bool userisLoggedIn;
        LiveNowObject chosenContent;
        /// <summary>
        /// Shared list of rows: filled by the loader and by RefreshData, bound as the list view's
        /// items, and handed to the player page on a tap.
        /// </summary>
        ObservableCollection<LiveNowObject> liveChannels = new ObservableCollection<LiveNowObject>();
        AuthServices authServices = new AuthServices();
        /// <summary>
        /// The off-air window runs from 00:30 to 05:30 inclusive on each day, so a signed-in tap
        /// at 03:00 shows the notice while one at 05:31 opens the player.
        /// </summary>
        DateTime unbroadcastStartTime = new DateTime(today.Year, today.Month, today.Day, 0, 30, 0);
        DateTime unbroadcastEndTime = new DateTime(today.Year, today.Month, today.Day, 5, 30, 0);
        bool showResumeLaterPrompt = true;

        public ViewLiveTv()
        {
            InitializeComponent();
            // Started without awaiting, so the constructor goes on to wire events while the load
            // runs; it needs the named controls, which only exist after InitializeComponent.
            getLiveTvBannerAsync();
            pullToRefresh.Pulling += PullToRefresh_Pulling;
            pullToRefresh.Refreshing += PullToRefresh_Refreshing;

            // The copy made below, not the list item, carries the WATCHING NOW status and red
            // outline to the player page, so rows in the list keep their grey LIVE CHANNEL look.
            ChannelListView1.ItemTapped += async (sender, e) => {
                beam.resetData(beam.FULLVID());
                if (CrossConnectivity.Current.IsConnected)
                {
                    chosenContent = new LiveNowObject
                    {
                        ImageUrl = (e.Item as LiveNowObject).ImageUrl,
                        VideoUrl = (e.Item as LiveNowObject).VideoUrl,
                        LiveChannelName = (e.Item as LiveNowObject).LiveChannelName,
                        Permalink = (e.Item as LiveNowObject).Permalink,
                        Description = (e.Item as LiveNowObject).Description,
                        ChannelStatus = "WATCHING NOW",
                        ColorStatus = "#ff4040",
                        OutlineColor = Color.FromHex("#ff4040"),
                    };
                    if (authServices.CheckIfUserLoggedIn())
                    {
                        userisLoggedIn = true;
                        // Disabling the list and showing the spinner during the awaited DRM check
                        // keeps a second tap from starting another check.
                        ChannelListView1.IsEnabled = false;
                        IsBusy.IsRunning = true;
                        IsBusy.IsVisible = true;
                        // A true result stops here: the list is restored and the generic prompt
                        // opens, with no navigation.
                        if (await drm.checkDrmStatus())
                        {
                            ChannelListView1.IsVisible = true;
                            ChannelListView1.IsEnabled = true;
                            IsBusy.IsRunning = false;
                            IsBusy.IsVisible = false;
                            pullToRefresh.IsRefreshing = false;
                            drm.openGenericPrompt(false, false);
                        }
                        else
                        {
                            pullToRefresh.IsRefreshing = false;
                            if (DateTime.Now.TimeOfDay >= unbroadcastStartTime.TimeOfDay && DateTime.Now.TimeOfDay <= unbroadcastEndTime.TimeOfDay)
                            {
                                notBroadcastingPrompt.IsVisible = true;
                            }
                            else
                            {
                                // The player page gets the full list as it is now, before the
                                // reorder below.
                                LiveTvContentPage p = new LiveTvContentPage(chosenContent, liveChannels);
                                await Application.Current.MainPage.Navigation.PushAsync(p, true);
                            }

                            // Single needs exactly one row with the chosen name; none or several
                            // throw. Worked case: with rows A, B and C and B tapped, removal
                            // leaves A and C, Shuffle is applied to them, B is appended, and
                            // Reverse puts B first in a new collection.
                            liveChannels.Remove(liveChannels.Where(i => i.LiveChannelName == chosenContent.LiveChannelName).Single());
                            liveChannels.Shuffle();
                            liveChannels.Add(chosenContent);
                            liveChannels = new ObservableCollection<LiveNowObject>(liveChannels.Reverse());
                            ChannelListView1.ItemsSource = liveChannels;
                            ChannelListView1.IsVisible = true;
                            ChannelListView1.IsEnabled = true;
                            IsBusy.IsRunning = false;
                            IsBusy.IsVisible = false;
                        }

                    }
                    else
                    {
                        // Signed-out path: the chosen channel and the whole list are saved as JSON
                        // under the live_object and live_channels keys, so they outlast the push
                        // to the login page.
                        if (Preferences.ContainsKey("Full Video"))
                        {
                            Preferences.Remove("Full Video");
                        }

                        var keyExists = Preferences.ContainsKey("live_object");
                        var liveObj = JsonConvert.SerializeObject(chosenContent);
                        var chanCache = JsonConvert.SerializeObject(liveChannels);
                        if (keyExists) {
                            Preferences.Remove("live_object");
                            Preferences.Remove("live_channels");
                            Preferences.Set("live_object", liveObj);
                            Preferences.Set("live_channels", chanCache);
                        
                        
                        } else {
                            Preferences.Set("live_object", liveObj);
                            Preferences.Set("live_channels", chanCache);
                        }
                        await Application.Current.MainPage.Navigation.PushAsync(new MileTro.Views.Account.Login());
                    }
                } else {
                        // Offline taps only open the no-connection page modally; nothing is saved.
                        await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
                }
            };
           
            BindingContext = this;
        }

        /// <summary>
        /// Opens the player with only the channel, using the one-argument constructor; the off-air
        /// notice appears only after a signed-in tap has set userisLoggedIn.
        /// </summary>
        public async void OnSelectedChannel(LiveNowObject channel)
        {
            if (userisLoggedIn && DateTime.Now.TimeOfDay >= unbroadcastStartTime.TimeOfDay && DateTime.Now.TimeOfDay <= unbroadcastEndTime.TimeOfDay)
            {
                notBroadcastingPrompt.IsVisible = true;
            }
            else
            {
                await Navigation.PushAsync(new LiveTvContentPage(channel), true);
            }
        }

        /// <summary>
        /// Row model: ImageUrl feeds the thumbnail binding in the item template, and the other
        /// fields travel with the row to the player page or into preferences as JSON.
        /// </summary>
        public class LiveNowObject
        {
            public string ImageUrl { get; set; }
            public string VideoUrl { get; set; }
            public string LiveChannelName { get; set; }
            public string Permalink { get; set; }
            public string Description { get; set; }
            public string ChannelStatus { get; set; }
            public string ColorStatus { get; set; }
            public Color OutlineColor { get; set; }
        }

        /// <summary>
        /// Cache envelope: Content holds the raw response body and Timestamp holds a DateTime.Now
        /// string in the current culture, which DateTime.Parse reads back when the cache is
        /// checked.
        /// </summary>
        public class CacheObject
        {
            public string Content { get; set; }
            public string Timestamp { get; set; }
        }

        private void CloseNotBroadcastingPrompt(object sender, EventArgs e)
        {
            notBroadcastingPrompt.IsVisible = false;
        }

        private async void Login_Pressed(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MileTro.Views.Account.Login());
        }

        private async void Login_Clicked(object sender, EventArgs e)
        {

        }

        private async void Signup_Pressed(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MileTro.Views.Account.Signup());
        }

        private async void Signup_Clicked(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Fills the list from the cached response if one exists, otherwise from the network. Every
        /// exit, including errors, passes through the finally block, which stops the spinner and
        /// reveals the list; the list stays empty if nothing loaded.
        /// </summary>
        public async Task getLiveTvBannerAsync()
        {
            try
            {
                if (Application.Current.Properties.ContainsKey("liveTvBannerCache"))
                {
                    try
                    {

                        // The stored value is parsed twice: once for the envelope and again for
                        // the response body kept as a string in Content.
                        var getCacheContent = (JContainer)JsonConvert.DeserializeObject((string)Application.Current.Properties["liveTvBannerCache"]);
                        var getCache = (JContainer)JsonConvert.DeserializeObject((string)getCacheContent["Content"]);
                        DateTime getCacheTimestamp = DateTime.Parse(getCacheContent["Timestamp"].ToString());
                        var diffTime = DateTime.Now - getCacheTimestamp;
                        // Age check: cached at 10:00 and read at 12:01 gives about 2.02 hours, so
                        // the network is used; read at 11:59 it gives 1.98, so the cache is used.
                        // RefreshData only queues its work, so the finally block runs before that
                        // fetch finishes.
                        if (diffTime.TotalHours > 2)
                        {
                            RefreshData();
                            return;
                        }

                        // Each record needs allposters.thumb, feed_url, name, permalink and story;
                        // a missing one throws, the catch returns, and rows added so far remain.
                        foreach (var items in getCache["data"])
                        {
                            liveChannels.Add(new LiveNowObject
                            {
                                ImageUrl = items["allposters"]["thumb"].ToString(),
                                VideoUrl = items["feed_url"].ToString(),
                                LiveChannelName = items["name"].ToString(),
                                Permalink = items["permalink"].ToString(),
                                Description = items["story"].ToString(),
                                ChannelStatus = "LIVE CHANNEL",
                                ColorStatus = "#b4b4b4",
                                OutlineColor = Color.Transparent,
                            });
                            ChannelListView1.ItemsSource = liveChannels;
                            BindingContext = this;
                        }
                        return;

                    }
                    catch (Exception)
                    {
                        // Parse failures end the load silently, and the cache entry is left in
                        // place.
                        return;
                    }
                }
                else
                {
                    try
                    {
                        // Same endpoint as RefreshData; a non-success status adds nothing and
                        // falls through to return, leaving the list empty.
                        HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri($"{App.apiLink}/content/get-content-list?permalink=tv"));
                        if (response.IsSuccessStatusCode)
                        {
                            var result = await response.Content.ReadAsStringAsync();
                            var cacheData = new CacheObject
                            {
                                Content = result,
                                Timestamp = DateTime.Now.ToString(),
                            };
                            var serializeCacheData = JsonConvert.SerializeObject(cacheData);
                            // Remove comes before Add because adding an existing key to the
                            // properties dictionary throws.
                            if (Application.Current.Properties.ContainsKey("liveTvBannerCache"))
                            {
                                Application.Current.Properties.Remove("liveTvBannerCache");
                            }
                            Application.Current.Properties.Add("liveTvBannerCache", serializeCacheData);
                            var jsonContent = JObject.Parse(cacheData.Content);
                            var data = (JContainer)JsonConvert.DeserializeObject(cacheData.Content);
                            liveChannels.Clear();
                            foreach (var live in jsonContent["data"])
                            {
                                liveChannels.Add(new LiveNowObject
                                {
                                    ImageUrl = live["allposters"]["thumb"].ToString(),
                                    VideoUrl = live["feed_url"].ToString(),
                                    LiveChannelName = live["name"].ToString(),
                                    Permalink = live["permalink"].ToString(),
                                    Description = live["story"].ToString(),
                                    ChannelStatus = "LIVE CHANNEL",
                                    ColorStatus = "#b4b4b4",
                                    OutlineColor = Color.Transparent,
                                });
                            }
                            ChannelListView1.ItemsSource = liveChannels;
                            BindingContext = this;
                        }
                        return;

                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                IsBusy.IsRunning = false;
                IsBusy.IsVisible = false;
                ChannelListView1.IsVisible = true;
                BindingContext = this;
            }
        }

        /// <summary>
        /// Sets the indicator before the fetch is queued; RefreshData's finally block clears it.
        /// </summary>
        async void PullToRefresh_Refreshing(object sender, EventArgs args)
        {
            pullToRefresh.IsRefreshing = true;
            RefreshData();
        }

        /// <summary>
        /// Queues the fetch on the main thread and returns at once, so the collection and controls
        /// are only touched there.
        /// </summary>
        void RefreshData()
        {
            Device.BeginInvokeOnMainThread(async () => {
                try
                {
                    HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri($"{App.apiLink}/content/get-content-list?permalink=tv"));
                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        var cacheData = new CacheObject
                        {
                            Content = result,
                            Timestamp = DateTime.Now.ToString(),
                        };

                        // The list is cleared only after a successful response is parsed, so a
                        // failed refresh keeps the rows already shown.
                        var jsonContent = JObject.Parse(cacheData.Content);
                        var data = (JContainer)JsonConvert.DeserializeObject(cacheData.Content);
                        var freshChannels = new List<LiveNowObject>();
                        foreach (var live in jsonContent["data"])
                        {
                            freshChannels.Add(new LiveNowObject 
                            {
                                ImageUrl = live["allposters"]["thumb"].ToString(),
                                VideoUrl = live["feed_url"].ToString(),
                                LiveChannelName = live["name"].ToString(),
                                Permalink = live["permalink"].ToString(),
                                Description = live["story"].ToString(),
                                ChannelStatus = "LIVE CHANNEL",
                                ColorStatus = "#b4b4b4",
                                OutlineColor = Color.Transparent,
                            });
                        }
                        liveChannels.Clear();
                        foreach (var fresh in freshChannels)
                        {
                            liveChannels.Add(fresh);
                        }

                        // Writing the cache with a new timestamp restarts the two-hour window used
                        // by the loader.
                        var serializeCacheData = JsonConvert.SerializeObject(cacheData);
                        if (Application.Current.Properties.ContainsKey("liveTvBannerCache"))
                        {
                            Application.Current.Properties.Remove("liveTvBannerCache");
                        }
                        Application.Current.Properties.Add("liveTvBannerCache", serializeCacheData);

                        ChannelListView1.ItemsSource = liveChannels;
                        BindingContext = this;
                    }
                    else
                    {
                        var errContent = await response.Content.ReadAsStringAsync();
                        // A non-success status shows an alert and leaves the list unchanged.
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Oppss", "Connection Error", "OK");
                    }
                }
                catch (Exception)
                {
                    pullToRefresh.IsRefreshing = false;
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Oppss", "Connection Error", "OK");
                }
                finally
                {
                    pullToRefresh.IsRefreshing = false;
                }
            });
        }

        /// <summary>
        /// Leaves Cancel false so every pull may continue to the pulling threshold set in the
        /// markup.
        /// </summary>
        void PullToRefresh_Pulling(object sender, PullingEventArgs args)
        {

            args.Cancel = false;

            var progress = args.Progress;
        }
    }
}
