/*
 * The app's start on Android: sets up Forms and the analytics service, then loads the shared app.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace MileTro.Droid
{
    // SingleTop: the sign-in redirect (CustomUrlSchemeInterceptorActivity, ClearTop) comes back to this running
    // activity and its app instead of starting a new one.
    [Activity(Label = "MileTro", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            GAService.GetGASInstance().Initialize_NativeGAS(this);
            LoadApplication(new App());
        }
    }
}
