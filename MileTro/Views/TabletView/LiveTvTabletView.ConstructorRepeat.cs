/*
 * Supplies the parameterless constructor for a content view whose layout is compiled from XAML.
 */
using MileTro.Models.TvModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveTvTabletView : ContentView
    {
        public LiveTvTabletView ()
		{
			// Builds the elements declared in XAML; named element fields stay null until this
			// runs.
			InitializeComponent ();
		}
	}
}
