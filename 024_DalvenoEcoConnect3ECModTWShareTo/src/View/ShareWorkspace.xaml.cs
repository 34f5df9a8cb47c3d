using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect3.ECModTWShareTools.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModTWShareTools.View
{
    /// <summary>
    /// Interaction logic for ShareWorkspace.xaml
    /// </summary>
    public partial class ShareWorkspace : UserControl
    {
        private readonly ShareWorkspaceViewModel _model;

        public ShareWorkspace()
        {
            InitializeComponent();

            // Set up the view model for workspace sharing.
            _model = new ShareWorkspaceViewModel();
            DataContext = _model;

            // Kick off loading of the workspaces and recipients lists.
            _model.Reload();
        }

        private void OnWorkspaceChanged(object sender, SelectionChangedEventArgs e)
        {
            // Make sure that the share button state follows the new selection.
            _model.UpdateCanPublish();
        }

        private void CheckSelectedItemCount(object sender, RoutedEventArgs e)
        {
            _model.UpdateCanPublish();
        }

        private async void OnShareWs(object sender, RoutedEventArgs e)
        {
            var res = ModernDialog.ShowMessage("Are you sure you want to send this workspace?",
                "Publish workspace", MessageBoxButton.YesNo);
            if (res.Equals(MessageBoxResult.Yes))
            {
                try
                {
                    await _model.Publish();
                }
                catch (Exception ex)
                {
                    ModernDialog.ShowMessage(ex.Message, "Publish workspace", MessageBoxButton.OK);
                }
            }
        }
    }
}
