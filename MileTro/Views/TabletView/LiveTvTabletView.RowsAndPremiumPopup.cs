/*
 * Fills the two video-on-demand rows from a cached or freshly fetched content list, drives the
 * share and Watch Now popup for those rows, and runs the à-la-carte purchase prompt.
 * GetVODVideoList and RefreshVODData both parse the list into VODContentCollection, split it by
 * genre into VODPilipinasHDObjects and VODIslandLivingObjects, and bind those to the rows. The raw
 * response is kept under "VODCache" in Application.Properties together with a timestamp. Tapping
 * an item's share icon stores that item in the popup properties and shows the popup; Watch Now
 * then calls handleAdContinue, which may call openPremPrompt. openPremPrompt fills ads, and
 * btnPremium_Clicked reads ads[0]. Purchases use in-app billing on iOS and a payment web page on
 * other platforms.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using MileTro.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Syncfusion.ListView.XForms;
using Syncfusion.SfRating.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace MileTro.Views.TabletView
{
    public partial class LiveTvTabletView : ContentView
    {
        /// <summary>
        /// The tapped items are TrailersObject. Their fields are copied into
        /// TrailersTabletView.TrailersObject because that is the type PlayTrailersTabletView takes.
        /// Signed-in users pass a DRM check first; signed-out users go straight to the trailer
        /// player.
        /// </summary>
        private async void TrailerList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            IsLoading = true;
            beam.resetData(beam.FULLVID());

            // Items without a video URL are ignored.
            if (String.IsNullOrEmpty(((TrailersObject)e.ItemData).VideoUrl) == true)
                return;

            if (!CrossConnectivity.Current.IsConnected)
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new NoConnectionPage());
            }
            else
            {
                if (authServices.CheckIfUserLoggedInT())
                {
                    // When checkDrmStatus returns true, the generic DRM prompt opens instead of
                    // the trailer.
                    if (await drm.checkDrmStatus())
                    {
                        drm.openGenericPrompt(false, false);
                    }
                    else
                    {
                        TrailersTabletView.TrailersObject trailers = new TrailersTabletView.TrailersObject()
                        {
                            ImageUrl = ((TrailersObject)e.ItemData).ImageUrl,
                            VideoName = ((TrailersObject)e.ItemData).VideoName,
                            VideoDuration = ((TrailersObject)e.ItemData).VideoDuration,
                            Permalink = ((TrailersObject)e.ItemData).Permalink,
                            VideoUrl = ((TrailersObject)e.ItemData).VideoUrl,
                            FullVideoPermalink = ((TrailersObject)e.ItemData).FullVideoPermalink,
                            Genre = ((TrailersObject)e.ItemData).Genre
                        };

                        await App.Current.MainPage.Navigation.PushAsync(new PlayTrailersTabletView(trailers), true);
                    }
                }
                else
                {
                    TrailersTabletView.TrailersObject trailers = new TrailersTabletView.TrailersObject()
                    {
                        ImageUrl = ((TrailersObject)e.ItemData).ImageUrl,
                        VideoName = ((TrailersObject)e.ItemData).VideoName,
                        VideoDuration = ((TrailersObject)e.ItemData).VideoDuration,
                        Permalink = ((TrailersObject)e.ItemData).Permalink,
                        VideoUrl = ((TrailersObject)e.ItemData).VideoUrl,
                        FullVideoPermalink = ((TrailersObject)e.ItemData).FullVideoPermalink,
                        Genre = ((TrailersObject)e.ItemData).Genre
                    };
                    await App.Current.MainPage.Navigation.PushAsync(new PlayTrailersTabletView(trailers), true);
                }
            }

            IsLoading = false;
        }

        void ListView_Loaded(object sender, ListViewLoadedEventArgs e)
        {

        }

        /// <summary>
        /// Waits 500 ms and then does all of its work in a callback queued on the main thread. The
        /// returned task therefore completes once the callback is queued, not when the rows are
        /// filled. With a cache entry, it uses the cached content if it is no older than two hours
        /// and refetches otherwise. Without one, it fetches, caches and parses.
        /// </summary>
        public async Task GetVODVideoList()
        {
            IsLoading = true;
            await Task.Delay(500);
            Device.BeginInvokeOnMainThread(async () =>
            {
                string cacheName = "VODCache";

                // The current collections are cleared before rebuilding, which empties any row
                // still bound to them.
                VODContentCollection.Clear();
                VODPilipinasHDObjects.Clear();
                VODIslandLivingObjects.Clear();

                if (Xamarin.Forms.Application.Current.Properties.ContainsKey(cacheName))
                {
                    try
                    {
                        JContainer obj = (JContainer)JsonConvert.DeserializeObject((string)Xamarin.Forms.Application.Current.Properties[cacheName]);
                        JContainer json = (JContainer)JsonConvert.DeserializeObject(obj["Content"].ToString());

                        // Cache age example: stored at 10:00 and read at 12:30 gives 2.5 hours, so
                        // the data is refetched; read at 11:59 it gives about 1.98 hours, so the
                        // cache is used. Exactly two hours still uses the cache. Timestamp is
                        // written with DateTime.Now.ToString() and read with DateTime.Parse, both
                        // using the current culture.
                        DateTime date = DateTime.Parse(obj["Timestamp"].ToString());
                        var CachedTime = DateTime.Now - date;
                        if (CachedTime.TotalHours > 2)
                        {
                            IsLoading = true;
                            await RefreshVODData();
                            IsLoading = false;
                        }
                        else
                        {
                            int i = 0;
                            // Unlike the fetch paths, this branch keeps items whose first genre is
                            // "Content-partner". Such items never match the two genre filters
                            // below.
                            foreach (var item in json["data"])
                            {
                                // The initial value is overwritten in both branches. A non-empty
                                // release_date must be exactly four-digit year, two-digit month
                                // and two-digit day joined by dashes, or ParseExact throws.
                                string StringDateTime = "2018-10-30";

                                if (String.IsNullOrEmpty(item["release_date"].ToString()))
                                {
                                    StringDateTime = DateTime.Now.ToString("yyyy-MM-dd");
                                }
                                else
                                {
                                    StringDateTime = item["release_date"].ToString();
                                }

                                var dtToDisplay = DateTime.ParseExact(StringDateTime, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                                // An empty viewcount becomes 0. Any other non-numeric text makes
                                // int.Parse throw.
                                var viewCount = item["viewStatus"]["viewcount"].ToString() == "" ? 0 : int.Parse(item["viewStatus"]["viewcount"].ToString());

                                // Only "0" means not pay-per-view; any other value counts as
                                // pay-per-view.
                                bool isPpv = (item["is_ppv"].ToString() == "0" ? false : true);
                                VODContentCollection.Add(new NewVideoOnDemandObject()
                                {
                                    ImageUrl = item["allposters"]["thumb"].ToString(),
                                    Permalink = item["permalink"].ToString(),
                                    VideoTitle = item["name"].ToString(),
                                    DateUpload = dtToDisplay,
                                    ViewCount = viewCount,
                                    BorderColor = Color.Transparent,
                                    IsPpv = isPpv,
                                    MuviID = item["movie_id"].ToString(),
                                    Genre = item["genre"][0].ToString(),
                                    VODGATrackingID = string.IsNullOrEmpty(item["story"]["ga"].ToString()) ? "" : item["story"]["ga"].ToString()
                                });

                                i++;
                            }
                            // Genres are matched by substring. New collections are created, passed
                            // through Shuffle and bound in place of the instances cleared above.
                            VODPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd")));
                            VODIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living")));
                            VODPilipinasHDObjects.Shuffle();
                            VODIslandLivingObjects.Shuffle();
                            VODPilipinasHDRow.ItemsSource = VODPilipinasHDObjects;
                            VODIslandLivingRow.ItemsSource = VODIslandLivingObjects;
                            // Making the view its own binding context lets bindings resolve
                            // against this view's properties.
                            this.BindingContext = this;
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure while reading the cache (bad JSON, a missing field, an
                        // unparseable date or number) falls back to a fresh fetch.
                        await RefreshVODData();
                    }
                    finally
                    {
                        // RefreshVODData also only queues its work, so this can clear IsLoading
                        // while the refetch is still running.
                        IsLoading = false;
                    }
                }
                else
                {
                    try
                    {
                        // A non-success status skips everything inside the if, leaving the
                        // collections cleared and nothing cached.
                        HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=movie"));
                        if (response.IsSuccessStatusCode)
                        {
                            string result = await response.Content.ReadAsStringAsync();
                            ViewLiveTv.CacheObject cacheObject = new ViewLiveTv.CacheObject
                            {
                                Content = result,
                                Timestamp = DateTime.Now.ToString()
                            };
                            string json = JsonConvert.SerializeObject(cacheObject);

                            // Properties.Add throws on an existing key, so the old entry is
                            // removed first. The response is cached before it is parsed, so
                            // content that fails to parse is still stored; the next call then
                            // reads the cache, fails and falls back to RefreshVODData.
                            if (Xamarin.Forms.Application.Current.Properties.ContainsKey(cacheName))
                            {
                                Xamarin.Forms.Application.Current.Properties.Remove(cacheName);
                            }

                            Xamarin.Forms.Application.Current.Properties.Add(cacheName, json);

                            JObject allContent = JObject.Parse(cacheObject.Content);

                            JContainer obj = (JContainer)JsonConvert.DeserializeObject(cacheObject.Content);
                            foreach (var item in allContent["data"])
                            {
                                // Items whose first genre is "Content-partner" are left out of the
                                // collection.
                                if (item["genre"][0].ToString() != "Content-partner")
                                {
                                    string StringDateTime = "2018-10-30";

                                    if (String.IsNullOrEmpty(item["release_date"].ToString()))
                                    {
                                        StringDateTime = DateTime.Now.ToString("yyyy-MM-dd");
                                    }
                                    else
                                    {
                                        StringDateTime = item["release_date"].ToString();
                                    }

                                    var dtToDisplay = DateTime.ParseExact(StringDateTime, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                                    var viewCount = item["viewStatus"]["viewcount"].ToString() == "" ? 0 : int.Parse(item["viewStatus"]["viewcount"].ToString());

                                    bool isPpv = (item["is_ppv"].ToString() == "0" ? false : true);
                                    // IsPpv here is converted from is_ppv as an integer; the isPpv
                                    // local above is not used for it.
                                    VODContentCollection.Add(new NewVideoOnDemandObject()
                                    {
                                        ImageUrl = item["allposters"]["thumb"].ToString(),
                                        Permalink = item["permalink"].ToString(),
                                        VideoTitle = item["name"].ToString(),
                                        DateUpload = dtToDisplay,
                                        ViewCount = viewCount,
                                        BorderColor = Color.Transparent,
                                        IsPpv = (Convert.ToInt32(item["is_ppv"]) == 0 ? false : true),
                                        MuviID = item["movie_id"].ToString(),
                                        Genre = item["genre"][0].ToString(),
                                        VODGATrackingID = string.IsNullOrEmpty(item["story"]["ga"].ToString()) ? "" : item["story"]["ga"].ToString()
                                    });
                                }
                            }
                            VODPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd")));
                            VODIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living")));
                            VODPilipinasHDObjects.Shuffle();
                            VODIslandLivingObjects.Shuffle();
                            VODPilipinasHDRow.ItemsSource = VODPilipinasHDObjects;
                            VODIslandLivingRow.ItemsSource = VODIslandLivingObjects;
                            this.BindingContext = this;
                        }
                    }
                    catch (Exception e)
                    {
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                }          
            });
        }

        /// <summary>
        /// Removes "vodBannerCache", refetches the list and rebuilds both rows. Like
        /// GetVODVideoList, it returns once the main-thread callback is queued. The collections are
        /// cleared only after a successful response, so a failed request leaves the rows as they
        /// were. The cache is rewritten only after every item has parsed. If parsing throws midway,
        /// VODContentCollection keeps the items added so far, the rows keep the collections that
        /// were just emptied, and the old cache stays.
        /// </summary>
        private async Task RefreshVODData()
        {
            await Task.Delay(500);
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    Xamarin.Forms.Application.Current.Properties.Remove("vodBannerCache");
                    string cacheName = "VODCache";
                    HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-list?permalink=movie"));
                    if (response.IsSuccessStatusCode)
                    {
                        string result = await response.Content.ReadAsStringAsync();
                        ViewLiveTv.CacheObject cacheObject = new ViewLiveTv.CacheObject
                        {
                            Content = result,
                            Timestamp = DateTime.Now.ToString()
                        };
                        VODContentCollection.Clear();
                        VODPilipinasHDObjects.Clear();
                        VODIslandLivingObjects.Clear();
                        JObject allContent = JObject.Parse(cacheObject.Content);

                        JContainer obj = (JContainer)JsonConvert.DeserializeObject(cacheObject.Content);
                        foreach (var item in allContent["data"])
                        {
                            if (item["genre"][0].ToString() != "Content-partner")
                            {
                                string StringDateTime = "2018-10-30";
                                if (String.IsNullOrEmpty(item["release_date"].ToString()))
                                {
                                    StringDateTime = DateTime.Now.ToString("yyyy-MM-dd");
                                }
                                else
                                {
                                    StringDateTime = item["release_date"].ToString();
                                }

                                var dtToDisplay = DateTime.ParseExact(StringDateTime, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                                var viewCount = item["viewStatus"]["viewcount"].ToString() == "" ? 0 : int.Parse(item["viewStatus"]["viewcount"].ToString());

                                bool isPpv = (item["is_ppv"].ToString() == "0" ? false : true);
                                // Unlike the other two parsers, this one does not set
                                // VODGATrackingID.
                                VODContentCollection.Add(new NewVideoOnDemandObject()
                                {
                                    ImageUrl = item["allposters"]["thumb"].ToString(),
                                    Permalink = item["permalink"].ToString(),
                                    VideoTitle = item["name"].ToString(),
                                    DateUpload = dtToDisplay,
                                    ViewCount = viewCount,
                                    BorderColor = Color.Transparent,
                                    IsPpv = isPpv,
                                    MuviID = item["movie_id"].ToString(),
                                    Genre = item["genre"][0].ToString()
                                });
                            }
                        }

                        string json = JsonConvert.SerializeObject(cacheObject);

                        if (Xamarin.Forms.Application.Current.Properties.ContainsKey(cacheName))
                        {
                            Xamarin.Forms.Application.Current.Properties.Remove(cacheName);
                        }

                        Xamarin.Forms.Application.Current.Properties.Add(cacheName, json);
                        VODPilipinasHDObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd")));
                        VODIslandLivingObjects = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living")));
                        VODPilipinasHDObjects.Shuffle();
                        VODIslandLivingObjects.Shuffle();
                        VODPilipinasHDRow.ItemsSource = VODPilipinasHDObjects;
                        VODIslandLivingRow.ItemsSource = VODIslandLivingObjects;
                        this.BindingContext = this;
                    }
                }
                catch (Exception j)
                {
                }
                finally
                {
                    IsLoading = false;
                }
            });
            // Runs as soon as the callback is queued, before any refetched data arrives.
            this.BindingContext = this;
        }

        /// <summary>
        /// These four properties are set by ContentPartnersVideoShare_Tapped. They are read by
        /// handleAdContinue, which passes them to PlayVODTabletView or stores them in Preferences.
        /// </summary>
        public string ImageUrl { get; set; }
        public string CPPermalink { get; set; }
        public string ContentPartner { get; set; }
        public string ContentPartnerName { get; set; }
        private async void ContentPartnersVideoGridView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Copies the permalink, title and id to static App fields and stores the IsPPV
            // preference before handing the tap to LiveTvListView_ItemTapped.
            NewVideoOnDemandObject vod = (NewVideoOnDemandObject)e.ItemData;
            var obj = JsonConvert.SerializeObject(e.ItemData as NewVideoOnDemandObject);
            App.VODVideoPermalink = vod.Permalink;
            App.VODVideoName = vod.VideoTitle;
            App.GAMuviID = vod.MuviID;
            Xamarin.Essentials.Preferences.Set("IsPPV", vod.IsPpv);
            LiveTvListView_ItemTapped(e);
        }

        /// <summary>
        /// Stores everything the popup needs from the item behind the tapped share icon, then shows
        /// the popup. Worked example: genre "Cp-island-living" gives ContentPartner "island-living"
        /// and ContentPartnerName "ISLAND LIVING".
        /// </summary>
        void ContentPartnersVideoShare_Tapped(object sender, EventArgs e)
        {
            // The tap recognizer must be the first recognizer on the Image, and its
            // CommandParameter must be a NewVideoOnDemandObject, or the cast throws.
            var tgr = (TapGestureRecognizer)((Image)sender).GestureRecognizers[0];
            PopupPermalink = ((NewVideoOnDemandObject)tgr.CommandParameter).Permalink;
            PopupVideoTitle = ((NewVideoOnDemandObject)tgr.CommandParameter).VideoTitle;
            ImageUrl = ((NewVideoOnDemandObject)tgr.CommandParameter).ImageUrl;

            CPPermalink = ((NewVideoOnDemandObject)tgr.CommandParameter).Genre;
            // Replace removes every "Cp-" occurrence, not only a leading one.
            ContentPartner = CPPermalink.Replace("Cp-", "");
            ContentPartnerName = ContentPartner.Replace("-", " ").ToUpper();
            ThisIsPpv = ((NewVideoOnDemandObject)tgr.CommandParameter).IsPpv;
            ThisIsMuviID = ((NewVideoOnDemandObject)tgr.CommandParameter).MuviID;

            popupLayout.Show();
        }

        /// <summary>
        /// Configures the Syncfusion popup once: a transparent 200×150 view with no header, footer
        /// or close button. Its content is a Watch Now tile above a Share tile, and the tap
        /// handlers read the popup properties that are current when the tap happens.
        /// </summary>
        private void GeneratePopupLayout()
        {
            // The recognizers and labels are created once, outside the template, and captured by
            // it. Every time the template builds content it reuses these same instances.
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            TapGestureRecognizer watchNowPopup_Tapped = new TapGestureRecognizer();
            Label shareLabel = new Label();
            Label watchLabel = new Label();

            popupLayout.Opening += PopupLayout_Opening;
            popupLayout.Closing += PopupLayout_Closing;

            popupLayout.PopupView.ShowCloseButton = false;
            popupLayout.PopupView.ShowHeader = false;
            popupLayout.PopupView.ShowFooter = false;
            popupLayout.PopupView.HeightRequest = 150;
            popupLayout.PopupView.WidthRequest = 200;
            popupLayout.PopupView.PopupStyle.BorderColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.FooterBackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonBackgroundColor = Color.Transparent;
            popupLayout.PopupView.PopupStyle.AcceptButtonTextColor = Color.Transparent;
            popupLayout.PopupView.BackgroundColor = Color.Transparent;
            popupLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            popupLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            popupLayout.PopupView.ContentTemplate = new DataTemplate(() =>
            {
                Frame frame = new Frame()
                {
                    HasShadow = false,
                    BorderColor = Color.Transparent,
                    CornerRadius = 5,
                    Padding = new Thickness(0),
                    Margin = new Thickness(0)
                };

                StackLayout stackLayout = new StackLayout
                {
                    BackgroundColor = Color.Transparent,
                    Spacing = 0,
                    Margin = 0
                };

                StackLayout boxWatchNowPopup = new StackLayout();

                Frame watchNowPopup = new Frame()
                {
                    BorderColor = Color.FromHex("#ff9c00"),
                    HasShadow = false,
                    CornerRadius = 5,
                    Padding = new Thickness(0),
                    Margin = 0
                };

                StackLayout watchNowPopupImageStacklayout = new StackLayout()
                {
                    BackgroundColor = Color.White
                };

                Image watchNowPopupImage = new Image()
                {
                    Source = "watch_now.png",
                    WidthRequest = 40,
                    HeightRequest = 40,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                };

                watchLabel.Text = "Watch Now";
                watchLabel.FontSize = 12;
                watchLabel.TextColor = Color.FromHex("#ff9c00");
                watchLabel.HorizontalOptions = LayoutOptions.Center;
                watchLabel.VerticalOptions = LayoutOptions.Center;

                watchNowPopupImageStacklayout.Children.Add(watchNowPopupImage);
                watchNowPopupImageStacklayout.Children.Add(watchLabel);
                watchNowPopup.Content = watchNowPopupImageStacklayout;

                watchNowPopup.GestureRecognizers.Add(watchNowPopup_Tapped);
                boxWatchNowPopup.Children.Add(watchNowPopup);



                Frame sharePopup = new Frame()
                {
                    BorderColor = Color.White,
                    HasShadow = false,
                    CornerRadius = 5,
                    Padding = new Thickness(0),
                    Margin = new Thickness(0, 5, 0, 0)
                };

                StackLayout shareStacklayout = new StackLayout()
                {
                    BackgroundColor = Color.White
                };

                Image sharePopupImage = new Image()
                {
                    Source = "share_button_icon.png",
                    WidthRequest = 40,
                    HeightRequest = 40,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 5, 0, 0)
                };

                shareLabel.Text = "Share";
                shareLabel.FontSize = 12;
                shareLabel.TextColor = Color.FromHex("#ff9c00");
                shareLabel.HorizontalOptions = LayoutOptions.Center;
                shareLabel.VerticalOptions = LayoutOptions.Center;

                shareStacklayout.Children.Add(sharePopupImage);
                shareStacklayout.Children.Add(shareLabel);
                sharePopup.Content = shareStacklayout;
                sharePopup.GestureRecognizers.Add(tapGestureRecognizer);

                stackLayout.Children.Add(boxWatchNowPopup);
                stackLayout.Children.Add(sharePopup);
                frame.Content = stackLayout;

                return frame;
            });

            // The share text depends on ThisIsPpv: pay-per-view items link by permalink, other
            // items by MuviID. Share.RequestAsync is not awaited.
            tapGestureRecognizer.Tapped += (sender2, e2) =>
            {
                if (ThisIsPpv)
                {
                    Share.RequestAsync(new ShareTextRequest
                    {
                        Text = $"Hey! I found this awesome video from #VistaflixPilipinas. I promise you’ll enjoy watching this - \n\n Title: {PopupVideoTitle}\n Visit www.vistaflix.example/view-content/{PopupPermalink} for more info.",
                        Title = "VistaflixPhilippines"
                    });
                }
                else
                {
                    Share.RequestAsync(new ShareTextRequest
                    {
                        Text = $"Hey! I found this awesome video from #VistaflixPilipinas. I promise you’ll enjoy watching this - \n\n Title: {PopupVideoTitle}\n Watch Now! for more info: \nhttps://www.vistaflix.example/content-details/{ThisIsMuviID}",
                        Title = "Vistaflix - Free Movies and TV Shows Online"
                    });
                }

            };

            // handleAdContinue is async void and runs synchronously up to its first await. The
            // popup is therefore already dismissed before IsPPV is written, while the network
            // checks are still pending.
            watchNowPopup_Tapped.Tapped += (async (argSender, arg) =>
            {
                var obj = new
                {
                    Permalink = PopupPermalink,
                    VideoTitle = PopupVideoTitle,
                    ImageUrl = ImageUrl,
                    ThisIsPpv = ThisIsPpv,
                    ThisIsMuviID = ThisIsMuviID
                };
                handleAdContinue(argSender, arg);
                Xamarin.Essentials.Preferences.Set("IsPPV", ThisIsPpv);
            });
        }

        void PopupLayout_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        void PopupLayout_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// The email and id are inserted into the query string unchanged. Any 2xx status counts as
        /// bought, any other status as not bought, and transport exceptions reach the caller.
        /// </summary>
        private async Task<bool> checkIfContentIsBought(string email, string muviID)
        {
            HttpResponseMessage authResponse = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/check/alacarte?email=" + email + "&muviID=" + muviID));
            return authResponse.IsSuccessStatusCode ? true : false;
        }

        public async void openPremPrompt(string email, string name, string subsName, string muviID, string muviName)
        {
            // On Android the prompt is shown immediately while the loader runs, and the price is
            // fetched afterwards.
            if (Device.RuntimePlatform == Device.Android)
            {
                try
                {
                    premiumPrompt.IsVisible = true;
                    HttpResponseMessage client = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/get/subscription-details"));
                    if (client.IsSuccessStatusCode)
                    {
                        string result_cred = await client.Content.ReadAsStringAsync();

                        JContainer objDetails = (JContainer)JsonConvert.DeserializeObject(result_cred);
                        string subscriptionPrice = "";

                        // The last entry named "Alacarte" sets the price.
                        foreach (var subscriptionDetails in objDetails)
                        {
                            if (subscriptionDetails["name"].ToString() == "Alacarte")
                            {
                                subscriptionPrice = subscriptionDetails["price"].ToString();
                            }
                        }

                        // Floor drops the fraction: a price of "149.50" shows "BUY NOW! PHP 149".
                        // If no entry matched, converting the empty string throws, and the catch
                        // leaves the loader running and the button hidden.
                        btnPremium.Text = "BUY NOW! PHP " + Math.Floor(Convert.ToDouble(subscriptionPrice)).ToString();
                        // After this, ads holds exactly one entry; btnPremium_Clicked reads
                        // ads[0].
                        ads.Clear();
                        ads.Add(new AlacarteDataStruct()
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
                    }
                }
                catch (Exception e)
                {
                }
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                var billing = Plugin.InAppBilling.CrossInAppBilling.Current;

                try
                {
                    var productIds = new[] { "Alacarte" };
                    var connected = await billing.ConnectAsync(true);
                    // Returning here still runs the finally block, so billing is disconnected.
                    if (!connected)
                        return;
                    var items = await billing.GetProductInfoAsync(Plugin.InAppBilling.ItemType.Subscription, productIds);
                    // Trim only strips these symbols at the ends: "₱149.00" becomes "149.00".
                    // SubsPlan and AlacartePrice are read later by btnPremium_Clicked.
                    char[] charsToTrim = { '₱', '$' };
                    foreach (var item in items)
                    {
                        if (item.ProductId == "Alacarte")
                        {
                            btnPremium.Text = "BUY NOW! " + item.LocalizedPrice;
                            SubsPlan = item.ProductId;
                            AlacartePrice = item.LocalizedPrice.Trim(charsToTrim);
                        }
                    }

                    ads.Clear();
                    ads.Add(new AlacarteDataStruct()
                    {
                        Email = email,
                        Name = name,
                        SubsName = subsName,
                        MuviID = muviID,
                        MuviName = muviName
                    });
                    premPromptLoader.IsVisible = false;
                    premPromptLoader.IsRunning = false;
                    // On iOS the prompt is shown only after the product details have loaded.
                    premiumPrompt.IsVisible = true;
                    btnPremium.IsVisible = true;
                }
                catch (Plugin.InAppBilling.InAppBillingPurchaseException purchaseEx)
                {
                    string msg = string.Empty;
                    switch (purchaseEx.PurchaseError)
                    {
                        case Plugin.InAppBilling.PurchaseError.AppStoreUnavailable:
                            msg = "Currently the app store seems to be unavailable. Try again later.";
                            break;
                        case Plugin.InAppBilling.PurchaseError.BillingUnavailable:
                            msg = "Billing seems to be unavailable, please try again later.";
                            break;
                        case Plugin.InAppBilling.PurchaseError.PaymentInvalid:
                            msg = "Payment seems to be invalid, please try again.";
                            break;
                        case Plugin.InAppBilling.PurchaseError.PaymentNotAllowed:
                            msg = "Payment does not seem to be enabled/allowed, please try again.";
                            break;
                    }

                    if (string.IsNullOrWhiteSpace(msg))
                        return;
                }
                catch (Exception ex)
                {

                }
                finally
                {
                    // Runs on every exit from the try block, including the early return.
                    await billing.DisconnectAsync();
                }
            }
        }

        public async void btnPremium_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                var billing = Plugin.InAppBilling.CrossInAppBilling.Current;
                HttpClient httpClient = new HttpClient();

                try
                {
                    premiumPrompt.IsVisible = false;
                    // The purchase record is built from the stored user data and the values
                    // openPremPrompt saved. It is serialized before the purchase starts.
                    JContainer resultString = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
                    var InAppPurchaseItems = new { EmailAddress = resultString["Name"], Email = resultString["Email"], ItemPurchased = SubsPlan, Price = AlacartePrice, MuviID = ads[0].MuviID, MuviName = ads[0].MuviName };
                    HttpContent InAppPurchaseItemsToPost = new StringContent(JsonConvert.SerializeObject(InAppPurchaseItems));

                    var connected = await billing.ConnectAsync(true);
                    if (!connected)
                        return;

                    var inAppVerifyPurchase = Xamarin.Forms.DependencyService.Get<Plugin.InAppBilling.IInAppBillingVerifyPurchase>(DependencyFetchTarget.GlobalInstance);

                    // The record is posted to the payment endpoint only when PurchaseAsync returns
                    // a purchase; the post's response is not read.
                    var purchase = await billing.PurchaseAsync(SubsPlan, Plugin.InAppBilling.ItemType.Subscription, null);

                    if (purchase != null)
                    {
                        var result_cred1 = await httpClient.PostAsync(App.apiLink + "/payment/alacarte-payment-inapp", InAppPurchaseItemsToPost);
                    }
                }
                catch (Plugin.InAppBilling.InAppBillingPurchaseException purchaseEx)
                {

                }
                catch (Exception ex)
                {
                }
                finally
                {
                    await billing.DisconnectAsync();
                }
            }
            else
            {
                // The ads[0] fields are joined into the URL path exactly as they are stored.
                string url = "https://www.vistaflix.example/alacarte-payment/" + ads[0].Email + "/" + ads[0].Name + "/" + ads[0].SubsName + "/" + ads[0].MuviID + "/" + ads[0].MuviName;
                await Application.Current.MainPage.Navigation.PushAsync(new PaymentWebView(url));
            }
            // Also hides the prompt after the payment page has been pushed on non-iOS platforms.
            premiumPrompt.IsVisible = false;
        }

        private void OnTapClose(object sender, EventArgs args)
        {
            // Only hides the prompt; TransparentContentView is not touched here.
            premiumPrompt.IsVisible = false;
        }
    }
}
