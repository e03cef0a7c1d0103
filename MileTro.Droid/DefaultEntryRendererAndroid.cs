/*
 * Gives each Xamarin.Forms Entry on Android the entry_default drawable as its native background.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using static Xamarin.Forms.Stepper;


[assembly: ExportRenderer(typeof(MileTro.Droid.CustomRenderer.DefaultEntry), typeof(MileTro.Droid.DefaultEntryRendererAndroid))]
namespace MileTro.Droid
{
    public class DefaultEntryRendererAndroid : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // OldElement is null only on first attachment, so the background is set once per
            // native control.
            if (e.OldElement == null)
            {
                Control.SetBackgroundResource(Resource.Drawable.entry_default);
            }

        }
    }
}
