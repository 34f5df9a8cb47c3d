/*
 * Hosts the shared interactive time axis that is declared in its markup.
 */
namespace Dalveno.EcoConnect3.ECModChartBuilder.Components;

public partial class CommonAxisProxy
{
    public CommonAxisProxy()
    {
        InitializeComponent();
    }
}
