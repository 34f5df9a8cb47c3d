/*
 * Holds the per-plot settings used to turn tuple series into screen elements and to redo their
 * layout, reading the scales, unit converter and thinning options from the owning plot control.
 * ConvertTupleList creates elements with converted, optionally accumulated values but no screen
 * positions. ResampleTupleList or UpdateDataForAccumulateUp then assigns positions and visibility
 * in place. RequiresPrepare and UpdateLastPrepare form a change check: callers test before
 * rebuilding and record afterwards, so a rebuild happens only when the prepare time advances or
 * the session unit converter changes.
 */
using System.Linq;
using EcChartDefinition.Resources;
using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Conversion;
using ChartViewer.Components.DependentAxis;
using ChartViewer.Components.CommonTimeAxis;
namespace ChartViewer.Components.Plot
{
    public class RenderReferenceParams
    {
        private BasePlotCtrl _owner;
        
        public RenderElementCollectionType ShowAllRECType { get; set; } = RenderElementCollectionType.Multiple;

        public double YOverride { get; set; } = Double.NaN;

        /// <summary>
        /// Minimum on-screen spacing used by distance thinning; half of it also pulls the right
        /// boundary inward. Default 5.
        /// </summary>
        public double CurrentElementPerimeter { get; set; } = 5;

        public DateTime CurrentPrepareTime { get; set; } = DateTime.MinValue;

        private DateTime _lastPrepareTime = DateTime.MinValue;
        private UnitConverter _lastValueConverter;

        public RenderReferenceParams(BasePlotCtrl owner)
        {
            _owner = owner;
        }

        public UnitConverter ValueConverter => _owner.SessionUnitConverter;

        public IDependentScaleConverter DependentScale => _owner.DependentScale;

        public ICommonTimeScaleConverter CommonScale => _owner.CommonScale;

        public DateTime? StartDateOverride { get; set; }

        public DateTime? EndDateOverride { get; set; }

        public double XPosOffset { get; set; } = 0;


        public bool EnableThinning => _owner.EnableThinning;

        public bool UseAccumulation { get; set; } = false;

        /// <summary>
        /// True when CurrentPrepareTime has moved past the time recorded by UpdateLastPrepare, or
        /// when the owner's converter compares unequal to the recorded one; the recorded converter
        /// starts null, so a present converter makes the first check true.
        /// </summary>
        public bool RequiresPrepare()
        {
            if (CurrentPrepareTime > _lastPrepareTime)
                return true;
            if (_lastValueConverter != ValueConverter)
                return true;
            return false;
        }

        public void UpdateLastPrepare()
        {
            _lastPrepareTime = CurrentPrepareTime;
            _lastValueConverter = ValueConverter;
        }

        public PlotRenderElementSeries ConvertTupleList(TupleSeries sourceSeries, bool convertUnits = true)
        {
            var series = new PlotRenderElementSeries();

            // Running total for UseAccumulation, taken after unit conversion: converted values 2,
            // 3, 4 become 2, 5, 9.
            double accTotal = 0;
            foreach (var tuple in sourceSeries.Tuples)
            {
                if (tuple != null && IsInScaleRange(tuple.ValidityTime))
                {
                    var element = new PlotRenderElement
                    {
                        DisplayValue = tuple.Value,
                        DisplayTime = tuple.ValidityTime,
                        ValidForDisplay = true
                    };

                    if (convertUnits)
                    {
                        element.DisplayValue = ValueConverter?.Convert(element.DisplayValue) ?? element.DisplayValue;
                    }

                    if (UseAccumulation)
                    {
                        accTotal += element.DisplayValue;
                        element.DisplayValue = accTotal;
                    }
                    series.Elements.Add(element);
                }
            }
            series.AnalysisTime = sourceSeries.AnalysisTime;
            return series;
        }

        public bool IsInScaleRange(DateTime validityTime)
        {
            // Climatology mode accepts every time, ignoring both the date overrides and the scale
            // range; otherwise all four bounds are inclusive.
            if (CommonScale.ClimatologyMode)
                return true;
            if (StartDateOverride != null && validityTime < StartDateOverride)
                return false;
            if (EndDateOverride != null && validityTime > EndDateOverride)
                return false;
            if (validityTime >= CommonScale.ScaleConverterMinimum && validityTime <= CommonScale.ScaleConverterMaximum)
                return true;
            return false;
        }

