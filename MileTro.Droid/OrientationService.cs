/*
 * Registered through the assembly Dependency attribute so shared Xamarin.Forms code can resolve
 * it; it fixes the current Android activity's screen orientation.
 */
using Android.Content.PM;
using MileTro.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(OrientationService))]
namespace MileTro.Droid
{
    public class OrientationService : IOrientationService
    {
        /// <summary>
        /// The cast throws if Forms.Context is not an Activity.
        /// </summary>
        public void Landscape()
        {
            ((Android.App.Activity)Forms.Context).RequestedOrientation = ScreenOrientation.Landscape;
        }

        public void Portrait()
        {
            ((Android.App.Activity)Forms.Context).RequestedOrientation = ScreenOrientation.Portrait;
        }
    }
}
