/*
 * Holds one trailer's display data for binding. Each setter stores its value and calls
 * RaisePropertyChanged with the property name written as a string literal, which notifies any
 * PropertyChanged subscribers. Permalink and FullVideoPermalink are separate fields, set
 * independently of each other.
 */
using System.ComponentModel;

namespace MileTro.Models
{
    using System.ComponentModel;

    public class TrailerListInfo : INotifyPropertyChanged
    {
        string imageUrl;
        public string ImageUrl
        {
            set
            {
                imageUrl = value;
                // The name is a literal string, so renaming the property without editing this text
                // makes bindings miss the change.
                RaisePropertyChanged("ImageUrl");
            }
            get { return imageUrl; }
        }
        private string videoName;
        public string VideoName
        {
            set
            {
                videoName = value;
                RaisePropertyChanged("VideoName");
            }
            get { return videoName; }
        }
        /// <summary>
        /// The duration is kept as text, so nothing here parses it or checks its range.
        /// </summary>
        private string videoDuration;
        public string VideoDuration
        {
            set
            {
                videoDuration = value;
                RaisePropertyChanged("VideoDuration");
            }
            get { return videoDuration; }
        }

        private string permalink;
        public string Permalink
        {
            set
            {
                permalink = value;
                RaisePropertyChanged("Permalink");
            }
            get { return permalink; }
        }

        private string videoUrl;
        public string VideoUrl
        {
            get
            {
                return videoUrl;
            }
            set
            {
                videoUrl = value;
                RaisePropertyChanged("VideoUrl");
            }
            
        }
        private string fullVideoPermalink;
        public string FullVideoPermalink
        {
            get
            {
                return fullVideoPermalink;
            }
            set
            {
                fullVideoPermalink = value;
                RaisePropertyChanged("FullVideoPermalink");
            }
        }
        private string genre;
        public string Genre
        {
            get
            {
                return genre;
            }
            set
            {
                genre = value;
                RaisePropertyChanged("Genre");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the event to a local before the null check, so a subscriber removed between the
        /// check and the call cannot cause a NullReferenceException. If no one is subscribed, the
        /// method does nothing.
        /// </summary>
        private void RaisePropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
