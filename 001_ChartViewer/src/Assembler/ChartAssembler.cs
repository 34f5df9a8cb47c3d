/*
 * Builds a chart's WPF visual tree from the chart definition held in the model: an outer DockPanel
 * with spacer borders, legend panels, a time-axis band docked at the bottom and a grid of plot
 * bands that fills the rest. BuildVisualTree is the only public entry point and fixes the order of
 * the steps. Data sources are created first, and arithmetic sources after the sources they
 * combine. The common axis comes next, because it reads the data sources' initial extents. Plot
 * bands come last, because every plot control is linked to the common axis, an axis control and a
 * resolved data source. Built controls, plots and canvases are appended to lists on the shared
 * ChartVisualModel.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;


using Microsoft.Practices.ServiceLocation;
using FirstFloor.ModernUI.Windows.Navigation;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using CommonElements.UnitOfMeasure.Quantity;
using CommonElements.UnitOfMeasure;
using ChartViewer.Components;
using ChartViewer.Containers;
using ChartViewer.Components.Plot;
using ChartViewer.Components.CommonTimeAxis;
using ChartViewer.Components.DependentAxis;
using ChartViewer.Model;
using ChartViewer.Components.PlotKey;
using EcChartDefinition.Axis;
using EcChartDefinition.Band;
using EcChartDefinition.Decorators;
using EcChartDefinition.Plot.Vector;
using EcChartDefinition.DataSource;
using EcChartDefinition.Plot;
using EcChartDefinition.Resources;

namespace ChartViewer.Assembler
{
    /// <summary>
    /// Holds no chart data of its own: everything is read from Model.ChartDefinition and written
    /// back into Model and into ChartOuterFrame. Model must be assigned before BuildVisualTree
    /// runs. The model's lists (plot keys, band layouts, canvases, axes, plots) are only appended
    /// to here, so building twice with the same model adds to them again.
    /// </summary>
    public class ChartAssembler
    {
        /// <summary>
        /// Fetched from the service locator at the start of every BuildVisualTree call and used
        /// later by DataSourceFromDefinition to look up product summaries.
        /// </summary>
        private IProductCatalogueService _catalogueService;

        /// <summary>
        /// Replaced by a new DockPanel on every BuildVisualTree call, so a caller must read it
        /// after the returned task completes to get the tree that was just built.
        /// </summary>
        public DockPanel ChartOuterFrame { get; set; }
        /// <summary>
        /// Supplies the chart definition and receives the built data sources manager, common axis,
        /// band layouts and all plot controls.
        /// </summary>
        public ChartVisualModel Model { get; set; }

        /// <summary>
        /// When both ValidityStart and ValidityEnd are set, ConfigureLinearCommonAxis writes them
        /// into the initialising data sources' extents, overriding the range computed from the
        /// definition. If either one is null, they are ignored.
        /// </summary>
        public DateTime? ValidityStart { get; set; } = null;
        public DateTime? ValidityEnd { get; set; } = null;

        /// <summary>
        /// Runs the build steps in a fixed order, and the order matters. ConfigureDataSources must
        /// finish before ConfigureCommonAxis, which looks up initialising sources by key.
        /// ConfigureCommonAxis must run before ConfigurePlotBands, because BuildAxisAndPlot reads
        /// Model.CommonAxis. ConfigureScrubMode runs last so every plot canvas already exists.
        /// shouldUpdateProduct is passed down to choose a live or cached product summary. Any
        /// exception is logged rather than rethrown, so a failed build leaves a partly filled
        /// ChartOuterFrame and the returned task still completes normally.
        /// </summary>
        public async Task BuildVisualTree(bool shouldUpdateProduct)
        {
            try
            {
                //find product cat
                _catalogueService = ServiceLocator.Current.GetInstance<IProductCatalogueService>();

                // Without the catalogue service no data source could be resolved, so the build
                // stops here and the exception goes to the catch below.
                if (_catalogueService == null)
                    throw new Exception("Unable to retrieve product catalogue service.");
                
                // A DockPanel lays out its children in the order they are added, and each docked
                // child takes its edge space from what is left. The border spacers are therefore
                // added first and stay outermost, then the legend panels, then the time-axis band
                // and finally the plot grid, which fills the remainder.
                ChartOuterFrame = new DockPanel();

                //add faux border
                SetBorder();

                //configure background etc
                SetupChartFrame();

                //handle plot keys (legends)
                ConfigurePlotKeyLayout();

                //handle row and col sizing
                ConfigureDependentAxisWidths();

                //data first
                await ConfigureDataSources(shouldUpdateProduct);

                //now create common axis (it needs access to data sources)
                ConfigureCommonAxis();

                //tell the common axis that we are done the initial layout
                Model.CommonAxis.DefaultRangeSet = true;

                //now assemble the plot bands
                ConfigurePlotBands();

                // Copies tooltip and now-marker settings into the tools view model and onto every
                // canvas that ConfigurePlotBands created.
                ConfigureScrubMode();
            }
            catch (Exception e)
            {
                // When no logging service is registered, the error is dropped and the method
                // simply returns.
                var lsm = ServiceLocator.Current.GetInstance<ILoggingService>();
                if (lsm == null)
                    return;

                lsm.LogException(e, "Error loading chart product.");
            }
        }

        /// <summary>
        /// Maps the definition's scrubber mode onto the two tooltip flags. AlwaysActive turns on
        /// both the all-values and the single-value tooltip. AlwaysActiveSingle turns on only the
        /// single-value tooltip. Any other mode turns both off.
        /// </summary>
        private void ConfigureScrubMode()
        {
            if (Model.ChartDefinition.ValueScrubberMode == ScrubberActiviationModeType.AlwaysActive)
            {
                Model.ToolsViewModel.EnableAllValuesTooltip = true;
                Model.ToolsViewModel.EnableValuesTooltip = true;
            }
            else if (Model.ChartDefinition.ValueScrubberMode == ScrubberActiviationModeType.AlwaysActiveSingle)
            {
                Model.ToolsViewModel.EnableAllValuesTooltip = false;
                Model.ToolsViewModel.EnableValuesTooltip = true;
            }
            else
            {
                Model.ToolsViewModel.EnableAllValuesTooltip = false;
                Model.ToolsViewModel.EnableValuesTooltip = false;
            }

            //enable now markers
            foreach (var cnv in Model.AllPlotCanvases)
            {
                // The now-marker flag is copied to each canvas in Model.AllPlotCanvases and to the
                // tools view model, so all of them start out in the same state.
                cnv.EnableDefaultNowMarker = Model.ChartDefinition.EnableDefaultNowMarker;
            }
            Model.ToolsViewModel.EnableDefaultNowMarker = Model.ChartDefinition.EnableDefaultNowMarker;
        }

        /// <summary>
        /// Sets a model flag for each axis position used by any dependent axis in any band. A flag
        /// is true if even one band has an axis at that position, so the flags describe the whole
        /// chart rather than a single band. The flags are only ever set to true here, never
        /// cleared.
        /// </summary>
        private void ConfigureDependentAxisWidths()
        {
            foreach (var band in Model.ChartDefinition.PlotBands)
            {
                foreach (var da in band.Axes)
                {
                    // An alignment that matches none of the four positions sets no flag.
                    if (da.AxisAlignment == AxisPositionType.LeftInner)
                        Model.HasLeftInnerAxis = true;
                    else if (da.AxisAlignment == AxisPositionType.LeftOuter)
                        Model.HasLeftOuterAxis = true;
                    else if (da.AxisAlignment == AxisPositionType.RightInner)
                        Model.HasRightInnerAxis = true;
                    else if (da.AxisAlignment == AxisPositionType.RightOuter)
                        Model.HasRightOuterAxis = true;
                }
            }
        }

        /// <summary>
        /// Adds four empty Grids as fixed spacing around the chart: 3 pixels on the left, right and
        /// top, and 12 pixels at the bottom. Because they are added to the DockPanel first, they
        /// sit outside every other docked element.
        /// </summary>
        private void SetBorder()
        {
            Grid left = new Grid
            {
                Width = 3
            };
            DockPanel.SetDock(left, Dock.Left);
            this.ChartOuterFrame.Children.Add(left);

            Grid right = new Grid
            {
                Width = 3
            };
            DockPanel.SetDock(right, Dock.Right);
            this.ChartOuterFrame.Children.Add(right);

            Grid top = new Grid
            {
                Height = 3
            };
            DockPanel.SetDock(top, Dock.Top);
            this.ChartOuterFrame.Children.Add(top);

            Grid bottom = new Grid
            {
                Height = 12
            };
            DockPanel.SetDock(bottom, Dock.Bottom);
            this.ChartOuterFrame.Children.Add(bottom);
        }

        /// <summary>
        /// Paints the outer frame with the definition's background colour, or AntiqueWhite when the
        /// text cannot be parsed as a colour.
        /// </summary>
        private void SetupChartFrame()
        {
            Color bkgColour = DecodeColour(Model.ChartDefinition.Background, Colors.AntiqueWhite);
            ChartOuterFrame.Background = new SolidColorBrush(bkgColour);
        }

        /// <summary>
        /// Creates a docked PlotKeyVisual and a linked PlotKeyModel for each legend that is not
        /// overlaid on the chart. Overlaid keys are skipped completely, so they are neither docked
        /// here nor added to Model.PlotKeys. Keys are added after the border spacers and before the
        /// axis band and plot grid, so they take edge space between the two.
        /// </summary>
        private void ConfigurePlotKeyLayout()
        {
            foreach (var key in Model.ChartDefinition.PlotKeys)
            {
                // Overlay keys are not placed in the dock layout and get no model entry from this
                // method.
                if (key.OverlayOnChart)
                    continue;

                PlotKeyVisual visual = new PlotKeyVisual();
                // If the position matches none of the four values, no dock is set and the visual
                // keeps the DockPanel default, which is Dock.Left.
                if (key.SimpleKeyPostion == SimpleKeyPostion.Top)
                {
                    DockPanel.SetDock(visual, Dock.Top);
                }
                else if (key.SimpleKeyPostion == SimpleKeyPostion.Bottom)
                {
                    DockPanel.SetDock(visual, Dock.Bottom);
                }
                else if (key.SimpleKeyPostion == SimpleKeyPostion.Left)
                {
                    DockPanel.SetDock(visual, Dock.Left);
                }
                else if (key.SimpleKeyPostion == SimpleKeyPostion.Right)
                {
                    //has to be right
                    DockPanel.SetDock(visual, Dock.Right);
                }

                // The key model and its visual reference each other: the model holds the visual
                // and the visual's Model points back at the model.
                PlotKeyModel keyModel = new PlotKeyModel
                {
                    Definition = key,
                    Visual = visual
                };
                this.Model.PlotKeys.Add(keyModel);
                visual.Model = keyModel;

                ChartOuterFrame.Children.Add(visual);
            }
        }

        /// <summary>
        /// Parses colour text with the WPF ColorConverter, which accepts named colours and hex
        /// forms such as "#FF336699". Only a FormatException falls back to defaultColor; any other
        /// exception thrown during conversion propagates to the caller. A result that is not a
        /// Color also leaves the default in place.
        /// </summary>
        private Color DecodeColour(string input, Color defaultColor)
        {
            Color resultColour = defaultColor;

            try
            {
                // ConvertFromString returns an object, so its type is checked before the cast.
                var tempColourBrush = ColorConverter.ConvertFromString(input);
                if (tempColourBrush is Color)
                {
                    resultColour = (Color)tempColourBrush;
                }
            }
            catch (FormatException)
            {
                // Unparseable colour text keeps the default
            }
            return resultColour;
        }

        /// <summary>
        /// Builds the DataSourcesManager in two passes over the same definition list. The first
        /// pass adds every MintakaDataSource, awaiting a catalogue lookup for each one. The second
        /// pass adds ArithmeticDataSources, whose operands are looked up by key in the manager when
        /// they are created, so the sources they combine must already have been added. Each failing
        /// source is logged and skipped while the loop carries on, so the chart can still build
        /// with some sources missing. The finished manager is stored on Model and receives a back
        /// reference to the model.
        /// </summary>
        private async Task ConfigureDataSources(bool shouldUpdateProduct)
        {
            DataSourcesManager sourceManager = new DataSourcesManager();
            
            // Pass one handles only MintakaDataSource entries. Every other kind is skipped here
            // and left to pass two.
            foreach (var dataSource in Model.ChartDefinition.DataSources)
            {
                try
                {
                    var mintakaDataSource = dataSource as EcChartDefinition.DataSource.MintakaDataSource;
                    if (mintakaDataSource == null)
                        continue;

                    // A missing product summary makes DataSourceFromDefinition throw, and that
                    // failure ends up in this iteration's catch.
                    var mDs = await DataSourceFromDefinition(mintakaDataSource, shouldUpdateProduct);
                    sourceManager.AddDataSource(mDs);
                    // The manager reference is set on the source after it has been added, so each
                    // source can reach its sibling sources.
                    mDs.Manager = sourceManager;
                }
                catch (Exception e)
                {
                    // The failure is logged when a logging service exists and the loop moves on to
                    // the next source either way.
                    var lsm = ServiceLocator.Current.GetInstance<ILoggingService>();
                    if (lsm == null)
                        continue;

                    lsm.LogException(e, "Error chart product.");
                    continue;
                }
            }

            // Pass two: arithmetic sources resolve DataSource1 and DataSource2 through FindByKey
            // on the manager filled by pass one.
            foreach (var dataSource in Model.ChartDefinition.DataSources)
            {
                try
                {
                    var arithmeticDataSource = dataSource as ArithmeticDataSource;
                    if (arithmeticDataSource == null)
                        continue;

                    //add any arithetmetic sources.
                    ChartViewer.Components.BasicArithmeticDataSource arithmeticDs = ArithmeticSourceFromDefinition(arithmeticDataSource, sourceManager);
                    sourceManager.AddDataSource(arithmeticDs);
                    arithmeticDs.Manager = sourceManager;
                }
                catch (Exception e)
                {
                    var lsm = ServiceLocator.Current.GetInstance<ILoggingService>();
                    if (lsm == null)
                        continue;

                    lsm.LogException(e, "Error chart product.");
                    continue;
                }
            }
            // Climatology mode follows the common x-axis type and is set only after all sources
            // have been added.
            sourceManager.IsClimatologyMode = Model.ChartDefinition.CommonXAxis.Type == CommonAxisType.Climatology;

            // The controlling forecast key is copied only when the manager reports that it holds
            // forecast sources.
            if (sourceManager.ContainsForecasts == true)
            {
                var forecastKey = Model.ChartDefinition.ControllingForecastKey;
                sourceManager.ControllingForecastKey = forecastKey;
            }
            // Model.DataSourcesManager is assigned here, and ConfigureCommonAxis and every plot
            // builder read it from the model afterwards.
            Model.DataSourcesManager = sourceManager;

            sourceManager.ChartModel = this.Model;
        }

        /// <summary>
        /// Combines two existing sources with the definition's arithmetic operation. Units and
        /// every sampling setting are copied from DataSource1 only, so the result reports the first
        /// operand's units and sampling. Example: temperature minus dew point would carry
        /// temperature's units. IsFixedExtent is true only on a climatology axis.
        /// </summary>
        private ChartViewer.Components.BasicArithmeticDataSource ArithmeticSourceFromDefinition(ArithmeticDataSource ads, DataSourcesManager dsMgr)
        {
            ChartViewer.Components.BasicArithmeticDataSource returnDs = new BasicArithmeticDataSource
            {
                DataSourceKey = ads.Key,
                DataSource1 = dsMgr.FindByKey(ads.DataSource1),
                DataSource2 = dsMgr.FindByKey(ads.DataSource2),
                ArithmeticOp = ads.ArithmeticOperation,
                IsFixedExtent = Model.ChartDefinition.CommonXAxis.Type == CommonAxisType.Climatology,
            };
            // DataSource1 is dereferenced here, so an operand key that the manager cannot resolve
            // to a source fails at this point and the source is skipped by the caller's catch.
            returnDs.DatabaseUnitOfMeasure = returnDs.DataSource1.DatabaseUnitOfMeasure;
            returnDs.DisplayUnitOfMeasure = returnDs.DataSource1.DisplayUnitOfMeasure;
            returnDs.SampleOnHours = returnDs.DataSource1.SampleOnHours;
            returnDs.SampleOnMins = returnDs.DataSource1.SampleOnMins;
            returnDs.SampleUtc = returnDs.DataSource1.SampleUtc;
            returnDs.HoursSampleVal = returnDs.DataSource1.HoursSampleVal;
            returnDs.MinsSampleVal = returnDs.DataSource1.MinsSampleVal;
            returnDs.ShiftClimatologySample = returnDs.DataSource1.ShiftClimatologySample;
            returnDs.SampleStartDateUtc = returnDs.DataSource1.SampleStartDateUtc;
            returnDs.ShiftClimatologySampleYear = returnDs.DataSource1.ShiftClimatologySampleYear;

            return returnDs;
        }

        /// <summary>
        /// Builds a BasicMintakaDataSource from its definition and the product summary. It sets the
        /// source type from the summary's IsForecast flag and the forecast length in seconds. It
        /// also sets the initial default extent in local time and copies the units, sampling and
        /// climatology settings. It throws when no product summary is found for the product id.
        /// </summary>
        private async Task<BasicMintakaDataSource> DataSourceFromDefinition(MintakaDataSource mds, bool shouldUpdateProduct = false)
        {
            //one of main difference in different times
            //when intial loading, need to update the product
            ProductSummary ps;
            // With shouldUpdateProduct the summary comes from the awaited live lookup. Otherwise
            // the synchronous catalogue lookup is used.
            if (shouldUpdateProduct)
            {
                ps = await _catalogueService.GetLiveProductSummary(mds.ProductId);
            }
            else
            {
                ps = _catalogueService.GetProductSummary(mds.ProductId);
            }

            // The message includes the source key and product id so the logged error points at the
            // failing definition entry.
            if (ps == null)
                throw new Exception("Could not find a product summary for a specified data source. Key=" + mds.Key + ", PID=" + mds.ProductId.ToString());


            BasicMintakaDataSource mintakaDs = new BasicMintakaDataSource
            {
                DataSourceKey = mds.Key,
                ProductId = mds.ProductId,
                IsFixedExtent = Model.ChartDefinition.CommonXAxis.Type == CommonAxisType.Climatology,
                ProductSummary = ps
            };

            // Only an IsForecast value of exactly true gives Forecast; false or null gives
            // Observation.
            mintakaDs.DataSourceType = (mintakaDs.ProductSummary.IsForecast == true) ? DataSourceType.Forecast : DataSourceType.Observation;

            mintakaDs.InitialExtentSeconds = mintakaDs.ProductSummary.InitialExtentSeconds;

            //for forecast sources, cache the forecast length.
            //used for default ranges etc
            var fcPs = mintakaDs.ProductSummary as ForecastProductSummary;
            // The forecast length is cached only when the summary is a ForecastProductSummary that
            // has a forecast model.
            if (fcPs != null && fcPs.ForecastModel != null)
            {
                double valueInSeconds = fcPs.ForecastModel.ForecastLengthValue;

                // Only the measure name "Hour" is converted. Example: a value of 48 becomes 48 ×
                // 3600 = 172800 seconds. Any other measure name leaves the value unchanged.
                if (fcPs.ForecastModel.ForecastLengthMeasureName.Equals("Hour"))
                    valueInSeconds *= 3600;

                // The cast to long drops any fraction. Example: 1.0001 hours is 3600.36 seconds
                // and becomes 3600.
                mintakaDs.ModelForecastLengthSeconds = (long)valueInSeconds;
            }

            // With UseDefault, the extent is computed relative to the latest forecast start or to
            // the current time. Otherwise the viewport dates stored in the definition are used.
            if (mds.UseDefault == true)
            {
                mintakaDs.UseInitialDefaultExtent = true;

                DateTime start, end;

                if (mintakaDs.DataSourceType == DataSourceType.Forecast)
                {
                    var fcSummary = mintakaDs.ProductSummary as ForecastProductSummary;
                    // A forecast extent starts at the latest forecast start, converted to local
                    // time, or at the current local time when that value is missing.
                    start = fcSummary != null && fcSummary.LatestForecastStart != null
                        ? fcSummary.LatestForecastStart.Value.ToLocalTime()
                        : new DateTime(DateTime.Now.Ticks, DateTimeKind.Local);

                    // The extent covers the forecast length plus 60 seconds. Example: a start of
                    // 06:00 with a length of 172800 seconds gives an end 48 hours and 1 minute
                    // later, at 06:01 two days on.
                    end = start.AddSeconds(mintakaDs.ModelForecastLengthSeconds + 60);
                }
                else
                {
                    end = new DateTime(DateTime.Now.Ticks, DateTimeKind.Local);
                    // An observation extent ends now and reaches back the initial extent plus 60
                    // seconds. Example: 86400 seconds at 12:00 gives a start of 11:59 on the
                    // previous day.
                    start = end.AddSeconds(-(mintakaDs.InitialExtentSeconds + 60));
                }

                mintakaDs.InitialDefaultExtentLocal = new DateRange(start, end);

            }
            else
            {
                // UTC viewport dates are shifted to local time. Dates of any other kind keep their
                // ticks and are only relabelled as Local below.
                DateTime modStart = mds.ViewportStartDate;
                if (modStart.Kind == DateTimeKind.Utc)
                    modStart = modStart.ToLocalTime();

                DateTime modEnd = mds.ViewportEndDate;
                if (modEnd.Kind == DateTimeKind.Utc)
                    modEnd = modEnd.ToLocalTime();

                mintakaDs.InitialDefaultExtentLocal = new DateRange(
                        new DateTime(modStart.Ticks, DateTimeKind.Local),
                        new DateTime(modEnd.Ticks, DateTimeKind.Local));
            }


            // Database and display units both start as the product's range units.
            mintakaDs.DatabaseUnitOfMeasure = mintakaDs.ProductSummary.Range.Units;
            mintakaDs.DisplayUnitOfMeasure = mintakaDs.ProductSummary.Range.Units;

            // The remaining settings are copied unchanged from the definition, so the data source
            // samples and shifts climatology years exactly as the chart definition says.
            mintakaDs.SampleOnHours = mds.SampleOnHours;

            mintakaDs.SampleOnMins = mds.SampleOnMins;

            mintakaDs.SampleUtc = mds.SampleUtc;

            mintakaDs.HoursSampleVal = mds.HoursSampleVal;

            mintakaDs.MinsSampleVal = mds.MinsSampleVal;

            mintakaDs.ShiftClimatologySample = mds.ShiftClimatologySample;

            mintakaDs.SampleStartDateUtc = mds.SampleStartDateUtc;

            mintakaDs.ShiftClimatologySampleYear = mds.ShiftClimatologySampleYear;

            mintakaDs.ClimatologyNeedYearCalc = mds.NeedYearCalculation;

            mintakaDs.ClimatologyYearOffset = mds.ClimatologyYearOffset;

            mintakaDs.UseAnalysisTime = mds.UseAnalysisTime;

            mintakaDs.RequestedAnalysisTime = mds.RequestedAnalysisTime;

            return mintakaDs;
        }

        /// <summary>
        /// Creates the interactive time axis and decides its initial range from the data sources
        /// named as start and end initialisers. It then applies linear or climatology settings,
        /// wires the axis events to the model and docks the axis band at the bottom of the frame.
        /// Errors are logged and not rethrown, so BuildVisualTree carries on to the later steps
        /// even when this one fails.
        /// </summary>
        private void ConfigureCommonAxis()
        {
            try
            {
                InteractiveCommonXTimeAxis axis = new InteractiveCommonXTimeAxis();

                //model datasource domain is in local time 
                //axis is in utc by default. if the application is dealing with Utc time show it in utc
                axis.DisplayUtc = false;

                //grab our common axis definition (which is held in the chart visual model)
                var commonAxisDefinition = Model.ChartDefinition.CommonXAxis;

                //common axis need to know some things about data sources
                //this should be located here not in the definition
                DataSourcesManager sourceManager = Model.DataSourcesManager;
            
                // The hour offset from the axis definition is stored on the manager rather than on
                // the axis.
                sourceManager.StartDateOffsetInHours = commonAxisDefinition.OffsetInHours;

                var startKey = Model.ChartDefinition.CommonXAxis.StartInitialisingDataSourceKey;

                // Each initialiser is looked up only when its key is not null. An initialiser left
                // unset here stays as it was on the manager.
                if (startKey != null)
                {
                    sourceManager.ViewportStartInitialisingDataSource = sourceManager.FindByKey(startKey);
                }

                var endKey = Model.ChartDefinition.CommonXAxis.EndInitialisingDataSourceKey;
                if (endKey != null)
                {
                    sourceManager.ViewportEndInitialisingDataSource = sourceManager.FindByKey(endKey);
                }

                // When the start source's extent begins after the end source's extent ends, the
                // start source is used for both ends. Example: a start source covering 10:00–12:00
                // and an end source covering 08:00–09:00 compare 10:00 > 09:00, so the axis uses
                // 10:00–12:00 from the start source alone.
                if (sourceManager.ViewportStartInitialisingDataSource != null
                    && sourceManager.ViewportEndInitialisingDataSource != null
                    && sourceManager.ViewportStartInitialisingDataSource.InitialDefaultExtentLocal.Start > sourceManager.ViewportEndInitialisingDataSource.InitialDefaultExtentLocal.End)
                {
                    sourceManager.ViewportEndInitialisingDataSource = sourceManager.FindByKey(startKey);
                }

                //set up defaults based on type
                if (commonAxisDefinition.Type == CommonAxisType.Linear)
                {
                    // Linear is the only type handled here. Every other axis type goes to the
                    // climatology setup.
                    ConfigureLinearCommonAxis(axis);
                }
                else
                {
                    ConfigureClimoComonAxis(commonAxisDefinition, axis);
                }
                
                // Interaction follows the definition. The three events below are wired whatever
                // the axis type.
                axis.EnableInteraction = commonAxisDefinition.AllowInteraction;

                // Date selection, default-range requests and specific forecast selection on the
                // axis are all handled by the model.
                axis.DateSelectionChanged += Model.CommonAxisDateSelectionChanged;
                axis.SetDefaultExtent += Model.CommonAxisSetDefaultRange;
                axis.SpecificForecastSelected += Model.BeginSelectSpecificDateRange;

                // The axis gets its own BandLayout. Because it is docked at the bottom before the
                // plot grid is added, it sits below the plot bands.
                var commonAxisBand = new BandLayout();
                commonAxisBand.SetPlotSpace(axis);
                commonAxisBand.Model = Model;
                DockPanel.SetDock(commonAxisBand, Dock.Bottom);

                // Model.CommonAxis is read later by BuildAxisAndPlot as each plot's common scale.
                Model.CommonAxisBand = commonAxisBand;
                Model.CommonAxis = axis;
                ChartOuterFrame.Children.Add(commonAxisBand);
            }
            catch (Exception e)
            {
                var lsm = ServiceLocator.Current.GetInstance<ILoggingService>();
                if (lsm == null)
                    return;

                lsm.LogException(e, "Error configuring common axis.");
            }
        }

        /// <summary>
        /// Copies the climatology settings: whether to ignore year and month, and the start and end
        /// day and month of the period shown.
        /// </summary>
        private void ConfigureClimoComonAxis(EcChartDefinition.Axis.CommonXAxis def, InteractiveCommonXTimeAxis commonAxis)
        {
            commonAxis.ClimatologyMode = true;
            commonAxis.ClimatologyIgnoreYear = def.IgnoreYear;
            commonAxis.ClimatologyIgnoreMonth = def.IgnoreMonth;
            commonAxis.ClimatologyStartDay = def.StartDay;
            commonAxis.ClimatologyStartMonth = def.StartMonth;
            commonAxis.ClimatologyEndDay = def.EndDay;
            commonAxis.ClimatologyEndMonth = def.EndMonth;

        }
        /// <summary>
        /// Sets the linear axis range from the initialising sources' local extents: the minimum
        /// from the start source's Start and the maximum from the end source's End. When both
        /// validity bounds are set, they are first written into those extents. That changes the
        /// data source objects themselves, not just the axis.
        /// </summary>
        private void ConfigureLinearCommonAxis(InteractiveCommonXTimeAxis commonAxis)
        {
            commonAxis.ClimatologyMode = false;

            // A new or empty chart names no initialising sources: the axis keeps its default range.
            if (Model.DataSourcesManager.ViewportStartInitialisingDataSource == null || Model.DataSourcesManager.ViewportEndInitialisingDataSource == null)
                return;

            // If the start and end initialisers are the same source, both assignments change that
            // single source's extent.
            if (ValidityStart != null && ValidityEnd != null)
            {
                Model.DataSourcesManager.ViewportStartInitialisingDataSource.InitialDefaultExtentLocal.Start = ValidityStart.Value;
                Model.DataSourcesManager.ViewportEndInitialisingDataSource.InitialDefaultExtentLocal.End = ValidityEnd.Value;
                
            }

            commonAxis.MinDateLocal = Model.DataSourcesManager.ViewportStartInitialisingDataSource.InitialDefaultExtentLocal.Start;
            commonAxis.MaxDateLocal = Model.DataSourcesManager.ViewportEndInitialisingDataSource.InitialDefaultExtentLocal.End;

        }

        /// <summary>
        /// Lays out the plot bands as rows of one Grid, in definition order. A row is pixel-sized
        /// when the band has a fixed height and star-sized by its weight otherwise. Errors are
        /// logged and then rethrown, so BuildVisualTree's catch logs them again and
        /// ConfigureScrubMode does not run.
        /// </summary>
        private void ConfigurePlotBands()
        {
            try
            {
                Grid fauxGrid = new Grid();
                int i = 0;
                foreach (var plotBand in Model.ChartDefinition.PlotBands)
                {
                    var rowDef = new RowDefinition();
                    // Example: bands defined as fixed 40, weight 2 and weight 1 give rows of 40
                    // pixels, then two thirds and one third of the remaining height.
                    rowDef.Height = plotBand.IsFixedHeight == true
                        ? new System.Windows.GridLength(plotBand.FixedHeight, GridUnitType.Pixel)
                        : new System.Windows.GridLength(plotBand.Weight, GridUnitType.Star);
                    fauxGrid.RowDefinitions.Add(rowDef);

                    // A spacer band keeps its row and its share of the height but gets no content.
                    // The index still advances, so the following bands stay on their own rows.
                    if (!plotBand.IsSpacer)
                    {
                        var bandLayout = AssemblePlotBand(plotBand);
                        bandLayout.SetValue(Grid.RowProperty, i);

                        fauxGrid.Children.Add(bandLayout);
                    }
                    i++;
                }

                // With LastChildFill, the last child added, the plot grid, fills all the space
                // left after the border, keys and axis band, whatever its Dock value.
                ChartOuterFrame.LastChildFill = true;

                DockPanel.SetDock(fauxGrid, Dock.Top);

                ChartOuterFrame.Children.Add(fauxGrid);
            }
            catch (Exception e)
            {
                var lsm = ServiceLocator.Current.GetInstance<ILoggingService>();
                if (lsm != null)
                    lsm.LogException(e, "Error configure plot bands.");

                throw;
            }
        }

        /// <summary>
        /// Builds one band: a BandLayout whose inner container holds the dependent-axis controls in
        /// their side columns and a single PlotCanvas in the plot column. All plots of every axis
        /// in the band are drawn onto that one canvas.
        /// </summary>
        private BandLayout AssemblePlotBand(PlotBand bandDef)
        {
            var bandLayout = new BandLayout();
            bandLayout.Model = Model;

            // The layout is registered on the model before its contents are built, so it is in
            // Model.BandLayouts even if building an axis later throws.
            Model.BandLayouts.Add(bandLayout);

            //has single canvas onto which all plots are drawn
            PlotCanvas plotCanvas = new PlotCanvas();
            plotCanvas.ChartModel = Model;
            // The plot region defaults to AntiqueWhite and the border to Black when the colour
            // text does not parse.
            Color bkgColour = DecodeColour(bandDef.PlotRegionBackground, Colors.AntiqueWhite);
            plotCanvas.BackgroundBrush = new SolidColorBrush(bkgColour);

            Color brdrColour = DecodeColour(bandDef.BorderBrush, Colors.Black);
            plotCanvas.BorderBrush = new SolidColorBrush(brdrColour);

            plotCanvas.BorderThickness = bandDef.BorderThickness;

            // Each axis goes to the column that matches its alignment. An alignment outside the
            // four positions throws, and ConfigurePlotBands logs and rethrows that.
            foreach (var axis in bandDef.Axes)
            {
                switch (axis.AxisAlignment)
                {
                    case AxisPositionType.LeftOuter:
                        AddAxis(axis, bandLayout, (int)EColumn.LeftOuter, plotCanvas);
                        break;

                    case AxisPositionType.LeftInner:
                        AddAxis(axis, bandLayout, (int)EColumn.LeftInner, plotCanvas);
                        break;

                    case AxisPositionType.RightInner:
                        AddAxis(axis, bandLayout, (int)EColumn.RightInner, plotCanvas);
                        break;

                    case AxisPositionType.RightOuter:
                        AddAxis(axis, bandLayout, (int)EColumn.RightOuter, plotCanvas);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // The canvas goes into the plot column. It is added to the container after the axis
            // controls.
            plotCanvas.SetValue(Grid.ColumnProperty, (int)EColumn.Plot);

            bandLayout.InnerContainer.Children.Add(plotCanvas);
            // Every canvas is recorded so ConfigureScrubMode can set the now marker on each of
            // them.
            Model.AllPlotCanvases.Add(plotCanvas);
            return bandLayout;
        }

        /// <summary>
        /// Builds the axis control that matches the definition's runtime type (numeric, vector,
        /// named range or swatch), which also builds that axis's plots. It then places the control
        /// in the given column and keeps a reference to its definition. Any other axis type throws.
        /// Errors are logged and rethrown.
        /// </summary>
        private void AddAxis(DependentAxis axisDef, BandLayout bandLayout, int columnId, PlotCanvas plotCanvas)
        {
            try
            {
                //build actual control
                BaseDependentAxisCtrl axisCtrl;

                // The type checks run in order and the first match wins.
                if (axisDef is NumericPlotDependentAxis)
                    axisCtrl = BuildNumericPlotDependentAxis((NumericPlotDependentAxis)axisDef, plotCanvas);
                else if (axisDef is VectorPlotDependentAxis)
                    axisCtrl = BuildVectorPlotDependentAxis((VectorPlotDependentAxis)axisDef, plotCanvas);
                else if (axisDef is NamedRangeNumericAxis)
                    axisCtrl = BuildNamedRangeNumericDependentAxis((NamedRangeNumericAxis)axisDef, plotCanvas);
                else if (axisDef is SwatchPlotAxis)
                    axisCtrl = BuildSwatchPlotDependentAxis((SwatchPlotAxis)axisDef, plotCanvas);
                else
                    throw new Exception("Unknown axis type.");

                axisCtrl.SetValue(Grid.ColumnProperty, columnId);

                // Controls in the left columns are aligned to the right edge of their column and
                // controls in the right columns to the left edge, so each axis sits on the side of
                // its column facing the plot column.
                if ((EColumn)columnId == EColumn.LeftOuter || (EColumn)columnId == EColumn.LeftInner)
                    axisCtrl.HorizontalAlignment = HorizontalAlignment.Right;
                else if ((EColumn)columnId == EColumn.RightInner || (EColumn)columnId == EColumn.RightOuter)
                    axisCtrl.HorizontalAlignment = HorizontalAlignment.Left;

                axisCtrl.SourceDefinition = axisDef;

                bandLayout.InnerContainer.Children.Add(axisCtrl);
            }
            catch (Exception e)
            {
                var lsm = ServiceLocator.Current.GetInstance<ILoggingService>();
                if (lsm != null)
                    lsm.LogException(e, "Error adding axis.");

                throw;
            }
        }

        /// <summary>
        /// Configures a numeric axis control from its definition: ticks, scaling, padding, log
        /// settings, fonts, colours, quantity and unit. It registers the axis on the model and then
        /// builds its plots. Axis.Quantity is set before BuildNumericPlots runs, and that order
        /// matters because bar and scatter plots read it.
        /// </summary>
        private NumericDependentAxisCtrl BuildNumericPlotDependentAxis(NumericPlotDependentAxis def, PlotCanvas plotCanvas)
        {
            var axis = new NumericDependentAxisCtrl();

            try
            {
                // Any orientation other than Incoming becomes Outgoing.
                axis.TickOrientation = def.TickOrientation == TickPositionType.Incoming
                        ? TickOrientation.Incoming
                        : TickOrientation.Outgoing;

                axis.InternalTickMarks = def.InternalTickMarks;

                axis.AutoScale = def.AutoScale;
                axis.ScaleMin = def.ScaleMin;
                axis.ScaleMax = def.ScaleMax;

                axis.MajorTickInterval = def.MajorTickInterval;
                axis.MinorTickInterval = def.MinorTickInterval;

                axis.LowPadding = def.LowPadding;
                axis.HighPadding = def.HighPadding;

                axis.IsLog = def.IsLog;
                axis.LogBase = def.LogBase;

                axis.LabelFontName = new FontFamily(def.FontName);
                axis.FontSize = def.FontSize;

                axis.TickLabelFontSize = def.FontSize;

                //check if the axis wants the label to be bold
                if (def.FontWeight == FontWeightType.Bold)
                {
                    // The weight is set only for Bold. Any other value leaves the control's
                    // default weight.
                    axis.FontWeight = FontWeights.Bold;
                }

                //and the colour etc
                Color fontColour = DecodeColour(def.FontColour, Colors.Black);
                axis.LabelBrush = new SolidColorBrush(fontColour);

                //and labelling etc
                if (def.AxisAlignment == AxisPositionType.LeftOuter || def.AxisAlignment == AxisPositionType.LeftInner)
                    axis.AxisAlignment = AxisAlignment.Left;
                else
                    axis.AxisAlignment = AxisAlignment.Right;

                axis.Label = def.Label;
                axis.AppendUnitsToLabel = def.AppendUnitsToLabel;

                Color lineColour = DecodeColour(def.LineColour, Colors.Black);
                axis.LineBrush = new SolidColorBrush(lineColour);

                axis.Quantity = Quantities.FindByName(def.Quantity);
                axis.UnitOfMeasure = UnitHelper.FindUnitByXmlName(def.UnitOfMeasure);


                // Only the two inner alignments mark the axis as innermost.
                if (def.AxisAlignment == AxisPositionType.LeftInner || def.AxisAlignment == AxisPositionType.RightInner)
                {
                    axis.IsInnermostAxis = true;
                }
                else
                {
                    axis.IsInnermostAxis = false;
                }

                axis.EnableInteraction = true;

                // Anything other than Visible maps to Hidden, which in WPF still reserves the
                // control's layout space, unlike Collapsed.
                axis.Visibility = def.Visibility == VisibilityType.Visible
                    ? Visibility.Visible
                    : Visibility.Hidden;

                Model.AllDependentAxes.Add(axis);

                // The plots receive this axis control, and BuildAxisAndPlot takes their dependent
                // scale from it.
                BuildNumericPlots(def, axis, plotCanvas);
            }
            catch (Exception e)
            {
                var lsm = ServiceLocator.Current.GetInstance<ILoggingService>();
                if (lsm != null)
                    lsm.LogException(e, "Error building axis hierarchy.");

                throw;
            }

            return axis;
        }

        /// <summary>
        /// Configures a vector axis control with the same label, font, colour, quantity, unit and
        /// innermost settings as the other axes, but with no tick or scale settings. It then builds
        /// the vector plots on it.
        /// </summary>
        private VectorPlotDependentAxisCtrl BuildVectorPlotDependentAxis(VectorPlotDependentAxis def, PlotCanvas plotCanvas)
        {
            var axis = new VectorPlotDependentAxisCtrl();

            try
            {
                axis.LabelFontName = new FontFamily(def.FontName);
                axis.FontSize = def.FontSize;

                //check if the axis wants the label to be bold
                if (def.FontWeight == FontWeightType.Bold)
                {
                    axis.FontWeight = FontWeights.Bold;
                }

                //and the colour etc
                Color fontColour = DecodeColour(def.FontColour, Colors.Black);
                axis.LabelBrush = new SolidColorBrush(fontColour);

                //and labelling etc
                if (def.AxisAlignment == AxisPositionType.LeftOuter || def.AxisAlignment == AxisPositionType.LeftInner)
                    axis.AxisAlignment = AxisAlignment.Left;
                else
                    axis.AxisAlignment = AxisAlignment.Right;

                axis.Label = def.Label;
                axis.AppendUnitsToLabel = def.AppendUnitsToLabel;

                Color lineColour = DecodeColour(def.LineColour, Colors.Black);
                axis.LineBrush = new SolidColorBrush(lineColour);

                axis.Quantity = Quantities.FindByName(def.Quantity);
                axis.UnitOfMeasure = UnitHelper.FindUnitByXmlName(def.UnitOfMeasure);


                if (def.AxisAlignment == AxisPositionType.LeftInner || def.AxisAlignment == AxisPositionType.RightInner)
                {
                    axis.IsInnermostAxis = true;
                }
                else
                {
                    axis.IsInnermostAxis = false;
                }

                // Interaction is always enabled on the axis here, whatever the definition says.
                axis.EnableInteraction = true;
                
                Model.AllDependentAxes.Add(axis);

                BuildVectorPlots(def, axis, plotCanvas);
            }
            catch (Exception e)
            {
                var lsm = ServiceLocator.Current.GetInstance<ILoggingService>();
                if (lsm != null)
                    lsm.LogException(e, "Error building axis hierarchy.");

                throw;
            }

            return axis;
        }

        /// <summary>
        /// Configures a named-range axis with ticks, a fixed scale minimum and maximum and padding,
        /// then replaces its buckets with ones built from the definition's range items. This method
        /// attaches no plots to the axis.
        /// </summary>
        private NamedRangeNumericDependentAxisCtrl BuildNamedRangeNumericDependentAxis(NamedRangeNumericAxis def, PlotCanvas plotCanvas)
        {
            var axis = new NamedRangeNumericDependentAxisCtrl();

            try
            {
                axis.TickOrientation = def.TickOrientation == TickPositionType.Incoming
                        ? TickOrientation.Incoming
                        : TickOrientation.Outgoing;

                axis.InternalTickMarks = def.InternalTickMarks;

                axis.ScaleMin = def.ScaleMin;
                axis.ScaleMax = def.ScaleMax;

                axis.LowPadding = def.LowPadding;
                axis.HighPadding = def.HighPadding;

                axis.LabelFontName = new FontFamily(def.FontName);
                axis.FontSize = def.FontSize;

                //check if the axis wants the label to be bold
                if (def.FontWeight == FontWeightType.Bold)
                {
                    axis.FontWeight = FontWeights.Bold;
                }

                //and the colour etc
                Color fontColour = DecodeColour(def.FontColour, Colors.Black);
                axis.LabelBrush = new SolidColorBrush(fontColour);

                //and labelling etc
                if (def.AxisAlignment == AxisPositionType.LeftOuter || def.AxisAlignment == AxisPositionType.LeftInner)
                    axis.AxisAlignment = AxisAlignment.Left;
                else
                    axis.AxisAlignment = AxisAlignment.Right;

                axis.Label = def.Label;
                axis.AppendUnitsToLabel = def.AppendUnitsToLabel;

                Color lineColour = DecodeColour(def.LineColour, Colors.Black);
                axis.LineBrush = new SolidColorBrush(lineColour);

                axis.Quantity = Quantities.FindByName(def.Quantity);
                axis.UnitOfMeasure = UnitHelper.FindUnitByXmlName(def.UnitOfMeasure);


                if (def.AxisAlignment == AxisPositionType.LeftInner || def.AxisAlignment == AxisPositionType.RightInner)
                {
                    axis.IsInnermostAxis = true;
                }
                else
                {
                    axis.IsInnermostAxis = false;
                }

                axis.EnableInteraction = true;

                //now add the buckets
                axis.Buckets.Clear();

                // The buckets keep the order of the definition's range items, one bucket per item.
                foreach (var bucket in def.RangeItems)
                {
                    RangeBucket newBukcet = RangeBucket.BuildFromRangeItem(bucket);
                    axis.Buckets.Add(newBukcet);
                }
                
                Model.AllDependentAxes.Add(axis);


            }
            catch (Exception e)
            {
                var lsm = ServiceLocator.Current.GetInstance<ILoggingService>();
                if (lsm != null)
                    lsm.LogException(e, "Error building axis hierarchy.");

                throw;
            }

            return axis;
        }

        /// <summary>
        /// Configures a swatch axis with the shared label, font, colour, quantity, unit and
        /// innermost settings, then builds its opacity and colour swatch plots.
        /// </summary>
        private SwatchPlotDependentAxisCtrl BuildSwatchPlotDependentAxis(SwatchPlotAxis def, PlotCanvas plotCanvas)
        {
            var axis = new SwatchPlotDependentAxisCtrl();

            try
            {
                axis.LabelFontName = new FontFamily(def.FontName);
                axis.FontSize = def.FontSize;

                //check if the axis wants the label to be bold
                if (def.FontWeight == FontWeightType.Bold)
                {
                    axis.FontWeight = FontWeights.Bold;
                }

                //and the colour etc
                Color fontColour = DecodeColour(def.FontColour, Colors.Black);
                axis.LabelBrush = new SolidColorBrush(fontColour);

                //and labelling etc
                if (def.AxisAlignment == AxisPositionType.LeftOuter || def.AxisAlignment == AxisPositionType.LeftInner)
                    axis.AxisAlignment = AxisAlignment.Left;
                else
                    axis.AxisAlignment = AxisAlignment.Right;

                axis.Label = def.Label;
                axis.AppendUnitsToLabel = def.AppendUnitsToLabel;

                Color lineColour = DecodeColour(def.LineColour, Colors.Black);
                axis.LineBrush = new SolidColorBrush(lineColour);

                axis.Quantity = Quantities.FindByName(def.Quantity);
                axis.UnitOfMeasure = UnitHelper.FindUnitByXmlName(def.UnitOfMeasure);

                if (def.AxisAlignment == AxisPositionType.LeftInner || def.AxisAlignment == AxisPositionType.RightInner)
                {
                    axis.IsInnermostAxis = true;
                }
                else
                {
                    axis.IsInnermostAxis = false;
                }

                axis.EnableInteraction = true;
                Model.AllDependentAxes.Add(axis);

                BuildSwatchPlots(def, axis, plotCanvas);
            }
            catch (Exception e)
            {
                var lsm = ServiceLocator.Current.GetInstance<ILoggingService>();
                if (lsm != null)
                    lsm.LogException(e, "Error building axis hierarchy.");

                throw;
            }

            return axis;
        }

        /// <summary>
        /// Sends each plot definition to the builder for its type: line, vertical bar, scatter,
        /// high-low band or vertical box. Plots of any other type are ignored. Plimsol lines are
        /// built after all the regular plots, so they are added to the axis, model and canvas plot
        /// lists after them.
        /// </summary>
        private void BuildNumericPlots(NumericPlotDependentAxis axisDef, NumericDependentAxisCtrl axis, PlotCanvas plotCanvas)
        {
            foreach (var plotDef in axisDef.Plots)
            {
                var lineplot = plotDef as LinePlot;
                if (lineplot != null)
                {
                    BuildLinePlot(lineplot, axis, plotCanvas);
                    continue;
                }

                var vbarplot = plotDef as VerticalBarPlot;
                if (vbarplot != null)
                {
                    // IsAccumulationProduct is written onto the definition object itself. It is
                    // true only when the axis quantity exists and is an accumulation.
                    vbarplot.IsAccumulationProduct = axis.Quantity != null && axis.Quantity.IsAccumulation;
                    BuildVerticalBarPlot(vbarplot, axis, plotCanvas);
                    continue;
                }

                var scatplot = plotDef as ScatterPlot;
                if (scatplot != null)
                {
                    scatplot.IsAccumulationProduct = axis.Quantity != null && axis.Quantity.IsAccumulation;
                    BuildScatterPlot(scatplot, axis, plotCanvas);
                    continue;
                }

                var hiloBandPlot = plotDef as HighLowBandPlot;
                if (hiloBandPlot != null)
                {
                    BuildHighLowBandPlot(hiloBandPlot, axis, plotCanvas);
                    continue;
                }

                var vertBoxPlot = plotDef as VerticalBoxPlot;
                if (vertBoxPlot != null)
                {
                    BuildVerticalBoxPlot(vertBoxPlot, axis, plotCanvas);
                }
            }

            // Plimsol lines come from their own list on the axis definition, separate from Plots.
            foreach (var plimsolLine in axisDef.PlimsolLines)
            {
                BuildPlimsolLine(plimsolLine, axis, plotCanvas);
            }
        }

        /// <summary>
        /// Builds a horizontal reference line with a label. A constant line uses ConstantValue. A
        /// non-constant line takes its value from the data source named by DataSourceKey. The data
        /// source is resolved here, so the line is linked with BuildAxisAndPlot directly rather
        /// than through BuildBasePlot.
        /// </summary>
        private void BuildPlimsolLine(PlimsolLine plotDef, NumericDependentAxisCtrl axis, PlotCanvas plotCanvas)
        {
            var plotCtrl = CreateBasePlot<PlimsolLineCtrl>(plotDef);

            plotCtrl.Label = plotDef.Label;
            plotCtrl.IsConstant = plotDef.IsConstant;
            plotCtrl.ConstantValue = plotDef.ConstantValue;

            //plimsol plot doesnt have to be constant, some plimsols are dynamic
            //if they arent constant its value is provided by a data source
            if (plotCtrl.IsConstant == false)
            {
                // The value source's ShowExtendedData is overwritten by this line's setting. Any
                // other plot sharing that source sees the same value.
                plotCtrl.ValueDataSource = Model.DataSourcesManager.FindByKey(plotDef.DataSourceKey);
                plotCtrl.ValueDataSource.ShowExtendedData = plotDef.ShowExtendedData;
            }

            //line
            Color lineColour = DecodeColour(plotDef.LineColour, Colors.Black);
            plotCtrl.LineBrush = new SolidColorBrush(lineColour);
            plotCtrl.LineThickness = plotDef.LineThickness;
            plotCtrl.LineStyle = plotDef.LineType;

            //label
            plotCtrl.FontName = plotDef.FontName;
            plotCtrl.FontWeight = plotDef.FontWeight;
            plotCtrl.FontSize = plotDef.FontSize;
            plotCtrl.LabelMarginPels = plotDef.LabelMarginPels;
            plotCtrl.PlimsolLineShading = plotDef.PlimsolLineShading;

            BuildAxisAndPlot(plotCtrl, plotDef, axis, plotCanvas);
        }

        /// <summary>
        /// Builds a box plot from three required sources (median, inner high and inner low) and up
        /// to three optional ones (outer high, outer low and opacity). Each optional source is used
        /// only when its flag is set and its key is non-empty. All sources get the plot's
        /// ShowExtendedData setting.
        /// </summary>
        private void BuildVerticalBoxPlot(VerticalBoxPlot plotDef, NumericDependentAxisCtrl axis, PlotCanvas plotCanvas)
        {
            var plotCtrl = CreateBasePlot<VerticalBoxPlotCtrl>(plotDef);

            // These three keys are required: a source that does not resolve fails when
            // ShowExtendedData is set on it below.
            plotCtrl.MedianDataSource = Model.DataSourcesManager.FindByKey(plotDef.MedianDataSourceKey);
            plotCtrl.InnerHighDataSource = Model.DataSourcesManager.FindByKey(plotDef.InnerHighDataSourceKey);
            plotCtrl.InnerLowDataSource = Model.DataSourcesManager.FindByKey(plotDef.InnerLowDataSourceKey);

            plotCtrl.MedianDataSource.ShowExtendedData = plotDef.ShowExtendedData;
            plotCtrl.InnerHighDataSource.ShowExtendedData = plotDef.ShowExtendedData;
            plotCtrl.InnerLowDataSource.ShowExtendedData = plotDef.ShowExtendedData;

            plotCtrl.BarWidthSeconds = plotDef.BarWidthSeconds;
            plotCtrl.ValidityTimePoint = plotDef.ValidityTimePoint;
            plotCtrl.EnablaBarPadding = plotDef.EnableBarPadding;

            Color lineColour = DecodeColour(plotDef.LineColour, Colors.Black);
            plotCtrl.LineBrush = new SolidColorBrush(lineColour);
            plotCtrl.LineThickness = plotDef.LineThickness;
            // The pen is created from the brush and thickness that were just assigned, so those
            // two lines must come before it.
            plotCtrl.LinePen = new Pen(plotCtrl.LineBrush, plotCtrl.LineThickness);

            Color fillColour = DecodeColour(plotDef.FillColour, Colors.Green);
            plotCtrl.FillBrush = new SolidColorBrush(fillColour);

            plotCtrl.MedianLabel = plotDef.MedianLabel;
            plotCtrl.InnerHighLabel = plotDef.InnerHighLabel;
            plotCtrl.InnerLowLabel = plotDef.InnerLowLabel;

            Brush medianBrush = new SolidColorBrush(DecodeColour(plotDef.MedianLineColour, Colors.Black));
            // The median line has its own colour and thickness, independent of the outline pen.
            plotCtrl.MedianLinePen = new Pen(medianBrush, plotDef.MedianLineThickness);

            // handle the outer bounds
            plotCtrl.UseOuterHighMarker = plotDef.UseOuterHighMarker && !string.IsNullOrEmpty(plotDef.OuterHighDataSourceKey);
            // The flag is true only when the definition asks for the marker and names a source.
            // Example: UseOuterHighMarker true with a null key leaves it false and the marker is
            // skipped.
            if (plotCtrl.UseOuterHighMarker)
            {
                plotCtrl.OuterHighDataSource = Model.DataSourcesManager.FindByKey(plotDef.OuterHighDataSourceKey);
                plotCtrl.OuterHighDataSource.ShowExtendedData = plotDef.ShowExtendedData;

                plotCtrl.OuterHighLabel = plotDef.OuterHighLabel;

                Brush outerhighBrush = new SolidColorBrush(DecodeColour(plotDef.OuterHighLineColour, Colors.Black));
                plotCtrl.OuterHighLinePen = new Pen(outerhighBrush, plotDef.OuterHighLineThickness);
            }

            plotCtrl.UseOuterLowMarker = plotDef.UseOuterLowMarker && !string.IsNullOrEmpty(plotDef.OuterLowDataSourceKey);
            if (plotCtrl.UseOuterLowMarker)
            {
                plotCtrl.OuterLowDataSource = Model.DataSourcesManager.FindByKey(plotDef.OuterLowDataSourceKey);
                plotCtrl.OuterLowDataSource.ShowExtendedData = plotDef.ShowExtendedData;

                plotCtrl.OuterLowLabel = plotDef.OuterLowLabel;

                Brush outerlowBrush = new SolidColorBrush(DecodeColour(plotDef.OuterLowLineColour, Colors.Black));
                plotCtrl.OuterLowLinePen = new Pen(outerlowBrush, plotDef.OuterLowLineThickness);
            }

            // The opacity minimum and maximum are copied only when an opacity source is in use.
            plotCtrl.UseOpacity = plotDef.UseOpacity && !string.IsNullOrEmpty(plotDef.OpacityDataSourceKey);
            if (plotCtrl.UseOpacity)
            {
                plotCtrl.OpacityDataSource = Model.DataSourcesManager.FindByKey(plotDef.OpacityDataSourceKey);
                plotCtrl.OpacityDataSource.ShowExtendedData = plotDef.ShowExtendedData;
                plotCtrl.OpacityLabel = plotDef.OpacityLabel;
                plotCtrl.OpacityMinVal = plotDef.OpacityMinVal;
                plotCtrl.OpacityMaxVal = plotDef.OpacityMaxVal;
            }

            // NaN means no tolerance. Any other value turns on small-value suppression with that
            // tolerance.
            if (!double.IsNaN(plotDef.IgnoreTolerance))
            {
                plotCtrl.IgnoreSmallValues = true;
                plotCtrl.SmallValueTolerance = plotDef.IgnoreTolerance;
            }

            BuildAxisAndPlot(plotCtrl, plotDef, axis, plotCanvas);
        }

        /// <summary>
        /// Builds a shaded band between a required high source and a required low source. An
        /// optional median, outer high and outer low are each added only when their key is not
        /// null. Line colours that fail to parse default to White. Fill brushes for the inner and
        /// outer regions default to Transparent.
        /// </summary>
        private void BuildHighLowBandPlot(HighLowBandPlot plotDef, NumericDependentAxisCtrl axis, PlotCanvas plotCanvas)
        {
            var plotCtrl = CreateBasePlot<HighLowBandPlotCtrl>(plotDef);

            plotCtrl.HiValDataSource = Model.DataSourcesManager.FindByKey(plotDef.HighDataSourceKey);
            plotCtrl.HiValDataSource.ShowExtendedData = plotDef.ShowExtendedData;
            plotCtrl.HiLabel = plotDef.HighLabel;
            Color hiColour = DecodeColour(plotDef.HighLineColour, Colors.White);
            plotCtrl.HiLineBrush = new SolidColorBrush(hiColour);
            plotCtrl.HiLineStyle = plotDef.HighLineType;
            plotCtrl.HiLineThickness = plotDef.HighLineThickness;

            plotCtrl.LoValDataSource = Model.DataSourcesManager.FindByKey(plotDef.LowDataSourceKey);
            plotCtrl.LoValDataSource.ShowExtendedData = plotDef.ShowExtendedData;
            plotCtrl.LoLabel = plotDef.LowLabel;
            Color loColour = DecodeColour(plotDef.LowLineColour, Colors.White);
            plotCtrl.LoLineBrush = new SolidColorBrush(loColour);
            plotCtrl.LoLineStyle = plotDef.LowLineType;
            plotCtrl.LoLineThickness = plotDef.LowLineThickness;

            // Median and outer lines take a colour value from the definition directly instead of
            // parsing text through DecodeColour.
            if (plotDef.MedianDataSourceKey != null)
            {
                plotCtrl.MedianDataSource = Model.DataSourcesManager.FindByKey(plotDef.MedianDataSourceKey);
                plotCtrl.MedianDataSource.ShowExtendedData = plotDef.ShowExtendedData;
                plotCtrl.MedianLabel = plotDef.MedianLabel;
                plotCtrl.MedianLineBrush = new SolidColorBrush(plotDef.MedianLineColourInColor);
                plotCtrl.MedianLineStyle = plotDef.MedianLineType;
                plotCtrl.MedianLineThickness = plotDef.MedianLineThickness;
            }

            if (plotDef.OuterHighDataSourceKey != null)
            {
                plotCtrl.OuterHighDataSource = Model.DataSourcesManager.FindByKey(plotDef.OuterHighDataSourceKey);
                plotCtrl.OuterHighDataSource.ShowExtendedData = plotDef.ShowExtendedData;
                plotCtrl.OuterHighLabel = plotDef.OuterHighLabel;
                plotCtrl.OuterHighLineBrush = new SolidColorBrush(plotDef.OuterHighLineColourInColor);
                plotCtrl.OuterHighLineStyle = plotDef.OuterHighLineType;
                plotCtrl.OuterHighLineThickness = plotDef.OuterHighLineThickness;
            }

            if (plotDef.OuterLowDataSourceKey != null)
            {
                plotCtrl.OuterLowDataSource = Model.DataSourcesManager.FindByKey(plotDef.OuterLowDataSourceKey);
                plotCtrl.OuterLowDataSource.ShowExtendedData = plotDef.ShowExtendedData;
                plotCtrl.OuterLowLabel = plotDef.OuterLowLabel;
                plotCtrl.OuterLowLineBrush = new SolidColorBrush(plotDef.OuterLowLineColourInColor);
                plotCtrl.OuterLowLineStyle = plotDef.OuterLowLineType;
                plotCtrl.OuterLowLineThickness = plotDef.OuterLowLineThickness;

            }

            Color fillColour = DecodeColour(plotDef.ShadeColour, Colors.White);
            plotCtrl.ShadeBrush = new SolidColorBrush(fillColour);

            plotCtrl.InnerHighBrush = new SolidColorBrush(DecodeColour(plotDef.InnerHighColor, Colors.Transparent));
            plotCtrl.InnerLowBrush = new SolidColorBrush(DecodeColour(plotDef.InnerLowColor, Colors.Transparent));
            plotCtrl.OuterHighBrush = new SolidColorBrush(DecodeColour(plotDef.OuterHighColor, Colors.Transparent));
            plotCtrl.OuterLowBrush = new SolidColorBrush(DecodeColour(plotDef.OuterLowColor, Colors.Transparent));

            plotCtrl.AccumulateValues = plotDef.AccumulateValues;

            BuildAxisAndPlot(plotCtrl, plotDef, axis, plotCanvas);
        }

        /// <summary>
        /// Builds a scatter plot with line, marker, accumulation interval and small-value settings,
        /// then resolves its single value source through BuildBasePlot.
        /// </summary>
        private void BuildScatterPlot(ScatterPlot plotDef, NumericDependentAxisCtrl axis, PlotCanvas plotCanvas)
        {
            var plotCtrl = CreateBasePlot<ScatterPlotCtrl>(plotDef);

            Color lineColour = DecodeColour(plotDef.LineColour, Colors.Black);
            plotCtrl.LineBrush = new SolidColorBrush(lineColour);
            plotCtrl.LineThickness = plotDef.LineThickness;

            plotCtrl.MarkerStyle = plotDef.MarkerStyle;
            plotCtrl.MarkerSize = plotDef.MarkerSize;

            plotCtrl.AccumulationIntervalSeconds = plotDef.AccumulationIntervalSeconds;
            plotCtrl.ShowAccumulationInterval = plotDef.ShowAccumulationInterval;
            plotCtrl.AccumulationIntervalMode = plotDef.AccumulationIntervalType;

            if (!double.IsNaN(plotDef.IgnoreTolerance))
            {
                plotCtrl.IgnoreSmallValues = true;
                plotCtrl.SmallValueTolerance = plotDef.IgnoreTolerance;
            }

            BuildBasePlot(plotCtrl, plotDef, axis, plotCanvas);

        }

        /// <summary>
        /// Builds a vertical bar plot: outline and fill colours (fill defaults to Green), bar
        /// width, validity time point, padding, accumulation interval, small-value tolerance and a
        /// time shift. Its value source is resolved through BuildBasePlot.
        /// </summary>
        private void BuildVerticalBarPlot(VerticalBarPlot plotDef, NumericDependentAxisCtrl axis, PlotCanvas plotCanvas)
        {
            var plotCtrl = CreateBasePlot<VerticalBarPlotCtrl>(plotDef);

            Color lineColour = DecodeColour(plotDef.LineColour, Colors.Black);
            plotCtrl.LineBrush = new SolidColorBrush(lineColour);
            plotCtrl.LineThickness = plotDef.LineThickness;

            Color fillColour = DecodeColour(plotDef.FillColour, Colors.Green);
            plotCtrl.FillBrush = new SolidColorBrush(fillColour);

            plotCtrl.BarWidthSeconds = plotDef.BarWidthSeconds;
            plotCtrl.ValidityTimePoint = plotDef.ValidityTimePoint;
            plotCtrl.EnableBarPadding = plotDef.EnableBarPadding;
            plotCtrl.ShowAccumulationInterval = plotDef.ShowAccumulationInterval;
            plotCtrl.AccumulationIntervalMode = plotDef.AccumulationIntervalType;
            plotCtrl.AccumulationIntervalSeconds = plotDef.AccumulationIntervalSeconds;

            if (!double.IsNaN(plotDef.IgnoreTolerance))
            {
                plotCtrl.IgnoreSmallValues = true;
                plotCtrl.SmallValueTolerance = plotDef.IgnoreTolerance;
            }

            plotCtrl.PlotShiftSeconds = plotDef.PlotShiftSeconds;

            BuildBasePlot(plotCtrl, plotDef, axis, plotCanvas);
        }

        /// <summary>
        /// Builds a line plot with line and marker styling and value accumulation. Its value source
        /// is resolved through BuildBasePlot.
        /// </summary>
        private void BuildLinePlot(LinePlot plotDef, NumericDependentAxisCtrl axis, PlotCanvas plotCanvas)
        {
            var plotCtrl = CreateBasePlot<LinePlotCtrl>(plotDef);

            Color lineColour = DecodeColour(plotDef.LineColour, Colors.Black);
            plotCtrl.LineBrush = new SolidColorBrush(lineColour);

            Color fillColour = DecodeColour(plotDef.MarkerFillColour, Colors.Black);
            plotCtrl.MarkerFillBrush = new SolidColorBrush(fillColour);

            plotCtrl.LineThickness = plotDef.LineThickness;
            plotCtrl.LineStyle = plotDef.LineType;

            plotCtrl.MarkerStyle = plotDef.MarkerStyle;
            plotCtrl.MarkerSize = plotDef.MarkerSize;

            
            plotCtrl.AccumulateValues = plotDef.AccumulateValues;

            BuildBasePlot(plotCtrl, plotDef, axis, plotCanvas);
        }

        /// <summary>
        /// Every vector plot definition goes to BuildVectorPlot, which picks the control type from
        /// the definition's runtime type.
        /// </summary>
        private void BuildVectorPlots(VectorPlotDependentAxis def, VectorPlotDependentAxisCtrl axis, PlotCanvas plotCanvas)
        {
            foreach (var plotDef in def.Plots)
            {
                var colourPlot = plotDef as ColourBinScaledVectorPlot;
                if(colourPlot != null)
                {
                    BuildVectorPlot(colourPlot, axis, plotCanvas);
                }
                else
                {
                    BuildVectorPlot(plotDef, axis, plotCanvas);
                }
            }
        }

        /// <summary>
        /// Builds a vector plot from a magnitude source and a direction source. A
        /// ColourBinScaledVectorPlot definition gets the colour-bin control and also a colouration
        /// source and label. Sources are resolved here, so the plot is linked with BuildAxisAndPlot
        /// directly.
        /// </summary>
        private void BuildVectorPlot(VectorPlot plotDef, VectorPlotDependentAxisCtrl axis, PlotCanvas plotCanvas)
        {
            VectorPlotCtrl plotCtrl;
            // The control type is chosen from the same type test used below, so the later cast to
            // ColourBinScaledVectorPlotCtrl always matches the control created here.
            if(plotDef is ColourBinScaledVectorPlot)
                plotCtrl = CreateBasePlot<ColourBinScaledVectorPlotCtrl>(plotDef);
            else
                plotCtrl = CreateBasePlot<VectorPlotCtrl>(plotDef);


            plotCtrl.Label = plotDef.Label;
            plotCtrl.PlotStyle = plotDef.PlotStyle;
            plotCtrl.RotateType = plotDef.RotatePoint;
            plotCtrl.LineThickness = plotDef.LineThickness;
            plotCtrl.DirectionLabel = plotDef.DirectionLabel;
            plotCtrl.GlyphSize = plotDef.GlyphSize;
            plotCtrl.LabelFontSize = plotDef.LabelFontSize;
            
            plotCtrl.PlotHemisphere = plotDef.PlotHemisphere;

            plotCtrl.ArrowMagnitudeAutoSize = plotDef.ArrowMagnitudeAutoSize;
            plotCtrl.ArrowMagnitudeMinVal = plotDef.ArrowMagnitudeMinVal;
            plotCtrl.ArrowMagnitudeMaxVal = plotDef.ArrowMagnitudeMaxVal;

            plotCtrl.DirectionType = plotDef.DirectionType;

            // Both the magnitude and the direction source get the plot's ShowExtendedData setting.
            plotCtrl.ValueDataSource = Model.DataSourcesManager.FindByKey(plotDef.MagnitudeDataSourceKey);
            plotCtrl.ValueDataSource.ShowExtendedData = plotDef.ShowExtendedData;
            plotCtrl.DirectionDataSource = Model.DataSourcesManager.FindByKey(plotDef.DirectionDataSourceKey);
            plotCtrl.DirectionDataSource.ShowExtendedData = plotDef.ShowExtendedData;

            Color lineColour = DecodeColour(plotDef.LineColour, Colors.Black);
            plotCtrl.LineBrush = new SolidColorBrush(lineColour);

            Color arrowColour = DecodeColour(plotDef.ArrowFillColour, Colors.Black);
            plotCtrl.ArrowFillBrush = new SolidColorBrush(arrowColour);

            Color plotFillColour = DecodeColour(plotDef.PlotFillColour, Colors.Black);
            plotCtrl.PlotFillBrush = new SolidColorBrush(plotFillColour);

            // Colour bin plot specific
            var colouredBinPlot = plotDef as ColourBinScaledVectorPlot;
            if (colouredBinPlot != null)
            {
                ((ColourBinScaledVectorPlotCtrl)plotCtrl).ColourationDataSource = Model.DataSourcesManager
                    .FindByKey(colouredBinPlot.ColourationDataSourceKey);
                ((ColourBinScaledVectorPlotCtrl)plotCtrl).ColourationDataSource.ShowExtendedData =
                    plotDef.ShowExtendedData;
                ((ColourBinScaledVectorPlotCtrl)plotCtrl).ColourationLabel = colouredBinPlot.ColourationLabel;
            }

            BuildAxisAndPlot(plotCtrl, plotDef, axis, plotCanvas);
        }

        /// <summary>
        /// Builds opacity and colour swatch plots. Definitions of any other type are ignored.
        /// </summary>
        private void BuildSwatchPlots(SwatchPlotAxis def, SwatchPlotDependentAxisCtrl axis, PlotCanvas plotCanvas)
        {
            foreach (var plotDef in def.Plots)
            {
                var opacityPlot = plotDef as OpacityPlot;
                if (opacityPlot != null)
                {
                    BuildOpacityPlot(plotDef as OpacityPlot, axis, plotCanvas);
                    continue;
                }

                var clrSwatchPlot = plotDef as ColourSwatchPlot;
                if (clrSwatchPlot != null)
                {
                    BuildColourSwatchPlot(plotDef as ColourSwatchPlot, axis, plotCanvas);
                    continue;
                }
            }
        }

        /// <summary>
        /// Builds a colour swatch plot: segment width and height, validity time point, swatch key
        /// settings and a bucket list built from the definition's range bands. The value source is
        /// resolved through BuildBasePlot.
        /// </summary>
        private void BuildColourSwatchPlot(ColourSwatchPlot plotDef, SwatchPlotDependentAxisCtrl axis, PlotCanvas plotCanvas)
        {
            var plotCtrl = CreateBasePlot<ColourSwatchPlotCtrl>(plotDef);

            Color lineColour = DecodeColour(plotDef.LineColour, Colors.Black);
            plotCtrl.LineBrush = new SolidColorBrush(lineColour);
            plotCtrl.LineThickness = plotDef.LineThickness;

            plotCtrl.SegmentWidthSeconds = plotDef.SegmentWidthSeconds;
            plotCtrl.ValidityTimePoint = plotDef.ValidityTimePoint;
            plotCtrl.SegmentHeight = plotDef.SegmentHeight;

            plotCtrl.ShowSwatchKey = plotDef.ShowSwatchKey;
            plotCtrl.SwatchKeyLocation = plotDef.SwatchKeyLocation;

            RangeBucketList bucketList = new RangeBucketList();
            bucketList.BuildBucketList(plotDef.RangeBands);
            
            plotCtrl.BucketList = bucketList;

            BuildBasePlot(plotCtrl, plotDef, axis, plotCanvas);
        }

        /// <summary>
        /// Builds an opacity plot with a solid fill, segment width and height, and the minimum and
        /// maximum values. The value source is resolved through BuildBasePlot.
        /// </summary>
        private void BuildOpacityPlot(OpacityPlot plotDef, SwatchPlotDependentAxisCtrl axis, PlotCanvas plotCanvas)
        {
            var plotCtrl = CreateBasePlot<OpacityPlotCtrl>(plotDef);

            Color lineColour = DecodeColour(plotDef.LineColour, Colors.Black);
            plotCtrl.LineBrush = new SolidColorBrush(lineColour);
            plotCtrl.LineThickness = plotDef.LineThickness;

            Color fillColour = DecodeColour(plotDef.SolidFillColour, Colors.Black);
            plotCtrl.FillBrush = new SolidColorBrush(fillColour);

            plotCtrl.SegmentWidthSeconds = plotDef.SegmentWidthSeconds;
            plotCtrl.ValidityTimePoint = plotDef.ValidityTimePoint;

            plotCtrl.MinimumValue = plotDef.MinimumValue;
            plotCtrl.MaximumValue = plotDef.MaximumValue;

            plotCtrl.SegmentHeight = plotDef.SegmentHeight;

            BuildBasePlot(plotCtrl, plotDef, axis, plotCanvas);
        }

        /// <summary>
        /// Creates the plot control of type T and copies the settings every plot definition shares:
        /// key, thinning options, series and extended-data flags, value format and visibility. Each
        /// builder then adds the settings for its own type.
        /// </summary>
        private T CreateBasePlot<T>(EcChartDefinition.Plot.Plot plotDef) where T : BasePlotCtrl, new()
        {
            T plotCtrl = new T();
            plotCtrl.Key = plotDef.Key;
            plotCtrl.EnableThinning = plotDef.EnableThinning;
            plotCtrl.ThinningType = plotDef.ThinningType;
            plotCtrl.ThinningCalcMethod = plotDef.ThinningCalculationMethod;
            plotCtrl.ShowAllSeries = plotDef.ShowAllSeries;
            plotCtrl.ShowExtendedData = plotDef.ShowExtendedData;
            plotCtrl.ValueRenderFormat = plotDef.ValueRenderFormat;
            plotCtrl.ThinningTimeIntervalInHours = plotDef.ThinningTimeIntervalInHours;
            plotCtrl.ThinningFrequency = plotDef.SequentialThinningFrequency;

            // Anything other than Visible maps to Hidden, matching the axis controls.
            plotCtrl.Visibility = plotDef.Visibility == VisibilityType.Visible
                ? Visibility.Visible
                : Visibility.Hidden;

            return plotCtrl;
        }

        /// <summary>
        /// Resolves the single value source for plots that have one: single numeric, opacity and
        /// colour swatch plots. It copies the label and extended-data flag from the definition,
        /// then links the plot with BuildAxisAndPlot.
        /// </summary>
        private void BuildBasePlot<T>(T plot, EcChartDefinition.Plot.Plot plotDef, BaseDependentAxisCtrl axis, PlotCanvas plotCanvas) where T : BasePlotCtrl
        {
            //not all plots have datasource 
            string datasourceKey = "";
            bool showExtended = false;

            if (plotDef is SingleNumericPlot)
            {
                // Single numeric labels keep only the last non-empty segment after splitting on
                // ";". Example: "Air;Temperature;" gives "Temperature". A label made only of
                // separators, such as ";;", leaves Label null.
                var singleplot = plotDef as SingleNumericPlot;

                //only use the final section of the label
                plot.Label = singleplot.Label.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();

                datasourceKey = singleplot.DataSourceKey;
                showExtended = singleplot.ShowExtendedData;
            }
            else if (plotDef is OpacityPlot)
            {
                var opplot = plotDef as OpacityPlot;

                plot.Label = opplot.Label;

                datasourceKey = opplot.DataSourceKey;
                showExtended = opplot.ShowExtendedData;
            }
            else if (plotDef is ColourSwatchPlot)
            {
                var cplot = plotDef as ColourSwatchPlot;

                plot.Label = cplot.Label;

                datasourceKey = cplot.DataSourceKey;
                showExtended = cplot.ShowExtendedData;
            }

            // The source's ShowExtendedData is overwritten by this plot's setting, and that
            // affects every plot that shares the source.
            plot.ValueDataSource = Model.DataSourcesManager.FindByKey(datasourceKey);
            plot.ValueDataSource.ShowExtendedData = showExtended;

            BuildAxisAndPlot(plot, plotDef, axis, plotCanvas);
        }

        /// <summary>
        /// Gives the plot its common time scale from Model.CommonAxis and its dependent scale from
        /// the axis control. It binds the plot to its canvas and adds the same plot object to three
        /// lists: the axis's plots, the model's plots and the canvas's plots.
        /// </summary>
        private void BuildAxisAndPlot<T>(T plot, EcChartDefinition.ChartVisual plotDef, BaseDependentAxisCtrl axis, PlotCanvas plotCanvas) where T : BasePlotCtrl
        {

            // Model.CommonAxis must already be set, which is why BuildVisualTree configures the
            // common axis before the plot bands.
            plot.CommonScale = Model.CommonAxis;
            plot.DependentScale = axis.GetScale();

            plot.PlotCanvas = plotCanvas;

            axis.Plots.Add(plot);

            Model.AllPlots.Add(plot);

            plotCanvas.Plots.Add(plot);

            // The definition is kept on the control so the plot can later be matched back to the
            // entry it was built from.
            plot.SourceDefinition = plotDef;
        }

    }
    //EOC
}
