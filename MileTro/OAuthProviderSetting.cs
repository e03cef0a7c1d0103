/*
 * Sign-in settings of the social providers that ProviderLoginPage serves (the Android LoginRenderer
 * asks for them): LoginWithProvider gives the Facebook OAuth2 authenticator, LoginWithTwitter the
 * Twitter OAuth1 authenticator.
 */
using System;
using Xamarin.Auth;

namespace MileTro
{
    public class OAuthProviderSetting
    {
        public static string FacebookAppId = "FACEBOOK_APP_ID";
        public static string TwitterConsumerKey = "TWITTER_CONSUMER_KEY";
        public static string TwitterConsumerSecret = "TWITTER_CONSUMER_SECRET";

        /// <summary>
        /// The OAuth2 providers the login pages name; "FaceBook" is the one they send here.
        /// </summary>
        public OAuth2Authenticator LoginWithProvider(string providerName)
        {
            switch (providerName)
            {
                case "FaceBook":
                    return new OAuth2Authenticator(FacebookAppId, "email",
                        new Uri("https://m.facebook.com/dialog/oauth/"),
                        new Uri("http://www.facebook.com/connect/login_success.html"));
                default:
                    return null;
            }
        }

        public OAuth1Authenticator LoginWithTwitter()
        {
            return new OAuth1Authenticator(TwitterConsumerKey, TwitterConsumerSecret,
                new Uri("https://api.twitter.com/oauth/request_token"),
                new Uri("https://api.twitter.com/oauth/authorize"),
                new Uri("https://api.twitter.com/oauth/access_token"),
                new Uri("https://mobile.twitter.com/home"));
        }
    }
}
