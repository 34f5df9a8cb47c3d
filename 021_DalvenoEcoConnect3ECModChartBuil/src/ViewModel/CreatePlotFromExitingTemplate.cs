/*
 * Adds plots from a chart template to the chart being edited. PlacePlot opens a product selector,
 * and the selection handler loads that product's template into _newChartDef, with its single axis
 * in _existAxis. It then hands this generator to Model.DropPlot. One of the two Complete overrides
 * then runs CreateBandedChart, which gives the template's data sources new GUID keys and moves
 * them into the current chart. That override then either appends the template axis's plots to an
 * existing axis of the same type, or adds the whole template axis to a band. Both fields are
 * shared state between the selection step and the completion step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using ChartViewer.Preprocessor;
using EcChartDefinition;
using EcChartDefinition.Axis;
using EcChartDefinition.Band;
using EcChartDefinition.DataSource;
using EcChartDefinition.Plot;
using EcChartDefinition.Plot.Vector;
using EcChartDefinition.Resources;
using FirstFloor.ModernUI.Windows.Controls;
using Dalveno.EcoConnect3.ECModChartBuilder.EditorView;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    public class CreatePlotFromExitingTemplate:PlotGenerator
    {
        /// <summary>
        /// Template chart parsed from the selected product; its data sources are moved into the
        /// edited chart by CreateBandedChart.
        /// </summary>
        private BandedChart _newChartDef = null;
        /// <summary>
        /// The template's only axis; it stays null when the template has no band or no axis.
        /// </summary>
        private DependentAxis _existAxis = null;
        
        public CreatePlotFromExitingTemplate(EditorHome home, EditorViewModel model) : base(home, model) {}
        
        /// <summary>
        /// Plots can only be merged into an axis of exactly the same runtime type as the template
        /// axis; subclasses do not match. The template's data sources are re-keyed and added to the
        /// chart before this type check runs.
        /// </summary>
        public override void CompletePlotExistingAxis(DependentAxis axisDefinition)
        {
            CreateBandedChart();
            if (axisDefinition.GetType() != _existAxis.GetType())
            {
                ErrorMessageDisplay("Couldn't insert the plot in this axis");
                return;
            }
            // Arguments are ordered as existing axis, then template axis; InsertPlots relies on
            // that order.
            InsertPlots(axisDefinition, _existAxis);
        }

        /// <summary>
        /// Places the template axis itself, with its plots, into the chosen band.
        /// </summary>
        public override void CompletePlotWithAxis(AxisPositionType? axisAlignment, PlotBand definition)
        {
            CreateBandedChart();
            // A null alignment becomes the enum's default value.
            _existAxis.AxisAlignment = axisAlignment.GetValueOrDefault();
            definition.Axes.Add(_existAxis);
        }

        /// <summary>
        /// SelectDataSourceComplete awaits this before the plot can be dropped. Everything
        /// after the await runs once the processed template text arrives.
        /// </summary>
        private async System.Threading.Tasks.Task GetChartDefinition()
        {
            EcoConnectXmlPreprocessor processor = new EcoConnectXmlPreprocessor();
            string xml = await processor.GetProcessedTemplateForEcProduct(CreatePlotModel.GetProductSummary());
            _newChartDef = processor.ChartFromTemplate(xml);
            // Rejects a template with more than one band, or more than one axis across all bands.
            // For example, one band with two axes gives a count of 2 and is refused. In that case
            // _existAxis is cleared, so no plot is dropped.
            if(_newChartDef.PlotBands.Count > 1 || _newChartDef.PlotBands.SelectMany(p=>p.Axes).Count() > 1)
            {
                _existAxis = null;
                ErrorMessageDisplay("You selected a composite plot, this function only for non-composite chart");
                return;
            }
            
            // SingleOrDefault is safe here because the check above allows at most one band and one
            // axis; an empty template gives null.
            PlotBand plotBand = _newChartDef.PlotBands.SingleOrDefault();
            _existAxis = plotBand?.Axes.SingleOrDefault();
            if (_existAxis == null)
            {
                ErrorMessageDisplay("This template does not contain any plot band or axis");
            }
        }

        /// <summary>
        /// Re-keys each template data source and adds it to the edited chart. The edited chart can
        /// then hold several copies of the same template without key clashes.
        /// </summary>
        private void CreateBandedChart()
        {
            BandedChart chart = Model.ChartDefinition;
            // After the loop this holds the last generated key, or null if the template has no
            // data sources. That value is what SetCommonXDataSourceKey receives.
            string key = null;
            //bind axis from the template to the current chart(Ignore the plot band,axis structure and composite plot)
            //Change the key in the template in the way to ignore the different request dataset changing
            foreach (ChartDataSource source in _newChartDef.DataSources)
            {
                // The old key is kept so that the plots referring to it can be found and given the
                // new key.
                string originalKey = source.Key;
                key = Guid.NewGuid().ToString();
                source.Key = key;
                chart.DataSources.Add(source);
                //reset plot Key
                SetPlotKey(originalKey, key);
            }
            //Change the key for x axis common used or not
            SetCommonXDataSourceKey(chart,key);
        }
        
        /// <summary>
        /// Rewrites every reference to originalKey in every band, axis and plot, so plots, or
        /// fields of one plot, that share a key all get the new one. Axis types other than the
        /// three handled here are skipped.
        /// </summary>
        private void SetPlotKey(string originalKey, string newKey)
        {
            foreach (PlotBand plotBand in _newChartDef.PlotBands)
            {
                foreach (DependentAxis source in plotBand.Axes)
                {
                    switch (source)
                    {
                        case NumericPlotDependentAxis axis:
                            SetPlotNumericPlotKey(axis.Plots, originalKey, newKey);
                            break;
                        case VectorPlotDependentAxis axis:
                            SetVectorPlotKey(axis.Plots, originalKey, newKey);
                            break;
                        case SwatchPlotAxis axis:
                            SetSwatchPlotKey(axis.Plots, originalKey, newKey);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites every key field of every plot that uses originalKey. For example, a box plot
        /// whose median and outer-high both use key "A" gets both rewritten.
        /// </summary>
        private void SetPlotNumericPlotKey(List<NumericPlot> plots, string originalKey, string newKey)
        {
            foreach (NumericPlot plot in plots)
            {
                switch (plot)
                {
                    case SingleNumericPlot:
                    {
                        SingleNumericPlot simplePlot = (SingleNumericPlot)plot;
                        if (simplePlot.DataSourceKey == originalKey)
                        {
                            simplePlot.DataSourceKey = newKey;
                        }
                    }
                        break;
                    case HighLowBandPlot:
                    {
                        HighLowBandPlot highLowBand = (HighLowBandPlot)plot;
                        if (highLowBand.HighDataSourceKey == originalKey)
                        {
                            highLowBand.HighDataSourceKey = newKey;
                        }
                        if (highLowBand.LowDataSourceKey == originalKey)
                        {
                            highLowBand.LowDataSourceKey = newKey;
                        }
                    }
                        break;
                    // Each of InnerHigh, InnerLow, Median, Opacity, OuterLow and OuterHigh is tested.
                    case VerticalBoxPlot:
                    {
                        VerticalBoxPlot verticalBox = (VerticalBoxPlot)plot;
                        if (verticalBox.InnerHighDataSourceKey == originalKey)
                        {
                            verticalBox.InnerHighDataSourceKey = newKey;
                        }
                        if (verticalBox.InnerLowDataSourceKey == originalKey)
                        {
                            verticalBox.InnerLowDataSourceKey = newKey;
                        }
                        if (verticalBox.MedianDataSourceKey == originalKey)
                        {
                            verticalBox.MedianDataSourceKey = newKey;
                        }
                        if (verticalBox.OpacityDataSourceKey == originalKey)
                        {
                            verticalBox.OpacityDataSourceKey = newKey;
                        }
                        if (verticalBox.OuterLowDataSourceKey == originalKey)
                        {
                            verticalBox.OuterLowDataSourceKey = newKey;
                        }
                        if (verticalBox.OuterHighDataSourceKey == originalKey)
                        {
                            verticalBox.OuterHighDataSourceKey = newKey;
                        }
                    }
                        break;
                    
                }
            }
        }

        /// <summary>
        /// Rewrites the direction and the magnitude key of every vector plot that uses originalKey.
        /// </summary>
        private void SetVectorPlotKey(List<VectorPlot> plots, string originalKey, string newKey)
        {
            foreach (VectorPlot vectorPlot in plots)
            {
                if (vectorPlot.DirectionDataSourceKey == originalKey)
                {
                    vectorPlot.DirectionDataSourceKey = newKey;
                }

                if (vectorPlot.MagnitudeDataSourceKey == originalKey)
                {
                    vectorPlot.MagnitudeDataSourceKey = newKey;
                }
            }
        }

        /// <summary>
        /// Replaces the key on every swatch plot that uses originalKey.
        /// </summary>
        private void SetSwatchPlotKey(List<SwatchPlot> plots, string originalKey, string newKey)
        {
            foreach (SwatchPlot swatchPlot in plots)
            {
                if (swatchPlot.DataSourceKey == originalKey)
                {
                    swatchPlot.DataSourceKey = newKey;
                }
            }
        }
        /// <summary>
        /// Appends the template axis's plot objects to the existing axis's list, so the template's
        /// plot instances themselves are added. If the template axis is not the same kind as the
        /// existing axis, nothing happens.
        /// </summary>
        private  void InsertPlots(DependentAxis existingAxis, DependentAxis axisFromTemplate)
        {
            switch (existingAxis)
            {
                case NumericPlotDependentAxis:
                {
                    NumericPlotDependentAxis numericTmp = (NumericPlotDependentAxis)existingAxis;
                    NumericPlotDependentAxis axis = (axisFromTemplate as NumericPlotDependentAxis);
                    if (axis == null)
                    {
                        return;
                    }
                    numericTmp.Plots.AddRange(axis.Plots);
                }
                    break;
                
                case VectorPlotDependentAxis:
                {
                    VectorPlotDependentAxis vectorTmp = (VectorPlotDependentAxis)existingAxis;
                    VectorPlotDependentAxis axis = (axisFromTemplate as VectorPlotDependentAxis);
                    if (axis == null)
                    {
                        return;
                    }
                    vectorTmp.Plots.AddRange(axis.Plots);
                }
                    break;
                case SwatchPlotAxis:
                {
                    SwatchPlotAxis swatch = (SwatchPlotAxis)existingAxis;
                    SwatchPlotAxis axis = (axisFromTemplate as SwatchPlotAxis);
                    if (axis == null)
                    {
                        return;
                    }
                    swatch.Plots.AddRange(axis.Plots);
                }
                    break;
                    
            }
        }

        /// <summary>
        /// Shows a modal dialog with only an OK button; ShowDialog blocks until the user closes it.
        /// </summary>
        private void ErrorMessageDisplay(string message)
        {
            ModernDialog errorMessage = new ModernDialog();
            errorMessage.Title = @"Select visualisation template error";
            errorMessage.Content = message;
            errorMessage.Buttons = new Button[] { errorMessage.OkButton };
            errorMessage.ShowDialog();
        }
        
        /// <summary>
        /// This generator needs no editor view of its own, so an empty UserControl is assigned. The
        /// model and view are set before base.PlacePlot runs, and the data source selector opens
        /// afterwards.
        /// </summary>
        public override void PlacePlot()
        {
            CreatePlotModel = new CreatePlotModel();
            View = new UserControl();
            base.PlacePlot();
            OnSelectMainDataSource(null, null);
        }

        /// <summary>
        /// Runs when the user confirms a product in the selector. The product must be stored first
        /// because GetChartDefinition reads it through GetProductSummary. A template without a
        /// usable axis has already been reported there, and nothing is dropped.
        /// </summary>
        protected override async void SelectDataSourceComplete(object sender, EventArgs e)
        {
            //Store the selected product here
            ((CreatePlotModel)CreatePlotModel).SelectedProductSummary = SelDsViewModel.SelectedProductSummary;
            var loading = GetChartDefinition();
            ResetSelector();
            await loading;
            if (_existAxis == null) return;
            Model.DropPlot(this);
        }
        protected override void ResetSelector()
        {
            // Unsubscribing keeps a later selection from calling this handler again for this
            // generator.
            SelDsViewModel.OnSelectionComplete -= SelectDataSourceComplete;
            base.ResetSelector();
        }
    }
}
