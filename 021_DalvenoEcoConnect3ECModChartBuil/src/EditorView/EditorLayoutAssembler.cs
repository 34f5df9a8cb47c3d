/*
 * Builds the visual editor's layout from the chart definition held by the editor's view model.
 * Load empties the bands grid and paints the background. It then gives each plot band one grid
 * row, holding either a spacer or a band layout with four axis slots. For each dependent axis, an
 * axis control is built and handed to the slot matching its alignment, and each plot on that axis
 * becomes a configured plot control fed by synthetic data and wrapped in a PlotProxy. Those
 * proxies gather in the shared ProducedProxies list, which is laid out as equal-height rows of the
 * band's proxy grid and emptied before the next band. Every interaction pane model made along the
 * way is registered with the view model.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ChartViewer.Components;
using ChartViewer.Components.DependentAxis;
using ChartViewer.Components.Plot;
using CommonElements.UnitOfMeasure;
using CommonElements.UnitOfMeasure.Quantity;
using CommonElements.UnitOfMeasure.Unit;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using EcChartDefinition;
using EcChartDefinition.Axis;
using EcChartDefinition.Band;
using EcChartDefinition.Plot;
using EcChartDefinition.Plot.Vector;
using EcChartDefinition.Resources;
using Dalveno.EcoConnect3.ECModChartBuilder.Components;
using Dalveno.EcoConnect3.ECModChartBuilder.Components.Plot;
using Dalveno.EcoConnect3.ECModChartBuilder.Model;
using Dalveno.EcoConnect3.ECModChartBuilder.ViewModel;
using Microsoft.Practices.ServiceLocation;
using Color = System.Windows.Media.Color;

namespace Dalveno.EcoConnect3.ECModChartBuilder.EditorView
{
    /// <summary>
    /// Keeps no chart data of its own beyond the pending proxy list; everything it reads and writes
    /// goes through Editor. Editor and its Model must therefore be set before Clear or Load, since
    /// the accessors below then return null and the first dereference throws.
    /// </summary>
    public class EditorLayoutAssembler
    {
        public EditorLayoutAssembler(VisualEditor editor)
        {
            Editor = editor;
        }

        /// <summary>
        /// Proxies made for the band being assembled. InsertPlotProxy adds to it, and
        /// AssemblePlotBandContent moves its contents into the band's proxy grid and then empties
        /// it. It must be empty when a band starts, and its order becomes the row order of the
        /// proxies.
        /// </summary>
        protected List<PlotProxy> ProducedProxies = new List<PlotProxy>();

        #region Public properties

        /// <summary>
        /// The accessors below read this property again on every call, so assigning another editor
        /// redirects all later work to it.
        /// </summary>
        public VisualEditor Editor { get; set; }

        #endregion // Public properties

        #region Convenience accessors

        /// <summary>
        /// These accessors use null-conditional reads, so with no editor or model they yield null
        /// instead of throwing; a caller that dereferences the result still fails.
        /// </summary>
        public EditorViewModel Model => Editor?.Model;

        public BandedChart ChartDef => Model?.ChartDefinition;

        public Grid LayoutGrid => Editor?.LayoutGrid;
        public Grid XAxisContainer => Editor?.XAxisContainer;
        public Grid BandsLayout => Editor?.BandsLayout;

        public List<InteractionPaneViewModel> InteractiveModels => Model?.InteractiveModels;

        #endregion // Convenience accessors

        #region Public Methods

        /// <summary>
        /// Removes every band element and row definition and unregisters all interaction models,
        /// the background one included. The layout grid's background brush and the X axis container
        /// are not touched here.
        /// </summary>
        public void Clear()
        {
            BandsLayout.Children.Clear();
            BandsLayout.RowDefinitions.Clear();
            Model.ClearInteractiveModels();
        }

        public void Load()
        {
            // Clearing first keeps repeated loads from stacking duplicate rows, duplicate band
            // elements and duplicate model registrations.
            Clear();

            // Runs before the bands, so the background brush and its pane model are set up even
            // for a chart with no plot bands.
            LoadBackground();

            // Each LoadBand call appends exactly one row definition, so this counter always equals
            // the number of rows already present. The first band lands in row 0 and the third in
            // row 2, in PlotBands order.
            int currentRowIdx = 0;

            foreach (PlotBand plotBand in ChartDef.PlotBands)
            {
                LoadBand(plotBand, currentRowIdx++);
            }
        }

        #endregion

        #region Apply Chart Definition

        /// <summary>
        /// Paints the whole layout grid and links the background interaction pane's model to the
        /// chart definition as a whole rather than to any band, then registers that model with the
        /// view model.
        /// </summary>
        private void LoadBackground()
        {
            // Apply initial state to the visual editor's background color
            Color background = DecodeColour(ChartDef.Background, global::System.Windows.Media.Colors.AntiqueWhite);
            // An unset or unparseable Background falls back to AntiqueWhite through DecodeColour.
            LayoutGrid.Background = new SolidColorBrush(background);

            // Visual elements that have a backreference to the Chart Definition Model
            Editor.BackgroundInteractionPane.Model.Definition = ChartDef;
            Model.AddInteractiveModel(Editor.BackgroundInteractionPane.Model);
        }

        /// <summary>
        /// Appends one row for the band and fills it with a spacer proxy or a full band layout.
        /// currentRowIdx must equal the count of rows added so far, or the element would be placed
        /// in another band's row.
        /// </summary>
        private void LoadBand(PlotBand bandDef, int currentRowIdx)
        {
            var bandRowDef = new RowDefinition();
            // A fixed-height band takes FixedHeight device-independent pixels, and any other band
            // gets Weight as a star share of what remains. Example: a 100-pixel fixed band plus
            // bands weighted 1 and 3 in a 500-pixel grid gives heights of 100, 100 and 300.
            if (bandDef.IsFixedHeight)
            {
                bandRowDef.Height = new GridLength(bandDef.FixedHeight);
            }
            else
            {
                bandRowDef.Height = new GridLength(bandDef.Weight, GridUnitType.Star);
            }
            BandsLayout.RowDefinitions.Add(bandRowDef);

            if (bandDef.IsSpacer)
            {
                var bsp = new BandSpacerProxy();
                // The attached Grid.Row value is set before the element is added, placing it in
                // the row appended just above.
                bsp.SetValue(Grid.RowProperty, currentRowIdx);
                BandsLayout.Children.Add(bsp);

                // No background colouration to do for the spacer element.  Visual elements that have a backreference
                //  to the Chart Definition Model merely need to know the model they correspond to
                bsp.InteractionPane.Model.Definition = bandDef;
                // A spacer registers only its own pane model, since it carries no axes or plots.
                Model.AddInteractiveModel(bsp.InteractionPane.Model);
            }
            else
            {
                // A plot band's region colour falls back to AntiqueWhite when unset or
                // unparseable, like the chart background.
                var bl = new BandLayoutGrid();
                Color background = DecodeColour(bandDef.PlotRegionBackground, global::System.Windows.Media.Colors.AntiqueWhite);
                bl.PlotBackgroundGrid.Background = new SolidColorBrush(background);
                bl.SetValue(Grid.RowProperty, currentRowIdx);
                BandsLayout.Children.Add(bl);

                // Visual elements that have a backreference to the Chart Definition Model
                bl.InteractionPane.Model.Definition = bandDef;
                // Five models are registered for every plot band: the band pane and one for each
                // of the four axis proxies. The axis proxy models are registered whether or not
                // any axis is later placed in that slot.
                Model.AddInteractiveModel(bl.InteractionPane.Model);
                Model.AddInteractiveModel(bl.LOuterAxisProxy.InteractionPane.Model);
                Model.AddInteractiveModel(bl.ROuterAxisProxy.InteractionPane.Model);
                Model.AddInteractiveModel(bl.LInnerAxisProxy.InteractionPane.Model);
                Model.AddInteractiveModel(bl.RInnerAxisProxy.InteractionPane.Model);

                // Runs only after the band layout is in the grid and its proxies are registered,
                // since it fills those axis proxies and the band's proxy grid.
                AssemblePlotBandContent(bandDef, bl);
            }
        }

        /// <summary>
        /// Builds every axis of one band with its plots, then lays out all proxies queued while
        /// doing so. It must run once per band, because the shared proxy list is drained at its
        /// end.
        /// </summary>
        private void AssemblePlotBandContent(PlotBand bandDef, BandLayoutGrid bandLayout)
        {
            // Each axis goes to the slot that matches its alignment. An alignment outside these
            // four values is skipped, so neither that axis nor its plots are built. Two axes with
            // the same alignment are both passed to the same proxy, one after the other.
            foreach (DependentAxis axisDef in bandDef.Axes)
            {
                if (axisDef.AxisAlignment == AxisPositionType.LeftOuter)
                    AddAxisGhost(bandLayout.LOuterAxisProxy, axisDef, bandLayout);

                else if (axisDef.AxisAlignment == AxisPositionType.LeftInner)
                    AddAxisGhost(bandLayout.LInnerAxisProxy, axisDef, bandLayout);

                else if (axisDef.AxisAlignment == AxisPositionType.RightOuter)
                    AddAxisGhost(bandLayout.ROuterAxisProxy, axisDef, bandLayout);

                else if (axisDef.AxisAlignment == AxisPositionType.RightInner)
                    AddAxisGhost(bandLayout.RInnerAxisProxy, axisDef, bandLayout);
            }

            // ProducedProxies now holds the proxies of every axis in this band. Each gets a new
            // star row of weight 1, so n proxies split the grid height equally. The row index is
            // the row count before adding, giving rows 0, 1, 2 in list order. Example: line A, bar
            // B and line C built in that order leave the list as C, A, B, so C takes row 0 and B
            // the last row.
            foreach (PlotProxy plotProxy in ProducedProxies)
            {
                //Add row 
                try
                {
                    int currentPlotProxyRowIdx = bandLayout.PlotProxyGrid.RowDefinitions.Count;
                    var rowDef = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
                    bandLayout.PlotProxyGrid.RowDefinitions.Add(rowDef);

                    plotProxy.SetValue(Grid.RowProperty, currentPlotProxyRowIdx);
                    bandLayout.PlotProxyGrid.Children.Add(plotProxy);
                }
                catch (Exception e)
                {
                    string message = e.Message;
                }
            }
            // Emptying the list here keeps this band's proxies from being placed again in the next
            // band's grid.
            ProducedProxies.Clear();
        }

        /// <summary>
        /// Builds the axis control for the axis's concrete type, then its plots, which queue their
        /// proxies in ProducedProxies. An axis of none of the four types still has its definition
        /// stored on the proxy, and SetGhost then receives null.
        /// </summary>
        private void AddAxisGhost(DependentAxisProxy axisProxy, DependentAxis axisDef, BandLayoutGrid bandLayout)
        {
            global::ChartViewer.Components.DependentAxis.BaseDependentAxisCtrl ghost = null;

            if (axisDef is NumericPlotDependentAxis num)
            {
                ghost = BuildNumericPlotDependentAxis(num);
                BuildNumericPlots(axisProxy, num, bandLayout);
            }

            else if (axisDef is VectorPlotDependentAxis vec)
            {
                ghost = BuildVectorPlotDependentAxis(vec);
                BuildVectorPlots(axisProxy, vec, bandLayout);
            }

            else if (axisDef is NamedRangeNumericAxis named)
            {
                ghost = BuildNamedRangeNumericDependentAxis(named);
                BuildNamedRangePlots(axisProxy, named, bandLayout);
            }

            else if (axisDef is SwatchPlotAxis swatch)
            {
                ghost = BuildSwatchPlotDependentAxis(swatch);
                BuildSwatchPlots(axisProxy, swatch, bandLayout);
            }

            axisProxy.LocalModel.AxisDefinition = axisDef;
            axisProxy.SetGhost(ghost);
        }

        #region Build Swatch Plots

        /// <summary>
        /// Only OpacityPlot and ColourSwatchPlot entries are built. Any other swatch plot type is
        /// passed over and gets no proxy.
        /// </summary>
        private void BuildSwatchPlots(DependentAxisProxy axisProxy, SwatchPlotAxis axisDef, BandLayoutGrid bandLayoutGrid)
        {
            foreach (SwatchPlot plotDef in axisDef.Plots)
            {
                if (plotDef is OpacityPlot op)
                {
                    BuildOpacityPlot(op, axisDef, bandLayoutGrid, axisProxy);
                }

                else if (plotDef is ColourSwatchPlot cop)
                {
                    BuildColourSwatchPlot(cop, axisDef, bandLayoutGrid, axisProxy);
                }
            }
        }

        /// <summary>
        /// Configures an opacity plot from its definition and feeds it unshifted synthetic values
        /// in the axis unit. The line and solid fill colours each fall back to black.
        /// </summary>
        private void BuildOpacityPlot(OpacityPlot plotDef, SwatchPlotAxis axisDef, BandLayoutGrid bandLayoutGrid, DependentAxisProxy axisProxy)
        {
            OpacityPlotCtrl pl = BuildBasePlot<OpacityPlotCtrl>(plotDef);
            pl.Label = plotDef.Label;

            pl.ValueDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, 0);
            // Descriptive aspect
            Color lineColour = DecodeColour(plotDef.LineColour, global::System.Windows.Media.Colors.Black);
            pl.LineBrush = new SolidColorBrush(lineColour);
            pl.LineThickness = plotDef.LineThickness;
            Color fillColour = DecodeColour(plotDef.SolidFillColour, global::System.Windows.Media.Colors.Black);
            pl.FillBrush = new SolidColorBrush(fillColour);

            // Sample averaging aspect
            pl.SegmentWidthSeconds = plotDef.SegmentWidthSeconds;
            pl.ValidityTimePoint = plotDef.ValidityTimePoint;

            // Alpha control and alert highlight aspect
            pl.MinimumValue = plotDef.MinimumValue;
            pl.MaximumValue = plotDef.MaximumValue;

            // Positional aspect
            pl.SegmentHeight = plotDef.SegmentHeight;

            // Same XML-name lookup that gave the data source its display unit, passed to
            // InsertPlotProxy for the proxy's axis scale.
            IUnit unit = UnitHelper.FindUnitByXmlName(axisDef.UnitOfMeasure);

            pl.SourceDefinition = plotDef;

            InsertPlotProxy(plotDef, bandLayoutGrid, axisProxy, pl, unit);
        }

        /// <summary>
        /// Built like the opacity plot but with no fill brush. It adds the swatch key settings and
        /// a bucket list made from the definition's range bands.
        /// </summary>
        private void BuildColourSwatchPlot(ColourSwatchPlot plotDef, SwatchPlotAxis axisDef, BandLayoutGrid bandLayoutGrid, DependentAxisProxy axisProxy)
        {
            ColourSwatchPlotCtrl pl = BuildBasePlot<ColourSwatchPlotCtrl>(plotDef);
            pl.Label = plotDef.Label;

            pl.ValueDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, 0);
            // Descriptive aspect
            Color lineColour = DecodeColour(plotDef.LineColour, global::System.Windows.Media.Colors.Black);
            pl.LineBrush = new SolidColorBrush(lineColour);
            pl.LineThickness = plotDef.LineThickness;

            // Sample averaging aspect
            pl.SegmentWidthSeconds = plotDef.SegmentWidthSeconds;
            pl.ValidityTimePoint = plotDef.ValidityTimePoint;

            // Positional aspect
            pl.SegmentHeight = plotDef.SegmentHeight;

            // Range aspect
            pl.ShowSwatchKey = plotDef.ShowSwatchKey;
            pl.SwatchKeyLocation = plotDef.SwatchKeyLocation;
            // A new bucket list is built from RangeBands for each plot, so no two plots are handed
            // the same list object.
            var buckets = new RangeBucketList();
            buckets.BuildBucketList(plotDef.RangeBands);
            pl.BucketList = buckets;

            IUnit unit = UnitHelper.FindUnitByXmlName(axisDef.UnitOfMeasure);

            pl.SourceDefinition = plotDef;

            InsertPlotProxy(plotDef, bandLayoutGrid, axisProxy, pl, unit);
        }

        #endregion // Build Swatch Plots

        #region Build Named Range Plots

        private void BuildNamedRangePlots(DependentAxisProxy axisProxy, NamedRangeNumericAxis axisDef, BandLayoutGrid bandLayoutGrid)
        {
            foreach (ColourSwatchBarPlot plotDef in axisDef.Plots)
            {
            }

            foreach (PlimsolLine plotDef in axisDef.PlimsolLines)
            {
            }
        }

        #endregion // Build Named Range Plots

        #region Build Vector Plots

        /// <summary>
        /// ColourBinScaledVectorPlot is tested first and gets its own builder. Every other vector
        /// plot, whatever its concrete type, goes to the generic BuildVectorPlot.
        /// </summary>
        private void BuildVectorPlots(DependentAxisProxy axisProxy, VectorPlotDependentAxis axisDef, BandLayoutGrid bandLayoutGrid)
        {
            foreach (VectorPlot plotDef in axisDef.Plots)
            {
                if (plotDef is ColourBinScaledVectorPlot)
                {
                    BuildColourBinScaledVectorPlot(plotDef as ColourBinScaledVectorPlot, axisDef, bandLayoutGrid, axisProxy);
                }

                else
                {
                    BuildVectorPlot(plotDef, axisDef, bandLayoutGrid, axisProxy);
                }
            }
        }

        /// <summary>
        /// Value, direction and colouration each get their own unshifted synthetic source, all
        /// carrying the axis unit. Arrow fill, plot fill and line colours each fall back to black
        /// when unset or unparseable.
        /// </summary>
        private void BuildColourBinScaledVectorPlot(ColourBinScaledVectorPlot plotDef, VectorPlotDependentAxis axisDef, BandLayoutGrid bandLayoutGrid, DependentAxisProxy axisProxy)
        {
            ColourBinScaledVectorPlotCtrl pl = BuildBasePlot<ColourBinScaledVectorPlotCtrl>(plotDef);
            pl.Label = plotDef.Label;
            pl.ColourationLabel = plotDef.ColourationLabel;

            pl.ValueDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, 0);
            pl.DirectionDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, 0);
            pl.ColourationDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, 0);

            pl.LineThickness = plotDef.LineThickness;
            pl.DirectionType = plotDef.DirectionType;
            pl.DirectionLabel = plotDef.DirectionLabel;
            pl.GlyphSize = plotDef.GlyphSize;
            pl.LabelFontSize = plotDef.LabelFontSize;
            pl.PlotHemisphere = plotDef.PlotHemisphere;
            pl.ArrowMagnitudeAutoSize = plotDef.ArrowMagnitudeAutoSize;
            pl.ArrowMagnitudeMinVal = plotDef.ArrowMagnitudeMinVal;
            pl.ArrowMagnitudeMaxVal = plotDef.ArrowMagnitudeMaxVal;

            // Descriptive aspect
            Color fillColour = DecodeColour(plotDef.ArrowFillColour, global::System.Windows.Media.Colors.Black);
            pl.ArrowFillBrush = new SolidColorBrush(fillColour);
            Color plotFillColour = DecodeColour(plotDef.PlotFillColour, global::System.Windows.Media.Colors.Black);
            pl.PlotFillBrush = new SolidColorBrush(plotFillColour);
            Color lineColour = DecodeColour(plotDef.LineColour, global::System.Windows.Media.Colors.Black);
            pl.LineBrush = new SolidColorBrush(lineColour);

            IUnit unit = UnitHelper.FindUnitByXmlName(axisDef.UnitOfMeasure);

            pl.SourceDefinition = plotDef;

            InsertPlotProxy(plotDef, bandLayoutGrid, axisProxy, pl, unit);
        }


        /// <summary>
        /// Follows the colour-binned builder but without colouration. It also copies PlotStyle, and
        /// the definition's RotatePoint is assigned to the control's RotateType.
        /// </summary>
        private void BuildVectorPlot(VectorPlot plotDef, VectorPlotDependentAxis axisDef, BandLayoutGrid bandLayoutGrid, DependentAxisProxy axisProxy)
        {
            VectorPlotCtrl pl = BuildBasePlot<VectorPlotCtrl>(plotDef);
            pl.Label = plotDef.Label;

            pl.ValueDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, 0);
            pl.DirectionDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, 0);

            // Descriptive aspect
            Color lineColour = DecodeColour(plotDef.LineColour, global::System.Windows.Media.Colors.Black);
            pl.LineBrush = new SolidColorBrush(lineColour);

            // Style of plot
            pl.PlotStyle = plotDef.PlotStyle;
            pl.RotateType = plotDef.RotatePoint;
            pl.LineThickness = plotDef.LineThickness;
            pl.DirectionType = plotDef.DirectionType;
            pl.DirectionLabel = plotDef.DirectionLabel;
            Color fillColour = DecodeColour(plotDef.ArrowFillColour, global::System.Windows.Media.Colors.Black);
            pl.ArrowFillBrush = new SolidColorBrush(fillColour);
            Color plotFillColour = DecodeColour(plotDef.PlotFillColour, global::System.Windows.Media.Colors.Black);
            pl.PlotFillBrush = new SolidColorBrush(plotFillColour);
            pl.GlyphSize = plotDef.GlyphSize;
            pl.LabelFontSize = plotDef.LabelFontSize;
            pl.PlotHemisphere = plotDef.PlotHemisphere;
            pl.ArrowMagnitudeAutoSize = plotDef.ArrowMagnitudeAutoSize;
            pl.ArrowMagnitudeMinVal = plotDef.ArrowMagnitudeMinVal;
            pl.ArrowMagnitudeMaxVal = plotDef.ArrowMagnitudeMaxVal;

            IUnit unit = UnitHelper.FindUnitByXmlName(axisDef.UnitOfMeasure);

            pl.SourceDefinition = plotDef;

            InsertPlotProxy(plotDef, bandLayoutGrid, axisProxy, pl, unit);
        }
        #endregion // Build Vector Plots

        #region Build Numeric Plots

        /// <summary>
        /// Plot entries are built before plimsol lines, and every plimsol proxy is inserted at the
        /// front of ProducedProxies. Plimsol lines therefore end up at lower row indices than the
        /// axis's plots. Plot types other than the five listed are skipped.
        /// </summary>
        private void BuildNumericPlots(DependentAxisProxy axisProxy, NumericPlotDependentAxis axisDef, BandLayoutGrid bandLayoutGrid)
        {
            foreach (NumericPlot plotDef in axisDef.Plots)
            {
                if (plotDef is LinePlot line)
                {
                    BuildLinePlot(line, axisDef, bandLayoutGrid, axisProxy);
                }

                else if (plotDef is VerticalBarPlot vbar)
                {
                    BuildVerticalBarPlot(vbar, axisDef, bandLayoutGrid, axisProxy);
                }

                else if (plotDef is ScatterPlot scat)
                {
                    BuildScatterPlot(scat, axisDef, bandLayoutGrid, axisProxy);
                }

                else if (plotDef is HighLowBandPlot hl)
                {
                    BuildHighLowBandPlot(hl, axisDef, bandLayoutGrid, axisProxy);
                }

                else if (plotDef is VerticalBoxPlot box)
                {
                    BuildVerticalBoxPlot(box, axisDef, bandLayoutGrid, axisProxy);
                }
            }

            foreach (PlimsolLine plotDef in axisDef.PlimsolLines)
            {
                BuildPlimsolLine(plotDef, axisDef, bandLayoutGrid, axisProxy);
            }
        }

        /// <summary>
        /// The constant flag and constant value are copied alongside an unshifted synthetic source.
        /// Line, font, label margin and shading settings come straight from the definition, with
        /// the line colour falling back to black.
        /// </summary>
        private void BuildPlimsolLine(PlimsolLine plotDef, NumericPlotDependentAxis axisDef, BandLayoutGrid bandLayoutGrid, DependentAxisProxy axisProxy)
        {
            PlimsolLineCtrl pl = BuildBasePlot<PlimsolLineCtrl>(plotDef);

            pl.Label = plotDef.Label;
            pl.IsConstant = plotDef.IsConstant;
            pl.ConstantValue = plotDef.ConstantValue;
            pl.ValueDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, 0);

            // Descriptive aspect
            Color lineColour = DecodeColour(plotDef.LineColour, global::System.Windows.Media.Colors.Black);
            pl.LineBrush = new SolidColorBrush(lineColour);
            pl.LineThickness = plotDef.LineThickness;
            pl.LineStyle = plotDef.LineType;
            pl.FontName = plotDef.FontName;
            pl.FontWeight = plotDef.FontWeight;
            pl.FontSize = plotDef.FontSize;

            // Styling of lines and labels visibly.
            pl.LabelMarginPels = plotDef.LabelMarginPels;
            pl.PlimsolLineShading = plotDef.PlimsolLineShading;

            IUnit unit = UnitHelper.FindUnitByXmlName(axisDef.UnitOfMeasure);

            pl.SourceDefinition = plotDef;

            InsertPlotProxy(plotDef, bandLayoutGrid, axisProxy, pl, unit);
        }

        /// <summary>
        /// Median, inner high and inner low draw on the same full-range synthetic data shifted by
        /// 0, +10 and -10, so the three series are offset from one another in the preview.
        /// </summary>
        private void BuildVerticalBoxPlot(VerticalBoxPlot plotDef, NumericPlotDependentAxis axisDef, BandLayoutGrid bandLayoutGrid, DependentAxisProxy axisProxy)
        {
            VerticalBoxPlotCtrl pl = BuildBasePlot<VerticalBoxPlotCtrl>(plotDef);

            pl.MedianDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, 0);
            pl.InnerHighDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, 10);
            pl.InnerLowDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, -10);

            // Sample averaging aspect
            pl.BarWidthSeconds = plotDef.BarWidthSeconds;
            pl.ValidityTimePoint = plotDef.ValidityTimePoint;

            // Descriptive aspect
            Color lineColour = DecodeColour(plotDef.LineColour, global::System.Windows.Media.Colors.Black);
            pl.LineBrush = new SolidColorBrush(lineColour);
            pl.LineThickness = plotDef.LineThickness;
            // The pen is built from the control's own LineBrush and LineThickness, so it must come
            // after both are assigned. Placed above them, it would pick up the control's default
            // values.
            pl.LinePen = new Pen(pl.LineBrush, pl.LineThickness);

            // Style of plot
            Color fillColour = DecodeColour(plotDef.FillColour, global::System.Windows.Media.Colors.Green);
            pl.FillBrush = new SolidColorBrush(fillColour);
            pl.MedianLabel = plotDef.MedianLabel;
            pl.InnerHighLabel = plotDef.InnerHighLabel;
            pl.InnerLowLabel = plotDef.InnerLowLabel;
            Brush medianLinebrush = new SolidColorBrush(DecodeColour(plotDef.MedianLineColour, global::System.Windows.Media.Colors.Black));
            pl.MedianLinePen = new Pen(medianLinebrush, plotDef.MedianLineThickness);

            // For now, OuterHigh will be 85%
            pl.UseOuterHighMarker = plotDef.UseOuterHighMarker && !string.IsNullOrEmpty(plotDef.OuterHighDataSourceKey);
            if (pl.UseOuterHighMarker)
            {
                // Unique because OuterHigh is 85%
                var dsOuterHigh = new SyntheticDataSource();
                // This source is built with BuildSpecificData rather than a shift, so its display
                // unit is set here directly by the same XML-name lookup.
                dsOuterHigh.BuildSpecificData(85, 98);
                dsOuterHigh.DisplayUnitOfMeasure = UnitHelper.FindUnitByXmlName(axisDef.UnitOfMeasure);
                pl.OuterHighDataSource = dsOuterHigh;

                pl.OuterHighLabel = plotDef.OuterHighLabel;
                Brush outerHighLinebrush = new SolidColorBrush(DecodeColour(plotDef.OuterHighLineColour, global::System.Windows.Media.Colors.Black));
                pl.OuterHighLinePen = new Pen(outerHighLinebrush, plotDef.OuterHighLineThickness);
            }

            pl.UseOuterLowMarker = plotDef.UseOuterLowMarker && !string.IsNullOrEmpty(plotDef.OuterLowDataSourceKey);
            if (pl.UseOuterLowMarker)
            {
                // OuterLow is -18%
                pl.OuterLowDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, -18);
                pl.OuterLowLabel = plotDef.OuterLowLabel;
                Brush outerLowLinebrush = new SolidColorBrush(DecodeColour(plotDef.OuterLowLineColour, global::System.Windows.Media.Colors.Black));
                pl.OuterLowLinePen = new Pen(outerLowLinebrush, plotDef.OuterLowLineThickness);
            }

            // Follows the outer-high rule: the flag and a non-empty key are both required before
            // the opacity source and its range are set.
            pl.UseOpacity = plotDef.UseOpacity && !string.IsNullOrEmpty(plotDef.OpacityDataSourceKey);
            if (pl.UseOpacity)
            {
                // Unique because Opacity is 10% to 90%
                var dsOpacity = new SyntheticDataSource();
                dsOpacity.BuildSpecificData(10, 90);
                dsOpacity.DisplayUnitOfMeasure = UnitHelper.FindUnitByXmlName(axisDef.UnitOfMeasure);
                pl.OpacityDataSource = dsOpacity;

                pl.OpacityLabel = plotDef.OpacityLabel;
                pl.OpacityMinVal = plotDef.OpacityMinVal;
                pl.OpacityMaxVal = plotDef.OpacityMaxVal;
            }

            // Alert and tolerance checking
            if (!double.IsNaN(plotDef.IgnoreTolerance))
            {
                pl.IgnoreSmallValues = true;
                pl.SmallValueTolerance = plotDef.IgnoreTolerance;
            }

            pl.SourceDefinition = plotDef;

            // The proxy's unit comes from the median source, which holds the axis unit.
            // InsertPlotProxy labels the proxy from the control's Label, which this builder does
            // not set, so memo and tooltip are replaced with the median label.
            PlotProxy pp = InsertPlotProxy(plotDef, bandLayoutGrid, axisProxy, pl, pl.MedianDataSource.DisplayUnitOfMeasure);
            pp.PlotMemo = plotDef.MedianLabel;
            pp.ToolTip = plotDef.MedianLabel;
        }

        /// <summary>
        /// High and low lines draw on synthetic data shifted +18 and -18. The optional median and
        /// outer lines use 0, +36 and -36, keeping the outer lines beyond the band edges.
        /// </summary>
        private void BuildHighLowBandPlot(HighLowBandPlot plotDef, NumericPlotDependentAxis axisDef, BandLayoutGrid bandLayoutGrid, DependentAxisProxy axisProxy)
        {
            HighLowBandPlotCtrl pl = BuildBasePlot<HighLowBandPlotCtrl>(plotDef);

            // Datasources and Value labels
            pl.HiValDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, 18);
            pl.HiLabel = plotDef.HighLabel;
            Color hiLineColour = DecodeColour(plotDef.HighLineColour, global::System.Windows.Media.Colors.White);
            pl.HiLineBrush = new SolidColorBrush(hiLineColour);
            pl.HiLineStyle = plotDef.HighLineType;
            pl.HiLineThickness = plotDef.HighLineThickness;

            pl.LoValDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, -18);
            pl.LoLabel = plotDef.LowLabel;
            Color loLineColour = DecodeColour(plotDef.LowLineColour, global::System.Windows.Media.Colors.White);
            pl.LoLineBrush = new SolidColorBrush(loLineColour);
            pl.LoLineStyle = plotDef.LowLineType;
            pl.LoLineThickness = plotDef.LowLineThickness;

            // Is there a median value
            if (plotDef.MedianDataSourceKey != null)
            {
                pl.MedianDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, 0);
                pl.MedianLabel = plotDef.MedianLabel;
                pl.MedianLineThickness = plotDef.MedianLineThickness;
                pl.MedianLineBrush = new SolidColorBrush(plotDef.MedianLineColourInColor);
                pl.MedianLineStyle = plotDef.MedianLineType;
            }

            // Is there an outer high threshold marker
            if (plotDef.OuterHighDataSourceKey != null)
            {
                pl.OuterHighDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, 36);
                pl.OuterHighLabel = plotDef.OuterHighLabel;
                pl.OuterHighLineThickness = plotDef.OuterHighLineThickness;
                pl.OuterHighLineBrush = new SolidColorBrush(plotDef.OuterHighLineColourInColor);
                pl.OuterHighLineStyle = plotDef.OuterHighLineType;
            }

            // Is there an outer low threshold marker
            if (plotDef.OuterLowDataSourceKey != null)
            {
                pl.OuterLowDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, -36);
                pl.OuterLowLabel = plotDef.OuterLowLabel;
                pl.OuterLowLineThickness = plotDef.OuterLowLineThickness;
                pl.OuterLowLineBrush = new SolidColorBrush(plotDef.OuterLowLineColourInColor);
                pl.OuterLowLineStyle = plotDef.OuterLowLineType;
            }

            //Decode the possible colors for the highlow band and associated lines
            Color shadeColour = DecodeColour(plotDef.ShadeColour, global::System.Windows.Media.Colors.White);
            pl.ShadeBrush = new SolidColorBrush(shadeColour);
            pl.InnerHighBrush = new SolidColorBrush(DecodeColour(plotDef.InnerHighColor, global::System.Windows.Media.Colors.Transparent));
            pl.InnerLowBrush = new SolidColorBrush(DecodeColour(plotDef.InnerLowColor, global::System.Windows.Media.Colors.Transparent));
            pl.OuterHighBrush = new SolidColorBrush(DecodeColour(plotDef.OuterHighColor, global::System.Windows.Media.Colors.Transparent));
            pl.OuterLowBrush = new SolidColorBrush(DecodeColour(plotDef.OuterLowColor, global::System.Windows.Media.Colors.Transparent));

            // Accumulation
            pl.AccumulateValues = plotDef.AccumulateValues;

            pl.SourceDefinition = plotDef;

            // The unit comes from the high source. Memo and tooltip take HighLabel because no
            // Label is set on this control.
            PlotProxy pp = InsertPlotProxy(plotDef, bandLayoutGrid, axisProxy, pl, pl.HiValDataSource.DisplayUnitOfMeasure);
            pp.PlotMemo = plotDef.HighLabel;
            pp.ToolTip = plotDef.HighLabel;
        }

        /// <summary>
        /// Configures a scatter plot with one unshifted synthetic source. The line colour falls
        /// back to black, and the marker and accumulation settings are copied straight across.
        /// </summary>
        private void BuildScatterPlot(ScatterPlot plotDef, NumericPlotDependentAxis axisDef, BandLayoutGrid bandLayoutGrid, DependentAxisProxy axisProxy)
        {
            ScatterPlotCtrl pl = BuildBasePlot<ScatterPlotCtrl>(plotDef);

            pl.Label = plotDef.Label;
            pl.ValueDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, 0);

            //Descriptive aspect
            Color lineColour = DecodeColour(plotDef.LineColour, global::System.Windows.Media.Colors.Black);
            pl.LineBrush = new SolidColorBrush(lineColour);
            pl.LineThickness = plotDef.LineThickness;

            //Style aspect
            pl.MarkerStyle = plotDef.MarkerStyle;
            pl.MarkerSize = plotDef.MarkerSize;
            pl.AccumulationIntervalSeconds = plotDef.AccumulationIntervalSeconds;
            pl.ShowAccumulationInterval = plotDef.ShowAccumulationInterval;
            // The control's AccumulationIntervalMode is filled from the definition's
            // AccumulationIntervalType.
            pl.AccumulationIntervalMode = plotDef.AccumulationIntervalType;

            // Alert and tolerance checking
            if (!double.IsNaN(plotDef.IgnoreTolerance))
            {
                pl.IgnoreSmallValues = true;
                pl.SmallValueTolerance = plotDef.IgnoreTolerance;
            }

            pl.SourceDefinition = plotDef;

            InsertPlotProxy(plotDef, bandLayoutGrid, axisProxy, pl, pl.ValueDataSource.DisplayUnitOfMeasure);
        }

        /// <summary>
        /// Builds a vertical bar plot. It is the only builder that asks InsertPlotProxy for the
        /// lowest slot.
        /// </summary>
        private void BuildVerticalBarPlot(VerticalBarPlot plotDef, NumericPlotDependentAxis axisDef, BandLayoutGrid bandLayoutGrid, DependentAxisProxy axisProxy)
        {
            VerticalBarPlotCtrl pl = BuildBasePlot<VerticalBarPlotCtrl>(plotDef);

            pl.Label = plotDef.Label;
            pl.ValueDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, 0);

            // Descriptive aspect
            Color lineColour = DecodeColour(plotDef.LineColour, global::System.Windows.Media.Colors.Black);
            pl.LineBrush = new SolidColorBrush(lineColour);
            pl.LineThickness = plotDef.LineThickness;

            // The fill falls back to green when unset or unparseable, as in the box plot.
            Color fillColour = DecodeColour(plotDef.FillColour, global::System.Windows.Media.Colors.Green);
            pl.FillBrush = new SolidColorBrush(fillColour);

            // Sample averaging aspect
            pl.BarWidthSeconds = plotDef.BarWidthSeconds;
            pl.ValidityTimePoint = plotDef.ValidityTimePoint;

            //Accumulate 
            pl.ShowAccumulationInterval = plotDef.ShowAccumulationInterval;
            pl.AccumulationIntervalMode = plotDef.AccumulationIntervalType;
            pl.AccumulationIntervalSeconds = plotDef.AccumulationIntervalSeconds;

            // Alert and tolerance checking
            if (!double.IsNaN(plotDef.IgnoreTolerance))
            {
                pl.IgnoreSmallValues = true;
                pl.SmallValueTolerance = plotDef.IgnoreTolerance;
            }
            pl.SourceDefinition = plotDef;

            // forceLowestSlot appends this proxy to the end of ProducedProxies, so bars keep the
            // highest row indices in the band, below everything inserted at the front.
            InsertPlotProxy(plotDef, bandLayoutGrid, axisProxy, pl, pl.ValueDataSource.DisplayUnitOfMeasure, true);
        }

        /// <summary>
        /// Line and marker fill colours each fall back to black. AccumulateValues is the only
        /// sample-averaging setting copied.
        /// </summary>
        private void BuildLinePlot(LinePlot plotDef, NumericPlotDependentAxis axisDef, BandLayoutGrid bandLayoutGrid, DependentAxisProxy axisProxy)
        {
            LinePlotCtrl pl = BuildBasePlot<LinePlotCtrl>(plotDef);

            pl.Label = plotDef.Label;
            pl.ValueDataSource = BuildSyntheticDataSource(axisDef.UnitOfMeasure, 0);

            Color lineColour = DecodeColour(plotDef.LineColour, global::System.Windows.Media.Colors.Black);
            pl.LineBrush = new SolidColorBrush(lineColour);

            Color markerFillColour = DecodeColour(plotDef.MarkerFillColour, global::System.Windows.Media.Colors.Black);
            pl.MarkerFillBrush = new SolidColorBrush(markerFillColour);
            pl.LineThickness = plotDef.LineThickness;
            pl.LineStyle = plotDef.LineType;

            pl.MarkerStyle = plotDef.MarkerStyle;
            pl.MarkerSize = plotDef.MarkerSize;

            // Sample averaging aspect
            pl.AccumulateValues = plotDef.AccumulateValues;

            pl.SourceDefinition = plotDef;

            InsertPlotProxy(plotDef, bandLayoutGrid, axisProxy, pl, pl.ValueDataSource.DisplayUnitOfMeasure);
        }
        #endregion // Build Numeric Plots 

        #region Helpers for Plot Building

        /// <summary>
        /// Constructs base properties for an IPlot
        /// </summary>
        private T BuildBasePlot<T>(Plot plotDef) where T : BasePlotCtrl, new()
        {
            // The new() constraint lets each builder get a typed control with the shared key,
            // thinning and format settings already copied, leaving only its own properties to set.
            var plot = new T();

            plot.Key = plotDef.Key;
            plot.EnableThinning = plotDef.EnableThinning;
            plot.ThinningType = plotDef.ThinningType;
            plot.ThinningCalcMethod = plotDef.ThinningCalculationMethod;
            plot.ShowAllSeries = plotDef.ShowAllSeries;
            plot.ValueRenderFormat = plotDef.ValueRenderFormat;
            plot.ThinningTimeIntervalInHours = plotDef.ThinningTimeIntervalInHours;
            plot.ThinningFrequency = plotDef.SequentialThinningFrequency;

            // Any visibility other than Visible maps to Hidden, which in WPF keeps the element's
            // layout space, unlike Collapsed.
            plot.Visibility = (plotDef.Visibility == VisibilityType.Visible) ? Visibility.Visible : Visibility.Hidden;

            return plot;
        }

        /// <summary>
        /// Each call returns a new source, so plots never share one. shift is passed to
        /// BuildFullRangeDataSource, and the builders use it to set series apart, for example +18
        /// and -18 for high and low lines. The display unit is whatever the XML-name lookup returns
        /// for unitName.
        /// </summary>
        protected IDataSource BuildSyntheticDataSource(string unitName, double shift)
        {
            var ds = new SyntheticDataSource();
            ds.BuildFullRangeDataSource(shift);
            ds.DisplayUnitOfMeasure = UnitHelper.FindUnitByXmlName(unitName);

            return ds;
        }

        /// <summary>
        /// Inserts a proxy into the visible nested grid of proxies,
        /// and ensures the proxy's local Model has all the pertinent 
        /// values to allow it to run a Rendering pass.
        /// </summary>
        protected PlotProxy InsertPlotProxy(Plot plotDef, BandLayoutGrid bandLayoutGrid, DependentAxisProxy axisProxy, IPlot plot, IUnit unit, bool forceLowestSlot = false)
        {
            // The proxy is labelled from the control's Label. Builders whose controls carry no
            // Label replace these values on the returned proxy.
            var plotProxy = new PlotProxy();
            plotProxy.PlotMemo = plot.Label;
            plotProxy.ToolTip = plot.Label;

            // Define aliases
            PlotProxyCanvas renderCanvas = plotProxy.renderCanvas;
            PlotInteractionViewModel proxyModel = plotProxy.InteractionPane.LocalModel;

            // Every insertion points the pane model at the editor view model and clears its
            // selected item, so building plots leaves nothing selected.
            proxyModel.EditorVM = Model;
            proxyModel.EditorVM.SelectedItem = null; 
            Model.AddInteractiveModel(proxyModel);
            // These links let the pane model reach the definition, the plot control, the axis slot
            // it sits under and the proxy element that displays it.
            proxyModel.PlotDefinition = plotDef;
            proxyModel.PlotCtrl = plot;
            proxyModel.OwningAxisProxy = axisProxy;
            proxyModel.ProxyElement = plotProxy;

            // Initialize scale
            plot.CommonScale = renderCanvas.CommonScale;
            plot.DependentScale = renderCanvas.DependentScale;

            renderCanvas.DependentScaleLocal.SetAxisUnit(unit);
            renderCanvas.Plot = plot;

            // By default the proxy goes to the front of the list, so the most recently built plot
            // takes the top row; forceLowestSlot appends instead. Example: with A, B pending, a
            // default insert of C gives C, A, B, and a forced one gives A, B, C.
            if (forceLowestSlot)
            {
                ProducedProxies.Add(plotProxy);
            }
            else
            {
                ProducedProxies.Insert(0, plotProxy);
            }

            // Returned so callers can relabel the proxy after it has been queued.
            return plotProxy;
        }

        #endregion // Helpers for Plot Building

        #region Dependent Axis Builders

        /// <summary>
        /// Copies scale, tick, font and colour settings into a new numeric axis control and records
        /// it in the view model's axis list. An exception during this is logged, when the locator
        /// returns a logger, and rethrown, so it propagates out of Load.
        /// </summary>
        private NumericDependentAxisCtrl BuildNumericPlotDependentAxis(NumericPlotDependentAxis def)
        {
            var ax = new NumericDependentAxisCtrl();

            try
            {
                // Any tick position other than Outside maps to Inside.
                ax.TickOrientation = def.TickOrientation == TickPositionType.Outside ? TickOrientation.Outside : TickOrientation.Inside;
                ax.InternalTickMarks = def.InternalTickMarks;
                ax.AutoScale = def.AutoScale;
                ax.ScaleMin = def.ScaleMin;
                ax.ScaleMax = def.ScaleMax;
                ax.MajorTickInterval = def.MajorTickInterval;
                ax.MinorTickInterval = def.MinorTickInterval;
                ax.LowPadding = def.LowPadding;
                ax.HighPadding = def.HighPadding;
                ax.IsLog = def.IsLog;
                ax.LogBase = def.LogBase;

                ax.LabelFontName = new FontFamily(def.FontName);
                ax.FontSize = def.FontSize;
                // Tick labels take the same size as the axis font.
                ax.TickLabelFontSize = def.FontSize;
                // Only Bold is applied. Any other weight leaves the control's default weight in
                // place.
                if (def.FontWeight == FontWeightType.Bold)
                {
                    ax.FontWeight = System.Windows.FontWeights.Bold;
                }
                Color lblColour = DecodeColour(def.FontColour, global::System.Windows.Media.Colors.Black);
                ax.LabelBrush = new SolidColorBrush(lblColour);

                // Both left slots draw as a left axis. Every other alignment, the two right slots
                // included, draws as a right axis.
                if (def.AxisAlignment == AxisPositionType.LeftInner || def.AxisAlignment == AxisPositionType.LeftOuter)
                {
                    ax.AxisAlignment = global::ChartViewer.Components.DependentAxis.AxisAlignment.Left;
                }
                else
                {
                    ax.AxisAlignment = global::ChartViewer.Components.DependentAxis.AxisAlignment.Right;
                }

                ax.Label = def.Label;
                ax.AppendUnitsToLabel = def.AppendUnitsToLabel;

                Color axisColour = DecodeColour(def.LineColour, global::System.Windows.Media.Colors.Black);
                ax.LineBrush = new SolidColorBrush(axisColour);
                ax.Quantity = Quantities.FindByName(def.Quantity);
                ax.UnitOfMeasure = UnitHelper.FindUnitByXmlName(def.UnitOfMeasure);

                // The two inner slots set IsInnermostAxis, and the two outer slots clear it.
                if (def.AxisAlignment == AxisPositionType.LeftInner || def.AxisAlignment == AxisPositionType.RightInner)
                {
                    ax.IsInnermostAxis = true;
                }
                else
                {
                    ax.IsInnermostAxis = false;
                }

                ax.EnableInteraction = true;

                ax.Visibility = (def.Visibility == VisibilityType.Visible) ? Visibility.Visible : Visibility.Hidden;
                // Added only after every property is set, so a build that throws leaves no entry
                // in AllDependentAxes.
                Model.AllDependentAxes.Add(ax);
            }
            catch (Exception ex)
            {
                ILoggingService logger = ServiceLocator.Current.GetInstance<ILoggingService>();
                logger?.LogException(ex, "Error building axis hierarchy.");
                // The bare throw rethrows the same exception with its original stack after
                // logging.
                throw;
            }

            return ax;
        }

        /// <summary>
        /// Follows the numeric axis pattern but sets no scale, tick or visibility values, so those
        /// keep the control's defaults.
        /// </summary>
        private VectorPlotDependentAxisCtrl BuildVectorPlotDependentAxis(VectorPlotDependentAxis def)
        {
            var ax = new VectorPlotDependentAxisCtrl();
            try
            {
                ax.LabelFontName = new FontFamily(def.FontName);
                ax.FontSize = def.FontSize;
                if (def.FontWeight == FontWeightType.Bold)
                {
                    ax.FontWeight = System.Windows.FontWeights.Bold;
                }
                Color lblColour = DecodeColour(def.FontColour, global::System.Windows.Media.Colors.Black);
                ax.LabelBrush = new SolidColorBrush(lblColour);

                if (def.AxisAlignment == AxisPositionType.LeftInner || def.AxisAlignment == AxisPositionType.LeftOuter)
                {
                    ax.AxisAlignment = global::ChartViewer.Components.DependentAxis.AxisAlignment.Left;
                }
                else
                {
                    ax.AxisAlignment = global::ChartViewer.Components.DependentAxis.AxisAlignment.Right;
                }

                ax.Label = def.Label;
                ax.AppendUnitsToLabel = def.AppendUnitsToLabel;
                Color axisColour = DecodeColour(def.LineColour, global::System.Windows.Media.Colors.Black);
                ax.LineBrush = new SolidColorBrush(axisColour);
                ax.Quantity = Quantities.FindByName(def.Quantity);
                ax.UnitOfMeasure = UnitHelper.FindUnitByXmlName(def.UnitOfMeasure);

                if (def.AxisAlignment == AxisPositionType.LeftInner || def.AxisAlignment == AxisPositionType.RightInner)
                {
                    ax.IsInnermostAxis = true;
                }
                else
                {
                    ax.IsInnermostAxis = false;
                }

                ax.EnableInteraction = true;

                Model.AllDependentAxes.Add(ax);
            }
            catch (Exception ex)
            {
                ILoggingService logger = ServiceLocator.Current.GetInstance<ILoggingService>();
                logger?.LogException(ex, "Error building axis hierarchy.");
                throw;
            }

            return ax;
        }
        /// <summary>
        /// Like the numeric axis, but with a fixed scale range and no auto-scale, tick interval or
        /// log settings. Its buckets come from the definition's range items.
        /// </summary>
        private NamedRangeNumericDependentAxisCtrl BuildNamedRangeNumericDependentAxis(NamedRangeNumericAxis def)
        {
            var ax = new NamedRangeNumericDependentAxisCtrl();
            try
            {
                ax.TickOrientation = def.TickOrientation == TickPositionType.Outside ? TickOrientation.Outside : TickOrientation.Inside;
                ax.InternalTickMarks = def.InternalTickMarks;

                ax.ScaleMin = def.ScaleMin;
                ax.ScaleMax = def.ScaleMax;

                ax.LowPadding = def.LowPadding;
                ax.HighPadding = def.HighPadding;

                ax.LabelFontName = new FontFamily(def.FontName);
                ax.FontSize = def.FontSize;
                if (def.FontWeight == FontWeightType.Bold)
                {
                    ax.FontWeight = System.Windows.FontWeights.Bold;
                }
                Color lblColour = DecodeColour(def.FontColour, global::System.Windows.Media.Colors.Black);
                ax.LabelBrush = new SolidColorBrush(lblColour);

                if (def.AxisAlignment == AxisPositionType.LeftInner || def.AxisAlignment == AxisPositionType.LeftOuter)
                {
                    ax.AxisAlignment = global::ChartViewer.Components.DependentAxis.AxisAlignment.Left;
                }
                else
                {
                    ax.AxisAlignment = global::ChartViewer.Components.DependentAxis.AxisAlignment.Right;
                }

                ax.Label = def.Label;
                ax.AppendUnitsToLabel = def.AppendUnitsToLabel;

                Color axisColour = DecodeColour(def.LineColour, global::System.Windows.Media.Colors.Black);
                ax.LineBrush = new SolidColorBrush(axisColour);
                ax.Quantity = Quantities.FindByName(def.Quantity);
                ax.UnitOfMeasure = UnitHelper.FindUnitByXmlName(def.UnitOfMeasure);

                if (def.AxisAlignment == AxisPositionType.LeftInner || def.AxisAlignment == AxisPositionType.RightInner)
                {
                    ax.IsInnermostAxis = true;
                }
                else
                {
                    ax.IsInnermostAxis = false;
                }

                ax.EnableInteraction = true;

                // Buckets are cleared first so they hold only this definition's RangeItems, one
                // bucket per item in the same order.
                ax.Buckets.Clear();
                foreach (AxisRangeItem axisRangeItem in def.RangeItems)
                {
                    RangeBucket bucket = RangeBucket.BuildFromRangeItem(axisRangeItem);
                    ax.Buckets.Add(bucket);
                }
                Model.AllDependentAxes.Add(ax);
            }
            catch (Exception ex)
            {
                ILoggingService logger = ServiceLocator.Current.GetInstance<ILoggingService>();
                logger?.LogException(ex, "Error building axis hierarchy.");
                throw;
            }

            return ax;
        }

        /// <summary>
        /// Sets only font, label, colour, alignment, quantity, unit and innermost flag. As with the
        /// vector axis, scale and visibility are not copied.
        /// </summary>
        private SwatchPlotDependentAxisCtrl BuildSwatchPlotDependentAxis(SwatchPlotAxis def)
        {
            var ax = new SwatchPlotDependentAxisCtrl();
            try
            {
                ax.LabelFontName = new FontFamily(def.FontName);
                ax.FontSize = def.FontSize;
                if (def.FontWeight == FontWeightType.Bold)
                {
                    ax.FontWeight = System.Windows.FontWeights.Bold;
                }
                Color lblColour = DecodeColour(def.FontColour, global::System.Windows.Media.Colors.Black);
                ax.LabelBrush = new SolidColorBrush(lblColour);

                if (def.AxisAlignment == AxisPositionType.LeftInner || def.AxisAlignment == AxisPositionType.LeftOuter)
                {
                    ax.AxisAlignment = global::ChartViewer.Components.DependentAxis.AxisAlignment.Left;
                }
                else
                {
                    ax.AxisAlignment = global::ChartViewer.Components.DependentAxis.AxisAlignment.Right;
                }

                ax.Label = def.Label;
                ax.AppendUnitsToLabel = def.AppendUnitsToLabel;

                Color axisColour = DecodeColour(def.LineColour, global::System.Windows.Media.Colors.Black);
                ax.LineBrush = new SolidColorBrush(axisColour);
                ax.Quantity = Quantities.FindByName(def.Quantity);
                ax.UnitOfMeasure = UnitHelper.FindUnitByXmlName(def.UnitOfMeasure);

                if (def.AxisAlignment == AxisPositionType.LeftInner || def.AxisAlignment == AxisPositionType.RightInner)
                {
                    ax.IsInnermostAxis = true;
                }
                else
                {
                    ax.IsInnermostAxis = false;
                }

                ax.EnableInteraction = true;

                Model.AllDependentAxes.Add(ax);
            }
            catch (Exception ex)
            {
                ILoggingService logger = ServiceLocator.Current.GetInstance<ILoggingService>();
                logger?.LogException(ex, "Error building axis hierarchy.");
                throw;
            }

            return ax;
        }
        #endregion // Dependent Axis Builders


        #region Utility methods
        /// <summary>
        /// Returns a default value if the input is unset or erroneous
        /// </summary>
        private Color DecodeColour(string input, Color defaultColor)
        {
            // Starts from the fallback and replaces it only when ColorConverter yields a Color.
            // Example: "#FF0000" or "Red" give red, while "notacolour" throws FormatException and
            // the fallback is returned. Exceptions of other types are not caught here.
            Color color = defaultColor;

            try
            {
                var possibleColor = ColorConverter.ConvertFromString(input);
                if (possibleColor != null && possibleColor is Color c)
                    color = c;
            }
            catch (FormatException)
            {
                // Unparseable colour text keeps the default
            }

            return color;
        }
        #endregion // Utility methods

        #endregion
    }
}
