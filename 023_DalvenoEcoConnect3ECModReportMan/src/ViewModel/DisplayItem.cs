/*
 * A selectable name and number pair for data binding, where only IsSelected raises change
 * notifications; Name and Value do not.
 */
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;

namespace Dalveno.EcoConnect3.ECModReportManager.ViewModel
{
    public class DisplayItem : NotifyPropertyChanged
    {
        public DisplayItem()
        {
            IsSelected = false;
        }

        public string Name { get; set; }
        public int Value { get; set; }
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Skips the event when nothing changes, so the constructor setting false, the
                // field's default, raises no notification.
                if (_isSelected == value)
                {
                    return;
                }
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
    }
}
