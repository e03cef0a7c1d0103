/*
 * A Label subclass with an empty constructor and no added behavior.
 */
using Xamarin.Forms;

namespace MileTro
{
    public class CustomLabel : Label
    {
        public CustomLabel()
        {
        }
    }
}
