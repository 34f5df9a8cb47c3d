/*
 * Holds one image of a series for display: its flags, raw bytes, thumbnail and times, with change
 * notifications for bindings. The label in ShortDescription is either set by SetDescription or
 * built lazily from the validity time, and setting ValidityDateTime clears it. A loading
 * placeholder's bytes and thumbnail are read once from an application resource into static fields
 * that all instances share. SetToLoadingState resets an item to that placeholder.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using CommonElements.Converters;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using DALVENO.EcoConnect2.Module.Image.Helper;

namespace DALVENO.EcoConnect2.Module.Image.Model2
{
    public class ImageItemModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Upper size in pixels passed to the thumbnail helper.
        /// </summary>
        private int _maxThumbSize = 120;
        private long _imageId;
        private bool _isSelected;
        private bool _isLoading = false;
        private bool _isLoaded = false;
        private byte[] _imageData;
        private bool _isEnabled = true;
        private DateTime _validityDateTime;
        private DateTime _analysisTime;
        private BitmapImage _thumbnail;
        private string _shortDescription;
        /// <summary>
        /// The placeholder fields are static, so the resource is read once per process rather than
        /// once per item.
        /// </summary>
        private static byte[] _sharedLoadingImageBytes;
        private static BitmapImage _sharedLoadingThumbnail;
        
        public long ImageId
        {
            get { return _imageId; }
            set
            {
                _imageId = value;
                OnPropertyChanged("ImageId");
            }
        }

        public int MaxThumbSize
        {
            get { return _maxThumbSize; }
            set
            {
                _maxThumbSize = value;
                OnPropertyChanged("MaxThumbSize");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public bool IsLoaded
        {
            get { return _isLoaded; }
            set
            {
                _isLoaded = value;
                OnPropertyChanged("IsLoaded");
                // IsNotLoaded is derived from the same field, so its notification is raised here
                // as well.
                OnPropertyChanged("IsNotLoaded");
            }
        }

        public bool IsNotLoaded
        {
            get { return !_isLoaded; }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        public byte[] ImageData
        {
            get { return _imageData; }
            set
            {
                _imageData = value;
                OnPropertyChanged("ImageData");
            }
        }

        public DateTime ValidityDateTime
        {
            get { return _validityDateTime; }
            set
            {
                _validityDateTime = value;
                // The label is cleared so the ShortDescription getter rebuilds it from the new
                // time.
                _shortDescription = null;
                OnPropertyChanged("ValidityDateTime");
                OnPropertyChanged("ShortDescription");
            }
        }

        public DateTime AnalysisTime
        {
            get { return _analysisTime; }
            set
            {
                // Assigning the same time raises no notification.
                if (_analysisTime == value) return;
                _analysisTime = value;
                OnPropertyChanged("AnalysisTime");
            }
        }

        public BitmapImage Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                _thumbnail = value;
                OnPropertyChanged("Thumbnail");
            }
        }

        public string FormattedValidityDateTime
        {
            get
            {
                // A new converter is created on every read; the conversion itself is left to that
                // converter.
                UTCDateTimeToLocalStringConverter converter = new UTCDateTimeToLocalStringConverter();
                return ((string)(converter.Convert(_validityDateTime, typeof(string), null, null)));
            }
        }

        /// <summary>
        /// Stores the label without raising a change notification.
        /// </summary>
        public void SetDescription(DateTime displayDateTime)
        {
            // The label has a two-digit day, an abbreviated month name, a two-digit year and
            // 24-hour time. ToLocalTime treats an Unspecified time as UTC.
            _shortDescription = displayDateTime.ToLocalTime().ToString("dd MMM yy, HH:mm");
        }
        
        public string FormattedValidityDate
        {
            get { return ValidityDateTime.ToLocalTime().ToShortDateString(); }
        }

        public string FormattedValidityTime
        {
            get { return ValidityDateTime.ToLocalTime().ToShortTimeString(); }
        }

        public string ShortDescription
        {
            get
            {
                // The label is built lazily when it was never set or was cleared by a validity
                // change.
                if (string.IsNullOrEmpty(_shortDescription))
                {
                    SetDescription(ValidityDateTime);
                }
                return _shortDescription;
            }
        }

        public ImageItemModel(DateTime validityDateTime)
        {
            // The field is set directly, so no notifications are raised during construction.
            _validityDateTime = validityDateTime;
            _shortDescription = null;
        }

        public void LoadThumbnail()
        {
            // The thumbnail is built from the current ImageData, whether that is the downloaded
            // image or the placeholder.
            Thumbnail = ImageHelper.BitmapThumbFromByteArray(_imageData, _maxThumbSize);
        }

        /// <summary>
        /// Each part is filled only while still null. If the resource is missing, both fields stay
        /// null and the read is attempted again on the next call.
        /// </summary>
        private static void CheckAndLoadSharedWaitImage()
        {
            if (_sharedLoadingImageBytes == null)
            {
                Uri resourceUri = new Uri("pack://application:,,,/Dalveno.EcoConnect2.Module.Image;component/Images/Loading.png");
                var info = Application.GetResourceStream(resourceUri);
                if (info != null && info.Stream != null)
                {
                    long length = info.Stream.Length;
                    byte[] buffer = new byte[length];
                    info.Stream.Read(buffer, 0, (int)length);
                    _sharedLoadingImageBytes = buffer;
                }
            }
            if (_sharedLoadingThumbnail == null && _sharedLoadingImageBytes != null)
            {
                // The placeholder thumbnail always uses 120, whatever this item's MaxThumbSize is.
                _sharedLoadingThumbnail = ImageHelper.BitmapThumbFromByteArray(_sharedLoadingImageBytes, 120);
            }
        }

        public static byte[] LoadingImageBytes
        {
            get
            {
                CheckAndLoadSharedWaitImage();
                return _sharedLoadingImageBytes;
            }        
        }

        /// <summary>
        /// This is an instance property, but it returns the shared static thumbnail.
        /// </summary>
        public BitmapImage LoadingThumbnail
        {
            get
            {
                CheckAndLoadSharedWaitImage();
                return _sharedLoadingThumbnail;
            }     
        }

        /// <summary>
        /// Clears the flags and shows the placeholder in place of any downloaded image.
        /// </summary>
        public void SetToLoadingState()
        {
            IsLoaded = false;
            IsLoading = false;
            IsSelected = false;
            
            // Reading LoadingImageBytes triggers the shared load first, so _sharedLoadingThumbnail
            // is filled before the next line reads it.
            ImageData = LoadingImageBytes;
            Thumbnail = _sharedLoadingThumbnail;
        }
    }
}
