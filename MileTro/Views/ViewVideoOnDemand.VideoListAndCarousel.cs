using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using System.Diagnostics;
using System.ComponentModel;
using System.Text.RegularExpressions;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Environment = System.Environment;
using Application = Xamarin.Forms.Application;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Globalization;
using Xamarin.Essentials;
using MileTro.Models;
using Color = Xamarin.Forms.Color;
using Plugin.InAppBilling;

namespace MileTro.Views
{
    public partial class ViewVideoOnDemand : ContentView, INotifyPropertyChanged
    {
        public string RefreshPermalink { get; set; }
        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }
        public string ContentPartnerImageUrl { get; set; }
        public string ContentPartnerName { get; set; }
        public string SharedGATracking { get; set; }
        public string PermalinkContentPartner { get; set; }
        public int selected_index { get; set; }
        public int selected_list { get; set; }
        public async Task GetVODVideoList()
        {
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                LoadingView.IsVisible = true;
                loadingIcon.IsVisible = true;
                IsBusyLoading.IsVisible = true;
                IsBusyLoading.IsRunning = true;
                WholePageScrollView.IsEnabled = false;
                Gridlayout.IsEnabled = false;
                var videoOnDemandCache = "VODCache";

                VODContentCollection.Clear();
                VODLatest.Clear();
                VODMostWatched.Clear();
                VODRecommended.Clear();
                VODPilipinasHDObjects.Clear();
                VODIslandLivingObjects.Clear();

                if (Application.Current.Properties.ContainsKey(videoOnDemandCache))
                {
                    try
                    {
                        var MainContentPerPermalink = (JContainer)JsonConvert.DeserializeObject((string)Application.Current.Properties[videoOnDemandCache]);
                        var getVODKeysFromCached = (JContainer)JsonConvert.DeserializeObject((string)MainContentPerPermalink["Content"]);
                        var cachedDateTimeFromReponse = DateTime.Parse((MainContentPerPermalink["Timestamp"]).ToString());

                        var currentTime = DateTime.Now;
                        var timeElapsed = (currentTime - cachedDateTimeFromReponse);

                        if (timeElapsed.TotalHours > 2)
                        {
                            IsBusyLoading.IsEnabled = true;
                            await RefreshData();
                        }
                        else
                        {
                            int count = 0;
                            foreach (var cachedMainContent in getVODKeysFromCached["data"])
                            {
                                string releaseDateData = "2018-10-30";
                                if (string.IsNullOrEmpty((cachedMainContent["release_date"]).ToString()))
                                    releaseDateData = DateTime.Now.ToString("yyyy-MM-dd");
                                else
                                    releaseDateData = (cachedMainContent["release_date"]).ToString();

                                var date = DateTime.ParseExact(releaseDateData, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                                var newViewCountDate = (cachedMainContent["viewStatus"]["viewcount"]).ToString() == "" ? 0 : int.Parse((cachedMainContent["viewStatus"]["viewcount"]).ToString());
                                var ppv = (cachedMainContent["is_ppv"]).ToString() == "0" ? false : true;
                                VODContentCollection.Add(new NewVideoOnDemandObject()
                                {
                                    ImageUrl = (cachedMainContent["allposters"]["thumb"]).ToString(),
                                    Permalink = (cachedMainContent["permalink"]).ToString(),
                                    VideoTitle = (cachedMainContent["name"]).ToString(),
                                    DateUpload = date,
                                    ViewCount = newViewCountDate,
                                    BorderColor = Color.Transparent,
                                    IsPpv = ppv,
                                    MuviID = (cachedMainContent["movie_id"]).ToString(),
                                    Genre = (cachedMainContent["genre"][0]).ToString(),
                                    VODGATrackingID = string.IsNullOrEmpty((cachedMainContent["story"]["ga"]).ToString()) ? "" : (cachedMainContent["story"]["ga"]).ToString(),
                                    Name = (cachedMainContent["name"]).ToString(),
                                    Description = (cachedMainContent["story"]["desc"]).ToString(),
                                    Director = (cachedMainContent["custom_meta_data"]["director1"]).ToString(),
                                    Cast = (cachedMainContent["custom_meta_data"]["cast1"]).ToString(),
                                    EpisodeGenre = (cachedMainContent["custom_meta_data"]["episode_genre"]).ToString(),
                                    MuviUniqueID = (cachedMainContent["muvi_uniq_id"]).ToString(),
                                    MovieStreamUniqueID = (cachedMainContent["movie_stream_uniq_id"]).ToString()
                                });

                                count++;
                            }

                            var catVODCacheFilterListPilipinasHD = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-pilipinas-hd")));
                            catVODCacheFilterListPilipinasHD.Shuffle();
                            VODPilipinasHDRow.ItemsSource = catVODCacheFilterListPilipinasHD;

                            var catVODCacheFilterListIslandLiving = new ObservableCollection<NewVideoOnDemandObject>(VODContentCollection.Where(VOD => VOD.Genre.Contains("Cp-island-living")));
                            catVODCacheFilterListIslandLiving.Shuffle();
                            VODIslandLivingRow.ItemsSource = catVODCacheFilterListIslandLiving;

                            var orderByLatest7 = new ObservableCollection<NewVideoOnDemandObject>(catVODCacheFilterListPilipinasHD.OrderByDescending(i => i.DateUpload).Take(7));
                            var orderByLatest7Right = new ObservableCollection<NewVideoOnDemandObject>(catVODCacheFilterListIslandLiving.OrderByDescending(i => i.DateUpload).Take(7));

                            VODLatest = new ObservableCollection<NewVideoOnDemandObject>(orderByLatest7.Union(orderByLatest7Right).OrderByDescending(i => i.DateUpload));

                            VODLatestRow.ItemsSource = VODLatest;

                            var orderByMostWatchedLeft = new ObservableCollection<NewVideoOnDemandObject>(catVODCacheFilterListPilipinasHD.OrderByDescending(i => i.ViewCount).Take(10));
                            var orderByMostWatchedRight = new ObservableCollection<NewVideoOnDemandObject>(catVODCacheFilterListIslandLiving.OrderByDescending(i => i.ViewCount).Take(10));

                            VODMostWatched = new ObservableCollection<NewVideoOnDemandObject>(orderByMostWatchedLeft.Union(orderByMostWatchedRight).OrderByDescending(i => i.ViewCount));
                            VODMostWatchedRow.ItemsSource = VODMostWatched;

                            var orderByRecommendedLeft = new ObservableCollection<NewVideoOnDemandObject>(catVODCacheFilterListPilipinasHD.OrderBy(i => i.ViewCount).Take(10));
                            var orderByRecommendedRight = new ObservableCollection<NewVideoOnDemandObject>(catVODCacheFilterListIslandLiving.OrderBy(i => i.ViewCount).Take(10));

                            VODRecommended = new ObservableCollection<NewVideoOnDemandObject>(orderByRecommendedLeft.Union(orderByRecommendedRight).OrderBy(i => i.ViewCount));
                            VODRecommendedRow.ItemsSource = VODRecommended;

                            VODPilipinasHDObjects = catVODCacheFilterListPilipinasHD;
                            VODIslandLivingObjects = catVODCacheFilterListIslandLiving;

                            BindingContext = this;
                        }
                    }
                    catch (Exception)
                    {
                        await RefreshData();
                    }
                    finally
                    {
                        LoadingView.IsVisible = false;
                        loadingIcon.IsVisible = false;
                        Gridlayout.IsEnabled = true;
                        WholePageScrollView.IsEnabled = true;
                        IsBusyLoading.IsRunning = false;
                        IsBusyLoading.IsVisible = false;
                        IsLoading = false;
                    }
                }
                else
                {
                    try
                    {
                        IsBusyLoading.IsEnabled = true;
                        await RefreshData();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        LoadingView.IsVisible = false;
                        loadingIcon.IsVisible = false;
                        Gridlayout.IsEnabled = true;
                        WholePageScrollView.IsEnabled = true;
                        IsBusyLoading.IsRunning = false;
                        IsBusyLoading.IsVisible = false;
                        IsLoading = false;
                    }
                }
            });
        }
        public ICommand PilipinasHDGridButtonClickedCommand { set; get; }
        public ICommand IslandLivingGridButtonClickedCommand { set; get; }
        private async void PilipinasHDGridButtonClicked()
        {
            var header = "PILIPINAS HD";
            try
            {
                loadingIcon.IsVisible = true;
                IsBusyLoading.IsRunning = true;
                IsBusyLoading.IsVisible = true;
                WholePageScrollView.IsEnabled = false;
            }
            catch (Exception)
            {
            }
            finally
            {
                await Application.Current.MainPage.Navigation.PushAsync(new VODGridContentPage(header, VODPilipinasHDObjects, VODContentCollection, ViewModel), true);
                loadingIcon.IsVisible = false;
                IsBusyLoading.IsRunning = false;
                IsBusyLoading.IsVisible = false;
                WholePageScrollView.IsEnabled = true;
            }
        }
        private async void IslandLivingGridButtonClicked()
        {
            var header = "ISLAND LIVING";
            try
            {
                loadingIcon.IsVisible = true;
                IsBusyLoading.IsRunning = true;
                IsBusyLoading.IsVisible = true;
                WholePageScrollView.IsEnabled = false;
            }
            catch (Exception)
            {
            }
            finally
            {
                await Application.Current.MainPage.Navigation.PushAsync(new VODGridContentPage(header, VODIslandLivingObjects, VODContentCollection, ViewModel), true);
                IsBusyLoading.IsRunning = false;
                IsBusyLoading.IsVisible = false;
                WholePageScrollView.IsEnabled = true;
                loadingIcon.IsVisible = false;
            }
        }
        async Task getTrailers()
        {
            try
            {
                HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-trailer-list?permalink=trailer"));

                if (response.IsSuccessStatusCode)
                {
                    var getJSONContent = await response.Content.ReadAsStringAsync();
                    var mainContent = JObject.Parse(getJSONContent);
                    var getAllKeys = (JContainer)JsonConvert.DeserializeObject(getJSONContent);

                    cp.Clear();
                    var trailerVideoList = mainContent["data"];

                    foreach (var mc in trailerVideoList)
                    {
                        HttpResponseMessage responseVideo = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-video-details?content_uniq_id=" + (mc["muvi_uniq_id"]).ToString() + "&stream_uniq_id=" + (mc["movie_stream_uniq_id"]).ToString()));
                        if (responseVideo.IsSuccessStatusCode)
                        {
                            var getJSONContentVideo = await responseVideo.Content.ReadAsStringAsync();

                            var mainContentVideo = JObject.Parse(getJSONContentVideo);
                            var getAllKeysVideo = (JContainer)JsonConvert.DeserializeObject(getJSONContentVideo);

                            var genreValue = "";
                            if(mc["genre"].Count() > 0)
                            {
                                genreValue = (mc["genre"][0]).ToString();
                            }

                                cp.Add(new ViewTrailers.TrailersObject()
                                {
                                    ImageUrl = (mc["allposters"]["thumb"]).ToString(),
                                    VideoName = (mc["name"]).ToString(),
                                    VideoUrl = (mainContentVideo["videoUrl"]).ToString(),
                                    VideoDuration = (mc["video_duration"]).ToString(),
                                    Permalink = (mc["permalink"]).ToString(),
                                    FullVideoPermalink = (mc["custom_meta_data"]["full_video_permalink"]).ToString(),
                                    Genre = genreValue
                                });                          

                        }
                    }
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert("Oppss", "Connection Error", "OK");
            }
        }
        public void closePrompt()
        {
            premiumPrompt.IsVisible = false;
        }
        public async void OnTapGestureRecognizerTapped(object s, EventArgs args)
        {
            var contentLoadWothVODGA = (CarouselObject)s;

            var title = contentLoadWothVODGA.title;
            var Permalink = contentLoadWothVODGA.Permalink;
            var category = contentLoadWothVODGA.category;
            var vodGATrackingID = contentLoadWothVODGA.VODGATrackingID;

            //prompt payment logic//
            var email = (string)Preferences.Get("email", "");
            var getCarouselMuviId = CarouselItems.Where(mc => mc.title == title).FirstOrDefault();
            string muviID = "";
            if (getCarouselMuviId != null)
            {
                muviID = getCarouselMuviId.MuviID;
                if (!string.IsNullOrEmpty(muviID))
                {
                    var contentIsBought = await checkIfContentIsBought(email, muviID);
                    if (contentIsBought)
                    {

                    }
                    else
                    {
                        var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/check/alacarte-episode?email=" + email + "&muviID=" + muviID));
                        Debug.WriteLine("------------------------------------------------------------------------------------------------");
                        Debug.WriteLine(App.apiLink + "/check/alacarte-episode?email=" + email + "&muviID=" + muviID);
                        if (response.IsSuccessStatusCode)
                            Debug.WriteLine(await response.Content.ReadAsStringAsync());
                        Debug.WriteLine("------------------------------------------------------------------------------------------------");
                        if ((bool)Preferences.Get("IsFreemium", false) == false)
                        {
                            
                            return;
                        }
                    }
                }
                else
                {
                    var contentVideoExists = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/check/video-exists?permalink=" + Permalink));
                    if (!contentVideoExists.IsSuccessStatusCode)
                    {
                        //content not existing the id is not set for testing in api endpoint
                        return;
                    }
                }
            }
            else
            {
                var contentVideoExists = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/check/video-exists?permalink=" + Permalink));
                if (!contentVideoExists.IsSuccessStatusCode)
                {
                    //content not existing the id is not set for testing in api endpoint
                    return;
                }
            }
            //prompt payment logic//

            IsBusyLoading.IsVisible = true;
            IsBusyLoading.IsRunning = true;
            WholePageScrollView.IsEnabled = false;
            Gridlayout.IsEnabled = false;
            loadingIcon.IsVisible = true;


            string getPermaLink = Regex.Replace(Permalink, "[^0-9a-zA-Z]+", "-");

            var getPageFromCache = "VODCacheInnerPage" + getPermaLink;

            if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
            {
                Application.Current.Properties.Remove("VODGATrackingID");
            }
            Application.Current.Properties.Add("VODGATrackingID", vodGATrackingID);

#if ANDROID
            MessagingCenter.Subscribe<VODVideoPage>(this, "r", sender => {
                CarouselItems.Clear();
                CarouselInit();
            });
#endif

#if __IOS__

            viewModel.RememberPageIndexPosition?.Invoke(selected_index, selected_list, category, ContentPartnerImageUrl, ContentPartnerName);
#endif

            await Application.Current.MainPage.Navigation.PushAsync(new VODVideoPage(title, SelectedContent, VODContentCollection, Permalink.Replace("-", " "), PermalinkContentPartner, ViewModel), true);
            IsBusyLoading.IsRunning = false;
            IsBusyLoading.IsVisible = false;
            Gridlayout.IsEnabled = true;
            WholePageScrollView.IsEnabled = true;
            loadingIcon.IsVisible = false;
        }
        public async void CarouselInit()
        {
            try
            {
                if (Application.Current.Properties.ContainsKey("vodBannerCache"))
                {
                    var getResponse = (JContainer)JsonConvert.DeserializeObject((string)Application.Current.Properties["vodBannerCache"]);
                    CarouselItems.Clear();
                    foreach (var carouselResult in getResponse["data"])
                    {
                        if ((carouselResult["category"]).ToString() == "vod" || (carouselResult["category"]).ToString() == "trailer")
                        {
                            CarouselItems.Add(new CarouselObject
                            {
                                Banner = (carouselResult["original"]).ToString(),
                                Permalink = (carouselResult["permalink"]).ToString(),
                                title = (carouselResult["title"]).ToString().Replace("-", " ").ToUpper(),
                                VODGATrackingID = string.IsNullOrEmpty((carouselResult["id"]).ToString()) ? "" : (carouselResult["id"]).ToString(),
                                category = (carouselResult["category"]).ToString(),
                            });
                        }
                    }
                    VODCarouselList.ItemsSource = CarouselItems;
                    BindingContext = this;
                }
                else
                {
                    try
                    {
                        HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-banner-list"));
                        if (response.IsSuccessStatusCode)
                        {
                            var getJSONContent = await response.Content.ReadAsStringAsync();
                            if (Application.Current.Properties.ContainsKey("vodBannerCache"))
                            {
                                Application.Current.Properties.Remove("vodBannerCache");
                            }
                            Application.Current.Properties.Add("vodBannerCache", getJSONContent);

                            var mainContent = JObject.Parse(getJSONContent);
                            var getAllKeys = (JContainer)JsonConvert.DeserializeObject(getJSONContent);
                            CarouselItems.Clear();

                            foreach (var carouselResult in mainContent["data"])
                            {
                                if ((carouselResult["category"]).ToString() == "vod" || (carouselResult["category"]).ToString() == "trailer")
                                {
                                    CarouselItems.Add(new CarouselObject
                                    {
                                        Banner = (carouselResult["original"]).ToString(),
                                        Permalink = (carouselResult["permalink"]).ToString(),
                                        title = (carouselResult["title"]).ToString().Replace("-", " ").ToUpper(),
                                        VODGATrackingID = string.IsNullOrEmpty((carouselResult["id"]).ToString()) ? "" : (carouselResult["id"]).ToString(),
                                        category = (carouselResult["category"]).ToString(),
                                    });
                                }
                            }
                            VODCarouselList.ItemsSource = CarouselItems;
                            BindingContext = this;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        private async Task<bool> checkIfContentIsBought(string email, string muviID)
        {
            var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/check/alacarte?email=" + email + "&muviID=" + muviID));
            if (response.IsSuccessStatusCode)
                return true;
            else
                return false;
        }
        async void openVODVideoPage(string title, string Permalink, string PermalinkCP, string VODGATrackingID)
        {
            if (Application.Current.Properties.ContainsKey("VODGAVideoTitle"))
            {
                System.Diagnostics.Debug.WriteLine(Application.Current.Properties["VODGAVideoTitle"] + "REMOVED");
                Application.Current.Properties.Remove("VODGAVideoTitle");
            }
            Application.Current.Properties.Add("VODGAVideoTitle", title);

            if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
            {
                Application.Current.Properties.Remove("VODGATrackingID");
            }
            Application.Current.Properties.Add("VODGATrackingID", VODGATrackingID);
            if (Device.RuntimePlatform == Device.Android)
            {
                MessagingCenter.Unsubscribe<VODVideoPage>(this, "r");
                MessagingCenter.Subscribe<VODVideoPage>(this, "r", sender => {
                    CarouselItems.Clear();
                    CarouselInit();
                });
            }
            await Application.Current.MainPage.Navigation.PushAsync(new VODVideoPage(title, SelectedContent, VODContentCollection, Permalink.Replace("-", " "), PermalinkCP, ViewModel), true);
            IsBusyLoading.IsRunning = false;
            IsBusyLoading.IsVisible = false;
            Gridlayout.IsEnabled = true;
            WholePageScrollView.IsEnabled = true;
            loadingIcon.IsVisible = false;
        }
        public async void btnPremium_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                IInAppBilling billing = CrossInAppBilling.Current;
                HttpClient httpClient = new HttpClient();
                try
                {
                    premiumPrompt.IsVisible = false;
                    loadingIcon.IsVisible = true;
                    IsBusyLoading.IsRunning = true;

                    var getLoggedInUserDataFromCache = (JContainer)JsonConvert.DeserializeObject((string)Preferences.Get("UserData", "Empty"));
                    StringContent InAppPurchaseItemsToPost = new StringContent(JsonConvert.SerializeObject(new
                    {
                        customerName = getLoggedInUserDataFromCache["Name"],
                        customerEmail = getLoggedInUserDataFromCache["Email"],
                        originalTransactionId = SubsPlan,
                        paidAmount = AlacartePrice,
                        muviID = adsList[0].MuviID,
                        muviName = adsList[0].MuviName
                    }));
                    var connected = await billing.ConnectAsync();
                    if (!connected)
                    {
                        //Couldn't connect
                        return;
                    }
                    var verifyPurchase = DependencyService.Get<IInAppBillingVerifyPurchase>();
                    var purchase = await billing.PurchaseAsync(SubsPlan, ItemType.Subscription);
                    if (purchase != null)
                    {
                        var response = await httpClient.PostAsync(App.apiLink + "/payment/alacarte-payment-inapp", InAppPurchaseItemsToPost);
                    }
                }
                catch (InAppBillingPurchaseException)
                {
                }
                catch (Exception)
                {
                }
                finally
                {
                    loadingIcon.IsVisible = false;
                    IsBusyLoading.IsRunning = false;
                    await billing.DisconnectAsync();
                }
            }
            else
            {
                var link_alacarte = "https://www.streaming-portal.example/alacarte-payment/" + adsList[0].Email + "/" + adsList[0].Name + "/" + adsList[0].SubsName + "/" + adsList[0].MuviID + "/" + adsList[0].MuviName;            
                await Application.Current.MainPage.Navigation.PushAsync(new PaymentWebView(link_alacarte), true);
            }
            premiumPrompt.IsVisible = false;
        }
        private void OnTapClose(object sender, EventArgs args)
        {
            premiumPrompt.IsVisible = false;
        }
    }
}
