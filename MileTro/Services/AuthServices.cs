/*
 * Answers whether a user is logged in (UserData stored in Preferences) and whether that user's
 * subscription is active, as the pages' own private copies of these checks do.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;

namespace MileTro.Services
{
    public class AuthServices
    {
        public bool CheckIfUserLoggedIn()
        {
            return Preferences.ContainsKey("UserData");
        }

        public bool CheckIfUserLoggedInT()
        {
            return Preferences.ContainsKey("UserData");
        }

        public async Task<bool> CheckIfUserSubscribed()
        {
            try
            {
                JContainer user = (JContainer)JsonConvert.DeserializeObject(Preferences.Get("UserData", "Empty"));
                var response = await App.hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/check_user_subscriptionV2?email=" + Uri.EscapeDataString(user["Email"].ToString())));
                if (!response.IsSuccessStatusCode)
                {
                    return false;
                }
                JObject results = JObject.Parse(await response.Content.ReadAsStringAsync());
                return results["is_subscribed"]?.ToString() == "1";
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
