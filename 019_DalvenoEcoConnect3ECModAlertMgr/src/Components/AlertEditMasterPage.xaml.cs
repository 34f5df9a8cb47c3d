/*
 * Edits one alert: its name and how its conditions join, with the conditions or the recipients below, and save or close. It opens on the conditions.
 */
using System.Windows;
using Dalveno.EcoConnect3.ECModAlertMgr.ViewModel;

namespace Dalveno.EcoConnect3.ECModAlertMgr.Components
{
    public partial class AlertEditMasterPage
    {
        public AlertEditMasterPage()
        {
            InitializeComponent();
            Loaded += (o, e) => (DataContext as AlertManagerViewModel)?.SetConditionHomeView();
        }

        private void OnShowConditions(object sender, RoutedEventArgs e)
        {
            (DataContext as AlertManagerViewModel)?.SetConditionHomeView();
        }

        private void OnShowRecipients(object sender, RoutedEventArgs e)
        {
            (DataContext as AlertManagerViewModel)?.NavigateToRecipientHome();
        }
    }
}
