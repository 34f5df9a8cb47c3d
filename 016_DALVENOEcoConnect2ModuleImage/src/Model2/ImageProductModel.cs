/*
 * Holds one image product's metadata, time windows and image series for binding, and drives a
 * one-at-a-time image download queue. Loading starts by setting a viewport and asking the data
 * provider for the product outline. A subclass then turns that outline into image items in
 * SetProductOutline and queues them in StartImageConnection. AsyncGetNextImage marks the next idle
 * queued item as loading and requests its data, and SetImage fills that item, builds its thumbnail
 * and requests the following one, so downloads run as a chain. The queue is guarded by a single
 * lock shared by all instances.
 */
namespace DALVENO.EcoConnect2.Module.Image.Model2
{
  using Dalveno.EcoConnect.EcoConnectCommonComponents.ViewModels;
  using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Collections.ObjectModel;
  using Dalveno.EcoConnect2.ECCommonProduct.Model;
  using EcoConnectProductSvc.Models;
  using EcoConnectImageSvc.Models;
  using System.Text;

  public class ImageProductModel : NotifyPropertyChanged
  {
    /// <summary>
    /// Static, so every product model in the process takes the same lock for queue access, not one
    /// lock per instance.
    /// </summary>
    private static readonly object Locker = new object();

    public enum ModelStatus
    {
      Loading,
      UpToDate,
      Error
    }

    private long _productId;
    private DateTime _dataStart;
    private DateTime _dataEnd;
    private string _externalProductId;
    private string _name;
    private string _description;
    private long _refreshIntervalSeconds;
    private long _initialExtentSeconds;
    private long _ingestFrequencySeconds;
    private long _scrollIncrementSeconds;
    private IImageProductDataProvider _dataProvider; 
    private bool _enableLocalCache;
    private ModelStatus _status;
    private string _statusMessage = "";
    private ObservableCollection<ImageItemModel> _currentImageSeries = new ObservableCollection<ImageItemModel>();
    private ObservableCollection<ImageItemModel> _imagesAtSpecificTime = new ObservableCollection<ImageItemModel>();
    private DateTime _viewportStart;
    private DateTime _viewportEnd;
    private string _productClass;

    public delegate void ModelLoadedHandler();

    /// <summary>
    /// Items waiting for data. An item stays here while its request is in flight (IsLoading true)
    /// and leaves only through RemoveImageFromPendingDownloads or a clear.
    /// </summary>
    protected List<ImageItemModel> PendingDownloads{ get; set; } = new List<ImageItemModel>();

    public ImageProductModel()
    {
      RetrievalMode = RetrievalModeType.None;
    }

    public IImageProductDataProvider DataProvider
    {
      get { return _dataProvider; }
      set { _dataProvider = value; }
    }

    public bool EnableLocalCache
    {
      get { return _enableLocalCache; }
      set
      {
        _enableLocalCache = value;
        OnPropertyChanged("EnableLocalCache");
      }
    }

    public ObservableCollection<ImageItemModel> CurrentImageSeries
    {
        get { return _currentImageSeries; }
        set
        {
            _currentImageSeries = value;
            OnPropertyChanged("CurrentImageSeries");
        }
    }

    public ObservableCollection<ImageItemModel> ImagesAtSpecificTime
    {
        get { return _imagesAtSpecificTime; }
        set
        {
            // Assigning the same collection again raises no change notification.
            if (_imagesAtSpecificTime == value)
            {
                return;
            }

            _imagesAtSpecificTime = value;
            OnPropertyChanged("ImagesAtSpecificTime");
        }
    }

    public long ProductId
    {
      get { return _productId; }
      set
      {
        _productId = value;
        OnPropertyChanged("ProductId");
      }
    }
    public DateTime DataStart
    {
      get { return _dataStart; }
      set
      {
        _dataStart = value;
        OnPropertyChanged("DataStart");
      }
    }
    public DateTime DataEnd
    {
      get { return _dataEnd; }
      set
      {
        _dataEnd = value;
        OnPropertyChanged("DataEnd");
      }
    }

    public DateTime ViewportStart
    {
      get { return _viewportStart; }
      set
      {
        _viewportStart = value;
        OnPropertyChanged("ViewportStart");
      }
    }

    public DateTime ViewportEnd
    {
      get { return _viewportEnd; }
      set
      {
        _viewportEnd = value;
        OnPropertyChanged("ViewportEnd");
      }
    }
    
