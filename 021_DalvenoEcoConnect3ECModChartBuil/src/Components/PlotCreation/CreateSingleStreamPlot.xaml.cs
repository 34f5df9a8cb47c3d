using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModChartBuilder.Components.PlotCreation
{
    /// <summary>
    /// Settings of a new plot; the data context is its create-plot model.
    /// </summary>
    public partial class CreateSingleStreamPlot : UserControl
    {
        public CreateSingleStreamPlot()
        {
            InitializeComponent();
        }
    }
}
