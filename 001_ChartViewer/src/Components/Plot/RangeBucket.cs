/*
 * Maps values to coloured, labelled ranges. RangeBucketList builds its buckets from swatch range
 * definitions and returns the first bucket holding a value. Before each test it converts the value
 * into that bucket's unit when both units are known. A value that matches no bucket gets one
 * shared bucket with a transparent brush and no label.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using CommonElements.UnitOfMeasure;
using CommonElements.UnitOfMeasure.Unit;
using EcChartDefinition.Plot;
using EcChartDefinition.Resources;

namespace ChartViewer.Components.Plot
{
    /// <summary>
    /// A named value range and the colour its values are drawn in.
    /// </summary>
    public class RangeBucket
    {
        public string Label { get; set; }
        public Brush Brush { get; set; } = Brushes.Transparent;
        public double LowerLimit { get; set; }
        public ComparisonType LowerLimitComparisonType { get; set; }
        public double UpperLimit { get; set; }
        public ComparisonType UpperLimitComparisonType { get; set; }
        /// <summary>
        /// Null when the definition gives no unit; values are then compared without conversion.
        /// </summary>
        public IUnit Unit { get; set; }

        public static RangeBucket BuildFromRangeItem(SwatchColourValueRange item)
        {
            return new RangeBucket
            {
                Label = item.Label,
                Brush = new SolidColorBrush(item.SwatchColorInColor),
                LowerLimit = item.LowerLimit,
                LowerLimitComparisonType = item.LowerLimitComparisonType,
                UpperLimit = item.UpperLimit,
                UpperLimitComparisonType = item.UpperLimitComparisonType,
                Unit = string.IsNullOrWhiteSpace(item.UnitsOfMeasure) ? null : UnitHelper.FindUnitByXmlName(item.UnitsOfMeasure)
            };
        }

        public bool Contains(double value)
        {
            // Both limits must pass. For example, lower 10 with a non-LT comparison and upper 20
            // with LT holds 10 and 19.9 but not 20.
            return Compare(value, LowerLimit, LowerLimitComparisonType) && Compare(value, UpperLimit, UpperLimitComparisonType);
        }

        private static bool Compare(double value, double limit, ComparisonType type)
        {
            // LT tests strictly less than; every other comparison type tests greater than or
            // equal.
            return type == ComparisonType.LT ? value < limit : value >= limit;
        }
    }

    public class RangeBucketList
    {
        /// <summary>
        /// Shared by every list and every miss, so changing its properties changes what all misses
        /// return.
        /// </summary>
        private static readonly RangeBucket NoBucket = new RangeBucket();

        public List<RangeBucket> Buckets { get; } = new List<RangeBucket>();

        public void BuildBucketList(List<SwatchColourValueRange> ranges)
        {
            // Cleared first, so a rebuild replaces the buckets rather than appending.
            Buckets.Clear();
            Buckets.AddRange(ranges.Select(RangeBucket.BuildFromRangeItem));
        }

        /// <summary>
        /// The first bucket holding the value (converted from its unit to the bucket's), or a
        /// transparent one.
        /// </summary>
        public RangeBucket GetBucketForValue(double value, IUnit valueUnit)
        {
            foreach (var bucket in Buckets)
            {
                // The conversion is made per bucket, so buckets may use different units; when
                // either unit is null the raw value is tested.
                var converted = bucket.Unit != null && valueUnit != null ? valueUnit.GetConverterTo(bucket.Unit).Convert(value) : value;
                // Buckets are tested in definition order, so with overlapping ranges the earlier
                // one wins.
                if (bucket.Contains(converted))
                    return bucket;
            }
            return NoBucket;
        }
    }
}
