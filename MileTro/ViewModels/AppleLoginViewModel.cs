/*
 * Binding context of the login pages on iOS: IsAppleSignInAvailable shows the Apple button only where an
 * IAppleSignInService is registered and available; SignInWithAppleCommand signs in with Apple, keeps the
 * Apple user id for App.OnStart's credential check, then logs in through /auth/social-auth and stores
 * UserData as the other social logins do.
 */
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using static MileTro.Views.Account.Login;

namespace MileTro.ViewModels
{
    public class AppleLoginViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Resolved once in the constructor. It is null when no IAppleSignInService is registered
        /// on the platform, and IsAppleSignInAvailable checks for that.
        /// </summary>
        readonly IAppleSignInService appleSignInService;
        bool isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        public AppleLoginViewModel()
        {
            // DependencyService.Get returns null when there is no registration, so this line does
            // not throw on platforms without Apple sign-in.
            appleSignInService = DependencyService.Get<IAppleSignInService>();
            SignInWithAppleCommand = new Command(async () => await SignInWithAppleAsync());
        }

        public ICommand SignInWithAppleCommand { get; }

        /// <summary>
        /// Also guards SignInWithAppleAsync, so the command does nothing where the service is
        /// missing or reports itself unavailable.
        /// </summary>
        public bool IsAppleSignInAvailable => appleSignInService != null && appleSignInService.IsAvailable;

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsBusy)));
            }
        }

        async Task SignInWithAppleAsync()
        {
            if (!IsAppleSignInAvailable)
                return;
            IsBusy = true;
            try
            {
                // A null account ends the attempt quietly; the finally block still clears IsBusy.
                var account = await appleSignInService.SignInAsync();
                if (account == null)
                    return;
                // The Apple id and both flags are stored before the server call, so they stay set
                // even if /auth/social-auth fails afterwards.
                await SecureStorage.SetAsync(App.AppleUserIdKey, account.UserId);
                Preferences.Set(App.LoggedInKey, true);
                Preferences.Set("AppleIdRecorded", true);

                var postString = new StringContent(JsonConvert.SerializeObject(new { id = account.UserId, email = account.Email, fullname = account.Name, from = "On Login Apple" }));
                var response = await App.hTTPClient.PostAsync(App.apiLink + "/auth/social-auth", postString);
                // The body is parsed before the status check so that its "msg" can be shown in the
                // failure alert.
                JContainer details = (JContainer)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                if (!response.IsSuccessStatusCode)
                {
                    await Application.Current.MainPage.DisplayAlert("Failed", details["msg"].ToString(), "OK");
                    return;
                }
                string email = (string)details["email"];
                // Both flags come only from the HTTP status of these calls, not from their bodies.
                // IsRated becomes "1" or "", and "" is the value OpenRating tests before it shows
                // the rating prompt.
                var subscribed = await App.hTTPClient.GetAsync(App.apiLink + "/auth/check_user_subscriptionV2?email=" + Uri.EscapeDataString(email));
                var rated = await App.hTTPClient.GetAsync(App.apiLink + "/auth/check_user_rating?email=" + Uri.EscapeDataString(email));
                Preferences.Set("UserData", JsonConvert.SerializeObject(new LoginDetails
                {
                    Token = (string)details["token"],
                    UserId = (string)details["userid"],
                    Email = email,
                    Name = (string)details["nick_name"],
                    ProfileImage = (string)details["profile_image"],
                    IsSubscribed = subscribed.IsSuccessStatusCode ? "1" : "0",
                    IsRated = rated.IsSuccessStatusCode ? "1" : "",
                    UniqueID = DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999),
                    DateCache = DateTime.Now.ToString()
                }));
                // Only reached after UserData is written, so the root page sees the user as logged
                // in.
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on every exit path, including the early returns and a swallowed exception.
                IsBusy = false;
            }
        }
    }
}
