/*
 * An internal TabbedPage subclass with no added behavior, giving a distinct type that can be
 * targeted separately.
 */
using Xamarin.Forms;

namespace MileTro.CustomRenderer
{
    internal class DefaultTabbedPage : TabbedPage
    {
        public DefaultTabbedPage()
        {
        }
    }
}
