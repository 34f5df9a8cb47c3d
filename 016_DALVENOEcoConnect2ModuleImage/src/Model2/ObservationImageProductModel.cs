/*
 * Turns a product outline into a time-ordered series of observation images and queues them for
 * download in that order. SetProductOutline keeps only the summaries whose observation time, in
 * UTC, lies inside the viewport. It refills SeriesImages with them and makes that same collection
 * the current series before raising the loaded event. StartImageConnection then queues every
 * series item, earliest first, and starts the download chain.
 */
namespace DALVENO.EcoConnect2.Module.Image.Model2
{
  using EcoConnectProductSvc.Models;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;

  public class ObservationImageProductModel : ImageProductModel
  {

    private ObservableCollection<ImageItemModel> _seriesImages = new ObservableCollection<ImageItemModel>();

    public ObservableCollection<ImageItemModel> SeriesImages
    {
      get { return _seriesImages; }
      set
      {
        _seriesImages = value;
        OnPropertyChanged("SeriesImages");
      }
    }

    public override void SetDefaultImageSeries()
    {
      // Shares the collection instance, so clearing either CurrentImageSeries or SeriesImages
      // empties both.
      CurrentImageSeries = SeriesImages;
    }

    public override void SetProductOutline(EcoConnectProductSvc.Models.ImageProduct productOutline)
    {
      ImageProduct product = productOutline;
      if(product == null)
      {
        // The loaded event is still raised on error, so listeners learn that loading has ended.
        Status = ModelStatus.Error;
        StatusMessage = "Empty product outline retrieved.";
        RaiseModelLoadedEvent();
        return;
      }

      var imageItemList = new List<ImageItemModel>();

      // A null summary list yields an empty series, reported as a normal load.
      if (product.ImageSummaries != null)
      {
        foreach (ImageSummary summary in product.ImageSummaries)
        {
          // only keep the data for the specified range
          if (summary.ObservationTime.ToUniversalTime() >= ViewportStart)
          {
            if (summary.ObservationTime.ToUniversalTime() <= ViewportEnd)
            {
              var item = new ImageItemModel(summary.ObservationTime);
              item.SetToLoadingState();
              item.ImageId = summary.ImageId;
              imageItemList.Add(item);
            }
          }
        }
      }

      // The existing collection is cleared and refilled rather than replaced, so bindings to it
      // see the new items.
      SeriesImages.Clear();
      imageItemList.OrderBy(p => p.ValidityDateTime).ToList().ForEach(p => SeriesImages.Add(p));


      SetDefaultImageSeries();
      RaiseModelLoadedEvent();
    }

    public override void StartImageConnection()
    {
      PendingDownloads.Clear();
      // Earliest images are queued first, so GetNextPendingDownload fetches them in time order.
      _seriesImages.OrderBy(p => p.ValidityDateTime).ToList().ForEach(AddImageToPendingDownloads);

      AsyncGetNextImage();
    }
  }
}
