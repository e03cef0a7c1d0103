/*
 * Part of the Xamarin.Forms application class, with a constructor that does nothing beyond the
 * base.
 */
using Xamarin.Forms;
using MileTro.Views;

namespace MileTro
{
    public partial class App : Application
    {
        public App()
        {

        }

    }
}
