/*
 * Subclasses the Xamarin.Forms Entry with no added behavior, giving a separate type that can be
 * targeted on its own.
 */
namespace MileTro.Droid.CustomRenderer
{
    public class DefaultEntry :Xamarin.Forms.Entry
    {
        public DefaultEntry()
        {

        }
    }
}