    public string Name
    {
      get { return _name; }
      set
      {
        _name = value;
        OnPropertyChanged("Name");
      }
    }
    public string ExternalProductId
    {
      get { return _externalProductId; }
      set
      {
        _externalProductId = value;
        OnPropertyChanged("ExternalProductId");
      }
    }
    public string Description
    {
      get { return _description; }
      set
      {
        _description = value;
        OnPropertyChanged("Description");
      }
    }

    public long RefreshIntervalSeconds
    {
      get { return _refreshIntervalSeconds; }
      set
      {
        _refreshIntervalSeconds = value;
        OnPropertyChanged("RefreshIntervalSeconds");
      }
    }
    public long InitialExtentSeconds
    {
      get { return _initialExtentSeconds; }
      set
      {
        _initialExtentSeconds = value;
        OnPropertyChanged("InitialExtentSeconds");
      }
    }
    public long IngestFrequencySeconds
    {
      get { return _ingestFrequencySeconds; }
      set
      {
        _ingestFrequencySeconds = value;
        OnPropertyChanged("IngestFrequencySeconds");
      }
    }
    public long ScrollIncrementSeconds
    {
      get { return _scrollIncrementSeconds; }
      set
      {
        _scrollIncrementSeconds = value;
        OnPropertyChanged("ScrollIncrementSeconds");
      }
    }

    public enum RetrievalModeType { None=0, Observation = 1, LatestForecast = 2, SpecificForecast = 3 };

    public ModelStatus Status
    {
      get { return _status; }
      set
      {
        _status = value;
        OnPropertyChanged("Status");
      }
    }

    public string StatusMessage
    {
      get { return _statusMessage; }
      set
      {
        _statusMessage = value;
        OnPropertyChanged("StatusMessage");
      }
    }
    public string ProductClass
    {
      get { return _productClass; }
      set
      {
        _productClass = value;
        OnPropertyChanged("ProductClass");
      }
    }

    public bool IsObservation
    {
      // Reading this while ProductClass is null throws, because Equals is called on the field; the
      // factory sets ProductClass before returning a product.
      get { return _productClass.Equals("ArealObservationImageStream"); }
    }

    public bool IsForecast
    {
      get { return _productClass.Equals("ArealForecastImageStream"); }
    }

    public void ClearImageData()
    {
    }

    public void LoadDefault()
    {
    }

    public RetrievalModeType RetrievalMode { get; set; }

    public long RequestedForecastId { get; set; }
    public DateTime RequestedAnalysisTime { get; set; }

    /// <summary>
    /// Widens the forecast's data range by one hour on each side and records which forecast was
    /// asked for before requesting the outline. For example, data from 00:00 to 06:00 gives a
    /// viewport of 23:00 the previous day to 07:00. The viewport fields are written directly, so no
    /// ViewportStart or ViewportEnd change notification is raised.
    /// </summary>
    public void LoadForecastOutline(ForecastDisplaySummary fcItem)
    {
      _viewportEnd = fcItem.DataEndTime.AddHours(1);
      _viewportStart = fcItem.DataStartTime.AddHours(-1);
      RetrievalMode = RetrievalModeType.SpecificForecast;

      RequestedForecastId = fcItem.ForecastId;
      RequestedAnalysisTime = fcItem.AnalysisTime;

      _dataProvider.RetrieveProductOutlineAsync(_viewportStart, _viewportEnd);
    }

    protected void AddImageToPendingDownloads(ImageItemModel model)
    {
      lock (Locker)
      {
        PendingDownloads.Add(model);
      }
    }

    /// <summary>
    /// Matches by ImageId and removes only the first match. Returns null when the id is not queued,
    /// for example after the queue was cleared.
    /// </summary>
    protected ImageItemModel RemoveImageFromPendingDownloads(long modelId)
    {
      lock (Locker)
      {
        var foundItem = PendingDownloads.FirstOrDefault(m => m.ImageId == modelId);
        if (foundItem != null)
        {
          PendingDownloads.Remove(foundItem);
        }
        return foundItem;
      }
    }

    /// <summary>
    /// Returns the first queued item that is not already being fetched and flags it as loading
    /// inside the lock, so two callers never receive the same item. Returns null when the queue is
    /// empty or every item is in flight.
    /// </summary>
    protected ImageItemModel GetNextPendingDownload()
    {
      lock (Locker)
      {
        if (PendingDownloads.Count > 0)
        {
          var foundItem = PendingDownloads.FirstOrDefault(p => (p.IsLoading == false));
          if (foundItem != null)
          {
            foundItem.IsLoading = true;
            return foundItem;
          }
        }
        return null;
      }
    }

    protected void ClearPendingDownloads()
    {
      lock (Locker)
      {
        if (PendingDownloads.Count > 0)
        {
          PendingDownloads.Clear();
        }
      }
    }

