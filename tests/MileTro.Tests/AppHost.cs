using System;
using System.IO;
using System.Linq;
using Android.App;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MileTro.Tests
{
    // Starts the API stand-in once, and the app as Android does (MainActivity), on a clean device.
    public static class AppHost
    {
        public static readonly BeamApi.Server Api;
        public static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        static AppHost()
        {
            // The device's clock reads early afternoon, away from the channels' 00:30-05:30 off-air hours, which
            // only the off-air tests enter (by moving the window).
            int offset = (14 - DateTime.UtcNow.Hour + 36) % 24 - 12;
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
            TimeZoneInfo.ClearCachedData();
            Environment.SetEnvironmentVariable("MILETRO_DATA_DIR", Path.Combine(Path.GetTempPath(), "miletro-tests-" + Guid.NewGuid().ToString("N")));
            Api = BeamApi.Server.Start(port: 0, dataFile: null);
            App.apiLink = Api.BaseUrl;
        }

        // Starts the app on a phone or tablet and waits for its home page; userEmail logs that user in first.
        public static Page Start(string idiom = "phone", string userEmail = null)
        {
            ActivityThread.FinishAll();
            MainLoop.Drain();
            MainLoop.ClearErrors();
            Environment.SetEnvironmentVariable("MILETRO_IDIOM", idiom);
            App.subsNowMustOpen = true; // a new process on a device starts with the app's statics fresh
            Preferences.Clear();
            File.Delete(Path.Combine(Environment.GetEnvironmentVariable("MILETRO_DATA_DIR"), "PropertyStore.forms"));
            if (userEmail != null)
                Preferences.Set("UserData", UserData(userEmail));
            ActivityThread.Launch(typeof(MileTro.Droid.MainActivity));
            Assert.True(MainLoop.WaitUntil(() => Platform.CurrentPage is Views.HomeSFNavigationDrawer || Platform.CurrentPage is Views.HomeTabletView, Wait));
            MainLoop.Drain();
            return Platform.CurrentPage;
        }

        // UserData as the login pages store it.
        public static string UserData(string email, bool subscribed = false) => JsonConvert.SerializeObject(new
        {
            Token = "token", UserId = "1", Email = email, Name = email.Split('@')[0], ProfileImage = "",
            IsSubscribed = subscribed ? "1" : "0", IsRated = "1", UniqueID = Guid.NewGuid().ToString("N"), DateCache = DateTime.Now.ToString()
        });

        // Logs in on the login page (phone Login, tablet LogInSignUp) and accepts the answer's alert.
        public static void LogIn(Page login, string email)
        {
            bool phone = login is Views.Account.Login;
            int seen = Platform.Alerts.Count;
            MainLoop.Invoke(() =>
            {
                login.FindByName<Entry>(phone ? "Email" : "LoginEmail").Text = email;
                login.FindByName<Entry>(phone ? "Password" : "LoginPassword").Text = "Password123";
                ((IButtonController)login.FindByName<Button>("LoginButton")).SendPressed();
            });
            AlertArguments alert = null;
            Assert.True(MainLoop.WaitUntil(() => (alert = Platform.Alerts.Skip(seen).FirstOrDefault()) != null, Wait));
            MainLoop.Invoke(() => alert.SetResult(true));
        }

        public static T WaitFor<T>(Func<T> value) where T : class
        {
            T found = null;
            Assert.True(MainLoop.WaitUntil(() => (found = MainLoop.Invoke(value)) != null, Wait));
            return found;
        }
    }
}
