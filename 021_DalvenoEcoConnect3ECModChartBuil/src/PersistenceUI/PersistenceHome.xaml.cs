/*
 * Start-screen code-behind whose three buttons forward clicks to the AppViewModel in Model,
 * requesting a new chart, editing one of the user's charts, or copying a system chart to edit.
 */
using FirstFloor.ModernUI.Windows.Controls;
using Dalveno.EcoConnect3.ECModChartBuilder.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModChartBuilder.PersistenceUI
{
    /// <summary>
    /// Interaction logic for PersistenceHome.xaml
    /// </summary>
    public partial class PersistenceHome : UserControl
    {
        public PersistenceHome()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Assigned after construction; while null, the click handlers do nothing.
        /// </summary>
        public AppViewModel? Model { get; set; }

        private void ClickNewChart(object sender, RoutedEventArgs e)
        {
            Model?.RequestNewChart();
        }

        private void ClickOpenEdit(object sender, RoutedEventArgs e)
        {
            Model?.RequestEditMyEcChart();
        }

        private void ClickCopyEdit(object sender, RoutedEventArgs e)
        {
            Model?.RequestCopyEditSysChart();
        }
    }
}
