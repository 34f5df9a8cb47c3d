using Dalveno.EcoConnect.EcoConnectFoundation.Notification;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    /// <summary>
    /// Model of the new chart dialog: the chart's name, and OK only once a name is given.
    /// </summary>
    public class NewChartDlgViewModel : NotifyPropertyChanged
    {
        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
                OnPropertyChanged("EnableOkButton");
            }
        }

        public bool EnableOkButton => !string.IsNullOrWhiteSpace(Name);
    }
}
