/*
 * Android side of IStatusBar: hides or shows the status bar through the activity window's
 * full-screen flag.
 */
using Android.Views;
using MileTro.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(StatusBar))]
namespace MileTro.Droid
{
    public class StatusBar : IStatusBar
    {
        public void HideStatusBar()
        {
            ((Android.App.Activity)Forms.Context).Window.AddFlags(WindowManagerFlags.Fullscreen);
        }

        public void ShowStatusBar()
        {
            ((Android.App.Activity)Forms.Context).Window.ClearFlags(WindowManagerFlags.Fullscreen);
        }
    }
}
