/*
 * Builds a colour or opacity swatch plot from one chosen data product and attaches it to a chart
 * band. PlacePlot sets up a CreatePlotModel and routes its main data source request to the base
 * selector. When the selection completes, the product is copied into the model and the selector is
 * reset. SwatchPlotType must be set before either Complete method runs, because CreatePlot picks
 * the plot class from it and throws for any other value. The plot then goes onto an existing
 * SwatchPlotAxis or onto a new one added to the band.
 */
using EcChartDefinition.Axis;
using EcChartDefinition.Band;
using EcChartDefinition.DataSource;
using EcChartDefinition.Plot;
using EcChartDefinition.Resources;
using Dalveno.EcoConnect3.ECModChartBuilder.Components.PlotCreation;
using Dalveno.EcoConnect3.ECModChartBuilder.EditorView;
using System;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    /// <summary>
    /// Concrete implementation of <see cref="PlotGenerator"/> for generating swatch plots
    /// </summary>
    public class SwatchPlotGenerator : PlotGenerator
    {
        public SwatchPlotGenerator(EditorHome editorHome, EditorViewModel model) : base(editorHome, model)
        {
        }


        public override void PlacePlot()
        {
            CreatePlotModel = new CreatePlotModel()
            {
                PlotHeadline = "Create new swatch plot"
            };

            // Requests from the model to pick its main data source are routed to the base
            // OnSelectMainDataSource handler.
            View = new CreateSingleStreamPlot();
            ((CreatePlotModel)CreatePlotModel).OnSelectMainDataSource += OnSelectMainDataSource;

            base.PlacePlot();
        }


        /// <summary>
        /// CreatePlot switches on this value; only Colour and Opacity produce a plot.
        /// </summary>
        public SwatchPlotType SwatchPlotType { get; set; }

        protected override void ResetSelector()
        {
            // This generator's completion handler is detached from SelDsViewModel before the base
            // reset runs, so a later selection does not write into SelectedProductSummary again.
            SelDsViewModel.OnSelectionComplete -= SelectDataSourceComplete;
            base.ResetSelector();
        }

        /// <summary>
        /// The picked product is copied into the model first, because ResetSelector then unhooks
        /// this handler from SelDsViewModel.
        /// </summary>
        protected override void SelectDataSourceComplete(object sender, EventArgs e)
        {
            ((CreatePlotModel)CreatePlotModel).SelectedProductSummary = SelDsViewModel.SelectedProductSummary;
            ResetSelector();
        }

        /// <summary>
        /// Add the plot to the <see cref="DependentAxis"/> the user has selected.
        /// </summary>
        /// <param name="axisDefinition"></param>
        public override void CompletePlotExistingAxis(DependentAxis axisDefinition)
        {
            //Create the swatch plot
            var plot = CreatePlot();

            // CreatePlot has already run at this point, so whatever it did with the data source
            // key stays even when the axis is not a SwatchPlotAxis and nothing is added.
            var plotDependentAxis = axisDefinition as SwatchPlotAxis;
            if (plotDependentAxis == null) return;

            //we need to provide a key for the plot. It should be gauranteed by this stage.
            if (String.IsNullOrEmpty(plot.Key))
            {
                // The fallback key counts the plots already on the axis; for example, one existing
                // plot gives "Plot 2".
                plot.Key = $"Plot {plotDependentAxis.Plots.Count + 1}";
            }

            plotDependentAxis.Plots.Add(plot);
        }

        /// <summary>
        /// Create a new axis for the selected <see cref="PlotBand"/> then add the plot to it.
        /// The <see cref="AxisPositionType"/> will be based on the selection of the user.
        /// </summary>
        /// <param name="axisAlignment"></param>
        /// <param name="definition"></param>
        public override void CompletePlotWithAxis(AxisPositionType? axisAlignment, PlotBand definition)
        {
            //Create the swatch plot
            var plot = CreatePlot();
            // The axis takes its label, quantity and unit from the model. A null axisAlignment
            // becomes the default AxisPositionType value, and the new axis holds only this plot,
            // so it gets the fixed default key.
            var plotAxis = new SwatchPlotAxis
            {
                Label = CreatePlotModel.PlotName,
                AxisAlignment = axisAlignment.GetValueOrDefault(),
                Quantity = CreatePlotModel.SelectedQuantity.Name,
                UnitOfMeasure = CommonElements.UnitOfMeasure.UnitHelper.XmlNameForUnit(CreatePlotModel.SelectedUnit),
                LineColour = PlotDefaultValues.DefaultLineColor,
                FontColour = PlotDefaultValues.DefaultLineColor
            };
            if (String.IsNullOrEmpty(plot.Key))
            {
                plot.Key = PlotDefaultValues.DefaultPlotKey;
            }
            plotAxis.Plots.Add(plot);
            definition.Axes.Add(plotAxis);
        }

        /// <summary>
        /// Create a swatch plot using the properties of the current band definition
        /// and the current model (<see cref="CreatePlotModel"/>).
        /// </summary>
        /// <returns>A swatch plot configured with proper datasource keys etc.</returns>
        private SwatchPlot CreatePlot()
        {
            // The main product must already be selected, because SelectedProductSummary is read
            // here without a null check.
            var Id = ((CreatePlotModel)CreatePlotModel).SelectedProductSummary.ProductId;
            var dsKey = Model.GetDataSourceKey(Id);
           
            // The key is passed to the base CreateBandedChart before the type switch, so this
            // happens whichever swatch type follows, and also before an unknown type throws.
            CreateBandedChart(dsKey);

            switch (SwatchPlotType)
            {
                case SwatchPlotType.Colour:
                {
                    return GetColourSwatchPlot(dsKey);
                }
                case SwatchPlotType.Opacity:
                {
                    return GetOpacitySwatchPlot(dsKey);
                }
                default:
                    // This case is reached for any SwatchPlotType other than Colour or Opacity.
                    // The exception leaves the Complete method before any plot or axis is added.
                    throw new Exception($"Unkown swatch plot type:{SwatchPlotType}");
            }
        }

        private ColourSwatchPlot GetColourSwatchPlot(string dsKey)
        {
            var colourSwatchPlot = new ColourSwatchPlot
            {
                Label = CreatePlotModel.PlotName,
                DataSourceKey = dsKey,
                LineColour = PlotDefaultValues.DefaultLineColor,
                LineThickness = PlotDefaultValues.DefaultLineThickness
            };

            // The plot starts with one range band covering 0 up to, but not including, 100. A
            // value of 0 or 99.9 falls in it and 100 does not. The band uses the default fill
            // colour and the label "Not present".
            colourSwatchPlot.RangeBands.Add(new SwatchColourValueRange
            {
                LowerLimit = 0,
                UpperLimit = 100,
                LowerLimitComparisonType = ComparisonType.GreaterThanOrEqual,
                UpperLimitComparisonType = ComparisonType.LessThan,
                SwatchColour = PlotDefaultValues.DefaultFillColor,
                Label = "Not present",

            });

            return colourSwatchPlot;
        }

        private OpacityPlot GetOpacitySwatchPlot(string dsKey)
        {
            // The solid fill reuses the default line colour, and no range bands are added, unlike
            // the colour swatch.
            var opacityPlot = new OpacityPlot
            {
                Label = CreatePlotModel.PlotName,
                DataSourceKey = dsKey,
                LineColour = PlotDefaultValues.DefaultLineColor,
                LineThickness = PlotDefaultValues.DefaultLineThickness,
                SolidFillColour = PlotDefaultValues.DefaultLineColor
            };

            
            return opacityPlot;
        }
    }
}
