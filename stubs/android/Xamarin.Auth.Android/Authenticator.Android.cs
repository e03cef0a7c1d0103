// Stands in for the Android part of Xamarin.Auth: the sign-in screen an authenticator hands to StartActivity.
// Showing it signs in the person of the Xamarin.Auth stand-in's setting, as the Forms presenter does.
using Android.Content;

namespace Xamarin.Auth
{
    public static class AuthenticatorAndroidExtensions
    {
        public static Intent GetUI(this Authenticator authenticator, Context context)
        {
            new Presenters.OAuthLoginPresenter().Login(authenticator);
            return new Intent("xamarin.auth.LOGIN");
        }
    }
}
