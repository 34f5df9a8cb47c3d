/*
 * Builds a vertical box plot whose inner low, median and inner high values, optional whiskers and
 * optional opacity each come from a separate data product. PlacePlot installs a CreateBoxPlotModel
 * and its view, and wires the whisker and opacity requests to handlers that open a data source
 * selector. Each completed selection stores one product summary on the model and resets the
 * selector. CreateBendedChart later turns the stored summaries into keys, registers any missing
 * data sources on the chart and builds the plot. CompletePlotExistingAxis or CompletePlotWithAxis
 * then place that plot on an existing or a new numeric axis.
 */
using System;
using System.Collections.Generic;
using EcChartDefinition;
using EcChartDefinition.Axis;
using EcChartDefinition.Band;
using EcChartDefinition.DataSource;
using EcChartDefinition.Plot;
using EcChartDefinition.Resources;

using Dalveno.EcoConnect3.ECModChartBuilder.Components.PlotCreation;
using Dalveno.EcoConnect3.ECModChartBuilder.EditorView;
using CommonElements.UnitOfMeasure;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    /// <summary>
    /// BoxPlotGenerator
    /// </summary>
    public class BoxPlotGenerator : PlotsGenerator
    {
        /// <summary>
        /// Same object as CreatePlotModel, kept typed so the handlers and CreateBendedChart reach
        /// the box-specific slots without casts. It is null until PlacePlot runs.
        /// </summary>
        CreateBoxPlotModel _localModel;
        public BoxPlotGenerator(EditorHome editorHome, EditorViewModel model) : base(editorHome, model) { }

        public override void PlacePlot()
        {
            // Set the different properties of the plot before it is placed 
            _localModel = new CreateBoxPlotModel { PlotHeadline = "Create new box plot" };
            CreatePlotModel = _localModel;
            View = new CreateBoxPlot();

            // Register for loading of data sources
            _localModel.OnSelectWhiskerLowProduct += OnSelectWhiskerLowDataSource;
            _localModel.OnSelectWhiskerHighProduct += OnSelectWhiskerHighDataSource;
            _localModel.OnSelectOpacityProduct += OnSelectOpacityDataSource;

            // Place the plot onto the chart
            base.PlacePlot();
        }

        /// <summary>
        /// All four completion handlers are removed because this method is shared by every slot and
        /// does not track which one is attached. Removing a handler that is not attached leaves the
        /// event unchanged.
        /// </summary>
        protected override void ResetSelector()
        {
            SelDsViewModel.OnSelectionComplete -= SelectMeanDataSourceComplete;
            SelDsViewModel.OnSelectionComplete -= SelectWhiskerLowDataSourceComplete;
            SelDsViewModel.OnSelectionComplete -= SelectWhiskerHighDataSourceComplete;
            SelDsViewModel.OnSelectionComplete -= SelectOpacityDataSourceComplete;
            base.ResetSelector();
        }

        public override void CompletePlotExistingAxis(DependentAxis axisDefinition)
        {

            // CreateBendedChart registers data sources before the axis type is checked, so they
            // stay on the chart even when the axis is not numeric and the plot is dropped.
            VerticalBoxPlot newPlot = CreateBendedChart();
            NumericPlotDependentAxis newAxis = axisDefinition as NumericPlotDependentAxis;
            if (newAxis == null)
                return;

            if (String.IsNullOrEmpty(newPlot.Key))
                newPlot.Key = "Plot " + (newAxis.Plots.Count + 1);

            newAxis.Plots.Add(newPlot);
        }

        public override void CompletePlotWithAxis(AxisPositionType? axisAlignment, PlotBand definition)
        {
            VerticalBoxPlot newPlot = CreateBendedChart();
            // The new axis takes the plot name as its label and the dialog's quantity and unit.
            // SelectedQuantity must be set, or reading its Name throws. A null alignment becomes
            // the enum's default value through GetValueOrDefault.
            NumericPlotDependentAxis newAxis = new NumericPlotDependentAxis
            {
                Label = CreatePlotModel.PlotName,
                AxisAlignment = axisAlignment.GetValueOrDefault(),
                Quantity = CreatePlotModel.SelectedQuantity.Name,
                UnitOfMeasure = UnitHelper.XmlNameForUnit(CreatePlotModel.SelectedUnit),
                FontColour = PlotDefaultValues.DefaultLineColor,
                LineColour = PlotDefaultValues.DefaultLineColor
            };

            if (String.IsNullOrEmpty(newPlot.Key))
                newPlot.Key = PlotDefaultValues.DefaultPlotKey;
            newAxis.Plots.Add(newPlot);
            definition.Axes.Add(newAxis);
        }

        #region Select DataSources for Bended Chart
        private void SelectMeanDataSourceComplete(object sender, EventArgs e)
        {
            // The mean selection fills the median slot, which CreateBendedChart reads for
            // MedianDataSourceKey and MedianLabel.
            _localModel.SelectedMedianProductSummary = SelDsViewModel.SelectedProductSummary;
            ResetSelector();
        }

        private void OnSelectWhiskerLowDataSource(object sender, EventArgs e)
        {
            // Each On handler prepares the selector and attaches exactly one completion handler.
            // That completion stores its summary and calls ResetSelector, which detaches it again,
            // so one selection fills one slot.
            InitialSelectDataSourceViewModel();
            SelDsViewModel.OnSelectionComplete += SelectWhiskerLowDataSourceComplete;
        }

        private void SelectWhiskerLowDataSourceComplete(object sender, EventArgs e)
        {
            _localModel.SelectedWhiskerLowProductSummary = SelDsViewModel.SelectedProductSummary;
            ResetSelector();
        }

        private void OnSelectWhiskerHighDataSource(object sender, EventArgs e)
        {
            InitialSelectDataSourceViewModel();
            SelDsViewModel.OnSelectionComplete += SelectWhiskerHighDataSourceComplete;
        }

        private void SelectWhiskerHighDataSourceComplete(object sender, EventArgs e)
        {
            _localModel.SelectedWhiskerHighProductSummary = SelDsViewModel.SelectedProductSummary;
            ResetSelector();
        }

        private void OnSelectOpacityDataSource(object sender, EventArgs e)
        {
            InitialSelectDataSourceViewModel();
            SelDsViewModel.OnSelectionComplete += SelectOpacityDataSourceComplete;
        }

        private void SelectOpacityDataSourceComplete(object sender, EventArgs e)
        {
            _localModel.SelectedOpacityProductSummary = SelDsViewModel.SelectedProductSummary;
            ResetSelector();
        }

        private void OnSelectMeanDataSource(object sender, EventArgs e)
        {
            // Same pairing as the whisker and opacity handlers, ending in
            // SelectMeanDataSourceComplete.
            InitialSelectDataSourceViewModel();
            SelDsViewModel.OnSelectionComplete += SelectMeanDataSourceComplete;
        }


        private VerticalBoxPlot CreateBendedChart()
        {
            BandedChart chartDefinition = Model.ChartDefinition;
            // Median, low and high summaries are required. They are dereferenced directly, so a
            // missing one throws before anything is added to the chart.
            long medianProductId = _localModel.SelectedMedianProductSummary.ProductId;
            long lowProductId = _localModel.SelectedLowProductSummary.ProductId;
            long highProductId = _localModel.SelectedHighProductSummary.ProductId;

            // Whisker and opacity products are optional. The null-conditional access yields null
            // when none was chosen, and that null flows through to a null key below.
            long? whiskerHighProductId = _localModel.SelectedWhiskerHighProductSummary?.ProductId;
            long? whiskerLowProductId = _localModel.SelectedWhiskerLowProductSummary?.ProductId;
            long? opacityProductId = _localModel.SelectedOpacityProductSummary?.ProductId;


            string highDataSourceKey = Model.GetDataSourceKey(highProductId);
            string lowDataSourceKey = Model.GetDataSourceKey(lowProductId);
            string medianDataSourceKey = Model.GetDataSourceKey(medianProductId);
            // Only non-null ids are turned into keys, so an unselected whisker gives a null key
            // and gets no data source.
            string whiskerHighDataSourceKey = whiskerHighProductId == null ? null : Model.GetDataSourceKey(whiskerHighProductId.Value);
            string whiskerLowDataSourceKey = whiskerLowProductId == null ? null : Model.GetDataSourceKey(whiskerLowProductId.Value);
            string opacityDataSourceKey = opacityProductId == null ? null : Model.GetDataSourceKey(opacityProductId.Value);

            // Each key is added as a MintakaDataSource only when it is not already on the chart,
            // so a key already present adds nothing. Optional keys are also skipped when null.
            if (whiskerLowDataSourceKey != null && !IsDatasoureKeyExist(whiskerLowDataSourceKey))
            {
                MintakaDataSource whiskerLowMintakaDataSource = new MintakaDataSource
                {
                    Key = whiskerLowDataSourceKey,
                    ProductId = whiskerLowProductId.Value
                };
                chartDefinition.DataSources.Add(whiskerLowMintakaDataSource);
            }

            if (!IsDatasoureKeyExist(lowDataSourceKey))
            {
                MintakaDataSource lowMintakaDataSource = new MintakaDataSource
                {
                    Key = lowDataSourceKey,
                    ProductId = lowProductId
                };
                chartDefinition.DataSources.Add(lowMintakaDataSource);
            }


            if (!IsDatasoureKeyExist(medianDataSourceKey))
            {
                MintakaDataSource medianMintakaDataSource = new MintakaDataSource
                {
                    Key = medianDataSourceKey,
                    ProductId = medianProductId
                };
                chartDefinition.DataSources.Add(medianMintakaDataSource);
            }

            if (!IsDatasoureKeyExist(highDataSourceKey))
            {
                MintakaDataSource highMintakaDataSource = new MintakaDataSource
                {
                    Key = highDataSourceKey,
                    ProductId = highProductId
                };
                chartDefinition.DataSources.Add(highMintakaDataSource);

                // SetCommonXDataSourceKey is called only when the high source is newly added here.
                // If that key was already on the chart, the call is skipped.
                SetCommonXDataSourceKey(chartDefinition, highDataSourceKey);
            }

            if (whiskerHighDataSourceKey != null && !IsDatasoureKeyExist(whiskerHighDataSourceKey))
            {
                MintakaDataSource whiskerHighMintakaDataSource = new MintakaDataSource
                {
                    Key = whiskerHighDataSourceKey,
                    ProductId = whiskerHighProductId.Value
                };
                chartDefinition.DataSources.Add(whiskerHighMintakaDataSource);
            }

            if (opacityDataSourceKey != null && !IsDatasoureKeyExist(opacityDataSourceKey))
            {
                MintakaDataSource opacityMintakaDataSource = new MintakaDataSource
                {
                    Key = opacityDataSourceKey,
                    ProductId = opacityProductId.Value
                };
                chartDefinition.DataSources.Add(opacityMintakaDataSource);
            }

            // Optional slots stay null on the plot: with no whiskers chosen, the OuterLow and
            // OuterHigh keys and labels are null. Labels for the required slots come from each
            // product's ShortName, and all line colours and the fill use the defaults.
            VerticalBoxPlot newPlot = new VerticalBoxPlot
            {
                InnerLowLabel = _localModel.SelectedLowProductSummary.ShortName,
                InnerLowDataSourceKey = lowDataSourceKey,
                MedianLabel = _localModel.SelectedMedianProductSummary.ShortName,
                MedianDataSourceKey = medianDataSourceKey,
                InnerHighDataSourceKey = highDataSourceKey,
                InnerHighLabel = _localModel.SelectedHighProductSummary.ShortName,
                OuterHighDataSourceKey = whiskerHighDataSourceKey,
                OuterLowDataSourceKey = whiskerLowDataSourceKey,
                OuterLowLabel = _localModel.SelectedWhiskerLowProductSummary?.ShortName,
                OuterHighLabel = _localModel.SelectedWhiskerHighProductSummary?.ShortName,
                OpacityDataSourceKey = opacityDataSourceKey,
                OpacityLabel = _localModel.SelectedOpacityProductSummary?.ShortName,
                LineColour = PlotDefaultValues.DefaultLineColor,
                FillColour = PlotDefaultValues.DefaultFillColor,
                MedianLineColour = PlotDefaultValues.DefaultLineColor,
                OuterHighLineColour = PlotDefaultValues.DefaultLineColor,
                OuterLowLineColour = PlotDefaultValues.DefaultLineColor
            };
            return newPlot;
        }


        #endregion
    }
}