    public virtual void SetDefaultImageSeries()
    {
    }

    public virtual void EndDataConnection()
    {
    }

    public virtual void StartImageConnection()
    {
    }

    public virtual void GetImages(DateTime validityTime)
    {
    }

    /// <summary>
    /// Only queues the item. Retrieval starts on the next AsyncGetNextImage call, such as the one
    /// made at the end of SetImage.
    /// </summary>
    public void StartSingleImageConnection(ImageItemModel imageItem)
    {
      AddImageToPendingDownloads(imageItem);
      
    }

    public virtual void SetProductOutline(EcoConnectProductSvc.Models.ImageProduct productOutline)
    {
     
    }

    public virtual void UpdateImageItemData(ImageItemModel model)
    {
    }
    
    public void LoadProductOutline()
    {
      SetDefaultViewport();
      _dataProvider.RetrieveProductOutlineAsync(_viewportStart, _viewportEnd);
    }

    public void SetDefaultViewport()
    {
      // default: set initial viewport to the last InitialExtentSeconds up to DataEnd
      _viewportEnd = _dataEnd;
      // Example: DataEnd 12:00 with InitialExtentSeconds 3600 gives a viewport of 11:00 to 12:00.
      _viewportStart = _dataEnd.AddSeconds(-_initialExtentSeconds);

    }
    /// <summary>
    /// Empties the queue and the visible series and marks the model as loading. The status field is
    /// written directly, so no Status change notification is raised.
    /// </summary>
    public void ResetProduct()
    {
      ClearPendingDownloads();
      _currentImageSeries.Clear();
      _status = ModelStatus.Loading;
    }

    /// <summary>
    /// Works like the parameterless overload, but uses a window supplied by the caller instead of
    /// the default one.
    /// </summary>
    public virtual void LoadProductOutline(DateTime dataStart, DateTime dataEnd) 
    {
      _viewportEnd = dataEnd;
      _viewportStart = dataStart;
      _dataProvider.RetrieveProductOutlineAsync(_viewportStart, _viewportEnd);
    }

    /// <summary>
    /// Sends at most one request per call; when no idle item is queued it does nothing.
    /// </summary>
    protected void AsyncGetNextImage()
    {
      var nextImage = GetNextPendingDownload();
      if (nextImage != null)
      {
        DataProvider.RetrieveNextImageAsync(nextImage.ImageId);
      }
    }

    /// <summary>
    /// Handles one downloaded image: the item is taken off the queue by id, given its bytes,
    /// thumbnailed and marked loaded.
    /// </summary>
    public void SetImage(EcoConnectImageSvc.Models.ImageModel imageData)
    {
      // If the id is no longer queued, the data is dropped, but the next download is still
      // requested below.
      var foundItem = RemoveImageFromPendingDownloads(imageData.ImageId);
      if (foundItem != null)
      {
        foundItem.ImageData= imageData.ImageData;
        
        // now that the image data is available - create a thumbnail
        foundItem.LoadThumbnail();
        foundItem.IsLoading = false;
        foundItem.IsLoaded = true;
      }

      // Just in case we've stopped calling this in a chained loop ... we're re-initiating it right here
      AsyncGetNextImage();

    }
    
    /// <summary>
    /// Handles an image that could not be downloaded: it keeps its placeholder, leaves the queue,
    /// and the next download is requested.
    /// </summary>
    public void SkipImage(long imageId)
    {
      var foundItem = RemoveImageFromPendingDownloads(imageId);
      if (foundItem != null)
      {
        foundItem.IsLoading = false;
      }

      AsyncGetNextImage();
    }

    /// <summary>
    /// Subclasses raise this once an outline has been processed, on success and on error alike.
    /// </summary>
    public event ModelLoadedHandler OnModelLoaded;
    protected void RaiseModelLoadedEvent()
    {
      OnModelLoaded?.Invoke();
    }

    /// <summary>
    /// Get debug data for this model.
    /// </summary>
    public virtual string GetDebugText()
    {

        StringBuilder debug = new StringBuilder();

        // In the error case only the message is reported, not the image list.
        if (Status == ModelStatus.Error)
        {
            debug.AppendLine("Error: " + StatusMessage);
            return debug.ToString();
        }

        debug.AppendLine("No error.  Found " + CurrentImageSeries.Count.ToString() + " images:");
        // Image ids are appended on a single line, each prefixed with " - ", with no line breaks
        // between them.
        foreach (var image in CurrentImageSeries)
        {
            debug.Append(" - " + image.ImageId.ToString());
        }



        return debug.ToString();

    }
  }
}
