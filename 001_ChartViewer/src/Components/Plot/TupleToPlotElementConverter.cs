/*
 * Converts a tuple series straight into positioned plot elements, computing screen x, converted
 * value and screen y in one pass from the scales and converter it is given. ConvertTupleList keeps
 * every in-range tuple visible. ConvertAndThinTupleList also hides tuples that lie within one
 * element perimeter of the last kept one or past the right edge. Tuples outside the time scale or
 * the optional date overrides produce no element, and thinning follows the order in which the
 * tuples arrive.
 */
using System;
using ChartViewer.Components.DependentAxis;
using CommonElements.UnitOfMeasure.Conversion;
using ChartViewer.Components.CommonTimeAxis;


namespace ChartViewer.Components.Plot
{
    public class TupleToPlotElementConverter
    {
        public IDependentScaleConverter DependentScale { get; set; }
        public ICommonTimeScaleConverter CommonScale { get; set; }


        public UnitConverter ValueConverter { get; set; }

        public DateTime? StartDateOverride { get; set; }

        public DateTime? EndDateOverride { get; set; }


        /// <summary>
        /// When not NaN, every element gets this y instead of one mapped from its value.
        /// </summary>
        public double YOverride { get; set; } = Double.NaN;

        public double XPosOffset { get; set; } = 0;

        public DateTime LastMajorUpdate { get; set; } = DateTime.MinValue;

        public TupleToPlotElementConverter(IDependentScaleConverter dependentScale, ICommonTimeScaleConverter commonScale, UnitConverter valueConverter)
        {
            DependentScale = dependentScale;
            CommonScale = commonScale;
            ValueConverter = valueConverter;
        }

        /// <summary>
        /// The returned series has no AnalysisTime set, and every element keeps the default visible
        /// flag.
        /// </summary>
        public PlotRenderElementSeries ConvertTupleList(TupleSeries sourceSeries)
        {
            var series = new PlotRenderElementSeries();
            foreach (var tuple in sourceSeries.Tuples)
            {
                if (IsInRange(tuple))
                {
                    if (StartDateOverride != null && tuple.ValidityTime < StartDateOverride)
                        continue;
                    if (EndDateOverride != null && tuple.ValidityTime > EndDateOverride)
                        continue;

                    // Screen x is rounded to 4 decimals before the offset is added, the same as in
                    // RenderReferenceParams.ResampleTupleList.
                    var x = Math.Round(CommonScale.ValueToScreenOffset(tuple.ValidityTime), 4) + XPosOffset;
                    // A null converter leaves the value unconverted.
                    var v = ValueConverter?.Convert(tuple.Value) ?? tuple.Value;
                    var y = !double.IsNaN(YOverride) ? YOverride : DependentScale.ValueToScreenOffset(v);

                    var element = new PlotRenderElement
                    {
                        DisplayValue = v,
                        RenderXPos = x,
                        DisplayTime = tuple.ValidityTime,
                        RenderYPos = y
                    };
                    series.Elements.Add(element);
                }
            }
            return series;
        }

        public PlotRenderElementSeries ConvertAndThinTupleList(TupleSeries sourceSeries, double elementPerimeter)
        {
            // Starting half a perimeter left of zero means the first kept point needs an x of at
            // least half a perimeter: with perimeter 10, x 3 is hidden and x 5 is kept.
            var last = -elementPerimeter / 2;
            var rightBoundary = CommonScale.ValueToScreenOffset(CommonScale.ScaleConverterMaximum) - elementPerimeter / 2;
            var series = new PlotRenderElementSeries();
            series.AnalysisTime = sourceSeries.AnalysisTime;
            foreach (var tuple in sourceSeries.Tuples)
            {
                if (IsInRange(tuple))
                {
                    if (StartDateOverride != null && tuple.ValidityTime < StartDateOverride)
                        continue;
                    if (EndDateOverride != null && tuple.ValidityTime > EndDateOverride)
                        continue;

                    var x = Math.Round(CommonScale.ValueToScreenOffset(tuple.ValidityTime), 4) + XPosOffset;
                    var valid = true;
                    // Hidden tuples still become elements with full coordinates but do not move
                    // the last kept position; with perimeter 10 and x 5, 12, 16, 30, the kept
                    // points are 5, 16 and 30.
                    if (x < last + elementPerimeter || x > rightBoundary)
                    {
                        valid = false;
                    }
                    else
                    {
                        last = x;
                    }
                    var v = ValueConverter?.Convert(tuple.Value) ?? tuple.Value;
                    var y = !double.IsNaN(YOverride) ? YOverride : DependentScale.ValueToScreenOffset(v);
                    var element = new PlotRenderElement
                    {
                        DisplayValue = v,
                        RenderXPos = x,
                        DisplayTime = tuple.ValidityTime,
                        RenderYPos = y,
                        ValidForDisplay = valid
                    };
                    series.Elements.Add(element);
                }
            }
            return series;
        }

        protected bool IsInRange(Tuple tuple)
        {
            // Climatology mode skips the scale range check; unlike
            // RenderReferenceParams.IsInScaleRange, the callers here still apply the date
            // overrides afterwards.
            if (CommonScale.ClimatologyMode)
                return true;
            if (tuple != null &&
                tuple.ValidityTime >= CommonScale.ScaleConverterMinimum &&
                tuple.ValidityTime <= CommonScale.ScaleConverterMaximum)
                return true;
            return false;
        }
    }
}
