/*
 * Pairs a display label with the shading enum value it selects.
 */
using EcChartDefinition.Resources;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    public class ShadingTypeLookup
    {
        public string Label { get; set; }
        public PlimsolLineShadingType ShadingType { get; set; }
    }
}
