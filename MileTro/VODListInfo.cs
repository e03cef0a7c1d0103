/*
 * Holds one video list entry as bindable data. Each property setter stores the value in its
 * private backing field and then raises PropertyChanged with the property's name, so any bound
 * view refreshes. Setters raise the event even when the new value equals the old one.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace MileTro
{
    public class VODListInfo : INotifyPropertyChanged
    {
        private string imageUrl;
        public string VODGATrackingID
        {
            get { return vodGATrackingID; }
            // The name string passed here must match the property name exactly, since bindings
            // match change notifications by name.
            set { vodGATrackingID = value; RaisePropertyChanged("VODGATrackingID"); }
        }
        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; RaisePropertyChanged("BorderColor"); }
        }
        public string MuviID
        {
            get { return muviID; }
            set { muviID = value; RaisePropertyChanged("MuviID"); }
        }
        public bool IsPpv
        {
            get { return isPpv; }
            set { isPpv = value; RaisePropertyChanged("IsPpv"); }
        }
        public string ImageUrl
        {
            get { return imageUrl; }
            set { imageUrl = value;
                RaisePropertyChanged("ImageUrl"); }
        }

        private string permalink;
        public string Permalink
        {
            get { return permalink; }
            set { permalink = value; RaisePropertyChanged("Permalink"); }
        }

        private string videoTitle;
        public string VideoTitle
        {
            get { return videoTitle; }
            set { videoTitle = value; RaisePropertyChanged("VideoTitle"); }
        }

        /// <summary>
        /// Until it is set, this field holds DateTime.MinValue.
        /// </summary>
        private DateTime dateUpload;
        public DateTime DateUpload
        {
            get { return dateUpload; }
            set { dateUpload = value; RaisePropertyChanged("DateUpload"); }
        }

        private int viewCount;
        

        /// <summary>
        /// Color is System.Drawing.Color here, not Xamarin.Forms.Color, because only System.Drawing
        /// is imported in this file.
        /// </summary>
        private Color borderColor;
        private bool isPpv;
        private string muviID;
        private string genre;
        public int ViewCount
        {
            get { return viewCount; }
            set { viewCount = value; RaisePropertyChanged("ViewCount"); }
        }

        public string Genre
        {
            get { return genre; }
            set { genre = value; RaisePropertyChanged("Genre"); }
        }
        private string vodGATrackingID;
        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string name)
        {
            // PropertyChanged is null while nothing has subscribed, so this check prevents a
            // NullReferenceException.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
