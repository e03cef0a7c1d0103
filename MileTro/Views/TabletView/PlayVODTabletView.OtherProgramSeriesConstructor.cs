/*
 * Part of the tablet page for on-demand playback: it holds a series-details field and a
 * parameterless constructor that builds the page from its XAML, which is compiled at build time.
 */
using MileTro.CustomControls;
using MileTro.Model;
using MileTro.services;
using MileTro.Services;
using MileTro.Services.DataAccess;
using MileTro.ViewModel;
using FFImageLoading;
using FFImageLoading.Work;
using FormsControls.Base;
using Plugin.InAppBilling;
using Syncfusion.SfListView.XForms;
using Syncfusion.SfPopupLayout.XForms;
using Syncfusion.SfTabView.XForms;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views.TabletView
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayVODTabletView : ContentPage, IAnimationPage
	{
		/// <summary>
		/// Starts as null, so any reader must handle the unset case.
		/// </summary>
		SeriesDetails objSeriesMovieList = null;
		
	

		public PlayVODTabletView()
		{
			// Creates the XAML-declared controls; named elements are null until this runs.
			InitializeComponent ();
		}

	}
}
