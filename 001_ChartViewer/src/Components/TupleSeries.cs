using System;
using System.Collections.Generic;

namespace ChartViewer.Components
{
    /// <summary>
    /// A series of values of one data source: one forecast run, or the observations.
    /// </summary>
    public class TupleSeries
    {
        public long SeriesId { get; set; }
        public List<Tuple> Tuples { get; set; } = new List<Tuple>();
        public DateTime AnalysisTime { get; set; }
        public DateRange CurrentExtent { get; set; }
        public IDataSource DataSource { get; set; }
        public bool IsForecast { get; set; }
    }
}
