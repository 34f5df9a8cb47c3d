using System;

namespace ChartViewer.Components
{
    /// <summary>
    /// One value of a data series at its validity time.
    /// </summary>
    public class Tuple
    {
        public DateTime ValidityTime { get; set; }
        public double Value { get; set; }

        /// <summary>
        /// The analysis time of the run the value came from, where it differs from its series'.
        /// </summary>
        public DateTime? AnalysisTime { get; set; }

        // Equal values at equal times are one value, so merging a series loaded again adds nothing twice.
        public override bool Equals(object obj) => obj is Tuple t && t.ValidityTime == ValidityTime && t.Value.Equals(Value);

        public override int GetHashCode() => HashCode.Combine(ValidityTime, Value);
    }
}
