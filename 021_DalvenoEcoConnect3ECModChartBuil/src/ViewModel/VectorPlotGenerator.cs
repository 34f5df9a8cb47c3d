/*
 * Builds a vector plot from a main (magnitude) product, a required direction product and an
 * optional colouration product, and attaches it to a chart band. PlacePlot creates a
 * CreateVectorPlotModel, kept both as CreatePlotModel and in _localModel. Each of its three
 * selection requests is routed to a handler that opens the shared selector and writes the chosen
 * product into the matching model property. CreateBendedChart registers each product as a
 * MintakaDataSource only when its key is not already in the chart definition. It returns a
 * colour-binned plot when a colouration product is present, and the Complete methods place the
 * plot on an existing or new VectorPlotDependentAxis.
 */
using EcChartDefinition.Axis;
using EcChartDefinition.Band;
using EcChartDefinition.DataSource;
using EcChartDefinition.Plot.Vector;
using EcChartDefinition.Resources;
using Dalveno.EcoConnect3.ECModChartBuilder.Components.PlotCreation;
using Dalveno.EcoConnect3.ECModChartBuilder.EditorView;
using System;
using System.Linq;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    /// <summary>
    /// Concrete implementation of <see cref="PlotGenerator"/> for generating vector plots
    /// </summary>
    public class VectorPlotGenerator : PlotGenerator
    {
        /// <summary>
        /// Typed reference to the same object as CreatePlotModel, so the direction and colouration
        /// selections can be read without casts; it stays null until PlacePlot runs.
        /// </summary>
        private CreateVectorPlotModel _localModel;


        public VectorPlotGenerator(EditorHome editorHome, EditorViewModel model) : base(editorHome, model)
        {
        }


        public override void PlacePlot()
        {
            _localModel = new CreateVectorPlotModel()
            {
                PlotHeadline = "Create new vector plot"
            };
            CreatePlotModel = _localModel;
            View = new CreateVectorPlot();
           
            // The main selection uses the base handler, while direction and colouration each use
            // their own handler below.
            _localModel.OnSelectMainDataSource += OnSelectMainDataSource;
            _localModel.OnSelectDirectionDataSource += OnSelectDirectionDataSource;
            _localModel.OnSelectColourationDataSource += OnSelectColourationDataSource;
            
            base.PlacePlot();
        }
        
        /// <summary>
        /// This handles completion of the main selection only, and the chosen product later becomes
        /// the magnitude source.
        /// </summary>
        protected override void SelectDataSourceComplete(object sender, EventArgs e)
        {
            _localModel.SelectedProductSummary = SelDsViewModel.SelectedProductSummary;
            ResetSelector();
        }

        private void OnSelectDirectionDataSource(object sender, EventArgs e)
        {
            // The selector is set up first and then this generator listens for its completion, so
            // the result is stored as the direction product rather than the main one.
            InitialSelectDataSourceViewModel();
            SelDsViewModel.OnSelectionComplete += SelectDataDirectionSourceComplete;
        }
        private void OnSelectColourationDataSource(object sender, EventArgs e)
        {
            // This follows the same pattern as the direction request, but the completion handler
            // stores the result as the colouration product.
            InitialSelectDataSourceViewModel();
            SelDsViewModel.OnSelectionComplete += SelectDataColouratinSourceComplete;
        }

        private void SelectDataDirectionSourceComplete(object sender, EventArgs e)
        {
            _localModel.SelectedDirectionProductSummary = SelDsViewModel.SelectedProductSummary;
            ResetSelector();

        }

        private void SelectDataColouratinSourceComplete(object sender, EventArgs e)
        {
            _localModel.SelectedColourationProductSummary = SelDsViewModel.SelectedProductSummary;
            ResetSelector();
        }

        /// <summary>
        /// Add the plot to the <see cref="DependentAxis"/> the user has selected.
        /// </summary>
        /// <param name="axisDefinition"></param>
        public override void CompletePlotExistingAxis(DependentAxis axisDefinition)
        {
            //Create the vector plot (watch out its a be a bit complicated...)
            var plot = CreateBendedChart();

            // CreateBendedChart has already registered its data sources, and they stay in the
            // chart definition even when the axis is not a VectorPlotDependentAxis and the method
            // returns here.
            var plotDependentAxis = axisDefinition as VectorPlotDependentAxis;
            if (plotDependentAxis == null) return;

            //we need to provide a key for the plot. It should be gauranteed by this stage.
            if (String.IsNullOrEmpty(plot.Key))
            {
                // For example, an axis with 3 plots gives the fallback key "Plot 4".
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
            //Create the vector plot (watch out its a be a bit complicated...)
            var plot = CreateBendedChart();
            // A null axisAlignment becomes the default AxisPositionType value. The new axis
            // carries only this plot, so the fixed default key is used when the plot has none.
            var plotAxis = new VectorPlotDependentAxis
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
        /// Create a vector plot using the properties of the current band definition
        /// and the current model (<see cref="CreatePlotModel"/>).
        /// </summary>
        /// <returns>A vector plot configured with proper datasource keys etc.</returns>
        private VectorPlot CreateBendedChart()
        {
           
            var chartDef = Model.ChartDefinition;

            // The main and direction selections are read without null checks, so both must be
            // chosen before completing. Colouration is optional, and ?. turns a missing selection
            // into a null id.
            var hiId = _localModel.SelectedProductSummary.ProductId;
            var highDataSourceKey = Model.GetDataSourceKey(hiId);
            long? dirId = _localModel.SelectedDirectionProductSummary.ProductId;
            var dirDataSourceKey = Model.GetDataSourceKey(dirId.Value);
            long? colourDataSourceId = _localModel.SelectedColourationProductSummary?.ProductId;
            // A null colouration id gives a null key. That null key skips registering a
            // colouration source below and selects the plain VectorPlot.
            string colourDataSourceKey = colourDataSourceId.HasValue ? Model.GetDataSourceKey(colourDataSourceId.GetValueOrDefault()) : null;
           
           //create and insert mintaka products to the definition
            if (chartDef.DataSources.All(ds => ds.Key != highDataSourceKey))
            {
                // All returns true on an empty list, so the first plot on a new chart always
                // registers its magnitude source. Only a newly added magnitude key is passed to
                // SetCommonXDataSourceKey.
                chartDef.DataSources.Add(new MintakaDataSource
                {
                    Key = highDataSourceKey,
                    ProductId = hiId
                });
                SetCommonXDataSourceKey(chartDef, highDataSourceKey);
            }

            // The direction source is added under the same existing-key check without changing the
            // common X data source key.
            if (chartDef.DataSources.All(ds => ds.Key != dirDataSourceKey))
            {
                chartDef.DataSources.Add(new MintakaDataSource
                {
                    Key = dirDataSourceKey,
                    ProductId = dirId.Value
                });
            }

            if (colourDataSourceKey != null && chartDef.DataSources.All(ds => ds.Key != colourDataSourceKey))
            {
                chartDef.DataSources.Add(new MintakaDataSource
                {
                    Key = colourDataSourceKey,
                    ProductId = colourDataSourceId.GetValueOrDefault()
                });
            }

            VectorPlot vectorPlot;
            // The branch picks the class: a plain VectorPlot without colouration, or a
            // ColourBinScaledVectorPlot carrying the colouration key. The label, keys and line
            // colour set below apply to either.
            if (colourDataSourceKey == null)
            {
                //Create a vector plot 
                vectorPlot = new VectorPlot();      
            }
            else
            {
                //Create a colourBinned vector plot 
                var colourBinnedVectorPlot = new ColourBinScaledVectorPlot
                {
                    ColourationDataSourceKey = colourDataSourceKey,
                };
              
                vectorPlot = colourBinnedVectorPlot;
            }
            vectorPlot.Label = CreatePlotModel.PlotName;
            vectorPlot.DirectionDataSourceKey = dirDataSourceKey;
            // The magnitude is drawn from the main product, and the direction from the separately
            // selected direction product.
            vectorPlot.MagnitudeDataSourceKey = highDataSourceKey;
            vectorPlot.LineColour = PlotDefaultValues.DefaultLineColor;
          
           
             return vectorPlot;
        }

      
    }
}
