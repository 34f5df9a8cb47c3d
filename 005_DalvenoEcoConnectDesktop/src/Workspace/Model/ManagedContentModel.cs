/*
 * An observable pane model for one product view. It holds what is needed to rebuild the view,
 * namely the content class and state string, along with a title, description, id and pane flags,
 * most of which raise PropertyChanged only on a real change. Its close command asks the shared
 * layouts manager's current workspace to close this model, then raises CloseContentModel, which
 * the loader control handles by disposing the product viewer; Dispose raises the same event.
 * SaveState copies the live product model's state string into ContentState so it can be stored.
 * The layouts manager is static and shared by all instances, and until SetLayoutsManager is
 * called, closing does nothing.
 */
using System;
using System.Xml.Serialization;
using GalaSoft.MvvmLight.Command;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.ECCommonServices.Product;

namespace Dalveno.EcoConnectDesktop.Workspace.Model
{
    // Re-enable <Remarks> code documentation commenting. Disabled to suppress message warnings
    #pragma warning disable 1591
    
    /// <summary>
    /// Represents a state of a Product.
    /// </summary>
    [XmlRoot("ManagedContentModel"), System.Serializable]
    [XmlInclude(typeof(SerializedPropertyGroup))]
    public class ManagedContentModel : NotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Raised by both OnCloseWindow and Dispose, so handlers see it twice if both are called.
        /// </summary>
        public event EventHandler CloseContentModel;
        
        [XmlElement("ContentClass")]
        private string _contentClass = "";
        /// <summary>
        /// Unlike the guarded setters below, the ContentClass, IsDockable and ContentState setters
        /// raise PropertyChanged on every assignment, even when the value is the same.
        /// </summary>
        public string ContentClass
        {
            get => _contentClass;
            set
            {
                _contentClass = value;
                OnPropertyChanged(nameof(ContentClass));
            }
        }

        [XmlElement("IsDockable")]
        private bool _isDockable;
        public bool IsDockable
        {
            get => _isDockable;
            set
            {
                _isDockable = value;
                OnPropertyChanged(nameof(IsDockable));
            }
        }

        /// <summary>
        /// The dock placement hints and the live product link are runtime-only and are marked to be
        /// left out of the XML.
        /// </summary>
        [XmlIgnore]
        public AvalonDock.Layout.AnchorSide InitialDock { get; set; }

        [XmlIgnore]
        public bool IsNewCreation { get; set; }

        /// <summary>
        /// Assigned by the loader control after it builds the viewer, and read by SaveState.
        /// </summary>
        [XmlIgnore]
        public IProductModel ProductModel { get; set; }
        
        [XmlIgnore]
        public double InitialDockSize { get; set; }

        [XmlElement("ContentState")]
        private string _contentState;
        public string ContentState
        {
            get => _contentState;
            set
            {
                _contentState = value;
                OnPropertyChanged(nameof(ContentState));
            }
        }
        
        [XmlElement("Title")]
        private string _title;
        public string Title
        {
            get  => _title;
            set
            {
                // The equality guard skips both the assignment and the notification when the title
                // is unchanged.
                if (_title == value)
                    return;

                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        [XmlElement("Description")]
        private string _description;
        public string Description
        {
            get  => _description;
            set
            {
                if (_description == value)
                    return;

                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        [XmlAttribute("ContentId")]
        private string _contentId;
        public string ContentId
        {
            get => _contentId;
            set
            {
                if (_contentId == value)
                    return;

                _contentId = value;
                // Raised with a string literal rather than nameof, so this must be kept in step if
                // the property is renamed.
                OnPropertyChanged("ContentId");
            }
        }

        [XmlIgnore]
        public System.Windows.Media.ImageSource IconSource { get; protected set; }

        [XmlAttribute("IsSelected")]
        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                    return;

                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        [XmlAttribute("IsActive")]
        private bool _isActive;
        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (_isActive == value)
                    return;

                _isActive = value;
                OnPropertyChanged(nameof(IsActive));
            }
        }

        [XmlAttribute("IsVisible")]
        private bool _isVisible = true;
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible == value)
                    return;

                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        [XmlAttribute("IsDirty")]
        private bool _isDirty;
        public bool IsDirty
        {
            get => _isDirty;
            set
            {
                if (_isDirty == value)
                    return;

                _isDirty = value;
                OnPropertyChanged(nameof(IsDirty));
            }
        }

        /// <summary>
        /// Gates the close command through CanCloseWindow; a new model can be closed by default.
        /// </summary>
        private bool _canClose = true;
        public bool CanClose
        {
            get => _canClose;
            set
            {
                if (_canClose == value)
                    return;

                _canClose = value;
                OnPropertyChanged(nameof(CanClose));
            }
        }

        /// <summary>
        /// Goes through the Title setter, so renaming to the current title raises no notification.
        /// </summary>
        public void DoRename(string newName)
        {
            Title = newName;
        }
        
        /// <summary>
        /// Static, so one manager serves every model; it must be set before any close command can
        /// take effect.
        /// </summary>
        static LayoutsManager _appLayoutsManager;
        internal static void SetLayoutsManager(LayoutsManager manager)
        {
            _appLayoutsManager = manager;
        }

        private RelayCommand<object> _closeWindowCommand;
        [XmlIgnore]
        public System.Windows.Input.ICommand CloseWindowCommand => _closeWindowCommand ??= new RelayCommand<object>(_ => OnCloseWindow(), _ => CanCloseWindow());

        private bool CanCloseWindow()
        {
            return _canClose;
        }

        private void OnCloseWindow()
        {
            // With no manager set, the pane stays open and CloseContentModel is not raised.
            if (_appLayoutsManager == null)
                return;

            // The workspace removes the pane first, and only then are listeners told to dispose
            // the product.
            _appLayoutsManager.CurrentWorkspace.Close(this);

            // Tell listeners to dispose of any Product.
            CloseContentModel?.Invoke(this, new EventArgs());
        }
        
        /// <summary>
        /// Does nothing when no product model is attached, so a ContentState restored earlier is
        /// kept as it is.
        /// </summary>
        internal void SaveState()
        {
            if (ProductModel != null)
                ContentState = ProductModel.StateString;
        }

        // Add a prompt to enter a new name of this product.
        public void QueryRenameModelItem()
        {
            // The text box starts with the current title so the user edits rather than retypes it.
            System.Windows.Controls.TextBox textBox = new System.Windows.Controls.TextBox
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalAlignment = System.Windows.VerticalAlignment.Center, Width = 300, Height = 26, Margin = new System.Windows.Thickness(5, 10, 10, 10),
                Text = Title
            };
            FirstFloor.ModernUI.Windows.Controls.ModernDialog dlg = new FirstFloor.ModernUI.Windows.Controls.ModernDialog
            {
                Title = "Enter a new name for this window.", Content = textBox
            };
            // Only the OK and Cancel buttons are shown.
            dlg.Buttons = new System.Collections.Generic.List<System.Windows.Controls.Button> { dlg.OkButton, dlg.CancelButton };
            dlg.ShowDialog();
            // Only a true result renames; a null or false result leaves Title unchanged, and empty
            // text is accepted as a new title.
            if (dlg.DialogResult.HasValue)
            {
                if (dlg.DialogResult.Value)
                {
                    var title = textBox.Text;
                    Title = title;
                }
            }
        }

        /// <summary>
        /// Dispose only raises CloseContentModel; it does not detach handlers or clear
        /// ProductModel.
        /// </summary>
        public void Dispose()
        {
            CloseContentModel?.Invoke(this, new EventArgs());
        }
    }
}
