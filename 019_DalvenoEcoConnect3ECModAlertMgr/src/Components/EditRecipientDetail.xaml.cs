/*
 * Edits one recipient: picking a system user copies that user in; otherwise name, email and mobile are typed. It is created without a data context and binds to the shared RecipientsViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect3.ECModAlertMgr.ViewModel;

namespace Dalveno.EcoConnect3.ECModAlertMgr.Components
{
    public partial class EditRecipientDetail
    {
        public EditRecipientDetail()
        {
            InitializeComponent();
            DataContext = RecipientsViewModel.Instance;
        }

        private void OnUserSelected(object sender, SelectionChangedEventArgs e)
        {
            if ((sender as ListBox)?.SelectedItem is RecipientModel user)
                RecipientsViewModel.Instance.AssignSelectedRecipient(user);
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            AlertManagerViewModel.Instance.NavigateToRecipientHome();
        }
    }
}
