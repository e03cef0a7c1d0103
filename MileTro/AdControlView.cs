/*
 * A banner ad slot in a page; the Android AdViewRenderer shows a native banner in it.
 */
using Xamarin.Forms;

namespace MileTro
{
    public class AdControlView : View
    {
    }
}
