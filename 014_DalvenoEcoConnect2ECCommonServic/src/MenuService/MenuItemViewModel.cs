/*
 * Models one menu entry for WPF binding: a label, command and parameter, icon, check state, tag
 * and separator flag, plus child items and a parent link that together form a menu tree. Each
 * bindable setter raises PropertyChanged with the property's name so bound items refresh.
 * Children, Parent and MenuProvider are plain auto-properties and do not notify. The
 * ContentProperty attribute makes items nested in XAML go into Children.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace Dalveno.EcoConnect2.ECCommonServices.MenuService
{
    [ContentProperty("Children")]
    public class MenuItemViewModel : INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Replacing Children or Parent raises no notification. Bindings see only the collection's
        /// own add and remove events, and adding a child does not set its Parent.
        /// </summary>
        public ObservableCollection<MenuItemViewModel> Children { get; set; }
        public MenuItemViewModel Parent { get; set; } 

        public IMenuProvider MenuProvider { get; set; }

        private ICommand _command;
        public ICommand Command
        {
            get { return _command; }
            set
            {
                _command = value;
                // The event is raised on every set, even when the new value equals the old one.
                OnPropertyChanged("Command");
            }
        }

        private Image _icon;
        public Image Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                OnPropertyChanged("Icon");
            }
        }

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        private string _label;
        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;
                OnPropertyChanged("Label");
            }
        }

        /// <summary>
        /// Tag and CommandParameter start as empty strings, not null, so they can be compared
        /// without a null check.
        /// </summary>
        private string _tag = "";
        public string Tag
        {
            get { return _tag; }
            set
            {
                _tag = value;
                OnPropertyChanged("Tag");
            }
        }

        private string _commandParameter = "";
        public string CommandParameter
        {
            get { return _commandParameter; }
            set
            {
                _commandParameter = value;
                OnPropertyChanged("CommandParameter");
            }
        }

        private bool _isSeparator;

        public bool IsSeparator
        {
            get { return _isSeparator; }
            set
            {
                _isSeparator = value;
                OnPropertyChanged("IsSeparator");
            }
        }
        #endregion

        #region Construction

        public MenuItemViewModel()
        {
            // Children is created here so that items can be added to it right after construction.
            Children = new ObservableCollection<MenuItemViewModel>();
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
