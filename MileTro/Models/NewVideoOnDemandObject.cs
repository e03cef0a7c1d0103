/*
 * Holds one on-demand video's display data for data binding: each property setter writes its
 * backing field and then calls OnPropertyChanged, which raises PropertyChanged so bound
 * Xamarin.Forms views pick up the new value. No setter validates or compares values, so any
 * assignment is stored and announced, including null or a repeat of the current value. Properties
 * can be set in any order after construction.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace MileTro.Models
{
    /// <summary>
    /// Implements INotifyPropertyChanged, so a view bound to an instance refreshes whenever a
    /// property is reassigned after binding, not only at first bind.
    /// </summary>
    public class NewVideoOnDemandObject: INotifyPropertyChanged
    {
		private string _imageUrl;
		private string _permalink;
		private string _videoTitle;
		/// <summary>
		/// Stays at DateTime.MinValue until DateUpload is set, because the constructor assigns
		/// nothing.
		/// </summary>
		private System.DateTime _dateUpload;
		/// <summary>
		/// Starts at zero, and nothing here bounds it, so a negative count is stored as given.
		/// </summary>
		private int _viewCount;
		/// <summary>
		/// This is the Xamarin.Forms Color struct, so it holds default(Color) until BorderColor is
		/// set.
		/// </summary>
		private Color _borderColor;
		private bool _isPpv;
		private string _muviID;
		private string _genre;
		private string _vodGATrackingID;
		private string _name;
		private string _description;
		private string _director;
		private string _cast;
		private string _episodeGenre;
		private string _muviUniqueID;
		private string _movieStreamUniqueID;

		/// <summary>
		/// The constructor is empty, so every string field starts as null, IsPpv as false and
		/// ViewCount as zero.
		/// </summary>
		public NewVideoOnDemandObject()
        {
            
        }

		public string ImageUrl
        {
            get
            {
                return _imageUrl;
            }
            set
            {
                _imageUrl = value;
                // The name is passed with nameof, which overrides the CallerMemberName default in
                // OnPropertyChanged. If the property is renamed, nameof follows the rename, so the
                // raised name still matches.
                OnPropertyChanged(nameof(ImageUrl));
            }
        }
        public string Permalink
        {
            get
            {
                return _permalink;
            }
            set
            {
                _permalink = value;
                OnPropertyChanged(nameof(Permalink));
            }
        }
        public string VideoTitle
        {
            get
            {
                return _videoTitle;
            }
            set
            {
                _videoTitle = value;
                OnPropertyChanged(nameof(VideoTitle));
            }
        }
        public System.DateTime DateUpload
        {
            get
            {
                return _dateUpload;
            }
            set
            {
                _dateUpload = value;
                OnPropertyChanged(nameof(DateUpload));
            }
        }
        public int ViewCount
        {
            get
            {
                return _viewCount;
            }
            set
            {
                _viewCount = value;
                OnPropertyChanged(nameof(ViewCount));
            }
        }
        public Color BorderColor
		{
			get
			{
				return _borderColor;
			}
			set
			{
				_borderColor = value;
                // Raised on every assignment, so a bound element redraws even when the same color
                // is set again.
                OnPropertyChanged(nameof(BorderColor));
            }
        }
        public bool IsPpv
        {
            get
            {
                return _isPpv;
            }
            set
            {
                _isPpv = value;
                OnPropertyChanged(nameof(IsPpv));
            }
        }
        public string MuviID
        {
            get
            {
                return _muviID;
            }
            set
            {
                _muviID = value;
                OnPropertyChanged(nameof(MuviID));
            }
        }
        public string Genre
        {
            get
            {
                return _genre;
            }
            set
            {
                _genre = value;
                OnPropertyChanged(nameof(Genre));
            }
        }
        public string VODGATrackingID
        {
            get
            {
                return _vodGATrackingID;
            }
            set
            {
                _vodGATrackingID = value;
                OnPropertyChanged(nameof(VODGATrackingID));
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
        public string Director
        {
            get
            {
                return _director;
            }
            set
            {
                _director = value;
                OnPropertyChanged(nameof(Director));
            }
        }
        public string Cast
        {
            get
            {
                return _cast;
            }
            set
            {
                _cast = value;
                OnPropertyChanged(nameof(Cast));
            }
        }
        public string EpisodeGenre
        {
            get
            {
                return _episodeGenre;
            }
            set
            {
                _episodeGenre = value;
                OnPropertyChanged(nameof(EpisodeGenre));
            }
        }
        public string MuviUniqueID
        {
            get
            {
                return _muviUniqueID;
            }
            set
            {
                _muviUniqueID = value;
                OnPropertyChanged(nameof(MuviUniqueID));
            }
        }
        public string MovieStreamUniqueID
        {
            get
            {
                return _movieStreamUniqueID;
            }
            set
            {
                _movieStreamUniqueID = value;
                OnPropertyChanged(nameof(MovieStreamUniqueID));
            }
        }

        /// <summary>
        /// Null until a binding or other listener subscribes; OnPropertyChanged allows for that.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// All setters raise through this method. When it is called without an argument,
        /// CallerMemberName fills in the calling member's name.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string name = "")
        {
            // The null-conditional call reads the event once, so with no subscribers it does
            // nothing instead of throwing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
