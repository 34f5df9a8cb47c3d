/*
 * Holds a side-axis slot that shows an unassigned marker until a real axis is handed to it. The
 * markup stacks the marker, the axis frame and the interaction pane in one grid, so the pane stays
 * on top. The constructor links the pane's model back to this control, and SetGhost later swaps
 * the marker for the given axis.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnect2.ECIdentityManager.Annotations;
using ChartViewer.Components.DependentAxis;
using System.ComponentModel;
using Dalveno.EcoConnect3.ECModChartBuilder.ViewModel;
using EcChartDefinition.Resources;

namespace Dalveno.EcoConnect3.ECModChartBuilder.Components
{
    /// <summary>
    /// Interaction logic for DependentAxisProxy.xaml
    /// </summary>
    public partial class DependentAxisProxy : INotifyPropertyChanged
    {
        #region Fields

        #endregion

        #region Constructors

        public DependentAxisProxy()
        {
            this.InitializeComponent();
            this.DataContext = this;
            // Named elements exist only after InitializeComponent has run, so this line must
            // follow it.
            this.InteractionPane.Model.ProxyElement = this;

        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public methods

        public AxisPositionType AxisAlignment { get; set; }

        /// <summary>
        /// This is null if the pane's model is not a DependentAxisInteractionViewModel.
        /// </summary>
        public DependentAxisInteractionViewModel LocalModel => this.InteractionPane.Model as DependentAxisInteractionViewModel;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void SetGhost(BaseDependentAxisCtrl axis)
        {
            this.LocalModel.AxisImplementation = axis;
            this.UnassignedMarker.Visibility = Visibility.Collapsed;
            this.RenderedAxisFrame.Children.Add(axis);
        }

        #endregion
    }
}
