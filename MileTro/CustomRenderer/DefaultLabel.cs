/*
 * Subclasses the Xamarin.Forms Label with no added behavior, giving a separate type that can be
 * targeted on its own.
 */
namespace MileTro.CustomRenderer
{
    public class DefaultLabel : Xamarin.Forms.Label
    {
        public DefaultLabel()
        {

        }

    }
}
