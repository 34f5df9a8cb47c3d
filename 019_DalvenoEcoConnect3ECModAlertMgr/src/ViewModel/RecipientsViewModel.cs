/*
 * Manages the list of alert recipients and the one recipient being edited, as a shared singleton
 * reached through Instance. Construction starts an async load of all system users into a
 * collection view that is sorted by name and filtered by the Filter text. Modify and Add place a
 * recipient in SelectedRecipient and navigate to the detail view. Saving adds the recipient to
 * Recipients if it is missing, clears the filter and returns home, and is enabled only while
 * CanSave holds. Dispose clears the recipients and the singleton, so the next Instance call builds
 * a fresh one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;

using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect.EcoConnectFoundation.Command;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;

using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Practices.ServiceLocation;

using Dalveno.EcoConnect.EcoConnectFoundation;
using EcoConnectUserSvc;

namespace Dalveno.EcoConnect3.ECModAlertMgr.ViewModel
{
    public class RecipientsViewModel: NotifyPropertyChanged, IDisposable
    {
        private ICollectionView _allSystemRecipients;
        private RecipientModel _selectedRecipient;
        private String _filter;

        #region Instance and Constructor

        /// <summary>
        /// Instance creates this on first use; ReInstance always replaces it with a new object,
        /// which loads the system users again.
        /// </summary>
        private static RecipientsViewModel _instance;
        
        public static RecipientsViewModel Instance
        {
            get
            {
                return _instance ?? ReInstance();
            }
        }

        public static RecipientsViewModel ReInstance()
        {
            _instance=new RecipientsViewModel();

            return _instance;
        }

        private RecipientsViewModel()
        {
            ModifyRecipientCommand = new Command(ModifyRecipient);
            DeleteRecipientCommand = new Command(DeleteRecipient);
            // Add starts from an empty RecipientModel, which has no UserName and is therefore
            // editable.
            AddRecipientCommand = new Command((param) => { ModifyRecipient(new RecipientModel()); });
            // The command's canExecute evaluates CanSave.
            SaveRecipientCommand = new Command(o => {
                AcceptChangeToCurrent();
                AlertManagerViewModel.Instance.NavigateToRecipientHome();
            }, canExecute => CanSave);

            LoadSystemUsers();
        }

        #endregion

        #region ICommand

        public ICommand ModifyRecipientCommand { get; set; }
        public ICommand DeleteRecipientCommand { get; set; }
        public ICommand AddRecipientCommand { get; set; }
        public ICommand SaveRecipientCommand { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Any entry here blocks saving; nothing in this class adds to the list.
        /// </summary>
        public List<Object> AnyInvalidElements { get; set; } = [];
        public ObservableCollection<RecipientModel> SystemUsers { get; set; }

        public string Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                if (_filter == value)
                    return;

                _filter = value;

                OnPropertyChanged("Filter");

                // Runs CustomFilter again over every system user.
                _allSystemRecipients?.Refresh();
            }
        }

        /// <summary>
        /// A recipient with a UserName is read-only; one without, such as a recipient created by
        /// Add, is editable. This flag and the two enablers read SelectedRecipient, so a recipient
        /// has to be selected first.
        /// </summary>
        public bool IsReadOnly
        {
            get { return !string.IsNullOrEmpty(SelectedRecipient.UserName); }
        }
        
        /// <summary>
        /// Mobile and email are always enabled for editable recipients, and for read-only ones only
        /// when that contact is present.
        /// </summary>
        public bool MobileEnabler
        {
            get { return string.IsNullOrEmpty(SelectedRecipient.UserName) || !string.IsNullOrEmpty(SelectedRecipient.Phone); }
        }

        public bool EmailEnabler
        {
            get { return string.IsNullOrEmpty(SelectedRecipient.UserName) || !string.IsNullOrEmpty(SelectedRecipient.Email); }
        }

        public RecipientModel SelectedRecipient
        {
            get { return _selectedRecipient; }
            set
            {
                _selectedRecipient = value;
                OnPropertyChanged("SelectedRecipient");
                OnPropertyChanged("IsReadOnly");
                OnPropertyChanged("MobileEnabler");
                OnPropertyChanged("EmailEnabler");
            }
        }

        /// <summary>
        /// Contains uses the list's equality check, so a recipient that is already listed and gets
        /// edited is not added twice.
        /// </summary>
        public void AcceptChangeToCurrent()
        {
            if (!Recipients.Contains(SelectedRecipient))
                Recipients.Add(SelectedRecipient);

            Reset();

            OnPropertyChanged("Recipients");
        }

        public void Reset()
        {
            Filter = "";
        }

        /// <summary>
        /// Copies into the existing SelectedRecipient object rather than replacing it, so a
        /// recipient already in Recipients is updated in place; a recipient must be selected.
        /// Invalid email or mobile values are dropped to null, and their enabled flags are forced
        /// off when the contact is missing.
        /// </summary>
        public void AssignSelectedRecipient(RecipientModel source)
        {
            _selectedRecipient.Name = source.Name;
            _selectedRecipient.Email = source.Email.IsValidEmail() ? source.Email : null;
            _selectedRecipient.Phone = source.Phone.IsValidMobile() ? source.Phone : null;
            _selectedRecipient.PartyId = source.PartyId;
            _selectedRecipient.UserName = source.UserName;
            _selectedRecipient.EmailEnabled = !string.IsNullOrEmpty(_selectedRecipient.Email) && source.EmailEnabled;
            _selectedRecipient.MobileEnabled = !string.IsNullOrEmpty(_selectedRecipient.Phone) && source.MobileEnabled;
            _selectedRecipient.UserEnabled = source.UserEnabled;

            OnPropertyChanged("SelectedRecipient");
            OnPropertyChanged("IsReadOnly");
            OnPropertyChanged("MobileEnabler");
            OnPropertyChanged("EmailEnabler");
        }

        private ObservableCollection<RecipientModel> _recipients;

        public ObservableCollection<RecipientModel> Recipients
        {
            get { return _recipients; }
            set
            {
                _recipients = value;
                OnPropertyChanged("Recipients");
            }
        }

        #endregion

        #region Transactions

        /// <summary>
        /// Started from the constructor without being awaited; the default view of the users is
        /// sorted by Name and filtered through CustomFilter.
        /// </summary>
        public async void LoadSystemUsers()
        {
            List<RecipientModel> users = await EcoConnectUserService.GetSystemUserList();
            SystemUsers = new ObservableCollection<RecipientModel>(users);

            OnPropertyChanged("SystemUsers");
            _allSystemRecipients = CollectionViewSource.GetDefaultView(SystemUsers);
            _allSystemRecipients.Filter = CustomFilter;

            _allSystemRecipients.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }

        #endregion

        #region Action Delegates

        void ModifyRecipient(object item)
        {
            var request = item as RecipientModel;

            if (request == null)
                return;

            SelectedRecipient = request;

            AlertManagerViewModel.Instance.NavigateToRecipientDetail();
        }

        void DeleteRecipient(object item)
        {
            var request = item as RecipientModel;

            if (request == null)
                return;

            // Only an explicit Yes removes the recipient.
            if (ModernDialog.ShowMessage("Are you sure you want to delete this recipient?", "Delete confirmation", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return;
            
            Recipients.Remove(request);

            OnPropertyChanged("Recipients");
        }

        #endregion

        #region CustomFilter

        /// <summary>
        /// Case-insensitive substring match on email, name or user name; an empty filter keeps
        /// everyone. For example, the filter "Side" keeps a user named "Riverside Lab".
        /// </summary>
        bool CustomFilter(object item)
        {
            var node = item as RecipientModel;

            if (node == null || string.IsNullOrEmpty(Filter))
                return true;

            var filter = Filter.ToLower();

            if ((!string.IsNullOrEmpty(node.Email) && node.Email.ToLower().Contains(filter))
                || (!string.IsNullOrEmpty(node.Name) && node.Name.ToLower().Contains(filter))
                || node.UserName.ToLower().Contains(filter))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region ValidForSave

        /// <summary>
        /// An editable recipient needs at least one enabled contact that has a value, so
        /// EmailEnabled with a blank Email and mobile switched off fails. Read-only recipients only
        /// need a name and no invalid elements.
        /// </summary>
        private bool CanSave
        {
            get
            {
                if (SelectedRecipient == null || AnyInvalidElements.Any() || string.IsNullOrEmpty(SelectedRecipient.Name) ||
                    (!IsReadOnly &&
                    !(SelectedRecipient.EmailEnabled && !string.IsNullOrEmpty(SelectedRecipient.Email) ||
                      SelectedRecipient.MobileEnabled && !string.IsNullOrEmpty(SelectedRecipient.Phone))))
                {
                    return false;
                }

                return true;
            }
        }

        #endregion

        #region IDispose

        /// <summary>
        /// Empties the Recipients list and drops the singleton, so the next Instance call
        /// constructs a new object.
        /// </summary>
        public void Dispose()
        {
            _allSystemRecipients = null;
            if (_recipients != null)
            {
                _recipients.Clear();
            }
            _selectedRecipient = null;
            _instance = null;
        }

        #endregion
    }
}
