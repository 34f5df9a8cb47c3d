using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModChartBuilder.Components
{
    /// <summary>
    /// Marks an axis slot that holds no axis yet; DirectionTransform mirrors it for right-hand slots.
    /// </summary>
    public partial class UnassignedAxisMarker : UserControl
    {
        public UnassignedAxisMarker()
        {
            InitializeComponent();
        }
    }
}
