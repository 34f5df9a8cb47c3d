namespace Dalveno.EcoConnect3.ECModChartBuilder.PropsPalette
{
    /// <summary>
    /// Model for a non-wpf properties palette for the chart builder.
    /// </summary>
    public interface IEditorPropsPaletteModel
    {
        void Prepare();
        void Cleanup();
    }
}
