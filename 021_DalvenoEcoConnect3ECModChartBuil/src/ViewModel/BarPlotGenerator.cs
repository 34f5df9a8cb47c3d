/*
 * Builds a vertical bar plot from one chosen data product and attaches it to a chart band.
 * PlacePlot installs the creation model and view, and a finished main-source selection stores the
 * product summary through SelectDataSourceComplete. CompletePlotExistingAxis or
 * CompletePlotWithAxis then call CreatePlot, which turns that summary into a data source key and a
 * plot. They then add the plot to an existing or a new numeric axis.
 */
using System;
using EcChartDefinition;
using EcChartDefinition.Band;
using EcChartDefinition.Plot;
using EcChartDefinition.Axis;
using EcChartDefinition.Resources;
using Dalveno.EcoConnect3.ECModChartBuilder.EditorView;
using Dalveno.EcoConnect3.ECModChartBuilder.Components.PlotCreation;
using CommonElements.UnitOfMeasure;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    /// <summary>
    /// BarPlotGenerator
    /// </summary>
    public class BarPlotGenerator : PlotGenerator
    {
        /// <summary>
        /// Initializes an instance of <see cref="BarPlotGenerator"/>.
        /// </summary>
        public BarPlotGenerator(EditorHome editorHome, EditorViewModel model) : base(editorHome, model) { }

        public override void PlacePlot()
        {
            // Set the different properties of the plot before it is placed 
            CreatePlotModel = new CreatePlotModel { PlotHeadline = "Create new bar plot" };
            View = new CreateSingleStreamPlot();
            ((CreatePlotModel)CreatePlotModel).OnSelectMainDataSource += OnSelectMainDataSource;

            // Place the plot onto the chart
            base.PlacePlot();
        }

        protected override void SelectDataSourceComplete(object sender, EventArgs e)
        {
            ((CreatePlotModel)CreatePlotModel).SelectedProductSummary = SelDsViewModel.SelectedProductSummary;
            // Resetting after the summary is stored detaches this handler, so later completions no
            // longer reach it.
            ResetSelector();

        }


        protected override void ResetSelector()
        {
            SelDsViewModel.OnSelectionComplete -= SelectDataSourceComplete;
            base.ResetSelector();
        }

        public override void CompletePlotExistingAxis(DependentAxis axisDefinition)
        {

            // CreatePlot runs before the axis type is checked, so CreateBandedChart is called even
            // when the axis is not numeric and the plot is then dropped.
            VerticalBarPlot newPlot = CreatePlot();
            NumericPlotDependentAxis newAxis = axisDefinition as NumericPlotDependentAxis;
            if (newAxis == null)
                return;

            if (String.IsNullOrEmpty(newPlot.Key))
                newPlot.Key = "Plot " + (newAxis.Plots.Count + 1);

            newAxis.Plots.Add(newPlot);
        }

        public override void CompletePlotWithAxis(AxisPositionType? axisAlignment, PlotBand definition)
        {
            VerticalBarPlot newPlot = CreatePlot();

            NumericPlotDependentAxis newAxis = CreateNewAxis(axisAlignment);

            // A new axis holds no other plot, so the fixed default key is used instead of a count.
            if (String.IsNullOrEmpty(newPlot.Key))
                newPlot.Key = PlotDefaultValues.DefaultPlotKey;
            newAxis.Plots.Add(newPlot);
            definition.Axes.Add(newAxis);
        }

        private VerticalBarPlot CreatePlot()
        {
            // SelectedProductSummary must have been set by a finished selection, or reading
            // ProductId throws. The key goes to CreateBandedChart before the plot is built, and
            // the plot's label is the name typed in the dialog.
            string newDataSourceKey = Model.GetDataSourceKey(((CreatePlotModel)CreatePlotModel).SelectedProductSummary.ProductId);
            CreateBandedChart(newDataSourceKey);
            VerticalBarPlot newPlot = new VerticalBarPlot
            {
                Label = CreatePlotModel.PlotName,
                DataSourceKey = newDataSourceKey,
                LineColour = PlotDefaultValues.DefaultLineColor,
                FillColour = PlotDefaultValues.DefaultFillColor,
                LineThickness = PlotDefaultValues.DefaultLineThickness
            };
            return newPlot;
        }

    }


}
