/*
 * Builds a LinePlot from one product the user picks and attaches it to an existing numeric axis or
 * to a new axis in a plot band. PlacePlot creates the model and view and hooks the model's main
 * data source request. Once the selector reports a choice, the product summary is stored on the
 * model, and a Complete method later turns it into a styled plot.
 */
using System;
using Dalveno.EcoConnect3.ECModChartBuilder.Components.PlotCreation;
using Dalveno.EcoConnect3.ECModChartBuilder.EditorView;
using EcChartDefinition.Axis;
using EcChartDefinition.Band;
using EcChartDefinition.DataSource;
using EcChartDefinition.Plot;
using EcChartDefinition.Resources;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    public class LinePlotGenerator : PlotGenerator
    {
        #region constructor
        public LinePlotGenerator(EditorHome editorHome, EditorViewModel model) : base(editorHome, model) {}
        #endregion
        #region implements PlotGenerator

        public override void PlacePlot()
        {
            CreatePlotModel = new CreatePlotModel {PlotHeadline = "Create new line plot"};
            View = new CreateSingleStreamPlot();

            ((CreatePlotModel) CreatePlotModel).OnSelectMainDataSource += OnSelectMainDataSource;

            base.PlacePlot();
        }

        protected override void ResetSelector()
        {
            // Removing a handler that was never added does nothing, so this also works when no
            // selection is pending.
            SelDsViewModel.OnSelectionComplete -= SelectDataSourceComplete;
            base.ResetSelector();
        }
        public override void CompletePlotExistingAxis(DependentAxis axisDefinition)
        {
            // first create the data sources
            var plotDefinition = CreatePlot();
            // CreatePlot, including CreateBandedChart, has already run even when the axis is not
            // numeric and the method returns without adding the plot.
            if (!(axisDefinition is NumericPlotDependentAxis axis))return;

            // The count is read before the Add, so an axis holding 2 plots gives the new one the
            // key "Plot 3".
            if (string.IsNullOrEmpty(plotDefinition.Key))
                plotDefinition.Key = $"Plot {axis.Plots.Count + 1}";

            axis.Plots.Add(plotDefinition);
        }
        public override void CompletePlotWithAxis(AxisPositionType? axisAlignment, PlotBand definition)
        {
            // first create the data sources
            var plotDefinition = CreatePlot();
            var axis = CreateNewAxis(axisAlignment);

            // The axis is new, so this plot is its only one and takes the default key.
            if (string.IsNullOrEmpty(plotDefinition.Key))
                plotDefinition.Key = PlotDefaultValues.DefaultPlotKey;

            axis.Plots.Add(plotDefinition);
            definition.Axes.Add(axis);
        }

        #endregion

        #region protected
        protected override void SelectDataSourceComplete(object sender, EventArgs e)
        {
            ((CreatePlotModel) CreatePlotModel).SelectedProductSummary = SelDsViewModel.SelectedProductSummary;
            ResetSelector();
        }
        #endregion

        #region private
        private LinePlot CreatePlot()
        {
            // A product must have been chosen first, because SelectedProductSummary is read
            // without a null check.
            var productId = ((CreatePlotModel) CreatePlotModel).SelectedProductSummary.ProductId;
            var dataSourceKey = Model.GetDataSourceKey(productId);
            CreateBandedChart(dataSourceKey);
            var plot = new LinePlot();
            plot.Label = CreatePlotModel.PlotName;
            plot.DataSourceKey = dataSourceKey;
            plot.LineColour = PlotDefaultValues.DefaultLineColor;
            // Marker fill reuses the line colour, so the markers match the line.
            plot.MarkerFillColour = PlotDefaultValues.DefaultLineColor;
            plot.LineThickness = PlotDefaultValues.DefaultLineThickness;
            plot.MarkerSize = PlotDefaultValues.DefaultMarkerSize;

            return plot;
        }
        #endregion
    }
}
