/*
 * Holds the editing state of one banded chart and turns user actions on interactive panes into
 * changes to the chart definition. SetExistingChart parses a product's initialisation XML into
 * ChartDefinition. Later edits change that definition in place and raise ModelUpdated so the view
 * can redraw. These edits include reordering and deleting bands, axes and plots, converting
 * plimsol lines, moving axes and dropping plots. The panes registered through AddInteractiveModel
 * drive selection, hover cursors and the two-step axis-move and plot-drop modes, whose pending
 * state lives in MoveAxisData and the active plot generator. CurrentXml writes the definition back
 * into the product, ConvertChartToTemplate rewrites a parsed copy into parameterised template XML,
 * and Undo rebuilds the chart from snapshots pushed by MarkUndoStage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using ChartViewer.Preprocessor;
using CommonElements.UnitOfMeasure;
using CommonElements.UnitOfMeasure.Quantity;
using CommonElements.UnitOfMeasure.Unit;
using EcChartDefinition;
using EcChartDefinition.Axis;
using EcChartDefinition.Band;
using EcChartDefinition.Plot;
using EcChartDefinition.Plot.Vector;
using EcChartDefinition.Resources;
using EcChartDefinition.Table;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using EcChartDefinition.DataSource;
using EcChartDefinition.Arguments;
using EcoConnectProductSvc;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect3.ECModChartBuilder.Components;
using Dalveno.EcoConnect3.ECModChartBuilder.Model;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    /// <summary>
    /// Only SelectedItem, MessageBarText and the two panel visibility flags raise PropertyChanged
    /// through the NotifyPropertyChanged base; the other properties change silently.
    /// </summary>
    public class EditorViewModel : NotifyPropertyChanged
    {
        private object _selectedItem;
        /// <summary>
        /// Maps a product id to the key of its data source in the chart. It is filled from the
        /// loaded chart's MintakaDataSource entries and extended by GetDataSourceKey, so asking
        /// twice for the same product yields one key.
        /// </summary>
        private readonly Dictionary<long, string> _dataSourceKeyWithProductIdLookup;

        private string _messageBarText;
        /// <summary>
        /// Plot generator waiting for a drop target. DropPlot sets it,
        /// InteractiveElementTargetDesignated uses it when no axis move is pending, and
        /// ClearAllSelections resets it to null.
        /// </summary>
        private PlotGenerator _activePlotGenerator;
        private bool _showToolsAndProperties = true;
        private bool _showTextEditorTools = true;
        /// <summary>
        /// Serialised chart snapshots consumed by Undo, created with a limit of 20 entries.
        /// </summary>
        private readonly LimitedStack<string> _priorXmls = new LimitedStack<string>(20);
        /// <summary>
        /// The XML as it was when SetExistingChart loaded it; later edits are reflected in
        /// CurrentXml, not here.
        /// </summary>
        public string OriginalXml { get; set; }
        public MyEcProduct MyEcProduct { get; set; }
        public BandedChart ChartDefinition { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Set when loading, serialising or cloning the chart throws; FatalErrorMessage then holds
        /// that exception's message.
        /// </summary>
        public bool HasFatalError { get; set; }
        public string FatalErrorMessage { get; set; }
        /// <summary>
        /// Set by ModelModified and Undo; nothing in this class sets it back to false.
        /// </summary>
        public bool RequiresSave { get; set; }
        /// <summary>
        /// Switches on template-related behaviour: resolving plot data source objects in the
        /// SelectedItem setter and showing Developer Settings properties in
        /// FilterPropertyDisplayItems.
        /// </summary>
        public bool CanCreateTemplate { get; set; }

        /// <summary>
        /// Panes registered via AddInteractiveModel; every selection, drop-target and highlight
        /// routine walks this list.
        /// </summary>
        public List<InteractionPaneViewModel> InteractiveModels { get; } = new List<InteractionPaneViewModel>();

        public List<ChartViewer.Components.DependentAxis.BaseDependentAxisCtrl> AllDependentAxes { get; set; } =
            new();

        public EditorViewModel()
        {
            _dataSourceKeyWithProductIdLookup = new Dictionary<long, string>();
        }

        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Reassigning the same object returns here, so the refresh steps and the change
                // notification run only on a real change.
                if (_selectedItem == value) return;
                _selectedItem = value;
                // The property visibility and the unit list are prepared before the notification
                // at the end, so the view reads the new item with both already updated.
                FilterPropertyDisplayItems();
                CreateAvailableUnits();
                // Plot data source objects are resolved from their keys only in template mode.
                if (CanCreateTemplate)
                    SetDataSources();
                // Subscribes to the plot's table column changes so they are mirrored into the
                // chart-level table definition.
                ConstructTableColumns();
                OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Rebuilt by CreateAvailableUnits when a dependent axis with a unit is selected, otherwise
        /// left as it was; replacing it raises no change notification.
        /// </summary>
        public ObservableCollection<IUnit> AvailableUnits { get; set; }

        public UIElement SelectedCanvas { get; set; }

        public object SelectedPlotControl { get; set; }

        public string MessageBarText
        {
            get { return _messageBarText; }
            set
            {
                _messageBarText = value;
                OnPropertyChanged("MessageBarText");
            }
        }

        public bool ShowToolsAndProperties
        {
            get { return _showToolsAndProperties; }
            set
            {
                _showToolsAndProperties = value;
                OnPropertyChanged("ShowToolsAndProperties");
            }
        }

        public bool ShowTextEditorTools
        {
            get { return _showTextEditorTools; }
            set
            {
                _showTextEditorTools = value;
                OnPropertyChanged("ShowTextEditorTools");
            }
        }

        /// <summary>
        /// Loads the chart from the product's initialisation XML, then rebuilds the product-id
        /// lookup and each plot's table columns. On success ModelModified records the first undo
        /// snapshot and raises ModelUpdated. On any exception the error is logged, HasFatalError
        /// and FatalErrorMessage are set, and no event is raised.
        /// </summary>
        public void SetExistingChart(MyEcProduct data)
        {
            MyEcProduct = data;
            Name = MyEcProduct.Name;

            var xmlProcessor = new EcoConnectXmlPreprocessor();

            try
            {
                OriginalXml = MyEcProduct.ProductInitialisationData;
                ChartDefinition = xmlProcessor.ChartFromTemplate(MyEcProduct.ProductInitialisationData);
                // Cleared so a second load into the same editor does not keep keys from the
                // previous chart.
                _dataSourceKeyWithProductIdLookup.Clear();
                foreach (var chartDataSource in ChartDefinition.DataSources)
                {
                    // Only MintakaDataSource entries carry a product id, so other source types are
                    // not put in the lookup; a repeated product id makes Add throw, which the
                    // catch reports as a fatal error.
                    if (chartDataSource is MintakaDataSource mintakaDataSource)
                        _dataSourceKeyWithProductIdLookup.Add(mintakaDataSource.ProductId,
                            mintakaDataSource.Key);
                }
                // Each column of the chart-level table is attached to the first plot or plimsol
                // line with a matching data source key.
                foreach (var tableColDef in ChartDefinition.TableDefinition.TableColDefs)
                {
                    var plot = FindPlotByDataSourceKey(tableColDef.DataSourceKey);
                    // A column whose key matches no plot is attached nowhere;
                    // UpdateTableDefinition later drops it from the chart table because no plot
                    // lists it.
                    plot?.TableDefs.Add(tableColDef);
                }

                // Records the loaded state as the first undo stage, sets RequiresSave and tells
                // listeners to render the chart.
                ModelModified();
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?
                    .LogException(ex, "Error loading chart for editing.");
                HasFatalError = true;
                FatalErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Writes the current definition back into the product: orphaned table columns are pruned,
        /// then the chart is serialised into ProductInitialisationData. On failure the exception is
        /// logged and flagged as fatal, and the product keeps its previous XML.
        /// </summary>
        public void UpdateMyEcProductInfo()
        {
            var xmlProcessor = new EcoConnectXmlPreprocessor();

            try
            {
                // Pruning runs before serialising so the stored XML lists only table columns that
                // some plot owns.
                UpdateTableDefinition();
                var xml = xmlProcessor.SerializeChart(ChartDefinition);
                MyEcProduct.ProductInitialisationData = xml;
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?
                    .LogException(ex, "Error loading chart for editing.");
                HasFatalError = true;
                FatalErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Reading this property has side effects: it prunes the table definition and rewrites the
        /// product's XML before returning it.
        /// </summary>
        public string CurrentXml
        {
            get
            {
                UpdateMyEcProductInfo();
                return MyEcProduct.ProductInitialisationData;
            }
        }

        /// <summary>
        /// Recomputed on every read through ConvertChartToTemplate; null when the chart cannot be
        /// cloned or the conversion throws.
        /// </summary>
        public string TemplateXml
        {
            get
            {
                return ConvertChartToTemplate();
            }
        }

        /// <summary>
        /// Applies text from the XML editor. Returns the literal "OK" on success, or the exception
        /// message when the text does not deserialise, in which case ChartDefinition and the
        /// product XML stay as they were. No undo stage is recorded and ModelUpdated is not raised
        /// here.
        /// </summary>
        public string TryApplyXmlChanges(string editorText)
        {
            try
            {
                var xmlProcessor = new EcoConnectXmlPreprocessor();
                ChartDefinition = xmlProcessor.DeserializeChart(editorText);
                MyEcProduct.ProductInitialisationData = editorText;
                return "OK";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Raised after a change to the definition that the chart view should redraw from; the
        /// event args are empty.
        /// </summary>
        public event EventHandler ModelUpdated;

        /// <summary>
        /// Used only after a load. The edit methods below call TriggerUpdatedEvent or
        /// NotifyModelUpdated instead, which neither record an undo stage nor set RequiresSave.
        /// </summary>
        private void ModelModified()
        {
            RequiresSave = true;
            MarkUndoStage();
            NotifyModelUpdated();
        }

        private void NotifyModelUpdated()
        {
            ModelUpdated?.Invoke(this, new EventArgs());
        }

        public void TriggerUpdatedEvent()
        {
            NotifyModelUpdated();
        }

        /// <summary>
        /// Pushes a full serialisation of the current chart; Undo rebuilds the chart from the most
        /// recently pushed snapshot.
        /// </summary>
        public void MarkUndoStage()
        {
            var preprocessor = new EcoConnectXmlPreprocessor();
            var xml = preprocessor.SerializeChart(ChartDefinition);
            _priorXmls.Push(xml);
        }

        /// <summary>
        /// Replaces ChartDefinition with a new object parsed from the last snapshot, so references
        /// held to the old definition or its bands, axes and plots no longer belong to the chart.
        /// RequiresSave is set and ModelUpdated raised so the view redraws from the restored chart.
        /// </summary>
        public void Undo()
        {
            var xml = _priorXmls.Pop();
            var preprocessor = new EcoConnectXmlPreprocessor();
            ChartDefinition = preprocessor.ChartFromTemplate(xml);

            RequiresSave = true;
            NotifyModelUpdated();
        }

        /// <summary>
        /// Links the pane to this editor and subscribes to its events. ClearInteractiveModels
        /// undoes exactly these subscriptions and links, so the two methods must change together
        /// when an event is added.
        /// </summary>
        public void AddInteractiveModel(InteractionPaneViewModel model)
        {
            model.EditorVM = this;
            model.ItemSelected += InteractiveElementSelected;
            model.ItemDeselected += InteractiveElementDeselected;
            model.ItemMouseEnter += ItemMouseEnter;
            model.ItemMouseLeave += ItemMouseLeave;
            model.TargetDesignated += InteractiveElementTargetDesignated;
            InteractiveModels.Add(model);
        }

        /// <summary>
        /// Dispatches a click on a target pane. A pending axis move takes priority over a pending
        /// plot drop; with neither active the click is ignored.
        /// </summary>
        private void InteractiveElementTargetDesignated(object sender, EventArgs e)
        {
            if (MoveAxisData != null)
                CompleteAxisMove(sender);
            else if (_activePlotGenerator != null)
                CompletePlotDrop(sender);
        }

        private void InteractiveElementDeselected(object sender, EventArgs e)
        {
            // A deselected pane clears SelectedItem through HandleSelection.
            var model = sender as InteractionPaneViewModel;
            HandleSelection(model, false);
        }

        /// <summary>
        /// Only a dependent axis with a unit of measure refreshes the list, taken from its resolved
        /// unit's quantity; selecting anything else keeps the previous list.
        /// </summary>
        private void CreateAvailableUnits()
        {
            if (SelectedItem is not DependentAxis dependentAxis) return;
            if (dependentAxis.UnitOfMeasure == null) return;
            AvailableUnits =
                new ObservableCollection<IUnit>(dependentAxis.UnitOfMeasureInUnit.Quantity.AvailableUnits);
        }

        /// <summary>
        /// Enforces single selection: every other pane is deselected before the sender's definition
        /// becomes SelectedItem.
        /// </summary>
        private void InteractiveElementSelected(object sender, EventArgs e)
        {
            // The sender is excluded by reference, so it keeps its own selection while the rest
            // are cleared.
            foreach (var model in InteractiveModels.Where(model => model != sender))
            {
                model.SetSelection(false);
            }
            HighlightDependentPlots(sender);
            var ivm = sender as InteractionPaneViewModel;
            HandleSelection(ivm, true);
        }

        /// <summary>
        /// When an axis pane is selected, each plot pane whose owning axis proxy refers to that
        /// pane is shown at 0.6 opacity. ClearAllSelections resets opacity to 0. Senders that are
        /// not axis panes do nothing.
        /// </summary>
        private void HighlightDependentPlots(object sender)
        {
            //find all the plots dependent upon the selected axis
            var axisIvm = sender as DependentAxisInteractionViewModel;
            if (axisIvm == null) return;
            InteractiveModels.Where(t => t is PlotInteractionViewModel)
                .Select(t => t as PlotInteractionViewModel).ToList()
                .FindAll(p => p.OwningAxisProxy.LocalModel == axisIvm)
                .ForEach(p =>
                {
                    p.CurrentOpacity = 0.6;
                });
        }

        /// <summary>
        /// Detaches every pane before the list is emptied. Events raised later by discarded panes
        /// no longer reach this editor, and the panes drop their links to definitions, this editor
        /// and their elements.
        /// </summary>
        public void ClearInteractiveModels()
        {
            foreach (var model in InteractiveModels)
            {
                model.ItemSelected -= InteractiveElementSelected;
                model.ItemDeselected -= InteractiveElementDeselected;
                model.ItemMouseEnter -= ItemMouseEnter;
                model.ItemMouseLeave -= ItemMouseLeave;
                model.TargetDesignated -= InteractiveElementTargetDesignated;
                model.Definition = null;
                model.EditorVM = null;
                model.InteractionElement = null;
            }

            InteractiveModels.Clear();
        }

        /// <summary>
        /// Finds the pane whose Definition is the same object by reference, since both sides are
        /// typed as object. Does nothing when no registered pane shows that definition.
        /// </summary>
        public void SelectItemByDefinitionItem(object requiredDefinition)
        {
            var ivm = InteractiveModels.FirstOrDefault(p => p.Definition == requiredDefinition);
            if (ivm == null) return;
            ivm.SetSelection(true);
        }

        /// <summary>
        /// False for a band that is not in the chart or is already first.
        /// </summary>
        public bool CanBandMoveUp(PlotBand definition)
        {
            if (!ChartDefinition.PlotBands.Contains(definition)) return false;
            return ChartDefinition.PlotBands.IndexOf(definition) != 0;
        }

        /// <summary>
        /// With bands [A, B, C], A and B can move down but C cannot; a band that is not in the
        /// chart cannot move at all.
        /// </summary>
        public bool CanBandMoveDown(PlotBand definition)
        {
            if (!ChartDefinition.PlotBands.Contains(definition)) return false;
            var count = ChartDefinition.PlotBands.Count;
            if (count > 0 && ChartDefinition.PlotBands[count - 1] == definition) return false;
            return true;
        }

        /// <summary>
        /// Example: with [A, B, C], moving C removes it from index 2 and inserts it at 1, giving
        /// [A, C, B]. ModelUpdated is raised before the band is reselected by its definition
        /// object.
        /// </summary>
        public void MoveBandUp(PlotBand definition)
        {
            if (!ChartDefinition.PlotBands.Contains(definition)) return;
            var currentIndex = ChartDefinition.PlotBands.IndexOf(definition);
            if (currentIndex == 0) return;

            var newIndex = currentIndex - 1;
            ChartDefinition.PlotBands.Remove(definition);
            ChartDefinition.PlotBands.Insert(newIndex, definition);
            TriggerUpdatedEvent();
            SelectItemByDefinitionItem(definition);
        }

        /// <summary>
        /// Example: with [A, B, C], moving A from index 0 leaves [B, C]; newIndex 1 is within
        /// range, so A is inserted to give [B, A, C]. Moving B from index 1 leaves [A, C], and
        /// newIndex 2 exceeds the last index 1, so B is appended to give [A, C, B].
        /// </summary>
        public void MoveBandDown(PlotBand definition)
        {
            if (!ChartDefinition.PlotBands.Contains(definition)) return;
            var currentIndex = ChartDefinition.PlotBands.IndexOf(definition);
            var lastIndex = ChartDefinition.PlotBands.Count - 1;
            if (currentIndex == lastIndex) return;
            ChartDefinition.PlotBands.Remove(definition);
            var newIndex = currentIndex + 1;
            if (newIndex > ChartDefinition.PlotBands.Count - 1)
                ChartDefinition.PlotBands.Add(definition);
            else
                ChartDefinition.PlotBands.Insert(newIndex, definition);
            TriggerUpdatedEvent();
            SelectItemByDefinitionItem(definition);
        }

        /// <summary>
        /// Deletes each axis through DeleteAxis, which also removes its plots and unused data
        /// sources, before removing the band. The ToList copy keeps the loop valid while DeleteAxis
        /// removes entries from this band's Axes.
        /// </summary>
        public void DeleteBand(PlotBand definition)
        {
            if (!ChartDefinition.PlotBands.Contains(definition)) return;

            //iterate and remove all the axis' and the plots
            foreach (var axis in definition.Axes.ToList())
            {
                DeleteAxis(axis);
            }

            //remove the band from the defintion
            ChartDefinition.PlotBands.Remove(definition);
            TriggerUpdatedEvent();
            MessageBarText = "Band deleted.";
        }

        /// <summary>
        /// An axis found in no band is ignored. Its plots, and for numeric axes its plimsol lines,
        /// go through DeletePlot one at a time, so each removal raises ModelUpdated and sets the
        /// message bar before the axis itself is removed.
        /// </summary>
        public void DeleteAxis(DependentAxis axisDefinition)
        {
            //get the owning band
            var owningBand = ChartDefinition.PlotBands.FirstOrDefault(pb => pb.Axes.Contains(axisDefinition));
            if (owningBand == null) return;

            //iterate and remove all the plots
            foreach (var plot in axisDefinition.FindPlots().ToList())
            {
                // ToList copies the plots first because DeletePlot removes them from this axis
                // during the loop.
                DeletePlot(plot);
            }

            //remove the plimsol lines
            if (axisDefinition is NumericPlotDependentAxis axis)
            {
                // Copied for the same reason: DeletePlot removes each plimsol line from this list.
                foreach (var plimsolLine in axis.PlimsolLines.ToList())
                {
                    DeletePlot(plimsolLine);
                }
            }

            //remove the axis
            owningBand.Axes.Remove(axisDefinition);
            TriggerUpdatedEvent();
            MessageBarText = "Axis deleted.";
        }

        /// <summary>
        /// Removes the plot from the axis that holds it, then removes data sources that no
        /// remaining plot references. Finally it repoints the common x axis if the axis was
        /// initialised from one of this plot's keys.
        /// </summary>
        public void DeletePlot(Plot plot)
        {
            // Keys are read before removal because the data source pruning below needs them after
            // the plot has left the chart.
            var keys = plot.GetDataSourceKeys();
            bool wasRemoved = false;

            //use the axis to remove the plot
            var plotKeys = plot.GetDataSourceKeys();
            // The flag is checked only when moving to the next band, so the plot is taken from at
            // most one band.
            foreach (var band in ChartDefinition.PlotBands)
            {
                if (wasRemoved) break;
                foreach (var axisDefinition in band.Axes)
                {
                    // The first matching case wins, so an axis that matches NamedRangeNumericAxis
                    // is handled only by that case and removes only colour swatch bar plots.
                    switch (axisDefinition)
                    {
                        case NamedRangeNumericAxis nrAxis:
                        {
                            // Inside the switch, continue moves on to the next axis when this axis
                            // cannot hold the plot.
                            if (plot is not ColourSwatchBarPlot swatch) continue;
                            if (!nrAxis.Plots.Contains(swatch)) continue;
                            nrAxis.Plots.Remove(swatch);
                            wasRemoved = true;
                            break;
                        }
                        case NumericPlotDependentAxis axis:
                        {
                            // Plimsol lines live in their own list on numeric axes and are checked
                            // before the regular plots.
                            if (plot is PlimsolLine plimsolLine && axis.PlimsolLines.Contains(plimsolLine))
                            {
                                axis.PlimsolLines.Remove(plimsolLine);
                                wasRemoved = true;
                                break;
                            }

                            if (plot is not NumericPlot numPlot) continue;
                            if (!axis.Plots.Contains(numPlot)) continue;
                            axis.Plots.Remove(numPlot);
                            wasRemoved = true;
                            break;
                        }
                        case SwatchPlotAxis axis:
                        {
                            if (plot is not SwatchPlot swatch) continue;
                            if (!axis.Plots.Contains(swatch)) continue;
                            axis.Plots.Remove(swatch);
                            wasRemoved = true;
                            break;
                        }
                        case VectorPlotDependentAxis axis:
                        {
                            if (plot is not VectorPlot vectorPlot) continue;
                            if (!axis.Plots.Contains(vectorPlot)) continue;
                            axis.Plots.Remove(vectorPlot);
                            wasRemoved = true;
                            break;
                        }
                    }
                }
            }

            //lastly remove the datasources that are no longer used...
            var existingKeys = new List<string>();
            // Collects every key still referenced by a plot after the removal. If two plots share
            // key K and one is deleted, K is found here and its data source is kept.
            foreach (var band in ChartDefinition.PlotBands)
            {
                foreach (var axis in band.Axes)
                {
                    foreach (var plt in axis.FindPlots())
                    {
                        existingKeys.AddRange(plt.GetDataSourceKeys());
                    }
                }
            }

            // Only the deleted plot's keys are candidates, so data sources that were already
            // unused stay in the chart.
            foreach (var key in keys)
            {
                if (existingKeys.Contains(key)) continue;
                // SingleOrDefault throws if more than one data source has this key.
                var dataSource = ChartDefinition.DataSources
                    .SingleOrDefault(d => d.Key == key);
                if (dataSource != null)
                    ChartDefinition.DataSources.Remove(dataSource);
            }

            //finally check the common x axis
            var xs = ChartDefinition.CommonXAxis.StartInitialisingDataSourceKey;
            var xe = ChartDefinition.CommonXAxis.EndInitialisingDataSourceKey;
            // If the x axis start or end was initialised from one of this plot's keys, it falls
            // back to the first remaining data source's key, or null when none remain.
            if (plotKeys.Contains(xs))
                ChartDefinition.CommonXAxis.StartInitialisingDataSourceKey = ChartDefinition.DataSources.FirstOrDefault()?.Key;
            if (plotKeys.Contains(xe))
                ChartDefinition.CommonXAxis.EndInitialisingDataSourceKey = ChartDefinition.DataSources.FirstOrDefault()?.Key;

            TriggerUpdatedEvent();
            MessageBarText = "Plot deleted.";
        }

        /// <summary>
        /// Converts a line plot on a numeric axis into a plimsol line on the same axis, copying its
        /// key, colour, thickness, line type and label. The new object replaces the old one, so
        /// references to the old plot no longer belong to the chart. Other plot types return at
        /// once.
        /// </summary>
        internal void SelectToPlimsolLine(Plot plot)
        {
            //Must be LinePlot
            if(plot is not LinePlot oldPlot) return;
            bool wasRemoved = false;

            foreach (var band in ChartDefinition.PlotBands)
            {
                if (wasRemoved) break;
                foreach (var axisDefinition in band.Axes)
                {
                    if (axisDefinition is NumericPlotDependentAxis axis)
                    {
                        var plots = axis.Plots;
                        if (plots.Contains(oldPlot))
                        {
                            var newPlot = new PlimsolLine
                            {
                                DataSourceKey = oldPlot.DataSourceKey,
                                LineColour = oldPlot.LineColour,
                                LineThickness = oldPlot.LineThickness,
                                LineType = oldPlot.LineType,
                                Label = oldPlot.Label
                            };

                            // The plimsol line is added and the line plot removed before
                            // ModelUpdated fires, so the view sees a single change.
                            axis.PlimsolLines.Add(newPlot);
                            plots.Remove(oldPlot);
                            wasRemoved = true;
                            break;
                        }
                    }
                }
            }
            // Raised even when no axis held the plot.
            TriggerUpdatedEvent();

        }

        /// <summary>
        /// Reverse of SelectToPlimsolLine: a plimsol line becomes a line plot on the same axis with
        /// the same key, colour, thickness, line type and label. Marker fill colour and size are
        /// taken from PlotDefaultValues. Other plot types return at once.
        /// </summary>
        internal void SelectFromPlimosoLine(Plot plot)
        {
            //must be a plim line
            if(plot is not PlimsolLine oldPlot) return;
            bool wasRemoved = false;
            foreach (var band in ChartDefinition.PlotBands)
            {
                if (wasRemoved) break;
                foreach (var axisDefinition in band.Axes)
                {
                    if (axisDefinition is NumericPlotDependentAxis axis)
                    {
                        var plots = axis.PlimsolLines;
                        if (plots.Contains(oldPlot))
                        {
                            var newPlot = new LinePlot
                            {
                                DataSourceKey = oldPlot.DataSourceKey,
                                LineColour = oldPlot.LineColour,
                                LineThickness = oldPlot.LineThickness,
                                LineType = oldPlot.LineType,
                                Label = oldPlot.Label,
                                MarkerFillColour = PlotDefaultValues.DefaultLineColor,
                                MarkerSize = PlotDefaultValues.DefaultMarkerSize
                            };

                            axis.Plots.Add(newPlot);
                            plots.Remove(oldPlot);
                            wasRemoved = true;
                            break;
                        }
                    }
                }
            }
            TriggerUpdatedEvent();
        }

        /// <summary>
        /// Returns one key per product id. The first call for id 42 creates a new GUID string and
        /// stores it, and later calls for 42 return that same string.
        /// </summary>
        internal string GetDataSourceKey(long productId)
        {
            if (_dataSourceKeyWithProductIdLookup.ContainsKey(productId)) return _dataSourceKeyWithProductIdLookup[productId];
            var key = Guid.NewGuid().ToString();
            _dataSourceKeyWithProductIdLookup.Add(productId, key);
            return key;
        }

        /// <summary>
        /// Works on a copy parsed from CurrentXml, so the live definition's bands and sources are
        /// not altered. Reading CurrentXml does rewrite the product's XML first.
        /// </summary>
        public string ConvertChartToTemplate()
        {
            BandedChart definition=  CloneChartDefinition();
            if (definition == null) return null;
            // The caption is blanked only on the copy; the zero-source branch below returns the
            // live XML, which keeps its caption.
            definition.ChartHeader.Caption = "";
            string templateXml=null;
            try
            {
                // The live chart's data source count picks the form. None returns the current XML
                // unchanged, one gives a single-product template, and two or more give a composite
                // template keyed by product mnemonics.
                switch (ChartDefinition.DataSources.Count)
                {
                    case 0:
                        templateXml = CurrentXml;
                        break;
                    case 1:
                        templateXml = CreateSingleTemplate(definition);
                        break;
                    default:
                        templateXml = CreateCompositeTemplate(definition);
                        break;
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and the method returns null.
                ServiceLocator.Current.GetInstance<ILoggingService>().LogException(e, "Error to convert chart to template");
            }
            return templateXml;
        }

        /// <summary>
        /// Turns a multi-source chart into template XML in which product ids and data source keys
        /// are replaced by placeholders built from each product's mnemonic, as reported by the
        /// product service.
        /// </summary>
        private string CreateCompositeTemplate(BandedChart chart)
        {
            var inputParams = new List<InputParam>();
            // Product ids of all MintakaDataSource entries are sent to the product service in one
            // request.
            var products = chart.DataSources.Where(d => d is MintakaDataSource).Cast<MintakaDataSource>()
                .Select(d => d.ProductId).ToList();
            // Composition records are grouped by contained id and the first mnemonic of each group
            // is kept, so a product in several compositions maps to one mnemonic. Reading Result
            // blocks until the service task completes.
            var productCompositions = EcoConnectProductService.GetProductCompositionByContainedIds(products).Result.GroupBy(p => p.ContainedId).ToDictionary(k=>k.Key,v=>v.First().Mnemonic);
            var dataSourceKeyWithMnemonic = new Dictionary<string, string>();
            foreach (var ds in chart.DataSources)
            {
                if (ds is MintakaDataSource mintakaDataSource)
                {
                    // Indexing throws for a product id the service did not return, and
                    // ConvertChartToTemplate then logs the error and returns null.
                    var mnemonic = productCompositions[mintakaDataSource.ProductId];
                    mintakaDataSource.ExternalProductId = "";
                    // Example: mnemonic ABC adds one Composite input parameter ECP_ABC, however
                    // many sources share that mnemonic.
                    CheckAndAddInputParams(inputParams, new InputParam {Key = "ECP_"+ mnemonic, Type= ParameterType.Composite});
                    // Add throws if two sources share a key.
                    dataSourceKeyWithMnemonic.Add(mintakaDataSource.Key,mnemonic);
                }
                else if (ds is ArithmeticDataSource arithmeticDataSource)
                {
                    // Arithmetic operands are matched against the mnemonics, the dictionary's
                    // values, not against product ids. An operand with no matching mnemonic aborts
                    // the whole conversion.
                    if (!productCompositions.ContainsValue(arithmeticDataSource.DataSource1))
                    {

                        var errorMessage =
                            $"Arithmetic dataSource1 {arithmeticDataSource.DataSource1} is not found in contain products list";
                        ServiceLocator.Current.GetInstance<ILoggingService>()?.LogError(errorMessage);
                        throw new Exception($"Error to create composite template: {errorMessage}");
                    }

                    CheckAndAddInputParams(inputParams, new InputParam {Key = "ECP_" + arithmeticDataSource.DataSource1, Type = ParameterType.Composite});
                    if (!productCompositions.ContainsValue(arithmeticDataSource.DataSource2))
                    {
                        var errorMessage =
                            $"Arithmetic dataSource2 {arithmeticDataSource.DataSource2} is not found in contain products list";
                        ServiceLocator.Current.GetInstance<ILoggingService>()?.LogError(errorMessage);
                        throw new Exception($"Error to create composite template: {errorMessage}");
                    }
                    CheckAndAddInputParams(inputParams,new InputParam {Key = "ECP_"+ arithmeticDataSource.DataSource2, Type = ParameterType.Composite});
                }
                //Only mintaka and arithmetic data sources are supported
                else
                {
                    // Other source types are left as they are and only logged.
                    LogInfo($"DataSource key={ds.Key} is {ds.GetType()}");
                }

            }
            // ProductName, ProductShortName and LocationName are appended after the composite
            // parameters, each only if absent.
            AddedBaseInputParameters(inputParams);
            chart.InputParams = inputParams;
            var templateXml = GetXml(chart);
            foreach (var prodctId in productCompositions.Keys)
            {
                // Example: product id 7 with mnemonic ABC turns ProductId="7" into
                // ProductId="{ECP_ABC}". The leading space and quotes stop 7 from matching inside
                // an id such as 17.
                templateXml = templateXml.Replace($" ProductId=\"{prodctId}\"", " ProductId=\"{ECP_" + productCompositions[prodctId] + "}\"");
            }

            foreach (var dataSourceKey in dataSourceKeyWithMnemonic.Keys)
            {
                // Each data source key is then replaced by its mnemonic wherever it appears in the
                // XML text, so plot references follow the renamed sources.
                templateXml = templateXml.Replace(dataSourceKey, dataSourceKeyWithMnemonic[dataSourceKey]);
            }

            return templateXml;
        }

        /// <summary>
        /// Handles a chart whose single source is a MintakaDataSource; any other source type gives
        /// null. The product id becomes the {ECP_product_id} placeholder, the source key becomes
        /// "datasource", and labels become {ProductName}.
        /// </summary>
        private string CreateSingleTemplate(BandedChart chart)
        {
            const string dataSourcekey = "datasource";
            const string ecpProductId = "ECP_product_id";
            const string productName = "{ProductName}";
            var inputParams = chart.InputParams;
            var dataSource = chart.DataSources.SingleOrDefault() as MintakaDataSource;
            if (dataSource == null) return null;
            var currentKey = dataSource.Key;
            var currentProductId = dataSource.ProductId;
            // ECP_product_id is added as a Composite input, then the base name parameters, each
            // only if no entry with that key exists.
            CheckAndAddInputParams(inputParams, new InputParam { Key = ecpProductId, Type = ParameterType.Composite });
            AddedBaseInputParameters(inputParams);
            foreach (var band in chart.PlotBands)
            {
                foreach (var axis in band.Axes)
                {
                    // Axes without plots are skipped, so their labels are kept.
                    var plots = axis.FindPlots().ToList();
                    if (!plots.Any()) continue;
                    foreach (var plot in plots)
                    {
                        // Every string property of the plot whose name contains "Label", including
                        // those on items of its collections, becomes {ProductName}. The axis label
                        // follows only when one of the plot's own properties changed.
                        if (PropertyChange(plot, "Label", productName))
                        {
                            axis.Label = productName;
                        }
                    }
                }
            }
            // Example: with product id 42 and key K, ProductId="42" becomes
            // ProductId="{ECP_product_id}", and every occurrence of K in the text becomes
            // datasource.
            return GetXml(chart).Replace($" ProductId=\"{currentProductId}\"", " ProductId=\"{" + ecpProductId + "}\"")
                .Replace(currentKey, dataSourcekey);
        }

        /// <summary>
        /// Makes an independent copy by parsing CurrentXml. A failure is logged, marks the editor
        /// as fatally errored and returns null.
        /// </summary>
        private BandedChart CloneChartDefinition()
        {
            var xmlProcessor = new EcoConnectXmlPreprocessor();
            try
            {
                var definition = xmlProcessor.DeserializeChart(CurrentXml);
                return definition;
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?
                    .LogException(ex, "Error to clone chart.");
                HasFatalError = true;
                FatalErrorMessage = ex.Message;
            }

            return null;
        }

        private string GetXml(BandedChart chart)
        {
            var xmlProcessor = new EcoConnectXmlPreprocessor();
            var xml = xmlProcessor.SerializeChart(chart);
            return xml;
        }

        private void AddedBaseInputParameters(List<InputParam> inputParams)
        {
            CheckAndAddInputParams(inputParams, new InputParam { Key = "ProductName" });
            CheckAndAddInputParams(inputParams, new InputParam { Key = "ProductShortName" });
            CheckAndAddInputParams(inputParams, new InputParam { Key = "LocationName" });
        }

        /// <summary>
        /// Adds newParams unless an entry with the same key exists; SingleOrDefault throws if the
        /// list already holds two entries with that key.
        /// </summary>
        private void CheckAndAddInputParams(List<InputParam> inputParams, InputParam newParams)
        {
            var exitItem = inputParams.SingleOrDefault(p => p.Key == newParams.Key);
            if (exitItem != null) return;
            inputParams.Add(newParams);
        }

        private void LogInfo(string message)
        {
            ServiceLocator.Current.GetInstance<ILoggingService>()?.LogInfo(message);
        }

        /// <summary>
        /// Cancels any pending axis move or plot drop and returns all panes to browsing.
        /// </summary>
        public void HandleEscapeKey()
        {
            ClearAllSelections();
        }

        /// <summary>
        /// Resets every mode at once. The axis move and plot generator are dropped, and each pane
        /// is deselected, made clickable and hoverable, set to opacity 0 and put in browse mode.
        /// The global cursor override and the message bar are then cleared.
        /// </summary>
        private void ClearAllSelections()
        {
            if (MoveAxisData != null)
                MoveAxisData = null;

            _activePlotGenerator = null;
            InteractiveModels.ForEach(p =>
            {
                p.SetSelection(false);
                p.IsClickEnabled = true;
                p.IsHoverEnabled = true;
                p.CurrentOpacity = 0;
                p.MouseMode = MouseMode.Browse;
            });
            // A null override restores normal per-element cursors across the application.
            Mouse.OverrideCursor = null;
            MessageBarText = "";
            
        }

        /// <summary>
        /// Cursor feedback applies only while an axis move is pending: a hand over a pane that
        /// accepts hover, and a no-entry cursor otherwise.
        /// </summary>
        private void ItemMouseEnter(object sender, EventArgs e)
        {
            var ivm = sender as InteractionPaneViewModel;
            if (MoveAxisData == null) return;
            Mouse.OverrideCursor = ivm != null && ivm.IsHoverEnabled ? Cursors.Hand : Cursors.No;
        }

        private void ItemMouseLeave(object sender, EventArgs e)
        {
            // Leaving any pane during a move shows the no-entry cursor.
            if(MoveAxisData!=null)Mouse.OverrideCursor = Cursors.No;
        }

        /// <summary>
        /// Non-null from BeginMoveAxis until a completed move or ClearAllSelections; while set,
        /// target clicks and hover cursors follow axis-move behaviour.
        /// </summary>
        protected MoveAxisModel MoveAxisData { get; set; }

        /// <summary>
        /// Starts the two-step axis move: panes go into insert mode, the source axis and its owning
        /// band are recorded, and valid targets are enabled. The next click on a target pane
        /// arrives through TargetDesignated and CompleteAxisMove.
        /// </summary>
        public void BeginMoveAxis(DependentAxisInteractionViewModel axisIvm)
        {
            //prepare all interactive elements for insert point...
            foreach (var model in InteractiveModels)
            {
                model.MouseMode = MouseMode.Insert;
            }

            MoveAxisData = new MoveAxisModel
            {
                SourceIvm = axisIvm,
                SourceAxisDefinition = axisIvm.AxisDefinition,
                SourceAxisCtrl = axisIvm.AxisImplementation
            };

            // The owning band is found by reference containment; an axis in no band leaves it
            // null.
            MoveAxisData.SourcePlotBandDef = ChartDefinition.PlotBands.FirstOrDefault(p =>
                p.Axes.Contains(MoveAxisData.SourceAxisDefinition));

            // When IsValid fails, no targets are enabled and the cursor is not changed, but
            // MoveAxisData stays set until ClearAllSelections.
            if (!MoveAxisData.IsValid()) return;

            //highlight the valid drop albeit only if we've got more than one axis...
            EnableAxisDropTargets(axisIvm.AxisDefinition);
            // The source pane is reselected because EnableAxisDropTargets has just deselected
            // every pane.
            axisIvm.SetSelection(true);

            Mouse.OverrideCursor = Cursors.No;
            MessageBarText = "Click on the new target location for selected axis.  Esc to cancel.";

        }

        /// <summary>
        /// Moves the selected axis definition into the band that owns the clicked axis slot, taking
        /// that slot's alignment. A click on a non-axis pane or on the source pane itself is
        /// ignored and the move stays pending. A missing band or proxy throws, and the catch
        /// cancels the move.
        /// </summary>
        private void CompleteAxisMove(object sender)
        {
            try
            {
                if (MoveAxisData == null) return;
                var targetAxisIvm = sender as DependentAxisInteractionViewModel;
                if (targetAxisIvm == null) return;
                if (targetAxisIvm == MoveAxisData.SourceIvm) return;

                //in the definition it's as simple as creating a copy of the old axis and...
                //...then removing it, and replacing it in the band of the new enclosing control.
                var sourceAxis = MoveAxisData.SourceIvm.AxisDefinition;
                var sourceBand =
                    ChartDefinition.PlotBands.FirstOrDefault(p => p.Axes.Contains(sourceAxis));
                if (sourceBand == null) throw new Exception("Unable to complete move.");

                //Now let's add it to the new target...
                var targetAxisControl = targetAxisIvm.ProxyElement as DependentAxisProxy;
                if (targetAxisControl == null) throw new Exception("Unable to complete move.");
                // The target band is the definition of the band pane that owns the clicked slot's
                // local model.
                if (!(targetAxisControl.LocalModel?.OwningBandIVM.Definition is PlotBand targetPlotBand))
                    throw new Exception("Unable to complete move.");

                //establish the new axis positions
                var newAlignment = targetAxisControl.AxisAlignment;
                // Tick settings follow the new side. Left gives internal tick marks with outside
                // orientation, and Right gives internal marks with inside orientation. Bottom
                // gives inside orientation without internal marks, and any other alignment gives
                // outside orientation without internal marks.
                var newInternalTicks = TickPositionType.Outside;
                var flippedTicks = false;
                if (newAlignment == AxisPositionType.Left)
                {
                    flippedTicks = true;
                }
                else if (newAlignment == AxisPositionType.Right)
                {
                    flippedTicks = true;
                    newInternalTicks = TickPositionType.Inside;
                }
                else if (newAlignment == AxisPositionType.Bottom)
                {
                    newInternalTicks = TickPositionType.Inside;
                }

                sourceAxis.AxisAlignment = newAlignment;

                // Only named-range and numeric dependent axes receive the tick settings; other
                // axis types take just the new alignment.
                if ((sourceAxis as NamedRangeNumericAxis)! is { } namedRangeNumericAxis)
                {
                    namedRangeNumericAxis.InternalTickMarks = flippedTicks;
                    namedRangeNumericAxis.TickOrientation = newInternalTicks;
                }

                if ((sourceAxis as NumericPlotDependentAxis)! is { } dependentAxis)
                {
                    dependentAxis.InternalTickMarks = flippedTicks;
                    dependentAxis.TickOrientation = newInternalTicks;
                }

               

                // Removal comes first, so a move within one band appends the axis to the end of
                // that band's list.
                sourceBand.Axes.Remove(sourceAxis);
                targetPlotBand.Axes.Add(sourceAxis);

                // ModelUpdated is raised before modes are cleared, and the message is set last
                // because ClearAllSelections empties the message bar.
                TriggerUpdatedEvent();
                ClearAllSelections();
                MessageBarText = "Axis moved.";
            }
            catch
            {
                ClearAllSelections();
            }

        }

        /// <summary>
        /// Disables every pane, then enables only unoccupied axis slots. A slot qualifies if its
        /// band's default axis type is null, or if that type is NumericPlotDependentAxis and the
        /// moved axis is exactly that type; a subclass does not match.
        /// </summary>
        public void EnableAxisDropTargets(DependentAxis payloadAxisDef)
        {
            //remove selection and clickability from all...
            foreach (var ivm in InteractiveModels)
            {
                // Every pane, axis or not, starts disabled; only the slots approved below are
                // turned back on.
                ivm.IsSelected = false;
                ivm.IsClickEnabled = false;
                ivm.IsHoverEnabled = false;
                ivm.CurrentOpacity = 0;
            }

            var bandIvms = InteractiveModels.Where(t => t is ChartBandInteractionViewModel)
                .Select(t => t as ChartBandInteractionViewModel).ToList();

            foreach (var axisIvm in GetAxisIvMs())
            {
                if (axisIvm.IsOccupied) continue;
                // Slots whose owning band pane cannot be found, or whose band has no definition,
                // stay disabled.
                var model = bandIvms.FirstOrDefault(p => p.ContainsAxisProxy(axisIvm));
                if (model?.Definition == null) continue;
                var axisType = model.GetDefaultAxisType();
                if (axisType == null)
                {
                    //band has no plots - can drop any axes in here
                    axisIvm.IsClickEnabled = true;
                    axisIvm.IsHoverEnabled = true;
                    continue;
                }

                //…else band has plots - can only drop it here if it matches the default axis type
                if (axisType != typeof(NumericPlotDependentAxis)) continue;
                if (axisType != payloadAxisDef.GetType()) continue;
                axisIvm.IsClickEnabled = true;
                axisIvm.IsHoverEnabled = true;
            }
        }

        /// <summary>
        /// Axis panes among the registered panes, in registration order, as a fresh list.
        /// </summary>
        private List<DependentAxisInteractionViewModel> GetAxisIvMs()
        {
            return InteractiveModels.Where(t => t is DependentAxisInteractionViewModel)
                .Select(t => t as DependentAxisInteractionViewModel).ToList();
        }

        private void HandleSelection(InteractionPaneViewModel model, bool isSelected)
        {
            // Only band, axis and plot panes change the selection; other pane types are ignored.
            switch (model)
            {
                case ChartBandInteractionViewModel:
                    HandleChartBandInteraction(model, isSelected);
                    break;
                case DependentAxisInteractionViewModel:
                    HandleDependentAxisInteraction(model as DependentAxisInteractionViewModel, isSelected);
                    break;
                case PlotInteractionViewModel:
                    HandleDependentPlotInteraction(model as PlotInteractionViewModel, isSelected);
                    break;
            }
        }

        /// <summary>
        /// Only SelectedItem is cleared on deselection; SelectedCanvas and SelectedPlotControl keep
        /// their last values.
        /// </summary>
        private void HandleDependentPlotInteraction(PlotInteractionViewModel plotIvm, bool isSelected)
        {
            if (!isSelected)
                SelectedItem = null;
            else
            {
                SelectedItem = plotIvm.PlotDefinition;
                SelectedCanvas = plotIvm.LocalProxy.renderCanvas;
                SelectedPlotControl = plotIvm.PlotCtrl;
            }
        }

        private void HandleDependentAxisInteraction(DependentAxisInteractionViewModel model, bool isSelected)
        {
            if (!isSelected)
                SelectedItem = null;
            else
            {
                SelectedItem = model.AxisDefinition;
                SelectedPlotControl = model.AxisImplementation;
            }
        }

        /// <summary>
        /// A selected band sets its proxy element as SelectedCanvas and leaves SelectedPlotControl
        /// unchanged.
        /// </summary>
        private void HandleChartBandInteraction(InteractionPaneViewModel model, bool isSelected)
        {
            if (!isSelected)
                SelectedItem = null;
            else
            {
                SelectedItem = model.Definition;
                SelectedCanvas = model.ProxyElement;
            }
        }

        /// <summary>
        /// Enables targets for a numeric plot of the required quantity. An empty slot in a band
        /// with no plots or with numeric plots qualifies. An occupied numeric axis qualifies only
        /// when its unit's quantity is the same object as the required one, because both sides are
        /// compared as IQuantity references.
        /// </summary>
        protected void EnableNumericPlotDropTargets(IQuantity reqdQuantity)
        {
            // Clearing also sets _activePlotGenerator to null, which is why DropPlot assigns the
            // generator only after this call.
            ClearAllSelections();

            InteractiveModels.ForEach(p =>
            {
                p.MouseMode = MouseMode.Insert;
                p.IsClickEnabled = false;
                p.IsHoverEnabled = false;
            });

            //Step 1...  Limit the valid target axisIvms...
            var validAxisIvms = GetAxisIvMs().ToList().FindAll(
                p =>
                    p.OwningBandIVM.GetDefaultAxisType()==null //what if the destination axis has no plots?
                    ||
                    p.OwningBandIVM.GetDefaultAxisType() == typeof(NumericPlotDependentAxis) //or is it for numeric plots?
            );

            //Step 2...  Limit the valid target axisIvms...
            var validAxisIvms2 = new List<DependentAxisInteractionViewModel>();
            foreach (var axisIvm in validAxisIvms)
            {
                if (!axisIvm.IsOccupied)
                {
                    //if the target axis has no plots, it should be processed as it stands...
                    validAxisIvms2.Add(axisIvm);
                }
                else
                {
                    //...else the target axis already has one or more plots...
                    var target = axisIvm.AxisDefinition as NumericPlotDependentAxis;

                    //...so it should now be processed according to compatible quantities.
                    if (target == null) continue;
                    // An axis whose unit XML name resolves to no unit is skipped.
                    var unit = UnitHelper.FindUnitByXmlName(target.UnitOfMeasure);
                    var quantity=unit?.Quantity;
                    if (quantity == null || quantity != reqdQuantity) continue;
                    validAxisIvms2.Add(axisIvm);
                }
            }
            //enable the selection and drop of the final result set only...
            validAxisIvms2.ForEach(p =>
            {
                p.IsClickEnabled = true;
                p.IsHoverEnabled = true;
            });
        }

        /// <summary>
        /// Enables every axis slot in bands with no plots, occupied or not; no quantity test is
        /// made.
        /// </summary>
        protected void EnableVectorPlotDropTargets(IQuantity reqdQuantity)
        {
            ClearAllSelections();

            InteractiveModels.ForEach(p =>
            {
                p.MouseMode = MouseMode.Insert;
                p.IsClickEnabled = false;
                p.IsHoverEnabled = false;
            });

            //We are only interested in activating the axes which have no plots...
            var validAxisIvms = GetAxisIvMs().ToList().FindAll(
                p =>
                    p.OwningBandIVM.GetDefaultAxisType() == null //what if the destination axis has no plots?
            );

            //---NOTE: Vector plots do not need quantity test - every vector can be displayed against every axis...
            validAxisIvms.ForEach(p =>
            {
                p.IsClickEnabled = true;
                p.IsHoverEnabled = true;
            });
        }

        /// <summary>
        /// An occupied axis gets the plot added to its existing definition. An empty slot asks the
        /// generator to create a new axis at the slot's alignment in the owning band. On success
        /// the drop mode and generator stay active, and any failure cancels all modes.
        /// </summary>
        private void CompletePlotDrop(object sender)
        {
            try
            {
                var axisControl = sender as DependentAxisInteractionViewModel;
                // The exception only routes a non-axis sender into the catch, which cancels all
                // modes.
                if (axisControl == null) throw new Exception("Cannot place plot");
                if (axisControl.IsOccupied)
                {
                    _activePlotGenerator.CompletePlotExistingAxis(axisControl.AxisDefinition);
                }
                else
                {
                    var axisProxy = axisControl.ProxyElement as DependentAxisProxy;
                    _activePlotGenerator.CompletePlotWithAxis(axisProxy?.AxisAlignment,
                        axisControl.OwningBandIVM.Definition as PlotBand);
                }

                // ModelUpdated is raised directly, without recording an undo stage.
                NotifyModelUpdated();
            }
            catch
            {
                ClearAllSelections();
            }
        }

        /// <summary>
        /// Entry point for adding a plot. Targets are limited by the generator's quantity, and the
        /// next click on an enabled axis pane completes the drop.
        /// </summary>
        public void DropPlot(PlotGenerator plotGenerator)
        {
            var quantity = plotGenerator.GetQuantity();
            EnableNumericPlotDropTargets(quantity);
            _activePlotGenerator = plotGenerator;
        }

        /// <summary>
        /// For a selected plot or basic numeric axis in template mode, makes properties whose
        /// category contains "Developer Settings" visible by setting the value inside their
        /// Browsable attribute to true through reflection.
        /// </summary>
        private void FilterPropertyDisplayItems()
        {
            // Other selections are left with their properties as declared.
            if (!(_selectedItem is Plot) && !(_selectedItem is BasicNumericAxis)) return;
            foreach (var propertyInfo in _selectedItem.GetType().GetProperties())
            {
                var descriptor = TypeDescriptor.GetProperties(_selectedItem)[propertyInfo.Name];

                // The category is matched with Contains, so any category name holding that text
                // counts; properties without a category attribute are skipped.
                if (((CategoryAttribute)(descriptor.Attributes[typeof(CategoryAttribute)]))?.Category
                    .Contains("Developer Settings") == true)
                {
                    // Outside template mode these properties keep whatever Browsable value they
                    // already have.
                    if (!CanCreateTemplate) continue;
                    var attribute = (BrowsableAttribute)(descriptor.Attributes[typeof(BrowsableAttribute)]);
                    // .NET 8+ keeps the value in the auto-property's backing field, "<Browsable>k__BackingField".
                    var field = attribute == null ? null : Array.Find(attribute.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance), f => f.Name.Contains("browsable", StringComparison.OrdinalIgnoreCase));
                    // The field is found by a case-insensitive name search among the attribute's
                    // non-public instance fields; if none matches, nothing is changed.
                    field?.SetValue(attribute, true);
                }
            }
        }

        /// <summary>
        /// Removing before adding keeps exactly one subscription however many times the same plot
        /// is selected.
        /// </summary>
        private void ConstructTableColumns()
        {
            // Non-plot selections add no subscription, and a previously selected plot keeps its
            // own.
            if(SelectedItem is not Plot plot) return;
            plot.TableColumnChanged -= Plot_TableColumnChanged;
            plot.TableColumnChanged += Plot_TableColumnChanged;         
        }

        /// <summary>
        /// Mirrors changes to a plot's table column list into the chart-level table definition.
        /// </summary>
        private void Plot_TableColumnChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (sender is not ObservableCollection<TableColDef> tablecolumns) return;
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // A new column is kept only if its data source key exists in the chart;
                    // otherwise it is taken back out of the plot's list, which raises this handler
                    // again as a Remove. It is copied to the chart table only when neither it nor
                    // another column with the same key is already there.
                    foreach (TableColDef newItem in e.NewItems)
                    {
                        if (!ChartDefinition.DataSources.Select(d => d.Key)
                                .Contains(newItem.DataSourceKey))
                        {
                            tablecolumns.Remove(newItem); // if the table column is associated with a data source key which doesn't exist anymore
                            continue;
                        }

                        if (ChartDefinition.TableDefinition.TableColDefs.Contains(newItem)) continue;
                        if (ChartDefinition.TableDefinition.TableColDefs.SingleOrDefault(d => d.DataSourceKey == newItem.DataSourceKey) != null) continue;
                        ChartDefinition.TableDefinition.TableColDefs.Add(newItem);

                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    // A removed column is dropped from the chart table only if that exact object
                    // is present.
                    foreach (TableColDef newItem in e.OldItems)
                    {
                        if (ChartDefinition.TableDefinition.TableColDefs.Contains(newItem))
                        {
                            ChartDefinition.TableDefinition.TableColDefs.Remove(newItem);
                        }
                    }
                    break;                
            }
        }

        /// <summary>
        /// Drops chart-level columns whose key appears in no plot's own table definitions, then
        /// sets CreateDefault when ChartDefinition's table has no columns left.
        /// </summary>
        private void UpdateTableDefinition(BandedChart chart = null)
        {
            if (chart == null) chart = ChartDefinition;
            // The index advances only when nothing was removed, because removal shifts the next
            // column into the current slot. With [a, b, c] where b is orphaned, index 1 removes b
            // and then examines c at index 1.
            for (var index = 0; index <= chart.TableDefinition.TableColDefs.Count - 1; )
            {
                var tableColDef = chart.TableDefinition.TableColDefs[index];
                if (FindPlotWithTableColumn(tableColDef.DataSourceKey, chart)==null)
                {
                    // don't want these
                    chart.TableDefinition.TableColDefs.Remove(tableColDef);
                    continue;
                }
                index++;
            }

            chart.TableDefinition.CreateDefault = !ChartDefinition.TableDefinition.TableColDefs.Any();         
        }

        /// <summary>
        /// Searches bands and axes in order and returns the first plot or plimsol line with a
        /// property holding the key; null if none match.
        /// </summary>
        private Plot FindPlotByDataSourceKey(string dataSourceKey, BandedChart chart = null)
        {
            if (chart == null) chart = ChartDefinition;
            foreach (var plotBand in chart.PlotBands)
            {
                foreach (var axis in plotBand.Axes)
                {
                    var plots = axis.FindPlots().ToList();
                    // Plimsol lines are searched after the axis's regular plots.
                    if (axis is NumericPlotDependentAxis numericAxis)
                    {
                        var plimsolLines = numericAxis.PlimsolLines;
                        plots.AddRange(plimsolLines);
                    }

                    foreach (var plot in plots)
                    {
                        var dataSourceKeyProperties =
                            plot.GetType().GetProperties().Where(p => p.Name.Contains("DataSourceKey"));
                        foreach (var dataSourceKeyProperty in dataSourceKeyProperties)
                        {
                            if (dataSourceKeyProperty.GetValue(plot)?.ToString() == dataSourceKey)
                            {
                                return plot;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first plot whose own table definitions include a column with the key;
        /// SingleOrDefault throws if one plot lists that key twice.
        /// </summary>
        private Plot FindPlotWithTableColumn(string dataSouceKey, BandedChart chart)
        {
            foreach (var plotBand in chart.PlotBands)
            {           
                foreach (var axis in plotBand.Axes)
                {
                    foreach(var plot in axis.FindPlots())
                    {                    
                        if(plot.TableDefs.SingleOrDefault(t=>t.DataSourceKey == dataSouceKey)!=null)
                        {
                            return plot; 
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves each key property of the selected plot to the chart's data source object with
        /// that key, or to null for an empty or unknown key. The first matching case wins, so
        /// ColourBinScaledVectorPlot is listed before VectorPlot.
        /// </summary>
        private void SetDataSources()
        {
            if (_selectedItem is not Plot plot) return;
            switch (plot)
            {
                case SingleNumericPlot singleNumericPlot:
                    singleNumericPlot.DataSource = GetDataSource(singleNumericPlot.DataSourceKey);
                    break;
                case HighLowBandPlot highLowBandPlot:
                    {
                        // The casts throw if a key names a source that is not a MintakaDataSource.
                        highLowBandPlot.HighLineDataSource = (MintakaDataSource)GetDataSource(highLowBandPlot.HighDataSourceKey);
                        highLowBandPlot.LowLineDataSource = (MintakaDataSource)GetDataSource(highLowBandPlot.LowDataSourceKey);
                        highLowBandPlot.MedianLineDataSource = (MintakaDataSource)GetDataSource(highLowBandPlot.MedianDataSourceKey);
                        highLowBandPlot.OuterHighLineDataSource = (MintakaDataSource)GetDataSource(highLowBandPlot.OuterHighDataSourceKey);
                        highLowBandPlot.OuterLowLineDataSource = (MintakaDataSource)GetDataSource(highLowBandPlot.OuterLowDataSourceKey);
                        break;
                    }
                case VerticalBoxPlot verticalBoxPlot:
                    {
                        verticalBoxPlot.MedianDataSource = (MintakaDataSource)GetDataSource(verticalBoxPlot.MedianDataSourceKey);
                        verticalBoxPlot.InnerHighDataSource = (MintakaDataSource)GetDataSource(verticalBoxPlot.InnerHighDataSourceKey);
                        verticalBoxPlot.InnerLowDataSource = (MintakaDataSource)GetDataSource(verticalBoxPlot.InnerLowDataSourceKey);
                        verticalBoxPlot.OpacityDataSource = (MintakaDataSource)GetDataSource(verticalBoxPlot.OpacityDataSourceKey);
                        verticalBoxPlot.OuterHighDataSource = (MintakaDataSource)GetDataSource(verticalBoxPlot.OuterHighDataSourceKey);
                        verticalBoxPlot.OuterLowDataSource = (MintakaDataSource)GetDataSource(verticalBoxPlot.OuterLowDataSourceKey);
                        break;
                    }
                case SwatchPlot swatchPlot:
                    swatchPlot.DataSource = (MintakaDataSource)GetDataSource(swatchPlot.DataSourceKey);
                    break;
                case ColourBinScaledVectorPlot colourBinScaledVectorPlot:
                    {
                        colourBinScaledVectorPlot.MagnitudeDataSource = (MintakaDataSource)GetDataSource(colourBinScaledVectorPlot.MagnitudeDataSourceKey);
                        colourBinScaledVectorPlot.DirectionDataSource = (MintakaDataSource)GetDataSource(colourBinScaledVectorPlot.DirectionDataSourceKey);
                        colourBinScaledVectorPlot.ColourationDataSource = (MintakaDataSource)GetDataSource(colourBinScaledVectorPlot.ColourationDataSourceKey);
                        break;
                    }
                case VectorPlot vectorPlot:
                    {
                        vectorPlot.DirectionDataSource = (MintakaDataSource)GetDataSource(vectorPlot.DirectionDataSourceKey);
                        vectorPlot.MagnitudeDataSource = (MintakaDataSource)GetDataSource(vectorPlot.MagnitudeDataSourceKey);
                        break;
                    }
            }
        }

        /// <summary>
        /// Null or empty keys give null without a search; SingleOrDefault throws if two sources
        /// share the key.
        /// </summary>
        private ChartDataSource GetDataSource(string dsKey)
        {
            return !string.IsNullOrEmpty(dsKey)
                ? ChartDefinition.DataSources.SingleOrDefault(ds => ds.Key == dsKey)
                : null;
        }

        /// <summary>
        /// Sets every string property of obj whose name contains propertyName to newValue, only
        /// where the current value equals oldValue when oldValue is given. It recurses into the
        /// items of every non-string enumerable property. The result reports changes on obj's own
        /// properties only. Example: "Label" also matches a property named AxisLabel.
        /// </summary>
        public bool PropertyChange(object obj, string propertyName,string newValue, string oldValue=null)
        {
            // A null object changes nothing and returns false, which also ends the recursion on
            // null items.
            if (obj == null) return false;
            var isChanged = false;
            var properties = obj.GetType().GetProperties();
            foreach (var property in properties)
            {
                // Strings are enumerable, so they are excluded here and handled as values below.
                if (property.PropertyType!=typeof(string) && typeof(IEnumerable).IsAssignableFrom(property.PropertyType))
                {
                    var objs = (IEnumerable) property.GetValue(obj);
                    foreach (var item in objs)
                    {
                        // Nested results are discarded, so changes made only inside items leave
                        // isChanged false.
                        PropertyChange(item, propertyName, newValue, oldValue);
                    }
                    continue;
                }
               
                if (property.PropertyType == typeof(string) && property.Name.Contains(propertyName))
                {
                    if(oldValue == null || property.GetValue(obj).ToString() == oldValue)
                    {
                        property.SetValue(obj, newValue);
                        isChanged = true;
                    }
                }
            }
            return isChanged;
        }
    }
}
