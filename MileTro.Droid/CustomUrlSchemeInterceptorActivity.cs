/*
 * Receives the browser redirect that Google sign-in sends to the app's custom URL scheme, passes
 * the redirect address to the pending Xamarin.Auth authenticator, then returns the user to the
 * main activity.
 */
using Xamarin.Auth;

namespace MileTro
{
    [Android.App.Activity(Label = "CustomUrlSchemeInterceptorActivity", NoHistory = true, LaunchMode = global::Android.Content.PM.LaunchMode.SingleTop)]
    [Android.App.IntentFilter(new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
        DataSchemes = new[] { "com.googleusercontent.apps.YOUR-CLIENT-ID-1",
            "com.googleusercontent.apps.YOUR-CLIENT-ID-2" },
        DataPath = "/oauth2redirect")]
    public class CustomUrlSchemeInterceptorActivity : Android.App.Activity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            System.Console.WriteLine("PASOK SA INTERCEPTOR");
            var uri_android = new System.Uri(Intent.Data.ToString());

            // OnPageLoading hands the redirect URI to the authenticator held in
            // AuthenticationState so it can finish the sign-in flow.
            var authenticator = ((WebAuthenticator)AuthenticationState.Authenticator);
            authenticator.OnPageLoading(uri_android);

            // Send the user to the Main Activity
            var intent = new Android.Content.Intent(this, typeof(Droid.MainActivity));

            // NewTask with ClearTop reuses a running main activity and drops activities above it;
            // Finish then removes this interceptor.
            intent.SetFlags(Android.Content.ActivityFlags.NewTask | Android.Content.ActivityFlags.ClearTop);
            StartActivity(intent);
            Finish();
        }
    }
}
