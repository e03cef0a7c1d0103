/*
 * The members the channel and banner taps of the main piece use: the chosen live object, the web
 * player's layout, and the a-la-carte data the purchase popup offers when access is refused.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using MileTro.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MileTro.Views.TabletView
{
    public partial class LiveTvTabletView : ContentView
    {
        bool IsPageLoaded, IsLoaded;

        /// <summary>
        /// The channel or banner the last tap chose: what the web player shows or the popup offers.
        /// </summary>
        UnivLiveTvModel liveObject;

        void setLiveObject(string imageUrl, string videoUrl, string channelName, string permalink, bool isPremium, string description)
        {
            liveObject = new UnivLiveTvModel
            {
                ImageUrl = imageUrl,
                BannerUrl = imageUrl,
                VideoUrl = videoUrl,
                LiveChannelName = channelName,
                Permalink = permalink,
                Description = description,
                ChannelStatus = isPremium ? "PREMIUM" : "WATCHING NOW",
                ColorStatus = "#ff4040",
                OutlineColor = Color.FromHex("#ff4040")
            };
            ImageUrl = imageUrl;
        }

        /// <summary>
        /// Gives the web player the top of the screen (16:9 of the width) and scrolls up to it.
        /// </summary>
        void VideoPlayerLayoutMethod()
        {
            webview.HeightRequest = Application.Current.MainPage.Width / 1.78;
            LiveContent.ScrollToAsync(0, 0, true);
        }

        /// <summary>
        /// Fills the a-la-carte purchase (user, title, muvi id) of the item the popup offers, and the
        /// buy button with the "Alacarte" price. A guest gets no purchase data.
        /// </summary>
        async Task getAlaCarteDataStruct()
        {
            ads.Clear();
            if (!Preferences.ContainsKey("UserData"))
            {
                return;
            }
            try
            {
                JContainer user = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
                ads.Add(new AlacarteDataStruct
                {
                    Email = user["Email"].ToString(),
                    Name = user["Name"].ToString(),
                    SubsName = "Alacarte",
                    MuviID = ThisIsMuviID,
                    MuviName = PopupVideoTitle
                });
                HttpResponseMessage response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/get/subscription-details"));
                if (response.IsSuccessStatusCode)
                {
                    foreach (var plan in (JContainer)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync()))
                    {
                        if (plan["name"].ToString() == "Alacarte")
                        {
                            AlacartePrice = plan["price"].ToString();
                            btnPremium.Text = "BUY NOW! PHP " + Math.Floor(Convert.ToDouble(AlacartePrice)).ToString();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
