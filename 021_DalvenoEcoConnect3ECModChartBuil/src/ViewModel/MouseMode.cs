/*
 * Mouse modes for the builder; Select is an alias equal to Browse.
 */
namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    public enum MouseMode
    {
        Browse,
        Select = Browse,
        Insert
    }
}
