/*
 * Loads one triggered alert and turns it into a banded time-series chart. LoadEventData fetches
 * the event and copies its message text and local detection time into bindable properties. It then
 * fetches the alert definition and pairs each condition with its evaluation result to build a
 * DataSourceSpec. BuildChartDef turns each spec into a data source, a plot band with a threshold
 * line and a spacer band, then fits a shared time axis to the widest evaluated window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommonElements.UnitOfMeasure;
using EcChartDefinition;
using EcChartDefinition.Axis;
using EcChartDefinition.Band;
using EcChartDefinition.DataSource;
using EcChartDefinition.Plot;
using EcChartDefinition.Resources;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect3.EcoConnectAlertSvc;
using Dalveno.EcoConnect3.EcoConnectAlertSvc.Models;
using ChartViewer.Preprocessor;

namespace Dalveno.EcoConnect3.ECModAlertMgr.ViewModel
{
    public class AlertDetailChartViewerViewModel : NotifyPropertyChanged
    {
        #region Member Variables

        private string _longMessageHeader;
        private DateTime _detectedTs;
        private string _longMessage;
        private bool _chartSpecAvailable;
        private BandedChart _chartSpec;
        private string _errorMessage;
        private bool _hasError;
        private string _chartSpecXml;
        /// <summary>
        /// Raised once per LoadEventData call on success and on failure alike, so a handler should
        /// check HasError or ChartSpecAvailable.
        /// </summary>
        public event EventHandler ChartSpecUpdated;
        #endregion

        #region Properties

        public string LongMessageHeader
        {
            get => _longMessageHeader;
            set
            {
                _longMessageHeader = value;
                OnPropertyChanged(nameof(LongMessageHeader));
            }
        }

        public DateTime DetectedTs
        {
            get => _detectedTs;
            set
            {
                _detectedTs = value;
                OnPropertyChanged(nameof(DetectedTs));
            }
        }

        public string LongMessage
        {
            get => _longMessage;
            set
            {
                _longMessage = value;
                OnPropertyChanged(nameof(LongMessage));
            }
        }

        public bool ChartSpecAvailable
        {
            get => _chartSpecAvailable;
            set
            {
                _chartSpecAvailable = value;
                OnPropertyChanged(nameof(ChartSpecAvailable));
            }
        }

        public BandedChart ChartSpec
        {
            get => _chartSpec;
            set
            {
                _chartSpec = value;
                OnPropertyChanged(nameof(ChartSpec));
            }
        }

        public string ChartSpecXml
        {
            get => _chartSpecXml;
            set
            {
                _chartSpecXml = value;
                OnPropertyChanged(nameof(ChartSpecXml));
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }


        public bool HasError
        {
            get => _hasError;
            set
            {
                _hasError = value;
                OnPropertyChanged(nameof(HasError));
            }
        }
        #endregion

        #region Methods
        private void NotifyChartSpecUpdated()
        {
            ChartSpecUpdated?.Invoke(this, new EventArgs());
        }
        /// <summary>
        /// Every failure in fetching, spec building or chart building lands in the single catch
        /// below. Message fields that were already assigned keep their values, and
        /// ChartSpecAvailable is set to false.
        /// </summary>
        public async Task LoadEventData(long eventId)
        {
            try
            {
                AlertEvent alertEvent = await RetrieveEvent(eventId);
                LongMessage = alertEvent.LongMessage;
                LongMessageHeader = alertEvent.LongMessageHeader;
                // If the event time's Kind is Unspecified, ToLocalTime treats it as UTC.
                DetectedTs = alertEvent.EventTime.ToLocalTime();

                AlertDefinition definition = await RetrieveAlertDef(alertEvent.AlertDefinitionId);

                // Only conditions that have a matching evaluation result contribute, so the list
                // may be shorter than the definition's conditions, or empty.
                List<DataSourceSpec> specs = BuildDsSpecs(definition, alertEvent.ConditionResults);

                BandedChart chartSpec = BuildChartDef(specs);
                ChartSpec = chartSpec;
                HasError = false;
                ErrorMessage = null;
                ChartSpecAvailable = true;
                NotifyChartSpecUpdated();
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error getting alert detail.");
                ChartSpecAvailable = false;
                HasError = true;
                ErrorMessage = ex.Message;
                NotifyChartSpecUpdated();
            }
        }

        /// <summary>
        /// Builds the chart in a fixed order: for spec n, counting from 1, it adds DataSrc_n, then
        /// Band_n followed by Band_spc_n. With two specs, PlotBands reads Band_1, Band_spc_1,
        /// Band_2, Band_spc_2, and the plot, axis and plimsol keys inside each band use the same n.
        /// </summary>
        private BandedChart BuildChartDef(List<DataSourceSpec> specs)
        {

            var result = new BandedChart();

            var sources = new List<MintakaDataSource>();

            //
            // Validate 
            if (specs.Count == 0)
            {
                // This text becomes ErrorMessage in LoadEventData, so an alert whose conditions
                // have no evaluation results shows it.
                throw new Exception("No conditions found!");
            }

            //
            // Data sources
            var increment = 1;
            foreach (var source in specs)
            {
                var dataSource = AssembleDataSource(source, increment);
                result.DataSources.Add(dataSource);
                sources.Add(dataSource);
                var band = AssembleBand(source,
                    increment,
                    dataSource.Key);
                result.PlotBands.Add(band);
                //
                // Add a spacer band (one per plot)
                var spacer = AssembleSpacer(increment);
                result.PlotBands.Add(spacer);
                increment++;
            }

            // The check above guarantees a non-empty list here, so First cannot throw. The scan
            // keeps the earliest viewport start and the latest end, and only a strict comparison
            // replaces the current pick, so on ties the earlier source wins. Example: windows of
            // 10:00–11:00 and 09:30–10:45 give leftMost DataSrc_2 and rightMost DataSrc_1.
            var leftMost = sources.First();
            var rightMost = sources.First();

            foreach (var ds in sources)
            {
                if (ds.ViewportStartDate < leftMost.ViewportStartDate)
                    leftMost = ds;

                if (ds.ViewportEndDate > rightMost.ViewportEndDate)
                    rightMost = ds;
            }

            var commonAxis = AssembleCommonAxis(leftMost.Key, rightMost.Key);
            result.CommonXAxis = commonAxis;

            // A serialization failure is only logged: the chart is still returned, and
            // ChartSpecXml keeps its previous value.
            try
            {
                EcoConnectXmlPreprocessor prepro = new EcoConnectXmlPreprocessor();

                ChartSpecXml = prepro.SerializeChart(result);
            }
            catch (Exception ex2)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex2, "Error attempt to serialise dynamic chart failed.");
            }

            return result;
        }

        /// <summary>
        /// A spacer is a borderless band with a fixed height of 5 and no axes. One is placed after
        /// each data band to separate consecutive plots.
        /// </summary>
        private PlotBand AssembleSpacer(int increment)
        {
            var plotBand = new PlotBand();
            plotBand.Key = "Band_spc_" + increment;
            plotBand.Visibility = VisibilityType.Visible;
            plotBand.BorderThickness = 0;
            plotBand.Weight = 1;
            plotBand.IsFixedHeight = true;
            plotBand.FixedHeight = 5;
            plotBand.IsSpacer = true;

            return plotBand;
        }

        /// <summary>
        /// Builds one band holding a right-aligned, auto-scaled axis with a single plot of the
        /// condition's data and a plimsol line at its threshold. Threshold conditions are drawn as
        /// a line with circle markers. Other conditions are drawn as vertical bars, which show the
        /// accumulation interval when it is above zero.
        /// </summary>
        private PlotBand AssembleBand(DataSourceSpec spec, int increment, string dataSourceKey)
        {
            //
            // Plot
            NumericPlot plot;
            if (!spec.IsThreshold)
            {
                plot = new VerticalBarPlot()
                {
                    Key = "Plot_" + increment,
                    Visibility = VisibilityType.Visible,
                    DataSourceKey = dataSourceKey,
                    Label = spec.Label,
                    ShowAccumulationInterval = spec.AccumulationInterval > 0,
                    AccumulationIntervalSeconds = spec.AccumulationInterval,
                    AccumulationIntervalType = AccumulationIntervalModeType.Seconds,
                    LineColour = "#FF4682B4",
                    FillColour = "#FF4682B4",
                    LineThickness = 1,
                    ValidityTimePoint = ValidityTimePointType.PlotVtVsStartTime,
                    ShowAllSeries = false,
                };
            }
            else
            {
                plot = new LinePlot()
                {
                    Key = "Plot_" + increment,
                    Visibility = VisibilityType.Visible,
                    DataSourceKey = dataSourceKey,
                    Label = spec.Label,
                    LineColour = "#FF4682B4",
                    MarkerFillColour = "#FF004F61",
                    LineThickness = 1,
                    LineType = LineStyleType.Solid,
                    MarkerStyle = MarkerStyleType.Circle,
                    MarkerSize = 4,
                    ShowAllSeries = false
                };
            }

            var plimsolLine = new PlimsolLine()
            {
                Key = "Plimsol_" + increment,
            };
            // The cast applies to the interval before dividing, so this is integer division and
            // drops leftover seconds: 150 s gives 2 and 45 s gives 0.
            var minutes = (int)spec.AccumulationInterval / 60;
            // Example: an upward threshold condition with threshold 5, symbol mm and 900 s reads
            // "Value above 5mm for at least 15 mins."; the same values on any other condition read
            // "15 minute accumulation above 5mm". A null DisplayUnit throws at the Symbol read,
            // and the error surfaces through LoadEventData.
            var label = spec.IsThreshold ? "Value" : minutes + " minute accumulation";
            label += spec.IsUpDirection ? " above" : " below";
            label = label + " " + spec.Threshold + spec.DisplayUnit.Symbol;
            if (spec.IsThreshold)
            {
                label = label + " for at least " + minutes + " mins.";
            }
            plimsolLine.Label = label;
            plimsolLine.IsConstant = true;
            plimsolLine.ConstantValue = spec.Threshold;
            plimsolLine.LineColour = "#FFEAA9A9";
            // Shading follows the trigger direction: upward conditions use NormalRangeAbove and
            // downward ones use NormalRangeBelow.
            plimsolLine.PlimsolLineShading = spec.IsUpDirection
                ? PlimsolLineShadingType.NormalRangeAbove
                : PlimsolLineShadingType.NormalRangeBelow;

            // The axis is labelled in the measure's display unit, given by its quantity name and
            // UnitHelper's XML name for that unit.
            var quantity = spec.DisplayUnit.Quantity.Name;
            var unitOfMeasure = UnitHelper.XmlNameForUnit(spec.DisplayUnit);

            var axis = new NumericPlotDependentAxis()
            {
                Key = "Axis_" + increment,
                Label = spec.Label,
                AppendUnitsToLabel = true,
                AutoScale = true,
                AxisAlignment = AxisPositionType.Right,
                TickOrientation = TickPositionType.Inside,
                FontColour = "#FF4682B4",
                LineColour = "#FF4682B4",
                Quantity = quantity,
                UnitOfMeasure = unitOfMeasure

            };
            axis.Plots.Add(plot);
            axis.PlimsolLines.Add(plimsolLine);

            //
            // Plot Band
            var plotBand = new PlotBand()
            {
                Key = "Band_" + increment,
                Visibility = VisibilityType.Visible,
                BorderThickness = 0,
                Weight = 1,
                IsFixedHeight = false,
                IsSpacer = false
            };

            plotBand.Axes.Add(axis);

            return plotBand;

        }

        /// <summary>
        /// The shared time axis does not allow interaction. It takes its start from one data source
        /// and its end from another, both named by key, and both keys may name the same source.
        /// </summary>
        private CommonXAxis AssembleCommonAxis(string startDsKey, string endDsKey)
        {
            var ca = new CommonXAxis()
            {
                Key = "CommonAxis",
                TimeMarginStart = "0:1:0",
                TimeMarginEnd = "0:1:0",
                AllowInteraction = false,
                StartInitialisingDataSourceKey = startDsKey,
                EndInitialisingDataSourceKey = endDsKey
            };
            return ca;
        }

        /// <summary>
        /// A missing start or end date becomes DateTime.MinValue before ToLocalTime. A source with
        /// no evaluation start therefore sits at or near the earliest possible time and is picked
        /// as leftMost in BuildChartDef.
        /// </summary>
        private MintakaDataSource AssembleDataSource(DataSourceSpec spec, int increment)
        {
            var key = "DataSrc_" + increment;

            var result = new MintakaDataSource()
            {
                Key = key,
                ProductId = spec.ProductId,
                UseDefault = false,
                ViewportStartDate = spec.StartDate.GetValueOrDefault().ToLocalTime(),
                ViewportEndDate = spec.EndDate.GetValueOrDefault().ToLocalTime()
            };

            // A requested analysis time is set only for forecast specs that carry one; otherwise
            // the data source leaves it unset.
            if (spec.IsForecast)
            {
                if (spec.AnalysisTime != null)
                {
                    result.RequestedAnalysisTime = spec.AnalysisTime.Value.ToLocalTime();
                    result.UseAnalysisTime = true;
                }
            }

            return result;
        }


        /// <summary>
        /// Keeps the definition's condition order and takes the first evaluation result whose
        /// condition id matches; conditions with no match are skipped. The catalogue service is
        /// fetched once here and shared by every BuildDsSpec call.
        /// </summary>
        private List<DataSourceSpec> BuildDsSpecs(AlertDefinition definition,
            List<ConditionEvaluationResult> histories)
        {
            var specs = new List<DataSourceSpec>();

            var catalogueService = ServiceLocator.Current.GetInstance<IProductCatalogueService>();
            foreach (AlertCondition condition in definition.Conditions)
            {
                var match = histories.FirstOrDefault(p => p.AlertConditionId == condition.ConditionId);
                if (match is null)
                {
                    continue;
                }

                var spec = BuildDsSpec(condition, match, catalogueService);
                specs.Add(spec);
            }

            return specs;
        }

        private DataSourceSpec BuildDsSpec(AlertCondition condition,
            ConditionEvaluationResult history, IProductCatalogueService catalogueService)
        {

            var spec = new DataSourceSpec()
            {
                Label = condition.Name,
                ProductId = condition.ProductId,
                MeasureId = condition.MeasureId.GetValueOrDefault()
            };
            // A null MeasureId becomes 0 and is looked up like any other id. When no measure
            // matches, DisplayUnit stays null.
            var measure = catalogueService.AllUserMeasures().FirstOrDefault(p => p.Id == spec.MeasureId);
            spec.DisplayUnit = measure?.Units;

            // A condition counts as a forecast only when its evaluation recorded a forecast
            // analysis time.
            if (history.LastForecastAnalysisTime != null)
            {
                spec.IsForecast = true;
            }

            // Only a discriminator equal to THRESHOLD, ignoring case, selects the threshold form;
            // any other value is treated as an accumulation condition. A null TriggerIfOver means
            // downward, and a null threshold or delay becomes 0.
            spec.IsThreshold = condition.Discriminator.Equals("THRESHOLD", StringComparison.OrdinalIgnoreCase);
            spec.IsUpDirection = condition.TriggerIfOver.GetValueOrDefault();
            spec.Threshold = condition.Threshold.GetValueOrDefault();
            spec.AccumulationInterval = condition.DelayInSeconds.GetValueOrDefault();

            // A missing start or end marks the spec as in error, but the null dates are still
            // copied into StartDate and EndDate.
            if (history.LastEvalStart is null ||
                history.LastEvalEnd is null)
            {
                spec.HasError = true;
            }
            spec.StartDate = history.LastEvalStart;
            spec.EndDate = history.LastEvalEnd;
            spec.AnalysisTime = history.LastForecastAnalysisTime;

            return spec;
        }

        /// <summary>
        /// Both retrievals delegate to EcoConnectAlertUserService, and their exceptions reach the
        /// catch in LoadEventData when awaited.
        /// </summary>
        private Task<AlertEvent> RetrieveEvent(long eventId)
        {
            return EcoConnectAlertUserService.GetAlertEvent(eventId);
        }

        private Task<AlertDefinition> RetrieveAlertDef(long alertDefinitionId)
        {
            return EcoConnectAlertUserService.GetAlertDefinition(alertDefinitionId);
        }

        #endregion
    }
}
