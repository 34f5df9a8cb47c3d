/*
 * Edits the signed-in user's distribution lists of one type: pick a list (or start a new one), add
 * system users or outside contacts to its recipients, remove recipients, and save it under a name.
 * Subclasses choose which of the list, system user and add-contact panes are shown.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Dalveno.EcoConnect.Distribution.Components;
using Dalveno.EcoConnect.Distribution.Models;
using Dalveno.EcoConnect.Distribution.ServiceAdaptor;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect.EcoConnectFoundation.Command;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using EcoConnectUserSvc;
using FirstFloor.ModernUI.Windows.Controls;

namespace Dalveno.EcoConnect.Distribution.ViewModel
{
    public class DistributionViewModelBase : NotifyPropertyChanged
    {
        /// <summary>
        /// Fixed at construction; both loading the names and saving use it, so every list this
        /// model saves gets this type.
        /// </summary>
        private readonly DistributionListType _listType;
        /// <summary>
        /// Starts at 0, a new list, without going through the setter, so no recipients are fetched
        /// at construction.
        /// </summary>
        private long _selectedListId;
        private ObservableCollection<RecipientModel> _selectedRecipients = new ObservableCollection<RecipientModel>();

        public DistributionViewModelBase(DistributionListType listType)
        {
            _listType = listType;
            var adaptor = DistributionServiceAdaptor.GetInstance();
            // Blocks the constructing thread until the server answers; a failed call surfaces
            // through .Result as an AggregateException.
            DistributionLists = Task.Run(() => adaptor.GetDistributionListIdAndName(listType)).Result;
            SystemUsers = Task.Run(() => EcoConnectUserService.GetSystemUserList()).Result;
            AddSystemUserCommand = new Command(p => AddRecipient(p as RecipientModel));
            // Runs only with a non-blank name and a valid email or mobile number; either address
            // alone is enough.
            AddContactCommand = new Command(p => AddContact(),
                p => !string.IsNullOrWhiteSpace(ContactName) && (ContactEmail.IsValidEmail() || ContactPhone.IsValidMobile()));
            RemoveRecipientCommand = new Command(p => SelectedRecipients.Remove(p as RecipientModel));
            // Id 0 makes the setter load no recipients from the server, so the pane is cleared.
            NewListCommand = new Command(p => SelectedListId = 0);
        }

        /// <summary>
        /// Plain auto properties raise no change notification, so the view sees only values set
        /// before it binds.
        /// </summary>
        public bool ShowAddContact { get; set; }
        public bool ShowSystemUser { get; set; }
        public bool ShowList { get; set; }

        public Dictionary<long, string> DistributionLists { get; private set; }
        public List<RecipientModel> SystemUsers { get; }

        public ICommand AddSystemUserCommand { get; }
        public ICommand AddContactCommand { get; }
        public ICommand RemoveRecipientCommand { get; }
        public ICommand NewListCommand { get; }

        public string ContactName { get; set; }
        public string ContactEmail { get; set; }
        public string ContactPhone { get; set; }

        /// <summary>The list being edited (0 = a new list); setting it loads its recipients.</summary>
        public long SelectedListId
        {
            get => _selectedListId;
            set
            {
                // Reloads even when the id is unchanged, so unsaved recipient edits are dropped;
                // choosing list 7 replaces the pane with list 7's stored recipients.
                _selectedListId = value;
                var adaptor = DistributionServiceAdaptor.GetInstance();
                // A new collection replaces the old one, so views follow the SelectedRecipients
                // change notice rather than the old collection.
                SelectedRecipients = new ObservableCollection<RecipientModel>(
                    Task.Run(() => adaptor.GetDistributionListById(value)).Result);
                OnPropertyChanged();
            }
        }

        public ObservableCollection<RecipientModel> SelectedRecipients
        {
            get => _selectedRecipients;
            set
            {
                _selectedRecipients = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Asks a name and saves the list under it (a list of that name is replaced).</summary>
        public void SaveDistributionList()
        {
            // For a new list (id 0) or an id missing from the names, currentName is null, so the
            // dialog opens empty with OK disabled.
            DistributionLists.TryGetValue(_selectedListId, out var currentName);
            var saveViewModel = new SaveComponentViewModel(currentName, null, DistributionLists)
            {
                HasDescription = false,
                SaveUiModel = SaveUiModel.DistributionList
            };
            var dialog = new ModernDialog
            {
                Title = "Save Distribution List",
                Content = new SaveUiComponent { DataContext = saveViewModel }
            };
            dialog.Buttons = new[] { dialog.OkButton, dialog.CancelButton };
            dialog.OkButton.DataContext = saveViewModel;
            dialog.OkButton.SetBinding(Button.IsEnabledProperty, new Binding("EnableOkButton"));
            if (dialog.ShowDialog() != true)
                return;

            var adaptor = DistributionServiceAdaptor.GetInstance();
            // A name matching an existing list gives its id: typing " Team " with list 7 named
            // "Team" saves over list 7 with the current recipients; no match gives 0, a new list.
            var id = Task.Run(() => adaptor.SaveDistributionList(saveViewModel.Id.GetValueOrDefault(),
                saveViewModel.Name.Trim(), _listType, SelectedRecipients.ToList())).Result;
            // Names are fetched again so a created or replaced list shows under its new name.
            DistributionLists = Task.Run(() => adaptor.GetDistributionListIdAndName(_listType)).Result;
            OnPropertyChanged(nameof(DistributionLists));
            // Selecting the returned id reloads the recipients as the server stored them.
            SelectedListId = id;
        }

        private void AddRecipient(RecipientModel user)
        {
            // Duplicates are judged by user name alone; recipients without one, such as added
            // contacts, never block a system user.
            if (user == null || SelectedRecipients.Any(r => r.UserName != null && r.UserName == user.UserName))
                return;
            // A copy is added, so changes to the recipient leave the SystemUsers entry as it was;
            // each channel is enabled only where its address is valid.
            SelectedRecipients.Add(new RecipientModel
            {
                PartyId = user.PartyId,
                UserName = user.UserName,
                Name = user.Name,
                Email = user.Email,
                Phone = user.Phone,
                UserEnabled = true,
                EmailEnabled = user.Email.IsValidEmail(),
                MobileEnabled = user.Phone.IsValidMobile()
            });
        }

        private void AddContact()
        {
            // Contacts are not checked for duplicates; only the name is trimmed, the email and
            // phone are kept as typed.
            SelectedRecipients.Add(new RecipientModel
            {
                Name = ContactName.Trim(),
                Email = ContactEmail,
                Phone = ContactPhone,
                EmailEnabled = ContactEmail.IsValidEmail(),
                MobileEnabled = ContactPhone.IsValidMobile()
            });
            // The fields are auto properties, so clearing them needs these explicit notices for
            // the view to empty its boxes.
            ContactName = ContactEmail = ContactPhone = null;
            OnPropertyChanged(nameof(ContactName));
            OnPropertyChanged(nameof(ContactEmail));
            OnPropertyChanged(nameof(ContactPhone));
        }
    }
}
