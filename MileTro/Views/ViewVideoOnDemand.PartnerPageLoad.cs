using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
using MileTro.Models;
using MileTro.Services;
using MileTro.ViewModels;
using Syncfusion.ListView.XForms;
using MileTro.Views.Account;
using Plugin.InAppBilling;

namespace MileTro.Views
{
#if ORIGINAL_DUPLICATE // the class carries this attribute once, in its main piece
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class ViewVideoOnDemand : ContentView, INotifyPropertyChanged
    {
        public class VideoOnDemandObject
        {
            public string ImageUrl { get; set; }
            public string ContentPartnerName { get; set; }
            public string Permalink { get; set; }
            public string GATrackingId { get; set; }
        }

        public class CarouselObject
        {
            public string Banner { get; set; }
            public string Permalink { get; set; }
            public string title { get; set; }
            public string VODGATrackingID { get; set; }
            public string category { get; set; }
            public string MuviID { get; set; }
        }

        public static  ObservableCollection<CarouselObject> carouselItems = new ObservableCollection<CarouselObject>();

        async void partnerPageLoad(object sender, EventArgs e)
        {
            try
            {
                    WholePageScrollView.IsEnabled = false;
                    Gridlayout.IsEnabled = false;
                    loadingIcon.IsVisible = true;
                    IsBusyLoading.IsVisible = true;
                    IsBusyLoading.IsRunning = true;
                    beam.resetData(beam.FULLVID());

                try
                {
                    var title = ((CarouselObject)((Xamarin.Forms.Button)sender).CommandParameter).title;
                    
                    string VODGATrackingID = ((CarouselObject)((Xamarin.Forms.Button)sender).CommandParameter).VODGATrackingID;
                    string PermalinkCP = "cp-" + ((CarouselObject)((Xamarin.Forms.Button)sender).CommandParameter).Permalink.Replace(" ", "-");
                    var Permalink = ((CarouselObject)((Xamarin.Forms.Button)sender).CommandParameter).Permalink.ToUpper();
                    string category = ((CarouselObject)((Xamarin.Forms.Button)sender).CommandParameter).category;

                    var HTTPresponse = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-details?permalink="+ title.Replace(" ", "-").ToLower()));
                    if (HTTPresponse.IsSuccessStatusCode)
                    {
                        var result = (string)await HTTPresponse.Content.ReadAsStringAsync();
                        JObject parsed = JObject.Parse(result);

                        foreach (JToken item in parsed["data"])
                        {
                            if (category == "vod")
                            {
                                SelectedContent.Clear();
                                SelectedContent.Add(new NewVideoOnDemandObject
                                {
                                    ImageUrl = parsed["data"]["allposters"]["thumb"].ToString(),
                                    Permalink = parsed["data"]["permalink"].ToString(),
                                    VideoTitle = parsed["data"]["name"].ToString(),
                                    MuviID = parsed["data"]["movie_id"].ToString(),
                                    VODGATrackingID = ((CarouselObject)((Xamarin.Forms.Button)sender).CommandParameter).VODGATrackingID,

                                    //from Content Detail JSON
                                    Name = parsed["data"]["name"].ToString(),
                                    Description = parsed["data"]["story"]["desc"].ToString(),
                                    Genre = ((CarouselObject)((Xamarin.Forms.Button)sender).CommandParameter).Permalink,
                                    Director = parsed["data"]["custom_meta_data"]["director1"].ToString(),
                                    Cast = parsed["data"]["custom_meta_data"]["cast1"].ToString(),
                                    EpisodeGenre = parsed["data"]["custom_meta_data"]["episode_genre"].ToString()
                                });
                                SelectedContent[0].MuviUniqueID = parsed["data"]["muvi_uniq_id"].ToString();
                                SelectedContent[0].MovieStreamUniqueID = parsed["data"]["movie_stream_uniq_id"].ToString();
                            }
                        }
                    }

                    IsBusyLoading.IsRunning = true;
                    IsBusyLoading.IsVisible = true;
                    Gridlayout.IsEnabled = false;
                    AuthServices authServices = new AuthServices();
                    if (authServices.CheckIfUserLoggedIn() == true)
                    {
                        await authServices.CheckIfUserSubscribed();

                        IsBusyLoading.IsRunning = true;
                        IsBusyLoading.IsVisible = true;
                        Gridlayout.IsEnabled = false;
                        if (await drm.checkDrmStatus() == true)
                        {
                            drm.openGenericPrompt(false, false);
                            IsBusyLoading.IsRunning = false;
                            IsBusyLoading.IsVisible = false;
                            loadingIcon.IsVisible = false;
                            Gridlayout.IsVisible = true;
                            Gridlayout.IsEnabled = true;
                            WholePageScrollView.IsEnabled = true;
                        }
                        else
                        {
                            if (category.Equals("vod"))
                            {

                                string userJson = Preferences.Get("UserData", "Empty");
                                JContainer userjsonparse = (JContainer)JsonConvert.DeserializeObject(userJson);

                                try
                                {
                                    HTTPresponse = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/content/get-content-details?permalink=" + title.ToLower().Replace(" ", "-")));
                                    if (HTTPresponse.IsSuccessStatusCode)
                                    {
                                        var result = (string)await HTTPresponse.Content.ReadAsStringAsync();
                                        JObject parsed = JObject.Parse(result);

                                        if (parsed["data"]["is_ppv"].ToString() == "1")
                                        {
                                            if (userjsonparse["IsSubscribed"].ToString().Equals("0")) //non subscribed
                                            {
                                                if (await checkIfContentIsBought(userjsonparse["Email"].ToString(), parsed["data"]["movie_id"].ToString()))
                                                {
                                                    ViewModel = new VODListViewModel(PermalinkCP);
                                                    Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                                                    {
                                                        if (!ViewModel.IsBusy)
                                                        {
                                                            title = title.ToLower().Replace(" ", "-");
                                                            ViewModel.VODListInfo.IndexOf(ViewModel.VODListInfo.Where(p => p.Permalink == title).FirstOrDefault());
                                                            openVODVideoPage(title, Permalink, PermalinkCP, VODGATrackingID);
                                                            return false;
                                                        }
                                                        return true;
                                                    });
                                                }
                                                else
                                                {

                                                    adsList.Clear();

                                                    adsList.Add(new AlacarteDataStruct
                                                    {
                                                        Email = userjsonparse["Email"].ToString(),
                                                        Name = userjsonparse["Name"].ToString(),
                                                        SubsName = "Alacarte",
                                                        MuviID = parsed["data"]["movie_id"].ToString(),
                                                        MuviName = parsed["data"]["name"].ToString()
                                                    });

                                                    openPremiumPrompt(adsList[0].Email ,
                                                                        adsList[0].Name ,
                                                                        adsList[0].SubsName, 
                                                                        adsList[0].MuviID, 
                                                                        adsList[0].MuviName);


                                                }

                                            }
                                            else
                                            {

                                                ViewModel = new VODListViewModel(PermalinkCP);
                                                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                                                {
                                                    if (!ViewModel.IsBusy)
                                                    {
                                                        title = title.ToLower().Replace(" ", "-");
                                                        ViewModel.VODListInfo.IndexOf(ViewModel.VODListInfo.Where(p => p.Permalink == title).FirstOrDefault());
                                                        openVODVideoPage(title, Permalink, PermalinkCP, VODGATrackingID);
                                                        return false;
                                                    }
                                                    return true;
                                                });

                                            }

                                        }
                                        else
                                        {
                                            ViewModel = new VODListViewModel(PermalinkCP);
                                            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                                            {
                                                if (!ViewModel.IsBusy)
                                                {
                                                    title = title.ToLower().Replace(" ", "-");
                                                    ViewModel.VODListInfo.IndexOf(ViewModel.VODListInfo.Where(p => p.Permalink == title).FirstOrDefault());
                                                    openVODVideoPage(title, Permalink, PermalinkCP, VODGATrackingID);
                                                    return false;
                                                }
                                                return true;
                                            });
                                        }

                                        parsed = null;
                                    }
                                }
                                catch (Exception ex) { }

                                userjsonparse = null;

                            }
                            else
                            {
                                await getTrailers();

                                loadingIcon.IsVisible = false;
                                IsBusyLoading.IsRunning = false;
                                IsBusyLoading.IsVisible = false;
                                Gridlayout.IsEnabled = true;
                                WholePageScrollView.IsEnabled = true;

                                await Application.Current.MainPage.Navigation.PushAsync(new TrailersContentPage(title.ToLower().Replace(" ", "-"), cp,true), true);
                 
                            }
                        }
                    }
                    // user is NOT registered or logged in
                    else 
                    {
                        // only a workaround for android to update the content 
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            MessagingCenter.Unsubscribe<Login>(this, "r");
                            MessagingCenter.Subscribe<Login>(this, "r", loginPage =>
                            {
                                CarouselItems.Clear();
                                CarouselInit();
                            });
                        }

                        if (category.Equals("vod"))
                        {
                            if (Application.Current.Properties.ContainsKey("VODGATrackingID"))
                            {
                                Application.Current.Properties.Remove("VODGATrackingID");
                            }
                            Application.Current.Properties.Add("VODGATrackingID", VODGATrackingID);

                            if (Preferences.ContainsKey("Full Video"))
                            {
                                Preferences.Remove("Full Video");
                            }

                            bool reloadVODWithAUTH = Preferences.ContainsKey("vod_permalink");
                            string SelectedContentJSON = JsonConvert.SerializeObject(SelectedContent);
                            string VODContentCollectionJSON = JsonConvert.SerializeObject(VODContentCollection);
                            string ViewModelJSON = JsonConvert.SerializeObject(ViewModel); 

                            if (reloadVODWithAUTH)
                            {
                                Preferences.Remove("vod_permalink");
                                Preferences.Remove("vod_selected_content");
                                Preferences.Remove("vod_collection");
                                Preferences.Remove("vod_partner_name");
                                Preferences.Remove("vod_refresh_permalink");
                                Preferences.Remove("vod_viewmodel");

                                Preferences.Set("vod_permalink", title.Replace(" ", "-").ToLower());
                                Preferences.Set("vod_selected_content", SelectedContentJSON);
                                Preferences.Set("vod_collection", VODContentCollectionJSON);
                                Preferences.Set("vod_partner_name", Permalink.Replace("-", " "));
                                Preferences.Set("vod_refresh_permalink", PermalinkCP);
                                Preferences.Set("vod_viewmodel", ViewModelJSON);
                            }

                            else
                            {
                                Preferences.Set("vod_permalink", title.Replace(" ", "-").ToLower());
                                Preferences.Set("vod_selected_content", SelectedContentJSON);
                                Preferences.Set("vod_collection", VODContentCollectionJSON);
                                Preferences.Set("vod_partner_name", Permalink.Replace("-", " "));
                                Preferences.Set("vod_refresh_permalink", PermalinkCP);
                                Preferences.Set("vod_viewmodel", ViewModelJSON);
                            }

                            await Application.Current.MainPage.Navigation.PushAsync(new Login());
                            IsBusyLoading.IsRunning = false;
                            IsBusyLoading.IsVisible = false;
                            Gridlayout.IsVisible = true;
                            Gridlayout.IsEnabled = true;
                            WholePageScrollView.IsEnabled = true;
                        }
                        else
                        {
                            await getTrailers();

                            IsBusyLoading.IsRunning = false;
                            IsBusyLoading.IsVisible = false;
                            loadingIcon.IsVisible = false;
                            Gridlayout.IsEnabled = true;
                            WholePageScrollView.IsEnabled = true;
                            await Application.Current.MainPage.Navigation.PushAsync(new TrailersContentPage(title.ToLower().Replace(" ", "-"), cp,true), true);
                        }
                    }

                }
                catch (Exception ex)
                {
                    loadingIcon.IsVisible = false;
                    IsBusyLoading.IsRunning = false;
                    IsBusyLoading.IsVisible = false;
                    Gridlayout.IsEnabled = true;
                    WholePageScrollView.IsEnabled = true;
                }

            }
            catch (Exception ex)
            {
                loadingIcon.IsVisible = false;
                IsBusyLoading.IsRunning = false;
                IsBusyLoading.IsVisible = false;
                Gridlayout.IsEnabled = true;
                WholePageScrollView.IsEnabled = true;
            }

         }
    }
}
