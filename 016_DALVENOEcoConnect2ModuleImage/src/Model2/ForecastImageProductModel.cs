/*
 * Builds and holds the forecast outlines of one image product, then queues their images for
 * download. SetProductOutline clears the previous state and turns each forecast series into an
 * ImageForecast whose images start as loading placeholders sorted by validity time. It then picks
 * either the requested forecast or the newest one as the current series and raises the loaded
 * event. StartImageConnection queues the current forecast's images in validity order. GetImages
 * instead collects the images from every forecast that are valid at one time and queues them
 * newest analysis first. Both fill the shared PendingDownloads queue and then call
 * AsyncGetNextImage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EcoConnectProductSvc.Models;

namespace DALVENO.EcoConnect2.Module.Image.Model2
{
    public class ForecastImageProductModel : ImageProductModel
    {
        /// <summary>
        /// Every forecast built from the last outline; cleared in place on each new outline.
        /// </summary>
        private List<ImageForecast> _allForecasts = new List<ImageForecast>();
        /// <summary>
        /// The forecast chosen as current by the last selection, either the newest or the requested
        /// one.
        /// </summary>
        private ImageForecast _latestForecast;

        public List<ImageForecast> AllForecasts
        {
            get { return _allForecasts; }
            set
            {
                _allForecasts = value;
                OnPropertyChanged("AllForecasts");
            }
        }

        public ImageForecast LatestForecast
        {
            get { return _latestForecast; }
            // Unlike AllForecasts, setting this raises no change notification.
            set { _latestForecast = value; }
        }

        public ImageForecast CurrentForecast { get; set; }

        public override void SetDefaultImageSeries()
        {
            // This picks the newest analysis, e.g. 12:00 over 00:00 when two forecasts share a
            // day. An empty list gives null, and the null-conditionals below then leave
            // CurrentImageSeries and CurrentForecast null.
            _latestForecast = _allForecasts.OrderByDescending(p => p.AnalysisTime).FirstOrDefault();
            // Within one forecast every image shares the analysis time, so images are labelled by
            // validity time instead.
            _latestForecast?.SeriesImages.ToList().ForEach(i => i.SetDescription(i.ValidityDateTime));
            CurrentImageSeries = _latestForecast?.SeriesImages;
            CurrentForecast = _latestForecast;
        }

        public override void GetImages(DateTime validityTime)
        {
            // DateTime equality compares ticks only, so an image matches only if its validity time
            // is exactly validityTime.
            var allImages = new List<ImageItemModel>();
            foreach (var imageForecast in _allForecasts)
                allImages.AddRange(imageForecast.SeriesImages.Where(i => i.ValidityDateTime == validityTime));
            
            // All gathered images share one validity time, so each is labelled by its forecast's
            // analysis time to tell them apart.
            allImages.ForEach(i => i.SetDescription(i.AnalysisTime));
            CurrentImageSeries = new System.Collections.ObjectModel.ObservableCollection<ImageItemModel>(allImages);

            // The queue is cleared so that only this time slice is downloaded.
            PendingDownloads.Clear();
            // Newest analysis is queued first, so it loads before older runs.
            allImages.OrderByDescending(i => i.AnalysisTime).ToList().ForEach(AddImageToPendingDownloads);

            AsyncGetNextImage();
        }

        private void SetSpecificForecast(ImageProduct imageProduct)
        {
            // SingleOrDefault throws if two series match; SetProductOutline lets that escape to
            // its caller. The requested time goes through ToUniversalTime first, which shifts
            // Local and Unspecified values and leaves Utc ones unchanged.
            var matchingForecast = imageProduct.ForecastSeries.SingleOrDefault(
                f => f.AnalysisTime.Equals(RequestedAnalysisTime.ToUniversalTime()) && f.ForecastId == RequestedForecastId);

            if (matchingForecast != null)
            {
                // A fresh ImageForecast is built here, so CurrentForecast is a different object
                // from the matching entry already in AllForecasts.
                var newForecast = BuildNewForecastOutline(matchingForecast);
                _latestForecast = newForecast;
                CurrentImageSeries = newForecast.SeriesImages;
                CurrentForecast = _latestForecast;
            }
            else
            {
                // Status is set to Error, but SetProductOutline still raises the loaded event
                // afterwards.
                Status = ModelStatus.Error;
                StatusMessage = "Empty product outline retrieved.";
            }
        }

        public override void SetProductOutline(ImageProduct productOutline)
        {
            // State is reset before the null check, so a failed load leaves no forecasts from the
            // previous product.
            Status = ModelStatus.Loading;
            StatusMessage = "Loading.";
            AllForecasts.Clear();
            LatestForecast = null;
            CurrentForecast = null;

            if (productOutline == null)
            {
                Status = ModelStatus.Error;
                StatusMessage = "Empty product outline retrieved.";
                // The event is raised on failure too, so listeners learn that loading has
                // finished.
                RaiseModelLoadedEvent();
                return;
            }

            foreach (var forecastImageSeries in productOutline.ForecastSeries.Select(BuildNewForecastOutline))
                AllForecasts.Add(forecastImageSeries);

            // Selection runs only after AllForecasts is filled, because SetDefaultImageSeries
            // chooses from that list.
            if (RetrievalMode == RetrievalModeType.SpecificForecast)
                SetSpecificForecast(productOutline);
            else
                SetDefaultImageSeries();

            RaiseModelLoadedEvent();
        }

        /// <summary>
        /// Copies the series metadata and creates one loading-state item per image summary, with
        /// each item carrying the forecast's analysis time. Items are sorted by validity ascending;
        /// summaries at 06:00, 00:00 and 03:00 end up as 00:00, 03:00, 06:00.
        /// </summary>
        private ImageForecast BuildNewForecastOutline(ImageForecastSeries fis)
        {
            var newForecast = new ImageForecast
            {
                ForecastId = fis.ForecastId,
                AnalysisTime = fis.AnalysisTime,
                DataStart = fis.DataStart,
                DataEnd = fis.DataEnd
            };
            
            var thisImageSeries = new List<ImageItemModel>();
            foreach (var imageSummary in fis.ImageSummaries)
            {
                var itemModel = new ImageItemModel(imageSummary.ValidityTime)
                {
                    ImageId = imageSummary.ImageId,
                    AnalysisTime = newForecast.AnalysisTime
                };
                itemModel.SetToLoadingState();
                thisImageSeries.Add(itemModel);
            }
            thisImageSeries.OrderBy(p => p.ValidityDateTime).ToList().ForEach(p => { newForecast.SeriesImages.Add(p); });
            return newForecast;
        }

        public override void StartImageConnection()
        {
            // The queue is rebuilt from scratch. With no current forecast it stays empty, and
            // AsyncGetNextImage is still called.
            PendingDownloads.Clear();

            if (CurrentForecast != null)
            {
                CurrentForecast.SeriesImages
                    .OrderBy(p => p.ValidityDateTime)
                    .ToList().ForEach(AddImageToPendingDownloads);
            }

            AsyncGetNextImage();
        }

        public override string GetDebugText()
        {
            var sb = new StringBuilder();

            // In the error state only the status message is reported, not the forecasts.
            if (Status == ModelStatus.Error)
            {
                sb.AppendLine("Error: " + StatusMessage);
                return sb.ToString();
            }

            sb.AppendLine("No error.  Found " + AllForecasts.Count + " forecasts:");
            foreach (var forecast in AllForecasts)
            {
                sb.AppendLine(
                    " - Forecast: ID = " +
                    forecast.ForecastId +
                    ", AT = " + forecast.AnalysisTime +
                    "\n   DStart = " + forecast.DataStart +
                    "' DEnd =  " + forecast.DataEnd +
                    ".\n   " + forecast.SeriesImages.Count +
                    " images:");

                foreach (var img in forecast.SeriesImages)
                    sb.AppendLine("   - " + img.ImageId + ", VT: " +
                                  img.ValidityDateTime.ToLocalTime());
            }

            return sb.ToString();
        }
    }
}
