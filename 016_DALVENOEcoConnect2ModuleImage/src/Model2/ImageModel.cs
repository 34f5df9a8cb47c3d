/*
 * A plain holder for image bytes, their validity time and an optional thumbnail, which the
 * constructor can build right away. Only IsSelected raises a change notification.
 */
using System;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using DALVENO.EcoConnect2.Module.Image.Helper;
using System.Windows.Media.Imaging;

namespace DALVENO.EcoConnect2.Module.Image.Model2
{
    public class ImageModel : NotifyPropertyChanged
    {
        private bool _isSelected;

        public DateTime ValidityDateTime { get; set; }

        public byte[] ImageBytes { get; set; }

        public BitmapImage Thumbnail { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        
        /// <summary>
        /// Upper size passed to the thumbnail helper.
        /// </summary>
        public int MaxThumbSize { get; set; } = 120;

        public string FormattedValidityDate
        {
            // The validity time is formatted as stored, without any conversion to local time.
            get { return ValidityDateTime.ToShortDateString(); }
        }

        public string FormattedValidityTime
        {
            get { return ValidityDateTime.ToShortTimeString(); }
        }

        public ImageModel(byte[] data, DateTime validityDateTime, bool loadThumbnail = false)
        {
            ValidityDateTime = validityDateTime;
            ImageBytes = data;
            // MaxThumbSize already holds its default of 120 here, so the thumbnail uses that size.
            if (loadThumbnail)
                LoadThumbnail();
        }

        public void LoadThumbnail()
        {
            Thumbnail = ImageHelper.BitmapThumbFromByteArray(ImageBytes, MaxThumbSize);
        }
    }
}
