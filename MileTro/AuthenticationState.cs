/*
 * Keeps a single static OAuth2 authenticator that any code can reach.
 */
using Xamarin.Auth;

namespace MileTro
{
    public class AuthenticationState
    {
        public static OAuth2Authenticator Authenticator;
    }
}
