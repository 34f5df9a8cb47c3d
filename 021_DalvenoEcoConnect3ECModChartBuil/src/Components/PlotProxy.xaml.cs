using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModChartBuilder.Components
{
    /// <summary>
    /// One plot of the visual editor: the plot drawn over synthetic data, under its interaction pane.
    /// </summary>
    public partial class PlotProxy : UserControl
    {
        public PlotProxy()
        {
            InitializeComponent();
        }

        public string PlotMemo { get; set; }
    }
}
