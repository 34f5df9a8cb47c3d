/*
 * Builds a high-low spread plot from the products picked in a CreateSpreadPlotModel and attaches
 * it to a chart band. PlacePlot sets up the model and view before handing over to the base flow.
 * Later, one of the two Complete methods is called, and both first run CreateBendedChart. That
 * method registers each picked product as a MintakaDataSource in the shared ChartDefinition and
 * returns the plot wired to those keys. High and low products are required, while median,
 * outer-high and outer-low are optional and leave their keys and labels null when not chosen.
 */
using EcChartDefinition;
using EcChartDefinition.Axis;
using EcChartDefinition.Band;
using EcChartDefinition.DataSource;
using EcChartDefinition.Plot;
using EcChartDefinition.Resources;
using Dalveno.EcoConnect3.ECModChartBuilder.Components.PlotCreation;
using Dalveno.EcoConnect3.ECModChartBuilder.EditorView;
using System;
using System.Collections.Generic;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    /// <summary>
    /// Concrete implementation of <see cref="PlotGenerator"/> for generating spread plots
    /// </summary>
    public  class SpreadPlotGenerator : PlotsGenerator
    {
        public SpreadPlotGenerator(EditorHome editorHome, EditorViewModel model) : base(editorHome, model)
        {
            
        }


        /// <summary>
        /// Both the model and the view are assigned before base.PlacePlot is called, so they are
        /// already in place when it runs.
        /// </summary>
        public override void PlacePlot()
        {
            CreatePlotModel = new CreateSpreadPlotModel()
            {
                PlotHeadline = "Create new hi-low spread plot"
            };

            View = new CreateSpreadPlot();

            base.PlacePlot();
        }

        /// <summary>
        /// Add the plot to the <see cref="DependentAxis"/> the user has selected.
        /// </summary>
        /// <param name="axisDefinition"></param>
        public override void CompletePlotExistingAxis(DependentAxis axisDefinition)
        {
            //Create the hi-low plot
            var plot = CreateBendedChart();


            // CreateBendedChart has already run at this point, so its data sources stay in the
            // chart definition even when the axis is not a NumericPlotDependentAxis and the method
            // returns here without adding the plot.
            var plotDependentAxis = axisDefinition as NumericPlotDependentAxis;
            if (plotDependentAxis == null) return;

            //we need to provide a key for the plot. It should be gauranteed by this stage.
            if (String.IsNullOrEmpty(plot.Key))
            {
                // The fallback key is numbered from the axis's current plot count; for example, an
                // axis already holding 2 plots gives "Plot 3".
                plot.Key = $"Plot {plotDependentAxis.Plots.Count + 1}";
            }

            plotDependentAxis.Plots.Add((NumericPlot)plot);
        }

        /// <summary>
        /// Create a new axis for the selected <see cref="PlotBand"/> then add the plot to it.
        /// The <see cref="AxisPositionType"/> will be based on the selection of the user.
        /// </summary>
        /// <param name="axisAlignment"></param>
        /// <param name="definition"></param>
        public override void CompletePlotWithAxis(AxisPositionType? axisAlignment, PlotBand definition)
        {
            //Create the hi-low plot
            var plot = CreateBendedChart();
            // Label, quantity and unit come from the same model the plot was built from, and the
            // unit is stored as the XML name returned by UnitHelper. A null axisAlignment becomes
            // the default AxisPositionType value through GetValueOrDefault.
            var plotAxis = new NumericPlotDependentAxis
            {
                Label = CreatePlotModel.PlotName,
                AxisAlignment = axisAlignment.GetValueOrDefault(),
                Quantity = CreatePlotModel.SelectedQuantity.Name,
                UnitOfMeasure = CommonElements.UnitOfMeasure.UnitHelper.XmlNameForUnit(CreatePlotModel.SelectedUnit),
                LineColour = PlotDefaultValues.DefaultLineColor,
                FontColour = PlotDefaultValues.DefaultLineColor,
                
                
            };

            //we need to provide a key for the plot. It should be gauranteed by this stage.
            if (String.IsNullOrEmpty(plot.Key))
            {
                // A new axis holds only this plot, so the fixed default key is used instead of a
                // counted one.
                plot.Key = PlotDefaultValues.DefaultPlotKey;
            }

            plotAxis.Plots.Add((NumericPlot)plot);
            // The plot is put on the axis before the axis joins the band, so the band never
            // receives this new axis empty.
            definition.Axes.Add(plotAxis);
        }

        /// <summary>
        /// Create a hi-low plot plot using the properties of the current band definition
        /// and the current model (<see cref="CreatePlotModel"/>).
        /// </summary>
        /// <returns>A hi-low plot configured with proper datasource keys etc.</returns>
        private HighLowBandPlot CreateBendedChart()
        {
            // Any other model type gives null here, so a plot is only built while the
            // CreateSpreadPlotModel set by PlacePlot is still the current model.
            var model = CreatePlotModel as CreateSpreadPlotModel;
            if (model == null)
            {
                return null;
            }

            BandedChart chartDef = this.Model.ChartDefinition;
            // High and low selections are read without null checks, so both must be chosen before
            // either Complete method runs.
            long hiId = model.SelectedHighProductSummary.ProductId;
            long loId = model.SelectedLowProductSummary.ProductId;
          
            string highDataSourceKey = Model.GetDataSourceKey(hiId);
            string lowDataSourceKey = Model.GetDataSourceKey(loId);
            // Each optional product that was not selected gives a null key. A null key skips
            // registering its data source below and leaves the plot's matching key null.
            string medianDataSourceKey = model.SelectedMedianProductSummary == null ? null : this.Model.GetDataSourceKey(model.SelectedMedianProductSummary.ProductId);
            string outHighDataSourceKey = model.SelectedOuterHighProductSummary == null ? null : this.Model.GetDataSourceKey(model.SelectedOuterHighProductSummary.ProductId);
            string outLowDataSourceKey = model.SelectedOuterLowProductSummary == null ? null : this.Model.GetDataSourceKey(model.SelectedOuterLowProductSummary.ProductId);

            //newly ab added data source, add to the definition
            if (!IsDatasoureKeyExist(highDataSourceKey))
            {
                MintakaDataSource s = new MintakaDataSource()
                {
                    Key = highDataSourceKey,
                    ProductId = hiId
                };
                chartDef.DataSources.Add(s);
                //axis x:datasourcekey will always be the first ds in the list
                SetCommonXDataSourceKey(chartDef, highDataSourceKey);
            }

            // The low source goes through the same existing-key check as the high one but does not
            // touch the common X data source key; only a newly added high source does.
            if (!IsDatasoureKeyExist(lowDataSourceKey))
            {
                MintakaDataSource s= new MintakaDataSource()
                {
                    Key = lowDataSourceKey,
                    ProductId = loId
                };
                chartDef.DataSources.Add(s);
            }
            // Insert datasources for median, outermost high and outermost lows into the chart definition
            if (medianDataSourceKey != null && !IsDatasoureKeyExist(medianDataSourceKey))
            {
                chartDef.DataSources.Add(new MintakaDataSource()
                {
                    Key = medianDataSourceKey,
                    ProductId = model.SelectedMedianProductSummary.ProductId
                });
            }
           
            // Outer-low and outer-high follow the median pattern: a source is added only when a
            // product was picked and its key is not already present.
            if (outLowDataSourceKey != null && !IsDatasoureKeyExist(outLowDataSourceKey))
            {
                chartDef.DataSources.Add(new MintakaDataSource()
                {
                    Key = outLowDataSourceKey,
                    ProductId = model.SelectedOuterLowProductSummary.ProductId
                });
            }
            if (outHighDataSourceKey != null && !IsDatasoureKeyExist(outHighDataSourceKey))
            {
                chartDef.DataSources.Add(new MintakaDataSource()
                {
                    Key = outHighDataSourceKey,
                    ProductId = model.SelectedOuterHighProductSummary.ProductId
                });
            }
          

            // Every line gets the same default thickness and colour. Optional series that were not
            // picked get null keys and null labels through ?. but still carry these defaults, and
            // the band between the lines uses the default shade colour.
            var plot = new HighLowBandPlot()
            {
                HighLabel = model.SelectedHighProductSummary.ShortName,
                HighDataSourceKey = highDataSourceKey,
                LowLabel = model.SelectedLowProductSummary.ShortName,
                LowDataSourceKey = lowDataSourceKey,                         
                LowLineThickness = PlotDefaultValues.DefaultLineThickness,
                HighLineThickness = PlotDefaultValues.DefaultLineThickness,
                LowLineColour = PlotDefaultValues.DefaultLineColor,
                HighLineColour =  PlotDefaultValues.DefaultLineColor,
                MedianLabel = model.SelectedMedianProductSummary?.ShortName,
                MedianDataSourceKey = medianDataSourceKey,
                MedianLineThickness = PlotDefaultValues.DefaultLineThickness, 
                MedianLineColour = PlotDefaultValues.DefaultLineColor,
                OuterHighDataSourceKey = outHighDataSourceKey,
                OuterHighLabel = model.SelectedOuterHighProductSummary?.ShortName,
                OuterHighLineThickness = PlotDefaultValues.DefaultLineThickness,
                OuterHighLineColor = PlotDefaultValues.DefaultLineColor,
                OuterLowDataSourceKey = outLowDataSourceKey,
                OuterLowLabel = model.SelectedOuterLowProductSummary?.ShortName,
                OuterLowLineThickness= PlotDefaultValues.DefaultLineThickness,
                OuterLowLineColor= PlotDefaultValues.DefaultLineColor,

                ShadeColour = PlotDefaultValues.DefaultShadeColor
            };

            return plot;
        }        
    }
}
