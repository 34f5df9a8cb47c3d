using System.Windows.Controls;
using Dalveno.EcoConnect3.ECModChartBuilder.ViewModel;

namespace Dalveno.EcoConnect3.ECModChartBuilder.Components.PlotCreation
{
    /// <summary>
    /// Settings of a new marker line: a constant value or a data stream, and its shading.
    /// </summary>
    public partial class CreateMarkerPlot : UserControl
    {
        private CreateMarkerModel _model;

        public CreateMarkerPlot()
        {
            InitializeComponent();
        }

        public CreateMarkerModel Model
        {
            get { return _model; }
            set
            {
                _model = value;
                DataContext = _model;
            }
        }
    }
}
