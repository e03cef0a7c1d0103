/*
 * The phone grid of one content partner's videos (ViewVideoOnDemand's grid buttons open it). A tile
 * opens VODVideoPage after the same gates as the VOD tab: login, the a-la-carte purchase of a
 * pay-per-view title (premium prompt), the DRM single session.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MileTro.Models;
using MileTro.Services;
using MileTro.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VODGridContentPage : ContentPage
    {
        AuthServices authServices = new AuthServices();
        DRM drm = new DRM();
        /// <summary>
        /// The full VOD collection, passed on unchanged to VODVideoPage.
        /// </summary>
        ObservableCollection<NewVideoOnDemandObject> vodContentCollection;
        /// <summary>
        /// Holds the single pending à-la-carte purchase. openPremPrompt fills it and
        /// btnPremium_Clicked reads its first entry.
        /// </summary>
        List<AlacarteDataStruct> ads = new List<AlacarteDataStruct>();
        string header;

        public VODListViewModel ViewModel { get; set; }

        /// <summary>
        /// partnerVideos fill the grid. header titles the page and is forwarded, together with
        /// vodContentCollection and the view model, when a tile opens the player.
        /// </summary>
        public VODGridContentPage(string header, ObservableCollection<NewVideoOnDemandObject> partnerVideos,
                                  ObservableCollection<NewVideoOnDemandObject> vodContentCollection, VODListViewModel viewModel)
        {
            InitializeComponent();
            this.header = header;
            this.vodContentCollection = vodContentCollection;
            ViewModel = viewModel;
            HeaderTitle.Text = header;
            VODContentPartnerCollection.ItemsSource = partnerVideos;
        }

        void BackCommand(object sender, EventArgs args)
        {
            Navigation.PopAsync(true);
        }

        /// <summary>
        /// The gates run in order. A user who is not logged in is sent to Login and nothing else
        /// runs. A pay-per-view title for a user whose IsSubscribed is "0" gets an à-la-carte
        /// check; that request is sent only in this case, and its failure opens the premium prompt.
        /// An active DRM status shows the generic prompt. Otherwise the tracking values are stored
        /// and VODVideoPage opens with a one-item selection.
        /// </summary>
        async void ContentPartnersVideoGridView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            var video = (NewVideoOnDemandObject)e.ItemData;
            if (!authServices.CheckIfUserLoggedIn())
            {
                await Navigation.PushAsync(new Account.Login(), true);
                return;
            }
            activityIndicator.IsVisible = activityIndicator.IsRunning = true;
            try
            {
                JContainer user = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
                if (video.IsPpv && user["IsSubscribed"].ToString().Equals("0")
                    && !(await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/check/alacarte?email=" + user["Email"] + "&muviID=" + video.MuviID))).IsSuccessStatusCode)
                {
                    openPremPrompt(user["Email"].ToString(), user["Name"].ToString(), video.MuviID, video.VideoTitle);
                }
                else if (await drm.checkDrmStatus())
                {
                    drm.openGenericPrompt(false, false);
                }
                else
                {
                    Application.Current.Properties["VODGATrackingID"] = video.VODGATrackingID;
                    Application.Current.Properties["VODGAVideoTitle"] = video.VideoTitle;
                    var selected = new ObservableCollection<NewVideoOnDemandObject> { video };
                    await Navigation.PushAsync(new VODVideoPage(video.Permalink, selected, vodContentCollection, header, video.Genre, ViewModel), true);
                }
            }
            finally
            {
                // Runs on every path, including exceptions, so the spinner never stays on.
                activityIndicator.IsVisible = activityIndicator.IsRunning = false;
            }
        }

        /// <summary>
        /// Shows the prompt first, then fetches the plans. The button price comes from the plan
        /// named "Alacarte" and is floored, so 49.99 becomes "BUY NOW! PHP 49". On a failed request
        /// it returns before filling ads and before showing the button.
        /// </summary>
        async void openPremPrompt(string email, string name, string muviID, string muviName)
        {
            premiumPrompt.IsVisible = true;
            var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/get/subscription-details"));
            if (!response.IsSuccessStatusCode)
                return;
            foreach (JToken sub in (JContainer)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync()))
            {
                if (sub["name"].ToString() == "Alacarte")
                    btnPremium.Text = "BUY NOW! PHP " + Math.Floor(Convert.ToDouble(sub["price"].ToString())).ToString();
            }
            // The list is cleared first so that it only ever holds this one purchase.
            ads.Clear();
            ads.Add(new AlacarteDataStruct { Email = email, Name = name, SubsName = "Alacarte", MuviID = muviID, MuviName = muviName });
            premPromptLoader.IsVisible = premPromptLoader.IsRunning = false;
            btnPremium.IsVisible = true;
        }

        /// <summary>
        /// Builds the payment path from the stored entry in this order: email, name, plan, MuviID,
        /// title. It needs openPremPrompt to have completed, since ads[0] must exist.
        /// </summary>
        async void btnPremium_Clicked(object sender, EventArgs e)
        {
            premiumPrompt.IsVisible = false;
            string link = "https://www.streaming-payments.example/alacarte-payment/" + ads[0].Email + "/" + ads[0].Name + "/" + ads[0].SubsName + "/" + ads[0].MuviID + "/" + ads[0].MuviName;
            await Navigation.PushAsync(new PaymentWebView(link));
        }

        /// <summary>
        /// Closes the prompt without touching ads; the next openPremPrompt call replaces the entry
        /// anyway.
        /// </summary>
        void OnTapClose(object sender, EventArgs args)
        {
            premiumPrompt.IsVisible = false;
        }
    }
}
