/*
 * Declares state for the video page as fields only: eight observable collections of content items
 * and an integer tab position that starts at zero. Nothing here fills or reads them.
 */
using MileTro.Interfaces;
using MileTro.Models;
using FormsControls.Base;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VODVideoPage : ContentPage, IAnimationPage
    {
        /// <summary>
        /// This field and the seven collection fields below have no initializer, so each stays null
        /// until it is assigned.
        /// </summary>
        ObservableCollection<ContentCollection> colborationListData;
        ObservableCollection<ContentCollection> _latestMovielistdata;
        ObservableCollection<ContentCollection> _thisWeekMostPopular;
        ObservableCollection<ContentCollection> _actionMovies;
        ObservableCollection<ContentCollection> _adventureMovies;
        ObservableCollection<ContentCollection> _olderMovies;
        ObservableCollection<ContentCollection> _recentMovies;
        ObservableCollection<ContentCollection> _d9Multi;
        /// <summary>
        /// Explicitly set to zero, which is also the default for an int field.
        /// </summary>
        int _previousPositionTabPosition = 0;
    }
}
