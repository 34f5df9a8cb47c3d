/*
 * Models for image products: an ImageProduct holds a date range, a list of forecast series and a
 * list of image summaries. Each ImageForecastSeries holds its own analysis time, data range and
 * image summaries. An ImageSummary identifies one image by its id, its validity and observation
 * times, and its position in a list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EcoConnectProductSvc.Models
{
    public class ImageProduct
    {
        [DataMember(Name = "productId")]
        public long ProductId { get; set; }

        [DataMember(Name = "forecastSeries")]
        public List<ImageForecastSeries> ForecastSeries { get; set; }

        [DataMember(Name = "startDate")]
        public DateTime StartDate { get; set; }

        [DataMember(Name = "endDate")]
        public DateTime EndDate { get; set; }

        [DataMember(Name = "imageSummaries")]
        public List<ImageSummary> ImageSummaries { get; set; }
    }

    public class ImageForecastSeries
    {
        public long ForecastId { get; set; }
        public DateTime AnalysisTime { get; set; }
        public DateTime DataStart { get; set; }
        public DateTime DataEnd { get; set; }
        public List<ImageSummary> ImageSummaries { get; set; }
    }

    public class ImageSummary
    {
        [DataMember(Name = "imageId")]
        public long ImageId { get; set; }

        [DataMember(Name = "validityTime")]
        public DateTime ValidityTime { get; set; }

        [DataMember(Name = "listIndex")]
        public int ListIndex { get; set; }

        [DataMember(Name = "observationTime")]
        public DateTime ObservationTime { get; set; }
    }
}
