/*
 * Loads the episode rows of the live-TV tablet screen and sends taps to the player page. The
 * constructor calls GetSummaryData, which starts the summary-video request and then
 * LoadLiveTvData. LoadLiveTvData fires a second request for the on-demand list and awaits a third
 * for the channel row. The first two responses are dispatched to the main thread:
 * ProcessCategoryVideosResponse feeds SuccessViewAllEpisode and AddEpisodeGroup, and
 * ProcessGetEpisodeMDemandLiveTVResponse stores _mDemandLiveTvList and fills TrailerList2. The two
 * responses can arrive in either order, so the trailer row is filled by whichever one finds
 * _mDemandLiveTvList set. Exceptions caught here are sent on the "ErrorLogger" messaging channel.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;
using Syncfusion.ListView.XForms;
using Syncfusion.SfRating.XForms;
using DLToolkit.Forms.Controls;
using MileTro.Resx;
using Xamarin.Essentials;
using MileTro.Enums;
using MileTro.Utility;
using MileTro.Models;

namespace MileTro.Views.TabletView
{
    public partial class LiveTvTabletView : ContentView
    {

        public event EventHandler<int> ReloadData;
        /// <summary>
        /// Set only by ProcessGetEpisodeMDemandLiveTVResponse and null until that response
        /// succeeds. SuccessViewAllEpisode and LoadmDemandEpisodeList both accept it being null.
        /// </summary>
        private List<Episode> _mDemandLiveTvList { get; set; }
        public LiveTvTabletView()
        {
            try
            {
                InitializeComponent();

                // GetSummaryData is async void, so the constructor returns at its first await and
                // does not wait for any data. Exceptions raised after that point are caught inside
                // GetSummaryData.
                this.GetSummaryData(4);
            }
            catch(Exception ex)
            {
                MessagingCenter.Send<Exception>(ex, "ErrorLogger");
            }



           
        }
        /// <summary>
        /// Runs for a successful summary response. With zero episodes it only redraws the trailer
        /// row from the cached on-demand list, and collapses both VOD rows when that list is empty
        /// too. With exactly one episode, nothing changes except the busy indicator.
        /// </summary>
        private void SuccessViewAllEpisode(List<Episode> episodes)
        {
            IsBusy.IsVisible = false;
            if (episodes.Count == 0)
            {
                if (_mDemandLiveTvList != null)
                {
                    if (_mDemandLiveTvList.Count == 0)
                    {
                        if (VODPilipinasHDRow != null)
                        {
                            VODPilipinasHDRow.ItemsSource = null;
                            VODPilipinasHDRow.HeightRequest = 0;
                        }

                        if (VODIslandLivingRow != null)
                        {
                            VODIslandLivingRow.ItemsSource = null;
                            VODIslandLivingRow.HeightRequest = 0;
                        }


                    }

                    LoadmDemandEpisodeList(_mDemandLiveTvList);
                }


            }
            else
            {
                if (episodes.Count > 1)
                {

                    List<Episode> PilipinasHDRow = new List<Episode>();
                    List<Episode> IslandLivingRow = new List<Episode>();

                    // The loop assigns whole lists, not single items. For any count above one,
                    // both variables end up referring to the same episodes object, so both rows
                    // get the full list. Example: three episodes, i=0 sets PilipinasHDRow, then
                    // i=1 and i=2 set IslandLivingRow to the same list.
                    for (int i = 0; i < episodes.Count; i++)
                    {
                        if (i == 0)
                        {
                            PilipinasHDRow = episodes;
                        }
                        else
                        {
                            IslandLivingRow = episodes;
                        }
                    }
                    LoadPilipinasHDEpisodeList(PilipinasHDRow);
                    LoadIslandLivingEpisodeList(IslandLivingRow);
                    // Null is accepted here: if the on-demand response has not arrived yet,
                    // LoadmDemandEpisodeList only collapses TrailerList2.
                    LoadmDemandEpisodeList(_mDemandLiveTvList);
                }

            }
        }

        private void FailedViewAllEpisode(string reason)
        {
            IsBusy.IsVisible = false;
        }

        public async void GetSummaryData(int summaryID)
        {
            try
            {
                // Without internet access the method does nothing, not even showing the busy
                // indicator.
                if (Utilities.CheckConnectivity() == NetworkAccess.Internet)
                {
                    IsBusy.IsVisible = true;
                    var resourceId = 0;
                    var dictThumbnail = new Dictionary<string, string>();
                    dictThumbnail.Add(Constants.SummaryId, summaryID.ToString());
                    var token = await SecureStorage.GetAsync(Constants.SessionId);
                    // Not awaited. The result is handled in a continuation posted to the main
                    // thread, and LoadLiveTvData starts right away, so the two loads overlap.
                    API.SummaryService.GetSummaryVideos(token, Constants.CategoryId, summaryID, resourceId, dictThumbnail)
                                         .ContinueWith(t => Device.BeginInvokeOnMainThread(() => ProcessCategoryVideosResponse(t.Result)));
                                         LoadLiveTvData();
                }
            }
            catch (Exception ex)
            {
                MessagingCenter.Send<Exception>(ex, "ErrorLogger");
            }
        }



        public void LoadPilipinasHDEpisodeList(List<Episode> episodes)
        {

            // An empty list leaves the row untouched, keeping whatever height and source it
            // already had.
            if (episodes.Count > 0)
            {
                VODPilipinasHDRow.HeightRequest = 200;
                // The sort compares s2 to s1, so the newest episode comes first, and it reorders
                // the caller's list in place. An unparseable PublishDate throws; the catch logs
                // it, and the row keeps its new 200 height without a new source. Example for the
                // item size: DeviceWidth 1024 gives 512 + 256 - 20 = 748.
                try
                {
                    VODPilipinasHDRow.ItemSize = (App.DeviceWidth / 2) + (App.DeviceWidth / 4) - 20;
                    //Sort by PublishDate
                    episodes.Sort((s1, s2) => Convert.ToDateTime(s2.PublishDate).CompareTo(Convert.ToDateTime(s1.PublishDate)));

                    VODPilipinasHDRow.ItemsSource = episodes;
                }
                catch(Exception ex)
                {
                    MessagingCenter.Send<Exception>(ex, "ErrorLogger");
                }

            }

        }


        public void LoadIslandLivingEpisodeList(List<Episode> episodes)
        {

            // Same pattern as LoadPilipinasHDEpisodeList, except that the item size is not set
            // here and keeps whatever value it had.
            if (episodes.Count > 0)
            {
                VODIslandLivingRow.HeightRequest = 200;

                try
                {
                    //Sort by PublishDate
                    episodes.Sort((s1, s2) => Convert.ToDateTime(s2.PublishDate).CompareTo(Convert.ToDateTime(s1.PublishDate)));

                    VODIslandLivingRow.ItemsSource = episodes;
                }
                catch(Exception ex)
                {
                    MessagingCenter.Send<Exception>(ex, "ErrorLogger");
                }

            }

        }


        /// <summary>
        /// The tapped item must be an Episode. Any other type throws an InvalidCastException, which
        /// is logged instead of navigating.
        /// </summary>
        private async void ContentPartnersVideoGridView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            try
            {
                Episode episode = (Episode)e.ItemData;

                await Navigation.PushAsync(new NowPlayingView(episode, false));

            }
            catch(Exception ex)
            {
                MessagingCenter.Send<Exception>(ex, "ErrorLogger");
            }


        }

        /// <summary>
        /// Null or empty input collapses TrailerList2 to zero height but leaves its ItemsSource as
        /// it was.
        /// </summary>
        public void LoadmDemandEpisodeList(List<Episode> episodes)
        {
            if (episodes != null && episodes.Count > 0)
            {
                TrailerList2.HeightRequest = 200;

                try
                {
                    //Sort by PublishDate
                    episodes.Sort((s1, s2) => Convert.ToDateTime(s2.PublishDate).CompareTo(Convert.ToDateTime(s1.PublishDate)));

                    TrailerList2.ItemsSource = episodes;
                }
                catch (Exception ex)
                {
                    MessagingCenter.Send<Exception>(ex, "ErrorLogger");
                }

            }
            else
            {
                TrailerList2.HeightRequest = 0;
            }



        }


        private async void ContentTrailerList_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            try
            {
                Episode episode = (Episode)e.ItemData;

                await Navigation.PushAsync(new NowPlayingView(episode, false));

            }
            catch (Exception ex)
            {
                MessagingCenter.Send<Exception>(ex, "ErrorLogger");
            }

        }


        /// <summary>
        /// Expired and slow-connection statuses skip everything, including hiding the busy
        /// indicator. On success, SuccessViewAllEpisode runs before AddEpisodeGroup, so the sources
        /// AddEpisodeGroup assigns replace the earlier ones. AddEpisodeGroup also sees the list
        /// already sorted newest first whenever it held more than one item.
        /// </summary>
        public void ProcessCategoryVideosResponse(API.Response<List<Episode>> episodeResponse)
        {
            if (episodeResponse.status != Constants.expired && episodeResponse.status != Constants.slowInternetConnection)
            {
                IsBusy.IsVisible = false;

                if (episodeResponse.status == Constants.expired && episodeResponse.status == Constants.slowInternetConnection)
                {


                }
                else if (episodeResponse.isSuccess)
                {
                    SuccessViewAllEpisode(episodeResponse.data);
                    AddEpisodeGroup(episodeResponse.data);
                }
                else
                {
                    FailedViewAllEpisode(string.Empty);
                }
            }
            
        }

        /// <summary>
        /// More than five episodes: the first five go to VODPilipinasHDRow and TrailerList and the
        /// rest to VODIslandLivingRow; for example, 8 episodes split into indices 0–4 and 5–7. One
        /// to five: VODPilipinasHDRow is emptied and the other two rows get all of them. Zero:
        /// nothing changes. A null list throws from ToList.
        /// </summary>
        public void AddEpisodeGroup(List<Episode> episodes)
        {

            if (episodes.ToList().Count > 5)
            {
                VODPilipinasHDRow.ItemSize = (App.DeviceWidth / 2) + (App.DeviceWidth / 4) - 20;
                VODIslandLivingRow.ItemSize = (App.DeviceWidth / 2) + (App.DeviceWidth / 4) - 20;

                VODPilipinasHDRow.ItemsSource = episodes.ToList().GetRange(0, 5);
                VODIslandLivingRow.ItemsSource = episodes.ToList().GetRange(5, episodes.Count - 5);
                TrailerList.ItemsSource = episodes.ToList().GetRange(0, 5);

            }
            else if (episodes.ToList().Count > 0)
            {
                // Short lists use narrower items: DeviceWidth 1024 gives 512 - 20 = 492.
                VODPilipinasHDRow.ItemSize = (App.DeviceWidth / 2) - 20;
                VODIslandLivingRow.ItemSize = (App.DeviceWidth / 2) - 20;
                TrailerList.ItemSize = (App.DeviceWidth / 2) - 20;

                VODPilipinasHDRow.ItemsSource = null;
                VODIslandLivingRow.ItemsSource = episodes;
                TrailerList.ItemsSource = episodes;
            }

        }


        public async void LoadLiveTvData()
        {
            try
            {
                // Without a session token no request is sent, and the channel row keeps its
                // current state.
                var token = await SecureStorage.GetAsync(Constants.SessionId);
                if (token != null)
                {
                    try
                    {
                        var resourceId = 0;
                        var sumId = Constants.MDemandResourceId;
                        // Handled by ProcessGetEpisodeMDemandLiveTVResponse on the main thread and
                        // not awaited, so the channel fetch below starts immediately.
                        API.SummaryService.GetSummaryEpisodes(token, Constants.CategoryId, sumId, resourceId, new Dictionary<string, string>() { { Constants.ResourceId, resourceId.ToString() } }).ContinueWith(t => Device.BeginInvokeOnMainThread(() =>
                        {
                            ProcessGetEpisodeMDemandLiveTVResponse(t.Result);
                        }));

                        // The screen size class picks the thumbnail width and height that are sent
                        // with the channel request.
                        var screenSize = UILibrary.CommonMethod.GetScreenSizeType();
                        var thumbnailSize = UILibrary.CommonMethod.GetThumbnailSize(screenSize.x, screenSize.y);
                        List<Episode> Liveupcomingtv = await MileTro.API.ViewAllService.ViewAllEpisode(token, thumbnailSize.x, thumbnailSize.y, int.Parse(Constants.CategoryId), (int)EPG.LiveTv, 0, 13);

                        // A null or empty result hides the channel row.
                        if (Liveupcomingtv != null && Liveupcomingtv.Count > 0)
                        {


                            if (ChannelListView1 != null)
                                ChannelListView1.ItemSize = (App.DeviceWidth / 2) - 20;
                            if (ChannelListView1 != null)
                                ChannelListView1.ItemsSource = Liveupcomingtv;
                            if (ChannelListView1 != null)
                                ChannelListView1.HeightRequest = 200;
                            if (ChannelListView1 != null)
                                ChannelListView1.IsVisible = true;

                        }
                        else
                        {
                            ChannelListView1.IsVisible = false;

                        }

                    }
                    catch (Exception ex)
                    {
                        MessagingCenter.Send<Exception>(ex, "ErrorLogger");
                    }
                }
            }
            catch (Exception ex)
            {
                MessagingCenter.Send<Exception>(ex, "ErrorLogger");
            }

        }

        /// <summary>
        /// Hides the busy indicator for every response. On success with data, it sorts the list
        /// newest first in place, keeps a copy in _mDemandLiveTvList and binds that copy. A failure
        /// or null data leaves _mDemandLiveTvList unchanged.
        /// </summary>
        void ProcessGetEpisodeMDemandLiveTVResponse(API.Response<List<Episode>> episodeResponse)
        {
            IsBusy.IsVisible = false;

            if (episodeResponse.status == Constants.expired && episodeResponse.status == Constants.slowInternetConnection)
            {


            }
            else if (episodeResponse.isSuccess)
            {
                if (episodeResponse.data != null)
                {
                    _mDemandLiveTvList = new List<Episode>();
                    episodeResponse.data.Sort((s1, s2) => Convert.ToDateTime(s2.PublishDate).CompareTo(Convert.ToDateTime(s1.PublishDate)));
                    _mDemandLiveTvList = episodeResponse.data.ToList();
                    LoadmDemandEpisodeList(_mDemandLiveTvList);
                }

            }
            else
            {

            }



        }


        async void TrailerList_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            try
            {
                Episode episode = (Episode)e.ItemData;
                // If the push throws, control goes to the catch, which only logs, so the indicator
                // stays visible.
                IsBusy.IsVisible = true;

                await Navigation.PushAsync(new NowPlayingView(episode, false));

                IsBusy.IsVisible = false;
            }
            catch(Exception ex)
            {
                MessagingCenter.Send<Exception>(ex, "ErrorLogger");
            }

        }

        /// <summary>
        /// The result of this request is not used. Its completion only calls GetSummaryData(4) on
        /// the main thread, which fetches again. IsRefreshing is cleared as soon as the request
        /// starts, not when data arrives.
        /// </summary>
        public async Task RefreshDataAsync()
        {

            var token = await SecureStorage.GetAsync(Constants.SessionId);
            API.SummaryService.GetSummaryVideos(token, Constants.CategoryId, 4, 0, new Dictionary<string, string>() { { Constants.ResourceId, "0" } })
                        .ContinueWith(tres => Device.BeginInvokeOnMainThread(() =>
                        {
                            this.GetSummaryData(4);
                        }));

            pullToRefresh.IsRefreshing = false;
        }

        async void TapGestureRecognizer_OnDemandLiveTv_Tapped(object sender, EventArgs e)
        {
            try
            {
                var gesture = (TapGestureRecognizer)sender;

                var result = (Episode)gesture.CommandParameter;

                // The episode and resource ids are written to Preferences before the player page
                // is constructed.
                Preferences.Set(Constants.EpisodeId, result.EpisodeId);
                Preferences.Set(Constants.ResourceId, result.ResourceId.ToString());

                await Navigation.PushAsync(new NowPlayingView(result));
            }
            catch(Exception ex)
            {
                MessagingCenter.Send<Exception>(ex, "ErrorLogger");
            }

        }

        async void TapGestureRecognizer_OnContentPartnersDetailTapped(object sender, EventArgs e)
        {
            try
            {
                var gesture = (TapGestureRecognizer)sender;

                var result = (Episode)gesture.CommandParameter;

                Preferences.Set(Constants.EpisodeId, result.EpisodeId);
                Preferences.Set(Constants.ResourceId, result.ResourceId.ToString());

                await Navigation.PushAsync(new NowPlayingView(result));
            }
            catch(Exception ex)
            {
                MessagingCenter.Send<Exception>(ex, "ErrorLogger");
            }
        }

        async void TapGestureRecognizer_OnSummaryVideoTapped(object sender, EventArgs e)
        {

            try
            {
                var gesture = (TapGestureRecognizer)sender;

                var resultValue = (Episode)gesture.CommandParameter;
                Preferences.Set(Constants.EpisodeId, resultValue.EpisodeId);
                Preferences.Set(Constants.ResourceId, resultValue.ResourceId.ToString());

                await Navigation.PushAsync(new NowPlayingView(resultValue));
            }
            catch(Exception ex)
            {
                MessagingCenter.Send<Exception>(ex, "ErrorLogger");
            }
        }

        void OnTapClose(System.Object sender, System.EventArgs e)
        {
            try
            {
                transPP("transparency");
            }
            catch(Exception ex)
            {
                MessagingCenter.Send<Exception>(ex, "ErrorLogger");
            }
        }
        /// <summary>
        /// Always hides premiumPrompt. Only the value "transparency" also hides
        /// TransparentContentView.
        /// </summary>
        void transPP(String val)
        {
            premiumPrompt.IsVisible = false;


            if (val == "transparency")
            {
                TransparentContentView.IsVisible = false;
            }

        }
        async void btnPremium_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                // The prompt is hidden before the launch, so it stays hidden even if Launcher
                // throws.
                premiumPrompt.IsVisible = false;
                await Launcher.OpenAsync(new Uri(Utility.Constants.ManageSubscriptionUrl));
            }
            catch(Exception ex)
            {
                MessagingCenter.Send<Exception>(ex, "ErrorLogger");
            }
        }


        /// <summary>
        /// Converts a count to a whole number of sixtieths by integer division and pads it to two
        /// digits: 125 gives 2, returned as "02"; 754 gives 12, returned as "12". Larger results
        /// are not clamped: 6000 gives "100".
        /// </summary>
        public String getTime(int value)
        {
            Int32 returnVal = value / 60;

            String returnValString = returnVal < 10 ? "0" + returnVal.ToString() : returnVal.ToString();

            return returnValString;
        }
    }
}
