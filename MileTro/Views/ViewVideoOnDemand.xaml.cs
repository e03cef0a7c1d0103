/*
 * Builds the data behind the video-on-demand screen. The constructor wires up messaging
 * subscriptions, the pull-to-refresh events and RefreshCommand, then loads the carousel and the
 * first list. A refresh disables the page, waits a second, then on the UI thread fetches the movie
 * content list. It rebuilds a flat collection of titles, stores the raw response in the
 * application properties, and derives the latest, most-watched, recommended and two
 * partner-channel rows from that collection. Each row is set both as its list control's
 * ItemsSource and as a notifying property, and a finally block always returns the indicators and
 * input to their idle state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows.Input;
using MileTro.Models;
using MileTro.ViewModels;
using MileTro.Views.Account;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syncfusion.SfPullToRefresh.XForms;
using System.Runtime.CompilerServices;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DLToolkit.Forms.Controls;
using Syncfusion.XForms.PopupLayout;
using MileTro.Services;
using Xamarin.Auth;
using Xamarin.Essentials;
using System.Globalization;
using CarouselView.FormsPlugin.Abstractions;
using static MileTro.Views.ViewLiveTv;
using static MileTro.Views.ViewTrailers;
using static MileTro.Views.ViewVideoOnDemand;
using MessagingCenter = Xamarin.Forms.MessagingCenter;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewVideoOnDemand : ContentView, INotifyPropertyChanged
    {
        private bool _isRefreshing;
        private bool isLoading;
        DRM drm = new DRM();
        BEAM beam = new BEAM();

        /// <summary>
        /// Public field, not a property, so it raises no change notification of its own; only the
        /// collection's own add and remove events reach bound views.
        /// </summary>
        public ObservableCollection<VideoOnDemandObject> ContentPartners = new ObservableCollection<VideoOnDemandObject>();
        ObservableCollection<TrailersObject> cp = new ObservableCollection<TrailersObject>();

        String PopupPermalink = "";
        String PopupVideoTitle = "";
        SfPopupLayout popupLayout = new SfPopupLayout();

        private bool ThisIsPpv = false;
        private string ThisIsMuviID = "";

        List<AlacarteDataStruct> adsList = new List<AlacarteDataStruct>();
        private bool androidOpeningLogin = false;

        private String SubsPlan = "";
        private String AlacartePrice = "";

        AuthServices authServices = new AuthServices();

        public ObservableCollection<CarouselObject> CarouselItems
        {
            get
            {
                return carouselItems;
            }
            set
            {
                carouselItems = value;
                OnPropertyChanged("CarouselItems");
            }
        }

        /// <summary>
        /// Flat list of every fetched title whose first genre is not "Content-partner". All the
        /// rows below are derived from it during a refresh.
        /// </summary>
        ObservableCollection<NewVideoOnDemandObject> vodContentCollection = new ObservableCollection<NewVideoOnDemandObject>();
        public ObservableCollection<NewVideoOnDemandObject> VODContentCollection
        {
            get
            {
                return vodContentCollection;
            }
            set
            {
                vodContentCollection = value;
                OnPropertyChanged("VODContentCollection");
            }
        }

        ObservableCollection<NewVideoOnDemandObject> vodLatest = new ObservableCollection<NewVideoOnDemandObject>();
        public ObservableCollection<NewVideoOnDemandObject> VODLatest
        {
            get
            {
                return vodLatest;
            }
            set
            {
                vodLatest = value;
                OnPropertyChanged("VODLatest");
            }
        }

        ObservableCollection<NewVideoOnDemandObject> vodMostWatched = new ObservableCollection<NewVideoOnDemandObject>();
        public ObservableCollection<NewVideoOnDemandObject> VODMostWatched
        {
            get
            {
                return vodMostWatched;
            }
            set
            {
                vodMostWatched = value;
                OnPropertyChanged("VODMostWatched");
            }
        }

        ObservableCollection<NewVideoOnDemandObject> vodRecommended = new ObservableCollection<NewVideoOnDemandObject>();
        public ObservableCollection<NewVideoOnDemandObject> VODRecommended
        {
            get
            {
                return vodRecommended;
            }
            set
            {
                vodRecommended = value;
                OnPropertyChanged("VODRecommended");
            }
        }

        /// <summary>
        /// Backing collections for the two partner-channel rows. A refresh replaces each one with a
        /// shuffled, filtered copy of the flat list.
        /// </summary>
        ObservableCollection<NewVideoOnDemandObject> vodPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>();
        public ObservableCollection<NewVideoOnDemandObject> VODPilipinasHDObjects
        {
            get
            {
                return vodPilipinasHDObjects;
            }
            set
            {
                vodPilipinasHDObjects = value;
                OnPropertyChanged("VODPilipinasHDObjects");
            }
        }

        ObservableCollection<NewVideoOnDemandObject> vodIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>();
        public ObservableCollection<NewVideoOnDemandObject> VODIslandLivingObjects
        {
            get
            {
                return vodIslandLivingObjects;
            }
            set
            {
                vodIslandLivingObjects = value;
                OnPropertyChanged("VODIslandLivingObjects");
            }
        }

        ObservableCollection<VODListInfo> vodListInfo = new ObservableCollection<VODListInfo>();
        /// <summary>
        /// Unlike the other collection properties, the setter raises no PropertyChanged, so
        /// replacing the instance does not update existing bindings.
        /// </summary>
        public ObservableCollection<VODListInfo> VODListInfo
        {
            get
            {
                return vodListInfo;
            }
            set
            {
                vodListInfo = value;
            }
        }

        public VODListViewModel ViewModel { get; set; }

        public ICommand RefreshCommand { get; set; }
        public ICommand LoadMoreContent { get; set; }
        public ObservableCollection<NewVideoOnDemandObject> SelectedContent = new ObservableCollection<NewVideoOnDemandObject>();

        /// <summary>
        /// Order matters here: InitializeComponent must run before anything touches the named
        /// controls (pullToRefresh and the rows), and BindingContext is set last so the bindings
        /// resolve against the finished properties.
        /// </summary>
        public ViewVideoOnDemand()
        {
            InitializeComponent();
            // the banner item and the row tile are built in code (ViewVideoOnDemand.BannerItemTemplate and .VideoItemTemplate)
            VODCarouselList.ItemTemplate = new DataTemplate(CreateBannerItemView);
            foreach (var row in new[] { VODLatestRow, VODMostWatchedRow, VODRecommendedRow, VODPilipinasHDRow, VODIslandLivingRow })
                row.ItemTemplate = new DataTemplate(CreateVideoItemView);

            PilipinasHDGridButtonClickedCommand = new Command(PilipinasHDGridButtonClicked);
            IslandLivingGridButtonClickedCommand = new Command(IslandLivingGridButtonClicked);

            RefreshCommand = new Command(RefreshingData);

            // On Android each "d" subscription is one-shot: the handler rebuilds the carousel and
            // then removes its own subscription, along with the "r" subscription for the same
            // sender type.
            if (Device.RuntimePlatform == "Android")
            {
                MessagingCenter.Subscribe<Account.Login>(this, "d", (sender) =>
                {
                    CarouselItems.Clear();
                    CarouselInit();

                    MessagingCenter.Unsubscribe<Account.Login>(this, "r");
                    MessagingCenter.Unsubscribe<Account.Login>(this, "d");
                });

                MessagingCenter.Subscribe<VODVideoPage>(this, "d", (sender) =>
                {
                    CarouselItems.Clear();
                    CarouselInit();

                    MessagingCenter.Unsubscribe<VODVideoPage>(this, "r");
                    MessagingCenter.Unsubscribe<VODVideoPage>(this, "d");
                });
            }

            // These drawer messages stay subscribed for the life of this view and route to
            // closePrompt and CarouselInit each time they arrive.
            MessagingCenter.Subscribe<HomeSFNavigationDrawer>(this, "Close Prompt", (sender) =>
            {
                closePrompt();

            });

            MessagingCenter.Subscribe<HomeSFNavigationDrawer>(this, "Carousel Init", (sender) =>
            {
                CarouselInit();

            });


            // FlowListView.Init runs before any flow list is used, and CarouselInit runs before
            // the first list load.
            FlowListView.Init();
            CarouselInit();

            // A pull gesture reaches RefreshData through PullToRefresh_Refreshing. RefreshCommand
            // reaches the same method through RefreshingData.
            pullToRefresh.Pulling += PullToRefresh_Pulling;
            pullToRefresh.Refreshing += PullToRefresh_Refreshing;

            GetVODVideoList();
            GeneratePopupLayout();
            ViewModel = new VODListViewModel("Permalink");
            this.BindingContext = this;
        }

        /// <summary>
        /// Raises PropertyChanged so that a bound refresh indicator follows the value. It is set
        /// true by RefreshingData and reset to false in RefreshData's finally block.
        /// </summary>
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        /// <summary>
        /// Handles the control's Refreshing event. Unlike RefreshingData, it does not set
        /// IsRefreshing, because the pull control is already showing its own refresh state.
        /// </summary>
        private async void PullToRefresh_Refreshing(object sender, EventArgs args)
        {
            await RefreshData();
        }

        /// <summary>
        /// Setting Cancel to false lets every pull proceed to a refresh, whatever its progress.
        /// </summary>
        void PullToRefresh_Pulling(object sender, PullingEventArgs args)
        {
            args.Cancel = false;
            var progess = args.Progress;
        }

        private async void RefreshingData()
        {
            IsRefreshing = true;
            await RefreshData();
        }

        /// <summary>
        /// The returned task completes when the loading work on the main thread has finished. The
        /// idle state is restored by the finally block inside that work.
        /// </summary>
        private async Task RefreshData()
        {
            // Scrolling and the grid stay disabled from this point until the finally block below,
            // so no taps or scrolls land while the collections are being cleared and rebuilt.
            WholePageScrollView.IsEnabled = false;
            Gridlayout.IsEnabled = false;

            await Task.Delay(1000); // simulating an Async call

            // The fetch and every collection update run on the main thread, because these
            // collections and controls are bound to the UI.
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    LoadingView.IsVisible = true;
                    // Drops the stored banner entry before CarouselInit runs again.
                    Application.Current.Properties.Remove("vodBannerCache");
                    CarouselInit();

                    String cacheName = "VODCache";

                    var httpResult = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=movie"));

                    // On a non-success status nothing is cleared or cached, so the rows keep their
                    // previous contents and only the finally block runs.
                    if (httpResult.IsSuccessStatusCode)
                    {
                        var httpContent = await httpResult.Content.ReadAsStringAsync();

                        // The raw response text and the local fetch time are wrapped together. The
                        // same object feeds both the parsing below and the cache entry.
                        var cacheObj = new ViewLiveTv.CacheObject()
                        {
                            Content = httpContent,
                            Timestamp = System.DateTime.Now.ToString()
                        };

                        // These clears empty the collections the rows are currently bound to. If
                        // parsing later throws, the rows stay empty until the next successful
                        // refresh.
                        VODContentCollection.Clear();
                        VODLatest.Clear(); VODMostWatched.Clear(); VODRecommended.Clear(); VODPilipinasHDObjects.Clear(); VODIslandLivingObjects.Clear();


                        var o = JObject.Parse(cacheObj.Content);
                        var results = (JContainer)JsonConvert.DeserializeObject(cacheObj.Content);
                        // Each entry of the "data" array is read by key. A missing key or
                        // unexpected shape throws, and that entry is skipped.
                        foreach (JToken content in o["data"])
                        {
                            try
                            {
                            // Only the first genre is checked. Titles whose first genre is
                            // "Content-partner" are skipped, and every later genre test uses this
                            // first genre too.
                            if ((content["genre"][0]).ToString() != "Content-partner")
                            {
                                string datu = "2018-10-30";

                                // The starting value of datu is always replaced before parsing. An
                                // empty release date becomes today, so undated titles sort as the
                                // newest in the latest row.
                                if (String.IsNullOrEmpty((content["release_date"]).ToString()))
                                {
                                    datu = DateTime.Now.ToString("yyyy-MM-dd");
                                }
                                else
                                {
                                    datu = (content["release_date"]).ToString();
                                }

                                // The date must be exactly yyyy-MM-dd. Any other form, such as
                                // "2020/01/05", throws.
                                DateTime date = DateTime.ParseExact(datu, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                                // An empty count becomes 0. Any non-numeric text makes int.Parse
                                // throw and skips that title.
                                int viewcount = (content["viewStatus"]["viewcount"]).ToString() == "" ? 0 : int.Parse((content["viewStatus"]["viewcount"]).ToString());

                                // Only the exact string "0" means not pay-per-view. Any other
                                // value, including an empty string, sets IsPpv to true.
                                bool makeItPPV = ((content["is_ppv"]).ToString() == "0" ? false : true);

                                

                                VODContentCollection.Add(new NewVideoOnDemandObject()
                                {
                                    ImageUrl = (content["allposters"]["thumb"]).ToString(),
                                    Permalink = (content["permalink"]).ToString(),
                                    VideoTitle = (content["name"]).ToString(),
                                    DateUpload = date,
                                    ViewCount = viewcount,
                                    BorderColor = Color.Transparent,
                                    IsPpv = makeItPPV,
                                    MuviID = (content["movie_id"]).ToString(),
                                    VODGATrackingID = string.IsNullOrEmpty(((content["story"]["ga"]).ToString())) ? "" : ((content["story"]["ga"]).ToString()),
                                    Name = (content["name"]).ToString(),
                                    Description = (content["story"]["desc"]).ToString(),
                                    Genre = (content["genre"][0]).ToString(),
                                    Director = (content["custom_meta_data"]["director1"]).ToString(),
                                    Cast = (content["custom_meta_data"]["cast1"]).ToString(),
                                    EpisodeGenre = (content["custom_meta_data"]["episode_genre"]).ToString(),
                                    MuviUniqueID = (content["muvi_uniq_id"]).ToString(),
                                    MovieStreamUniqueID = (content["movie_stream_uniq_id"]).ToString()
                                });
                            }
                            }
                            catch (Exception)
                            {
                            }
                        }

                        var json = JsonConvert.SerializeObject(cacheObj);

                        // The dictionary's Add throws on an existing key, so the old entry is
                        // removed first and the newest response always replaces it.
                        if (Application.Current.Properties.ContainsKey(cacheName))
                        {
                            Application.Current.Properties.Remove(cacheName);

                        }

                        Application.Current.Properties.Add(cacheName, json);

                        // Genre is matched with Contains on the first genre only. A title whose
                        // first genre is neither partner code appears in none of the rows below.
                        var PilipinasHDQuery = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd")));
                        var IslandLivingQuery = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living")));

                        // Takes up to 7 newest from each channel, so the latest row holds at most
                        // 14 titles. For example, 10 and 3 titles give 7 plus 3, merged newest
                        // first.
                        var latestPH = new ObservableCollection<NewVideoOnDemandObject>(PilipinasHDQuery.OrderByDescending(i => i.DateUpload).Take(7));
                        var latestIL = new ObservableCollection<NewVideoOnDemandObject>(IslandLivingQuery.OrderByDescending(i => i.DateUpload).Take(7));

                        // Union drops items that compare equal before the merged list is ordered
                        // again.
                        VODLatest = new ObservableCollection<NewVideoOnDemandObject>(latestPH.Union(latestIL).OrderByDescending(i => i.DateUpload));
                        VODLatestRow.ItemsSource = VODLatest;

                        // Takes up to 10 highest view counts per channel, so the most-watched row
                        // holds at most 20 titles, highest first.
                        var mostWatchedPH = new ObservableCollection<NewVideoOnDemandObject>(PilipinasHDQuery.OrderByDescending(i => i.ViewCount).Take(10));
                        var mostWatchedIL = new ObservableCollection<NewVideoOnDemandObject>(IslandLivingQuery.OrderByDescending(i => i.ViewCount).Take(10));

                        VODMostWatched = new ObservableCollection<NewVideoOnDemandObject>(mostWatchedPH.Union(mostWatchedIL).OrderByDescending(i => i.ViewCount));
                        VODMostWatchedRow.ItemsSource = VODMostWatched;


                        // Sorted ascending, this row takes up to 10 titles per channel, lowest
                        // view counts first. With counts 0, 5 and 900, the title with 0 views
                        // comes first.
                        var recomPH = new ObservableCollection<NewVideoOnDemandObject>(PilipinasHDQuery.OrderBy(i => i.ViewCount).Take(10));
                        var recomIL = new ObservableCollection<NewVideoOnDemandObject>(IslandLivingQuery.OrderBy(i => i.ViewCount).Take(10));

                        VODRecommended = new ObservableCollection<NewVideoOnDemandObject>(recomPH.Union(recomIL).OrderBy(i => i.ViewCount));

                        VODRecommendedRow.ItemsSource = VODRecommended;

                        // Shuffle runs on the same instances that become the channel rows' sources
                        // and the channel properties. Row controls and properties therefore share
                        // one collection.
                        PilipinasHDQuery.Shuffle();
                        IslandLivingQuery.Shuffle();

                        VODPilipinasHDRow.ItemsSource =  PilipinasHDQuery;
                        VODIslandLivingRow.ItemsSource = IslandLivingQuery;

                        VODPilipinasHDObjects = PilipinasHDQuery;
                        VODIslandLivingObjects = IslandLivingQuery;

                        // Reassigning BindingContext makes bindings re-read properties that were
                        // replaced during this refresh.
                        this.BindingContext = this;
                    }
                }
                catch (Exception)
                {
                    await Application.Current.MainPage.DisplayAlert("Oppss", "Connection Error", "OK");
                }
                finally
                {
                    // The finally block runs on success, on failure and on the caught exceptions
                    // above. It re-enables input and hides every loading indicator, so the page
                    // never stays locked after a refresh.
                    IsRefreshing = false;
                    
                    WholePageScrollView.IsEnabled = true;
                    Gridlayout.IsEnabled = true;

                    // The pull control's own flag is reset separately from IsRefreshing, because a
                    // pull-started refresh never sets the bound property.
                    pullToRefresh.IsRefreshing = false;

                    IsBusyLoading.IsRunning = false;
                    IsBusyLoading.IsVisible = false;

                    LoadingView.IsVisible = false;
                    loadingIcon.IsVisible = false;

                    IsLoading = false;
                }
            });

            this.BindingContext = this;
        }
    }
}
