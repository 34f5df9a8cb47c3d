using System.Linq;

namespace ChartViewer.Components.Plot
{
    /// <summary>
    /// A vector plot whose glyphs are coloured by the values of a third data source.
    /// </summary>
    public class ColourBinScaledVectorPlotCtrl : VectorPlotCtrl
    {
        private IRenderElementCollection _colourationData;

        public IDataSource ColourationDataSource { get; set; }
        public string ColourationLabel { get; set; } = "";

        public override void UpdateRenderData()
        {
            base.UpdateRenderData();
            var series = ColourationDataSource?.GetPrimaryDataSeries(GetCommonRange());
            if (series == null)
                return;
            var refParams = new RenderReferenceParams(this);
            _colourationData = new SingleSeriesRenderElementCollection { Series = refParams.ConvertTupleList(series, false) };
            _colourationData.ResampleData(refParams, false);
        }

        /// <summary>
        /// The colouration value nearest the x position.
        /// </summary>
        public IXPosElement GetColourationElement(double xPos)
        {
            return _colourationData?.AllXPosElements().Where(e => e.ValidForDisplay)
                .OrderBy(e => System.Math.Abs(e.RenderXPos - xPos)).FirstOrDefault();
        }
    }
}
