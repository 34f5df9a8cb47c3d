/*
 * Code-behind for a spacer that turns on hover and click handling in its embedded interaction pane
 * and registers itself as the pane's proxy element.
 */
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModChartBuilder.Components
{
    /// <summary>
    /// Interaction logic for BandSpacerProxy.xaml
    /// </summary>
    public partial class BandSpacerProxy : UserControl
    {
        public BandSpacerProxy()
        {
            InitializeComponent();
            InteractionPane.Model.IsHoverEnabled = true;
            InteractionPane.Model.IsClickEnabled = true;
            InteractionPane.Model.ProxyElement = this;
        }
    }
}
