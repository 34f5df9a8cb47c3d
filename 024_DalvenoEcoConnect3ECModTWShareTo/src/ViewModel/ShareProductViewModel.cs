/*
 * Holds the state behind the product share page: a recipients list fetched from the user service,
 * the picked MyEc product and its display name, a news flag and whether the send button is
 * enabled. The view calls Reload once and calls UpdateCanPublish after each change to the product
 * or recipient selection. It awaits Publish after the user confirms. Each setter stores the value
 * and raises PropertyChanged with the property's name so bindings refresh.
 */
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect.EcoConnectMyEcSvc;
using EcoConnectUserSvc;
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Dalveno.EcoConnect3.ECModTWShareTools.ViewModel
{
    public class ShareProductViewModel : NotifyPropertyChanged
    {
        private readonly ILoggingService _logger;
        private bool _enableSendButton;
        private bool _sendNews;
        /// <summary>
        /// Placeholder shown until a product is picked. The SelectedMyEcProduct setter restores the
        /// same text when given null.
        /// </summary>
        private string _selectedProductName = "(Not selected)";
        private MyEcProduct _selectedMyEcProduct;
        /// <summary>
        /// Starts true so the page shows recipients as loading before Reload runs.
        /// </summary>
        private bool _recipientsLoading = true;
        private ObservableCollection<RecipientModel> _recipients = [];

        public ShareProductViewModel()
        {
            _logger = ServiceLocator.Current.GetInstance<ILoggingService>();
        }

        /// <summary>
        /// Reload recipients list.
        /// </summary>
        public void Reload()
        {
            // Make sure that the recipients list is loading.
            RecipientsLoading = true;
            // LoadRecipients is async void, so Reload returns before the list arrives. Failures
            // are handled inside it rather than thrown to the caller.
            LoadRecipients();
        }

        public bool EnableSendButton
        {
            get => _enableSendButton;

            set
            {
                _enableSendButton = value;
                OnPropertyChanged("EnableSendButton");
            }
        }
        public bool? IsEnable
        {
            get
            {
                var credentialManager = ServiceLocator.Current.GetInstance<ICredentialManager>();
                // Null when no credential manager is resolved, so bindings get null rather than
                // false. Otherwise it is true only if PUBLISH_PRODUCT is among the capabilities.
                return credentialManager?.Capabilities.Contains("PUBLISH_PRODUCT");
            }
        }

        public bool SendNews
        {
            get => _sendNews;

            set
            {
                _sendNews = value;
                OnPropertyChanged("SendNews");
            }
        }

        public MyEcProduct SelectedMyEcProduct
        {
            get => _selectedMyEcProduct;

            set
            {
                _selectedMyEcProduct = value;
                // Keeps SelectedProductName in step, so one assignment raises two notifications.
                SelectedProductName = _selectedMyEcProduct != null ? _selectedMyEcProduct.Name : "(Not selected)";
                OnPropertyChanged("SelectedMyEcProduct");
            }
        }

        public string SelectedProductName
        {
            get => _selectedProductName;

            set
            {
                _selectedProductName = value;
                OnPropertyChanged("SelectedProductName");
            }
        }


        // Flag to control loading of recipients list.
        public bool RecipientsLoading
        {
            get => _recipientsLoading;

            set
            {
                _recipientsLoading = value;
                OnPropertyChanged("RecipientsLoading");
            }
        }

        // The recipients list.
        public ObservableCollection<RecipientModel> Recipients
        {
            get => _recipients;

            set
            {
                _recipients = value;
                OnPropertyChanged("Recipients");
            }
        }

        private async void LoadRecipients()
        {
            // Get up the recipients list.
            try
            {
                var recipientsList = await EcoConnectUserService.GetSystemUserList();
                // Sorted by UserName ascending, then wrapped in a new collection and assigned
                // through the setter, so the Recipients binding sees one replacement instead of
                // per-item changes.
                recipientsList = recipientsList.OrderBy(p => p.UserName).ToList();
                Recipients = new ObservableCollection<RecipientModel>(recipientsList);
                RecipientsLoading = false;
            }
            catch (Exception ex)
            {
                // On failure the previous Recipients collection stays as it was, which is empty on
                // first load, and the loading flag is still cleared.
                _logger?.LogException(ex, "Error getting contact list for share workspace: ");
                ModernDialog.ShowMessage("An error occurred retrieving your contact list.", "Error", MessageBoxButton.OK);
                RecipientsLoading = false;
            }
        }

        /// <summary>
        /// Update the current state of whether or not we have enough items to publish.
        /// </summary>
        public void UpdateCanPublish()
        {
            // Needs both a product and at least one selected recipient. Example: with a product
            // chosen and two of five recipients selected, the count is 2, so the button is
            // enabled. With no product the button is disabled whatever the recipients.
            if (SelectedMyEcProduct == null)
            {
                EnableSendButton = false;
                return;
            }

            // Get the count for the recipients that are selected.
            var workspaceRecipients = Recipients.Count(p => p.IsSelected);
            if (workspaceRecipients > 0)
            {
                EnableSendButton = true;
                return;
            }

            EnableSendButton = false;
        }

        public async System.Threading.Tasks.Task Publish()
        {
            // Precondition: a product must be selected, which UpdateCanPublish checks before it
            // enables the send button.
            var productId = SelectedMyEcProduct.MyEcProductId;

            // Get up the list of selected recipients
            var selRecipients = Recipients.Where(p => p.IsSelected && p.PartyId != null).Select(p => p.PartyId ?? 0).ToList();

            //Call service to publish
            var result = await EcoConnectMyEcService.ShareMyEcProduct(productId, selRecipients, SendNews);

            // Shows the service's returned text as it is. Exceptions from ShareMyEcProduct
            // propagate out of Publish.
            ModernDialog.ShowMessage(result, "Share product.", MessageBoxButton.OK);
        }
    }
}
