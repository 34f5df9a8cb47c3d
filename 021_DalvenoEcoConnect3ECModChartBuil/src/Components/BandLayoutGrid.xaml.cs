/*
 * Code-behind for a chart band that sets its four side axis columns to the default dependent axis
 * width and mirrors the right-hand unassigned markers. It then links the interaction pane's view
 * model to this control and to all four axis proxies. All wiring happens once in the constructor,
 * after InitializeComponent has created the named elements.
 */
using System.Windows.Controls;
using Dalveno.EcoConnect3.ECModChartBuilder.ViewModel;

namespace Dalveno.EcoConnect3.ECModChartBuilder.Components
{
    public partial class BandLayoutGrid : UserControl
    {
        public BandLayoutGrid()
        {
            InitializeComponent();

            ColLInner.Width = new System.Windows.GridLength(ChartViewer.Components.DependentAxis.BaseDependentAxisCtrl.DefaultAxisWidth);
            ColLOuter.Width = new System.Windows.GridLength(ChartViewer.Components.DependentAxis.BaseDependentAxisCtrl.DefaultAxisWidth);
            ColRInner.Width = new System.Windows.GridLength(ChartViewer.Components.DependentAxis.BaseDependentAxisCtrl.DefaultAxisWidth);
            ColROuter.Width = new System.Windows.GridLength(ChartViewer.Components.DependentAxis.BaseDependentAxisCtrl.DefaultAxisWidth);

            // A ScaleX of -1 flips the right-side markers horizontally so they face the opposite
            // way from the left-side ones.
            ROuterAxisProxy.UnassignedMarker.DirectionTransform.ScaleX = -1;
            RInnerAxisProxy.UnassignedMarker.DirectionTransform.ScaleX = -1;

            //Provide parent ref for band controls 
            InteractionPane.Model.ProxyElement = this;

            // The as-cast gives null when the pane's model is not a ChartBandInteractionViewModel,
            // which leaves that proxy with no owning band.
            LInnerAxisProxy.LocalModel.OwningBandIVM = (InteractionPane.Model as ChartBandInteractionViewModel);
            RInnerAxisProxy.LocalModel.OwningBandIVM = (InteractionPane.Model as ChartBandInteractionViewModel);
            ROuterAxisProxy.LocalModel.OwningBandIVM = (InteractionPane.Model as ChartBandInteractionViewModel);
            LOuterAxisProxy.LocalModel.OwningBandIVM = (InteractionPane.Model as ChartBandInteractionViewModel);
        }
    }
}
