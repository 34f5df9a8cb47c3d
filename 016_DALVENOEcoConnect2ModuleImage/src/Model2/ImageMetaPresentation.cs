/*
 * Wraps one image model for a list and reads its validity time straight through. Assigning a new
 * model resets the flags to active and unselected, then announces the two derived properties so a
 * bound view refreshes without a new wrapper.
 */
using System;
using System.ComponentModel;

namespace DALVENO.EcoConnect2.Module.Image.Model2
{
    public class ImageMetaPresentation : INotifyPropertyChanged
    {
        /// <summary>
        /// Assigns through the Model setter, so every new wrapper starts active and unselected.
        /// </summary>
        public ImageMetaPresentation(ImageModel imageModel)
        {
            this.Model = imageModel;
        }

        bool _isActive = true;

        ImageModel _model;
        public ImageModel Model { get { return _model; }
            set {
                _model = value;
                // Each flag setter raises its own event, so changing the model fires the IsActive
                // and IsSelected changes before the derived ones.
                IsActive = true; 
                IsSelected = false; 
                // Notify that the data has changed
                NotifyPropertyChanged("ValidityDateTime");
                NotifyPropertyChanged("ShortDescription");
            } }
        /// <summary>
        /// Reads the model directly, so a null model makes this property and ShortDescription
        /// throw.
        /// </summary>
        public DateTime ValidityDateTime { get { return _model.ValidityDateTime; } }
        public bool IsActive { get { return _isActive; } set { _isActive = value; NotifyPropertyChanged("IsActive"); } }

        bool _isSelected;
        public bool IsSelected { get { return _isSelected; } set { _isSelected = value; NotifyPropertyChanged("IsSelected"); } }

        public string ShortDescription
        {
            get
            {
                // ToLocalTime treats an Unspecified kind as UTC and returns a Local kind
                // unchanged.
                DateTime dt = this.ValidityDateTime.ToLocalTime();

                // Gives a two-digit day, the month name abbreviated in the current culture, a
                // two-digit year and a 24-hour time.
                return dt.ToString("dd MMM yy, HH:mm");
            }
        }

        // Notify any property change.
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }
}
