using System.Windows;
using System.Windows.Controls;
using ChartViewer.Components.DependentAxis;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace ChartViewer.Components.PropertyPalette
{
    /// <summary>
    /// Edits the definition of an axis in a property grid; each change is shown at once on the
    /// axis and its band, and Rollback puts back the values the page started with.
    /// </summary>
    public class GeneralAxisPropsMainPage : UserControl
    {
        private readonly PropertyGrid _grid = new PropertyGrid { MinWidth = 400, MinHeight = 300 };
        private BaseDependentAxisCtrl _axis;

        public GeneralAxisPropsMainPage()
        {
            Content = _grid;
            _grid.PropertyValueChanged += (s, e) => ApplyToAxis();
        }

        public void InitialisePropertyPage(BaseDependentAxisCtrl axis)
        {
            _axis = axis;
            axis.SourceDefinition.BackupData();
            _grid.SelectedObject = axis.SourceDefinition;
        }

        public void Rollback()
        {
            _axis?.SourceDefinition.Rollback();
            ApplyToAxis();
        }

        private void ApplyToAxis()
        {
            if (_axis?.SourceDefinition == null)
                return;
            _axis.SetAxisProperties(_axis.SourceDefinition);
            foreach (var plot in _axis.Plots)
                plot.PlotCanvas?.InvalidateVisual();
        }
    }
}
