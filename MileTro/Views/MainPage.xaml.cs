/*
 * Code-behind for the tabbed main page, whose tabs, colors and icons all come from the compiled
 * XAML.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : TabbedPage
    {
        public string newTitle { get; set; }
        public MainPage()
        {
            // Creates the three tab stacks declared in the XAML.
            InitializeComponent();
        }
    }
}
