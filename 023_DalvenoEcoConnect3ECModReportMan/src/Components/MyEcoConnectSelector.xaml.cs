/*
 * Hosts the MyEcSelector control and hands it the chart-request view model given at construction,
 * once InitializeComponent has created that named control.
 */
using System.Windows;
using Dalveno.EcoConnect3.MyEcSys3.ViewModel;

namespace Dalveno.EcoConnect3.ECModReportManager.Components
{
    /// <summary>
    /// Interaction logic for MyEcoConnectSelector.xaml
    /// </summary>
    public partial class MyEcoConnectSelector
    {
        public MyEcoConnectSelector(RequestMyEcChartViewModel myEcViewModel)
        {
            InitializeComponent();
            MyEcSelector.Model = myEcViewModel;
        }
    }
}
