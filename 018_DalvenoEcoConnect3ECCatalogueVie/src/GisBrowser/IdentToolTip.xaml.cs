/*
 * Holds a tooltip's display name and binds its own text block to that name by making itself the
 * data context. Each assignment to the name raises a change notification, so the binding refreshes
 * the shown text.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECCatalogueViewer.GisBrowser
{
    /// <summary>
    /// Interaction logic for IdentToolTip.xaml
    /// </summary>
    public partial class IdentToolTip : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public IdentToolTip()
        {
            InitializeComponent();

            // Ensure the control sees the display name setter.
            this.DataContext = this;
        }

        #region Properties

        /// <summary>
        /// Display Name Property
        /// </summary>
        private string _displayName = "";
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
                // Notifies on every assignment, even when the value is unchanged, so setting the
                // same name twice still raises the event.
                InvokePropertyChanged("DisplayName");
            }
        }
        #endregion

        #region Notification
        /// <summary>
        /// Event for property change notification.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Method to invoke property change notifications.
        /// </summary>
        /// <param name="propertyName"></param>
        public void InvokePropertyChanged(string propertyName)
        {
            // Copies the handler to a local first, so a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
