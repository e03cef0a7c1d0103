/*
 * Builds the provider login page from its XAML and stores the provider name that the caller passes
 * in a public property.
 */
using Xamarin.Forms;
using Syncfusion.XForms.Buttons;
namespace MileTro
{
	public partial class ProviderLoginPage : ContentPage
	{
        public string ProviderName { get; set; }
		public ProviderLoginPage (string _providername)
		{
			InitializeComponent ();

            ProviderName = _providername;
        }

		
	}

  
}
