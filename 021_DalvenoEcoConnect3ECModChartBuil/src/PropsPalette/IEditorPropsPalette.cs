namespace Dalveno.EcoConnect3.ECModChartBuilder.PropsPalette
{
    /// <summary>
    /// Interface to provide a non-wpf properties palette for the chart builder.
    /// </summary>
    public interface IEditorPropsPalette
    {
        IEditorPropsPaletteModel GetModel();
        void Initialise();
    }
}
