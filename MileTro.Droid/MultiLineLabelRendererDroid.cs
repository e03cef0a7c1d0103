/*
 * Renders MultiLineLabel on Android by turning its Lines value into a fixed native line count,
 * with text justified between words.
 */
using Android.Content;
using MileTro.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(MultiLineLabel), typeof(MileTro.Droid.MultiLineLabelRendererDroid))]
namespace MileTro.Droid
{
    public class MultiLineLabelRendererDroid : LabelRenderer
    {
        public MultiLineLabelRendererDroid(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            var view = (MultiLineLabel)Element;
            if (view != null && view.Lines != -1)
            {
                Control.SetSingleLine(false);
                Control.SetLines(view.Lines);
                Control.JustificationMode = Android.Text.JustificationMode.InterWord;
            }
        }
    }
}
