/*
 * Loads the XAML layout of the design page, a two-column grid with a PREMIUM label in its left
 * column.
 */
using Xamarin.Forms;
using Syncfusion.XForms.Buttons;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using CarouselView.FormsPlugin.Abstractions;
namespace MileTro
{
	public partial class design : ContentPage
	{
		public design ()
		{
			InitializeComponent ();
		}
		
	}
}
