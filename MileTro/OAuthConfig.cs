/*
 * Static holders for the home page and the user details, plus an action run after login.
 */
using MileTro.Views;
using System;
using Xamarin.Forms;

namespace MileTro
{
    public class OAuthConfig
    {
        public static HomeSFNavigationDrawer _HomePage;
        private static NavigationPage _NavigationPage;
        /// <summary>
        /// Each read builds a new Action that pushes _HomePage modally, so _HomePage must be
        /// assigned before the action runs.
        /// </summary>
        public static Action SuccessfulLoginAction =>
            new Action(() => Application.Current.MainPage.Navigation.PushModalAsync(_HomePage));

        public static UserDetails User;
    }
}
