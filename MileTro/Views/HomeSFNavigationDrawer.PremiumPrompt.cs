/*
 * Runs the premium purchase prompt on the home page. openPremPrompt shows the prompt, reads the
 * "Alacarte" price from /get/subscription-details, writes the BUY NOW text and stores the chosen
 * item as the single entry of ADS. The button stays hidden until that succeeds, so
 * btnPremium_Clicked only runs after ADS[0] holds the item: on iOS it opens TempSubsUI modally,
 * and on other platforms it opens a payment web view built from ADS[0]. checkIfOnProcess and
 * checkIfContentIsBought are separate server checks for a pending transaction and for a finished
 * purchase.
 */
using System;
using System.Net.Http;
using MileTro.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    public partial class HomeSFNavigationDrawer : ContentPage
    {
        /// <summary>
        /// Closing only hides the prompt; openPremPrompt rebuilds its contents on the next call.
        /// </summary>
        void OnTapClose(System.Object sender, System.EventArgs args)
        {
            premiumPrompt.IsVisible = false;
            beam.resetData(beam.FULLVID());
        }

        public async void btnPremium_Clicked(object sender, System.EventArgs e)
        {
            // On iOS the purchase goes through TempSubsUI. Other platforms join ADS[0]'s Email,
            // Name, SubsName, MuviID and MuviName as path segments, in that order.
            if (Device.RuntimePlatform == "iOS")
            {
                await Navigation.PushModalAsync(new TempSubsUI());
            }
            else
            {
                var url = "https://www.payments.example/alacarte-payment/" + ADS[0].Email + "/" + ADS[0].Name + "/" + ADS[0].SubsName + "/" + ADS[0].MuviID + "/" + ADS[0].MuviName;
                await Application.Current.MainPage.Navigation.PushAsync(new PaymentWebView(url));
            }

            // Hidden in both branches, after the navigation call returns.
            premiumPrompt.IsVisible = false;
        }

        /// <summary>
        /// Returns true only when the request succeeds and "msg" lacks "No". For example, a msg
        /// containing "No" gives false, and a non-success status also gives false. This method has
        /// no catch, so exceptions reach the caller.
        /// </summary>
        async System.Threading.Tasks.Task<bool> checkIfOnProcess(string email, string muvi_id, string muvi_name)
        {
            HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/check/existing-transaction?email=" + email + "&muvi_id=" + muvi_id + "&muvi_name=" + muvi_name));
            if (response.IsSuccessStatusCode)
            {
                string res = await response.Content.ReadAsStringAsync();
                var resJson = (JContainer)JsonConvert.DeserializeObject(res);
                var msg = resJson["msg"].ToString();
                if (msg.Contains("No"))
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
        /// Only the status code decides the result; the body is never read.
        /// </summary>
        async System.Threading.Tasks.Task<bool> checkIfContentIsBought(string email, string muviID)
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

        public async void openPremPrompt(string email, string name, string subsName, string muviID, string muviName)
        {
            try
            {
                loader.IsVisible = false;
                // The prompt appears at once with its loader. If the request fails or throws, it
                // stays that way with no buy button.
                premiumPrompt.IsVisible = true;
                HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/get/subscription-details"));

                if (response.IsSuccessStatusCode)
                {
                    string res = await response.Content.ReadAsStringAsync();
                    var resJson = (JContainer)JsonConvert.DeserializeObject(res);
                    string price = "";
                    foreach (JToken item in resJson)
                    {
                        if (item["name"].ToString() == "Alacarte")
                        {
                            price = item["price"].ToString();
                        }
                    }
                    // Floor drops any fraction: a price of "149.50" shows as "BUY NOW! PHP 149".
                    btnPremium.Text = "BUY NOW! PHP " + Math.Floor(Convert.ToDouble(price));
                    // Cleared first so that ADS[0], which btnPremium_Clicked reads, is always the
                    // item from this call.
                    ADS.Clear();
                    ADS.Add(new AlacarteDataStruct()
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
            catch (Exception)
            {

            }
        }
    }
}