        public void ResampleTupleList(PlotRenderElementSeries series, bool needThinning = true)
        {
            double? prevX = null;
            // Points past this x, half a perimeter inside the scale's right end, are hidden by
            // distance thinning.
            var rightBoundary = CommonScale.ValueToScreenOffset(CommonScale.ScaleConverterMaximum) - CurrentElementPerimeter / 2;
            var eleCount = -1;
            DateTime? prevTime = null;
            var valuesLastInterval = new List<double>();
            // Elements are visited in time order, but the changes land on the same objects, so the
            // series keeps its own order.
            foreach(var element in series.Elements.OrderBy(e => e.DisplayTime))
            {
                if (!IsInScaleRange(element.DisplayTime))
                {
                    element.ValidForDisplay = false;
                    continue;
                }



                var xPos = Math.Round(CommonScale.ValueToScreenOffset(element.DisplayTime), 4) + XPosOffset;
                if (_owner.EnableThinning && needThinning)
                {
                    switch (_owner.ThinningType)
                    {
                        case ThinningType.ByFrequency:
                            // eleCount starts at -1, so the first in-range element gets 0 and is
                            // kept; with frequency 3 the 1st, 4th and 7th are kept and the rest
                            // hidden.
                            eleCount++;
                            if (eleCount % _owner.ThinningFrequency == 0)
                                break;
                            element.ValidForDisplay = false;
                            continue;

                        case ThinningType.ByTimeInterval:
                        {
                            var hours = _owner.ThinningTimeIntervalInHours;
                            // A zero interval leaves every point visible and unaggregated.
                            if (hours.Equals(0))
                                break;

                            var firstTime = prevTime == null;
                            if(prevTime == null)
                                prevTime = element.DisplayTime;

                            // Hidden points leave their values in this list, so the next shown
                            // point carries the aggregate of every value since the last shown one,
                            // its own included.
                            valuesLastInterval.Add(element.DisplayValue);

                            if (!firstTime)
                            {
                                var sub = (element.DisplayTime - prevTime.Value);
                                // Example with a 6-hour interval, Mean, and values 1, 3, 5, 7 at
                                // hours 0, 2, 4, 6: hour 0 shows 1, hours 2 and 4 are hidden, hour
                                // 6 shows 5, the mean of 3, 5 and 7.
                                if (Math.Abs(sub.TotalHours) < _owner.ThinningTimeIntervalInHours)
                                {
                                    element.ValidForDisplay = false;
                                    continue;
                                }
                            }

                            double newVal = 0;
                            switch (_owner.ThinningCalcMethod)
                            {
                                case ThinningCalculationMethod.Mean:
                                    newVal = valuesLastInterval.Average();
                                    break;

                                case ThinningCalculationMethod.Median:
                                    newVal = GetMedianValue(valuesLastInterval);
                                    break;

                                case ThinningCalculationMethod.Max:
                                    newVal = valuesLastInterval.Max();
                                    break;

                                case ThinningCalculationMethod.Min:
                                    newVal = valuesLastInterval.Min();
                                    break;

                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                            // DisplayValue is overwritten in place, so a later resample of the
                            // same series works from these aggregated values.
                            element.DisplayValue = newVal;
                            prevTime = element.DisplayTime;
                            valuesLastInterval.Clear();
                            break;
                        }

                        case ThinningType.ByDistance:
                            if (prevX != null)
                            {
                                // With perimeter 5, points at x 0, 3, 6, 8, 12 keep 0, 6 and 12;
                                // the first kept point is not tested against the right boundary.
                                if (xPos < prevX + CurrentElementPerimeter || xPos > rightBoundary)
                                {
                                    element.ValidForDisplay = false;
                                    continue;
                                }
                            }
                            prevX = xPos;
                            break;
                    }
                }

                // Only shown points reach here; hidden ones keep their previous screen
                // coordinates.
                element.RenderYPos = !double.IsNaN(YOverride) ? YOverride : DependentScale.ValueToScreenOffset(element.DisplayValue);
                element.ValidForDisplay = true;
                element.RenderXPos = xPos;
            }
        }

        /// <summary>
        /// Shows only every accumulateNumber-th element and adds to it the values of the hidden
        /// ones before it: with 3 and values 1, 2, 3, 4, the third shows 6 and the fourth stays
        /// hidden. A zero accumulateNumber makes the modulo throw.
        /// </summary>
        public void UpdateDataForAccumulateUp(PlotRenderElementSeries series, int accumulateNumber)
        {
            var count = 0;
            double accValue = 0;
            foreach (var element in series.Elements)
            {
                count++;
                if (count % accumulateNumber != 0)
                {
                    element.ValidForDisplay = false;
                    accValue += element.DisplayValue;
                    continue;
                }

                element.ValidForDisplay = true;
                element.DisplayValue += accValue;
                element.RenderYPos = !double.IsNaN(YOverride) ? YOverride : DependentScale.ValueToScreenOffset(element.DisplayValue);
                accValue = 0;
            }
        }

        /// <summary>
        /// Odd counts take the middle value and even counts average the two middle ones: 1, 3, 5, 7
        /// gives 4.
        /// </summary>
        private static double GetMedianValue(List<double> values)
        {
            double result;
            var count = values.Count;
            var orderedValues = values.OrderBy(v => v).ToList();
            if (count % 2 != 0)
            {
                result = orderedValues[count / 2];
            }
            else
            {
                result = (orderedValues[(count / 2) - 1] + orderedValues[count / 2]) / 2;
            }

            return result;
        }
    }
}
