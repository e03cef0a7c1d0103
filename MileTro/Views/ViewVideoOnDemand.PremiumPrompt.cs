/*
 * Fills in and shows the premium purchase prompt for one title. On Android the "Alacarte" price
 * comes from the server's subscription list; on iOS it comes from the in-app billing store. Both
 * paths set the buy button text, replace adsList with one AlacarteDataStruct built from the
 * arguments, hide premPromptLoader and reveal btnPremium. The tile, partner-page and Watch Now
 * handlers call it when a pay-per-view title has not been bought. On any other platform the method
 * does nothing.
 */
using System;
using System.Net.Http;
using MileTro.Controls;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;
using FFImageLoading.Forms;
using Syncfusion.SfRating.XForms;
using Syncfusion.ListView.XForms;
using FormsControls.Base;
using Plugin.Connectivity;
using FFImageLoading.Transformations;
using Syncfusion.XForms.Buttons;
using System.ComponentModel;
using Syncfusion.ListView.XForms.Control.Helpers;
using Plugin.InAppBilling;

namespace MileTro.Views
{
    public partial class ViewVideoOnDemand : ContentView, INotifyPropertyChanged
    {
        /// <summary>
        /// The method is async void, so callers do not wait for it, and exceptions end up in its
        /// own catches.
        /// </summary>
        public async void openPremiumPrompt(string email, string name, string subsName, string muviID, string muviName)
        {
            if (Device.RuntimePlatform == "Android")
            {
                try
                {
                    // On Android the prompt shows before the request, so it stays visible while
                    // the price loads. On iOS it shows only after the price is known.
                    premiumPrompt.IsVisible = true;

                    var subsPL = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/get/subscription-details"));

                    // A non-success status skips everything below, so the button stays hidden.
                    if (subsPL.IsSuccessStatusCode)
                    {
                        var SubsPlanJSON = await subsPL.Content.ReadAsStringAsync();

                        JContainer spl = (JContainer)JsonConvert.DeserializeObject(SubsPlanJSON);


                        string alacart = "";
                        foreach (var item in spl)
                        {
                            if (item["name"].ToString() == "Alacarte")
                            {
                                alacart = item["price"].ToString();
                            }
                        }

                        // Math.Floor drops the fraction: a price of "149.50" gives "BUY NOW! PHP
                        // 149".
                        btnPremium.Text = "BUY NOW! PHP " + Math.Floor(Convert.ToDouble(alacart)).ToString();


                        // Clearing first keeps adsList at one entry, the purchase data for this
                        // title.
                        adsList.Clear();
                        adsList.Add(new Models.AlacarteDataStruct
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
            else if (Device.RuntimePlatform == "iOS")
            {
                var billing = CrossInAppBilling.Current;
                try
                {

                    var productIds = new string[] { "Alacarte" };
                    // A failed connection returns at once, and the finally block still
                    // disconnects.
                    var connected = await billing.ConnectAsync();
                    if (!connected)
                    {
                        //connection error
                        return;
                    }

                    // Alacarte is requested as a subscription-type product.
                    var items = await billing.GetProductInfoAsync(ItemType.Subscription, productIds);

                    var currency = new char[] { '₱', '$' };

                    foreach (var item in items)
                    {

                        if (item.ProductId == "Alacarte")
                        {

                            btnPremium.Text = "BUY NOW! " + item.LocalizedPrice;

                            SubsPlan = item.ProductId;

                            // Trim removes only leading and trailing ₱ or $ characters, so
                            // "₱149.00" becomes "149.00". Spaces or other symbols stay.
                            AlacartePrice = item.LocalizedPrice.Trim(currency);
                        }
                    }

                    adsList.Clear();
                    adsList.Add(new Models.AlacarteDataStruct
                    {
                        Email = email,
                        Name = name,
                        SubsName = subsName,
                        MuviID = muviID,
                        MuviName = muviName
                    });

                    premPromptLoader.IsVisible = false;
                    premPromptLoader.IsRunning = false;

                    premiumPrompt.IsVisible = true;
                    btnPremium.IsVisible = true;
                }
                catch (InAppBillingPurchaseException purchaseEx)
                {

                    string message = String.Empty;

                    // Four PurchaseError values map to a message, and any other value leaves it
                    // empty. Either way the method ends here.
                    switch (purchaseEx.PurchaseError)
                    {
                        case PurchaseError.AppStoreUnavailable:
                            message = "Currently the app store seems to be unavailable. Try again later.";
                            break;
                        case PurchaseError.BillingUnavailable:
                            message = "Billing seems to be unavailable, please try again later.";
                            break;
                        case PurchaseError.PaymentInvalid:
                            message = "Payment seems to be invalid, please try again.";
                            break;
                        case PurchaseError.PaymentNotAllowed:
                            message = "Payment does not seem to be enabled/allowed, please try again.";
                            break;
                    }

                    if (!String.IsNullOrWhiteSpace(message))
                    {
                        return;
                    }

                }
                catch (Exception ex)
                {
                    return;
                }
                finally
                {
                    // This runs after success, the early return and both catches, so the billing
                    // connection opened above is always closed.
                    await billing.DisconnectAsync();
                }
            }
        }
    }
}
