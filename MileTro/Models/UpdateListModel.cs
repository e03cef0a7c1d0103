/*
 * Holds one news update for binding. Every setter stores its value and calls RaisePropertyChanged
 * with a literal property name, which notifies PropertyChanged subscribers. All values are plain
 * strings, including Date and Lines, so nothing here formats, parses or validates them.
 */
using System.ComponentModel;

namespace MileTro.Models
{
    public class UpdateListModel : INotifyPropertyChanged
    {
        string image;
        public string Image
        {
            set
            {
                image = value;
                // A literal name has to match the property exactly; a mismatch means bound views
                // never hear about the change.
                RaisePropertyChanged("Image");
            }
            get { return image; }
        }
        private string description;
        public string Description
        {
            set
            {
                description = value;
                RaisePropertyChanged("Description");
            }
            get { return description; }
        }
        private string title;
        public string Title
        {
            set
            {
                title = value;
                RaisePropertyChanged("Title");
            }
            get { return title; }
        }
        private string publisher;
        public string Publisher
        {
            set
            {
                publisher = value;
                RaisePropertyChanged("Publisher");
            }
            get { return publisher; }
        }
        /// <summary>
        /// The date is kept as received text and is not converted to a DateTime here.
        /// </summary>
        private string date;
        public string Date
        {
            set
            {
                date = value;
                RaisePropertyChanged("Date");
            }
            get { return date; }
        }
        private string source;
        public string Source
        {
            set
            {
                source = value;
                RaisePropertyChanged("Source");
            }
            get { return source; }
        }
        /// <summary>
        /// Lines is also stored as text; nothing here splits or counts it.
        /// </summary>
        private string lines;
        public string Lines
        {
            set
            {
                lines = value;
                RaisePropertyChanged("Lines");
            }
            get { return lines; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the handler to a local before the null check, so an unsubscribe between the check
        /// and the call cannot throw. If there are no subscribers, the call is skipped.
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
