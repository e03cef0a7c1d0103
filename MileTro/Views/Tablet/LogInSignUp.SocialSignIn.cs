using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using FFImageLoading.Transformations;
using Xamarin.Essentials;
using System.Net.Http.Headers;
using Plugin.InAppBilling;
using Syncfusion.XForms.TabView;
using System.Linq;
using static MileTro.App;
using Syncfusion.XForms.Buttons;
using Xamarin.Auth;

namespace MileTro.Views.Tablet
{
#if ORIGINAL_DUPLICATE // the attribute stands on LogInSignUp.cs
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class LogInSignUp : ContentPage, FormsControls.Base.IAnimationPage
    {
        public LogInSignUp ()
		{
			InitializeComponent ();			
			
        }

       async void OnSignInClicked(object s, AuthenticatorCompletedEventArgs ea)
        {
            bool isSuccessfull = false;
            string errMsg = "";
            try
            {
                var builder = new StringBuilder();
                if (ea.Account != null && ea.Account.Properties != null)
                {
                    builder.Append("Token = ").AppendLine(ea.Account.Properties["access_token"] + " ");

                    HttpClientHandler handler = new HttpClientHandler();
                    HttpResponseMessage hresponse;
                    using (HttpClient hclient = new HttpClient(handler))
                    {
                        hclient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                        hresponse = await hclient.GetAsync(new Uri("https://www.googleapis.com/plus/v1/people/me?access_token=" + ea.Account.Properties["access_token"]));
                    }

                    if (hresponse.IsSuccessStatusCode)
                    {
                        try
                        {
                            var uset = (JContainer)JsonConvert.DeserializeObject(await hresponse.Content.ReadAsStringAsync());
                            string platform = "On Login Google";
                            HttpResponseMessage response = await hTTPClient.PostAsync(App.apiLink + "/auth/social-auth", new StringContent(JsonConvert.SerializeObject(new { ID = (string)uset["id"], 
                                email = (string)uset["emails"][0]["value"], nick_name = (string)uset["displayName"] , platform = platform })));

                            if (response.IsSuccessStatusCode)
                            {
                                var res = (JContainer)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                                System.Console.WriteLine("PASOK SA LOGIN");

                                var sub = await hTTPClient.GetAsync(App.apiLink + "/auth/check_user_subscriptionV2?email=" + Uri.EscapeDataString(res["email"].ToString()));
                                string sub_status = "0";
                                if (sub.IsSuccessStatusCode)
                                {
                                    sub_status = "1";
                                }

                                string rating_status = "";

                                HttpResponseMessage ratingResponse = await hTTPClient.GetAsync(new Uri(App.apiLink + "/auth/check_user_rating?email=" + Uri.EscapeDataString(res["email"].ToString())));
                                var resrate = (JContainer)JsonConvert.DeserializeObject(await ratingResponse.Content.ReadAsStringAsync());
                                if (ratingResponse.IsSuccessStatusCode)
                                {
                                    rating_status = "1";
                                }

                                LoginDetails login_info = new LoginDetails
                                {
                                    Token = (string)res["token"],
                                    UserId = (string)res["userid"],
                                    Email = (string)res["email"],
                                    Name = (string)res["nick_name"],
                                    ProfileImage = (string)res["profile_image"],
                                    IsSubscribed = sub_status,
                                    IsRated = rating_status,
                                    DateCache = DateTime.Now.ToString(),
                                    UniqueID = generateUniqueID(),
                                };

                                var json = JsonConvert.SerializeObject(login_info);


                                Preferences.Remove("UserData");
                                Preferences.Set("UserData", json);
                            }//DISPLAY MSG ERROR OTHERWISE
                            else
                            {
                                var res = (JContainer)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                                errMsg = res["msg"].ToString();
                                isSuccessfull = true;                               
                            }
                        }
                        catch (Exception ex)
                        {
                            errMsg = ex.Message;
                            isSuccessfull = true;
                           
                        }
                        finally
                        {
                            IsBusy = false;
                            if (isSuccessfull)
                            {
                                await DisplayAlert("Failed", errMsg, "OK");
                                SocialLoginButtons.IsEnabled = true;
                            }
                            if (!isSuccessfull)
                            {
                                await Application.Current.MainPage.Navigation.PopAsync();
                                SocialLoginButtons.IsEnabled = true;
                                await Application.Current.MainPage.Navigation.PopToRootAsync();
                            }
                        }
                    }
                    else
                    {
                        SocialLoginButtons.IsEnabled = true;
                    }
                }
                else
                {
                    builder.Append("Not authenticated ").AppendLine("Account.Properties does not exist");
                    IsBusy = false;
                    SocialLoginButtons.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                SocialLoginButtons.IsEnabled = true;
                await DisplayAlert("Failed", ex.Message, "OK");

            }

        }

        void OnSignInError(object s, AuthenticatorErrorEventArgs ea)
        {
            var builder = new StringBuilder();
            builder.Append("Error = ").AppendLine(ea.Message + " ");

            DisplayAlert("Authentication Error", builder.ToString(), "OK");
            IsBusy = false;

            SocialLoginButtons.IsEnabled = true;

        }

        public class loginSocialMediaInfo
        {
            public string email { get; set; }
        }

        public class UserInfo
        {
            public List<string> data { get; set; }
        }

        public class LoginDetails
        {
            public string Token { get; set; }
            public string UserId { get; set; }
            public string Email { get; set; }
            public string Name { get; set; }
            public string ProfileImage { get; set; }
            public string IsSubscribed { get; set; }
            public string IsRated { get; set; }
            public string DateCache { get; set; }
            public string UniqueID { get; set; }

        }
    }
}
