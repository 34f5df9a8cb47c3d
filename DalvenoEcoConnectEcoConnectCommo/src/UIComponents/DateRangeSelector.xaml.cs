/*
 * Two date-time inputs bound to a DateRangeSelectorViewModel set as DataContext by the host, with
 * the messages of its range rule.
 */
using System.Windows.Controls;

namespace Dalveno.EcoConnect.EcoConnectCommonComponents.UIComponents
{
    public partial class DateRangeSelector : UserControl
    {
        public DateRangeSelector()
        {
            InitializeComponent();
        }
    }
}
