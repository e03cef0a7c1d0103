/*
 * A WebView subclass with an empty constructor and no added behavior.
 */
using Xamarin.Forms;

namespace MileTro
{
    public class CustomWebview : WebView
    {
        public CustomWebview()
        {
        }
    }
}
