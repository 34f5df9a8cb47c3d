/*
 * Hosts a distribution list picker for sharing and reports back whether the user saved. The
 * constructor wires the save and cancel commands and, for the Template type, builds a
 * DistributionUI over a TemplateShareDistributionViewModel. Setting DistributionListId or
 * SelectedRecipients pushes the value down into that inner view model. Saving copies the inner
 * recipients back out, sets NeedSave and raises RequestToClose, while cancelling only raises the
 * event. A caller subscribes to RequestToClose, then reads NeedSave and SelectedRecipients once it
 * fires.
 */
using Dalveno.EcoConnect.Distribution;
using Dalveno.EcoConnect.Distribution.Models;
using Dalveno.EcoConnect.Distribution.ViewModel;
using Dalveno.EcoConnect.EcoConnectFoundation.Command;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Dalveno.EcoConnect3.ECModReportManager.ViewModel
{
    public class SharedViewModel : NotifyPropertyChanged
    {
        private readonly DistributionViewModelBase _distributionViewModel;

        public event EventHandler RequestToClose;

        public SharedViewModel(DistributionListType distributionType)
        {
            SaveSharedListCommand = new Command(param => this.SaveSharedList());
            CancelSharedListCommand = new Command(param => this.RequestClose());

            if (distributionType == DistributionListType.Template)
            {
                _distributionViewModel = new TemplateShareDistributionViewModel(DistributionListType.Template);
            }
            View = new DistributionUI(_distributionViewModel);
            OnPropertyChanged(nameof(View));
        }

        public UIElement View { get; set; }

        private long _distributionListId;
        public long DistributionListId
        {
            get
            {
                return _distributionListId;
            }
            set
            {
                if (_distributionListId == value)
                {
                    return;
                }
                _distributionListId = value;
                OnPropertyChanged(nameof(DistributionListId));
                // Forwarded after the notification so the inner list picker shows the same list.
                _distributionViewModel.SelectedListId = _distributionListId;
            }
        }

        public ICommand SaveSharedListCommand { get; set; }
        public ICommand CancelSharedListCommand { get; set; }
        public bool NeedSave { get; set; }

        private List<RecipientModel> _selectedRecipients;
        public List<RecipientModel> SelectedRecipients
        {
            get { return _selectedRecipients; }
            set
            {
                _selectedRecipients = value;
                OnPropertyChanged(nameof(SelectedRecipients));
                // A null assignment still notifies but is not forwarded, so the inner recipients
                // stay as they were.
                if (_selectedRecipients == null)
                {
                    return;
                }
                // Hands over a new collection built from the list, so adding or removing items on
                // one side does not change the other.
                _distributionViewModel.SelectedRecipients = new(_selectedRecipients);
            }
        }

        private void SaveSharedList()
        {
            // Goes through the setter, which also gives the inner view model a fresh copy of the
            // same recipients.
            SelectedRecipients = _distributionViewModel.SelectedRecipients.ToList();
            NeedSave = true;
            RequestClose();
        }

        private void RequestClose()
        {
            RequestToClose?.Invoke(this, new EventArgs());
        }
    }

    public class TemplateShareDistributionViewModel : DistributionViewModelBase
    {
        public TemplateShareDistributionViewModel(DistributionListType distributionType)
            : base(distributionType)
        {
            // Sets up the picker for sharing: no add-contact option, with system users and lists
            // shown.
            ShowAddContact = false;
            ShowSystemUser = true;
            ShowList = true;
        }
    }
}
