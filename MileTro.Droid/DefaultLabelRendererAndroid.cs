/*
 * Makes the native text view behind each Xamarin.Forms Label selectable and gives it fixed
 * padding.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(MileTro.CustomRenderer.DefaultLabel), typeof(MileTro.Droid.DefaultLabelRendererAndroid))]
namespace MileTro.Droid
{
    public class DefaultLabelRendererAndroid : LabelRenderer
    {
        public DefaultLabelRendererAndroid(Context context) : base(context)
        {

        }

        
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {             

                Control.SetTextIsSelectable(true);
                // Android padding is in raw pixels, so its visible size changes with screen
                // density.
                Control.SetPadding(20, 10, 30, 50);//left, top, right, bottom

            }

        }
    }
}
