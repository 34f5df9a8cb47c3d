/*
 * Sizes a chart band's axis columns from the assigned model, with the plot column taking the
 * remaining width. Assigning Model resizes the columns at once, and SetPlotSpace adds a
 * caller-supplied element to the inner grid.
 */
using ChartViewer.Components.DependentAxis;
using ChartViewer.Model;
using System.Windows;
using System.Windows.Controls;

namespace ChartViewer.Containers
{
    /// <summary>
    /// Interaction logic for BandLayout.xaml
    /// </summary>
    public partial class BandLayout : UserControl
    {
        public BandLayout()
        {
            InitializeComponent();
        }

        private ChartVisualModel _model;
        public ChartVisualModel Model
        {
            get { return _model; }
            set
            {
                // Columns are recomputed on every assignment, so the value must not be null.
                _model = value;
                SetAxisMargins();
            }
        }

        private void SetAxisMargins()
        {
            // A present axis gets the shared default width and an absent one collapses to zero, so
            // a model with only a left inner axis leaves one fixed column beside the plot.
            LeftInnerAxisColumn.Width = this.Model.HasLeftInnerAxis ? new GridLength(BaseDependentAxisCtrl.DefaultAxisWidth) : new GridLength(0);
            LeftOuterAxisColumn.Width = this.Model.HasLeftOuterAxis ? new GridLength(BaseDependentAxisCtrl.DefaultAxisWidth) : new GridLength(0);

            RightInnerAxisColumn.Width = this.Model.HasRightInnerAxis ? new GridLength(BaseDependentAxisCtrl.DefaultAxisWidth) : new GridLength(0);
            RightOuterAxisColumn.Width = this.Model.HasRightOuterAxis ? new GridLength(BaseDependentAxisCtrl.DefaultAxisWidth) : new GridLength(0);

            PlotSpaceColumn.Width = new GridLength(1, GridUnitType.Star);
        }

        public void SetPlotSpace(UIElement content)
        {
            // Column 2 is set before the element is added to the grid.
            content.SetValue(Grid.ColumnProperty, 2);
            InnerContainer.Children.Add(content);
        }

        public void InvalidatePlots()
        {
        }
    }
}
