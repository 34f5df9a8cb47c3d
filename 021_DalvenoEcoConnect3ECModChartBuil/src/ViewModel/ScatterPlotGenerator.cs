/*
 * Builds a ScatterPlot from one chosen product and places it on an existing numeric axis or on a
 * new axis in a plot band. It follows the same sequence of selecting a product, storing it on the
 * model and completing the plot. A typed reference to its CreatePlotModel is kept, so the handlers
 * and CreatePlot read the selection without casting.
 */
using System;
using Dalveno.EcoConnect3.ECModChartBuilder.Components.PlotCreation;
using EcChartDefinition.Axis;
using EcChartDefinition.Band;
using EcChartDefinition.DataSource;
using EcChartDefinition.Plot;
using EcChartDefinition.Resources;
using Dalveno.EcoConnect3.ECModChartBuilder.EditorView;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    public class ScatterPlotGenerator : PlotGenerator
    {
        #region constructor
        public ScatterPlotGenerator(EditorHome editorHome, EditorViewModel model) : base(editorHome, model) {}
        /// <summary>
        /// This is the same instance as CreatePlotModel after PlacePlot and is null before it, so
        /// SelectDataSourceComplete and CreatePlot need PlacePlot to have run.
        /// </summary>
        CreatePlotModel _localModel;
        #endregion

        #region implements PlotGenerator

        public override void PlacePlot()
        {
            _localModel = new CreatePlotModel { PlotHeadline = "Create new scatter plot" };
            CreatePlotModel =_localModel;
            View = new CreateSingleStreamPlot();

            _localModel.OnSelectMainDataSource += OnSelectMainDataSource;

            base.PlacePlot();
        }

        protected override void ResetSelector()
        {
            SelDsViewModel.OnSelectionComplete -= SelectDataSourceComplete;
            base.ResetSelector();
        }
        public override void CompletePlotExistingAxis(DependentAxis axisDefinition)
        {
            // first create the data sources
            var plotDefinition = CreatePlot();
            // Plot creation has already run, so a non-numeric axis leaves CreateBandedChart's work
            // done while the plot itself is dropped.
            if (!(axisDefinition is NumericPlotDependentAxis axis))return;

            if (string.IsNullOrEmpty(plotDefinition.Key))
                plotDefinition.Key = $"Plot {axis.Plots.Count + 1}";

            axis.Plots.Add(plotDefinition);
        }
        public override void CompletePlotWithAxis(AxisPositionType? axisAlignment, PlotBand definition)
        {
            // first create the data sources
            var plotDefinition = CreatePlot();
            var axis = CreateNewAxis(axisAlignment);

            if (string.IsNullOrEmpty(plotDefinition.Key))
                plotDefinition.Key = PlotDefaultValues.DefaultPlotKey;

            axis.Plots.Add(plotDefinition);
            definition.Axes.Add(axis);
        }

        #endregion
        protected override void SelectDataSourceComplete(object sender, EventArgs e)
        {
            _localModel.SelectedProductSummary = SelDsViewModel.SelectedProductSummary;
            // This detaches the handler, making each selection a one-shot update of
            // SelectedProductSummary.
            ResetSelector();
        }
        #region private
        private ScatterPlot CreatePlot()
        {
            var dataSourceKey = Model.GetDataSourceKey(_localModel.SelectedProductSummary.ProductId);
            CreateBandedChart(dataSourceKey);
            var plot = new ScatterPlot();
            plot.Label = CreatePlotModel.PlotName;
            plot.DataSourceKey = dataSourceKey;
            // Only line colour, thickness and marker size are set; no marker fill colour is
            // assigned here.
            plot.LineColour = PlotDefaultValues.DefaultLineColor;
            plot.LineThickness = PlotDefaultValues.DefaultLineThickness;
            plot.MarkerSize = PlotDefaultValues.DefaultMarkerSize;

            return plot;
        }
        #endregion
    }
}
