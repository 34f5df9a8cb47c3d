/*
 * Backs the bulk export screen as a single shared view model, built by GetInstance and torn down
 * by Disposal. Product selection, request dates and email feed CanRequest, which gates
 * SendRequestCommand; a successful request hands the new task id to GetBulkTaskInfoById. That
 * method merges the task into CurrentBulkTasks and tracks unfinished ids in
 * _currentUnfinishedTasks, and SetNextRefreshEvent then polls them on a five-second
 * DispatcherTimer until each reports progress 1 or a DONE or ERROR status. Search fills a separate
 * BulkTaskInfos list, and DownloadFile opens a finished result URL through the shell.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Serialization;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation.Command;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect3.EcoConnectBulkTaskSvc;
using Dalveno.EcoConnect3.EcoConnectBulkTaskSvc.Models;

namespace Dalveno.EcoConnect3.ECModBulkDownload.ViewModel
{
    [Serializable, XmlRoot("BulkDownloadViewModel")]
    public class BulkDownloadViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Shared instance handed out by GetInstance; Disposal sets it back to null, so the next
        /// GetInstance call builds a fresh one with empty lists and no timer.
        /// </summary>
        private static BulkDownloadViewModel _instance;

        private ProductSummary _selectedProduct;
        private DateTime? _requestStartTime;
        private DateTime? _requestEndTime;
        private string _emailAddress;
        private DateTime? _searchStartTime;
        private DateTime? _searchEndTime;

        /// <summary>
        /// Ids of tasks still being polled; every refresh tick re-fetches each id in this list.
        /// </summary>
        private readonly List<long> _currentUnfinishedTasks;
        /// <summary>
        /// Replaced by a new timer each time polling is rescheduled; OnRefresh unhooks the old one
        /// before the new one is made.
        /// </summary>
        private DispatcherTimer _timer;

        public static BulkDownloadViewModel GetInstance()
        {
            return _instance ??= new BulkDownloadViewModel();
        }

        private BulkDownloadViewModel()
        {
            SendRequestCommand = new Command(_=>RequestBulkDownload(), canExecute => CanRequest);
            SearchCommand = new Command(_=>Search());
            ClearAllCommand = new Command(_=>ClearAll());
            DownloadCommand = new Command(DownloadFile);
            // Fixed when the instance is built, so it stays at the day after construction for the
            // life of the instance.
            MaxSearchDate = DateTime.Today.AddDays(1);
            RemoveItCommand = new Command(RemoveCurrentOne);
            _currentUnfinishedTasks = [];
            SelectedProducts = [];
        }

        public static void Disposal()
        {
            _instance?._timer?.Stop();
            _instance = null;
        }

        public ObservableCollection<BulkTaskInfoModel> BulkTaskInfos { get; set; }

        public bool ShowList => BulkTaskInfos != null && BulkTaskInfos.Any();

        public ProductSummary SelectedProduct
        {
            get => _selectedProduct;
            set
            {
                // Any other non-null object is appended to SelectedProducts, so picking products
                // one by one builds the list; assigning null leaves the list untouched.
                if (ReferenceEquals(_selectedProduct, value)) return;

                _selectedProduct = value;
                if (_selectedProduct != null) SelectedProducts.Add(_selectedProduct);

                OnPropertyChanged(nameof(SelectedProduct));
                // The available date range is derived from SelectedProducts, so it must be re-read
                // after every addition.
                OnPropertyChanged(nameof(AvailableStartDate));
                OnPropertyChanged(nameof(AvailableEndDate));
                OnPropertyChanged(nameof(CanRequest));
                OnPropertyChanged(nameof(SelectedProducts));
                OnPropertyChanged(nameof(HasProducts));
            }
        }

        public ObservableCollection<ProductSummary> SelectedProducts { get; set; }

        public bool HasProducts => SelectedProducts?.Count > 0;

        public DateTime? RequestStartTime
        {
            get => _requestStartTime;
            set
            {
                if (_requestStartTime == value) return;

                _requestStartTime = value;

                OnPropertyChanged(nameof(RequestStartTime));
                OnPropertyChanged(nameof(CanRequest));
                OnPropertyChanged(nameof(ShowDateError));
            }
        }

        public DateTime? RequestEndTime
        {
            get => _requestEndTime;
            set
            {
                if (_requestEndTime == value) return;

                _requestEndTime = value;
                OnPropertyChanged(nameof(RequestEndTime));
                OnPropertyChanged(nameof(CanRequest));
                OnPropertyChanged(nameof(ShowDateError));
            }
        }

        public string EmailAddress
        {
            get => _emailAddress;
            set
            {
                if (_emailAddress == value) return;

                _emailAddress = value;
                IsValidEmail = _emailAddress.IsValidEmail();
                EmailValidationMessage = IsValidEmail ? "Valid Email Address" : "Invalid Email Address";
                OnPropertyChanged(nameof(EmailAddress));
                OnPropertyChanged(nameof(CanRequest));
                OnPropertyChanged(nameof(EmailValidationMessage));
                OnPropertyChanged(nameof(IsValidEmail));
            }
        }

        public Boolean IsValidEmail { get; set; }

        public string EmailValidationMessage { get; set; }

        public ICommand SendRequestCommand { get; set; }

        public DateTime? AvailableStartDate
        {
            // A product with no DataStart counts as DateTime.MinValue, which then becomes the
            // earliest date in the range.
            get => SelectedProducts?.Select(p => (DateTime?)(p.DataStart ?? default)).MinBy(v => v?.ToLocalTime());
        }

        public DateTime? AvailableEndDate
        {
            get => SelectedProducts?.Select(p => (DateTime?)(p.DataEnd ?? default)).MaxBy(v => v?.ToLocalTime());
        }

        public ObservableCollection<BulkTaskInfoModel> CurrentBulkTasks { get; set; }

        public bool ShowCurrentList => CurrentBulkTasks != null && CurrentBulkTasks.Any();

        public bool ShowDateError
        {
            get
            {
                if (RequestStartTime.HasValue && RequestEndTime.HasValue)
                {
                    // Equal dates also count as an error, so a request that starts and ends at the
                    // same moment cannot be sent.
                    return RequestStartTime.Value >= RequestEndTime.Value;
                }

                return false;
            }
        }

        public async void RequestBulkDownload()
        {
            // Each product is sent with the measure name from its Range, or a null unit when it
            // has no Range.
            var productList = SelectedProducts.Select(selectedProduct => new ProductIdWithUnit
            {
                ProductId = selectedProduct.ProductId,
                RequestedUnitName = selectedProduct.Range?.MeasureName
            }).ToArray();
            
            var bulkTaskRequestModel = new BulkTaskRequestModel
            {
                ProductIdList = productList,
                StartTime = RequestStartTime?.ToUniversalTime().ToString("O"),
                EndTime = RequestEndTime?.ToUniversalTime().ToString("O"),
                EmailAddress = EmailAddress
            };

            var id = await EcoConnectBulkTaskService.SendBulkTaskRequest(bulkTaskRequestModel);
            // With no id the selection is kept, so the user can send the same request again.
            if (id == null) return;

            // Not awaited: the selection is cleared at once while the task details load and
            // polling is scheduled in the background.
            GetBulkTaskInfoById(id.Value);

            SelectedProducts.Clear();
            SelectedProduct = null;
            OnPropertyChanged(nameof(SelectedProducts));
            OnPropertyChanged(nameof(HasProducts));
        }

        private async void GetBulkTaskInfoById(long taskId)
        {
            // Runs for the first fetch after a request and for every poll of a task, so this is
            // where new tasks are added and known tasks are updated.
            var taskInfo = await EcoConnectBulkTaskService.GetBulkTaskInfoById(taskId);

            GetBulkInfoProducts(taskInfo);

            CurrentBulkTasks ??= [];

            // Entries are keyed by TaskId and this merge adds at most one per id; SingleOrDefault
            // would throw if two entries shared an id.
            var existedInfo = CurrentBulkTasks.SingleOrDefault(t => t.TaskId == taskInfo.TaskId);
            if (existedInfo == null)
            {
                CurrentBulkTasks.Add(taskInfo);
            }
            else
            {
                // Only these three fields are copied, so the existing entry stays the one the list
                // shows and its resolved products are kept.
                existedInfo.Status = taskInfo.Status;
                existedInfo.ResultUrl = taskInfo.ResultUrl;
                existedInfo.ExpiryTime = taskInfo.ExpiryTime;
            }

            OnPropertyChanged(nameof(CurrentBulkTasks));
            OnPropertyChanged(nameof(ShowCurrentList));

            // Progress runs from 0 to 1; a task at 0.4 is added the first time it is seen.
            if (taskInfo.Progress < 1 && !_currentUnfinishedTasks.Contains(taskId))
            {
                _currentUnfinishedTasks.Add(taskId);
            }
            else if (taskInfo.Progress >= 1 || taskInfo.Status.ToUpper() == "DONE" ||
                     taskInfo.Status.ToUpper() == "ERROR")
            {
                if (_currentUnfinishedTasks.Contains(taskId)) _currentUnfinishedTasks.Remove(taskId);
            }

            // Called after every fetch; it does nothing when no task is unfinished or a timer is
            // already running.
            SetNextRefreshEvent();
        }

        private void GetBulkInfoProducts(BulkTaskInfoModel taskInfo)
        {
            if (taskInfo.ProductId.HasValue)
            {
                taskInfo.Product = GetProductSummaryById(taskInfo.ProductId);
            }

            // Ids the catalogue can't resolve are skipped, so Products may be shorter than
            // ProductIdList; when the list is empty or null, Products is left as it was.
            if (taskInfo.ProductIdList is { Length: > 0 })
            {
                var tempList = new List<ProductSummary>();
                foreach (var id in taskInfo.ProductIdList)
                {
                    var selectedProduct = GetProductSummaryById(id.ProductId);
                    if (selectedProduct != null) tempList.Add(selectedProduct);
                }

                taskInfo.Products = tempList;
            }
        }

        public bool CanRequest
        {
            get
            {
                // Requires at least one product, a non-blank valid email, and both dates set with
                // start before end.
                if (SelectedProducts?.Count > 0 &&
                    !string.IsNullOrWhiteSpace(EmailAddress) &&
                    IsValidEmail &&
                    !ShowDateError &&
                    RequestStartTime != null &&
                    RequestEndTime != null)
                {
                    return true;
                }

                return false;
            }
        }

        public void DeleteSelectedProduct(ProductSummary selectedProduct)
        {
            SelectedProducts.Remove(selectedProduct);
            SelectedProduct = null;
            OnPropertyChanged(nameof(SelectedProducts));
            OnPropertyChanged(nameof(HasProducts));
            OnPropertyChanged(nameof(AvailableEndDate));
            OnPropertyChanged(nameof(AvailableStartDate));
            // The date properties are raised again so that bound date pickers read the narrower
            // range after a product is removed.
            OnPropertyChanged(nameof(RequestStartTime));
            OnPropertyChanged(nameof(RequestEndTime));
        }

        public DateTime? SearchStartTime
        {
            get => _searchStartTime;
            set
            {
                if (_searchStartTime == value) return;

                _searchStartTime = value;
                OnPropertyChanged(nameof(SearchStartTime));
            }
        }

        public DateTime? SearchEndTime
        {
            get => _searchEndTime;
            set
            {
                if (_searchEndTime == value) return;

                _searchEndTime = value;
                OnPropertyChanged(nameof(SearchEndTime));
            }
        }

        public DateTime MaxSearchDate { get; set; }

        public ICommand SearchCommand { get; set; }

        public ICommand DownloadCommand { get; set; }

        public ICommand ClearAllCommand { get; set; }

        public ICommand RemoveItCommand { get; set; }

        private async void Search()
        {
            // Null dates are passed through to the service as they are.
            var bulkTasks = await EcoConnectBulkTaskService.GetBulkTaskInfos(SearchStartTime, SearchEndTime);

            foreach (var taskInfo in bulkTasks)
            {
                GetBulkInfoProducts(taskInfo);
            }

            // The result list is replaced as a whole rather than merged, so earlier results
            // disappear.
            BulkTaskInfos = new ObservableCollection<BulkTaskInfoModel>(bulkTasks);

            OnPropertyChanged(nameof(BulkTaskInfos));
            OnPropertyChanged(nameof(ShowList));
        }

        private void DownloadFile(object obj)
        {
            if (obj is not BulkTaskInfoModel bulkTask) return;

            var message = "";

            try
            {
                // Only absolute http or https URLs are passed to the shell; anything else,
                // including a null URL, shows the error text without starting a process.
                if (!Uri.TryCreate(bulkTask.ResultUrl, UriKind.Absolute, out var resultUri) ||
                    (resultUri.Scheme != Uri.UriSchemeHttp && resultUri.Scheme != Uri.UriSchemeHttps))
                {
                    message = "Error occurs when downloading the file, please check log file";
                    return;
                }

                // UseShellExecute makes the operating system open the URL in the default browser.
                Process.Start(new ProcessStartInfo()
                {
                    FileName = bulkTask.ResultUrl,
                    UseShellExecute = true
                });

                message = "File has been downloaded!";
            }
            catch (Exception)
            {
                message = "Error occurs when downloading the file, please check log file";

                throw;
            }
            finally
            {
                // Runs on every path, so the dialog also appears after the early return and before
                // the exception is rethrown.
                var dialog = new ModernDialog()
                {
                    Title = "Download file",
                    Content = message
                };
                dialog.ShowDialog();
            }
        }

        private void RemoveCurrentOne(object obj)
        {
            if (obj is not BulkTaskInfoModel bulkTask) return;
            CurrentBulkTasks?.Remove(bulkTask);

            // Dropping the id here stops further polling of a task that is no longer shown.
            if (_currentUnfinishedTasks.Contains(bulkTask.TaskId)) _currentUnfinishedTasks.Remove(bulkTask.TaskId);

            OnPropertyChanged(nameof(CurrentBulkTasks));
            OnPropertyChanged(nameof(ShowCurrentList));
        }

        private void SetNextRefreshEvent()
        {
            if (!_currentUnfinishedTasks.Any()) return;
            // Keeps polling to one timer at a time: when several fetches finish after the same
            // tick, the first one starts a timer and the rest return here.
            if (_timer is { IsEnabled: true }) return;
            _timer = new DispatcherTimer() {Interval = new TimeSpan(0, 0, 0, 5)};
            _timer.Tick += OnRefresh;
            _timer.Start();
        }

        /// <summary>
        /// One-shot handler: it stops and unhooks this timer, then re-fetches every tracked id; the
        /// fetches that finish start the next timer.
        /// </summary>
        private void OnRefresh(object sender, EventArgs e)
        {
            _timer.Stop();
            _timer.Tick -= OnRefresh;
            foreach (var taskId in _currentUnfinishedTasks)
            {
                GetBulkTaskInfoById(taskId);
            }
        }

        private void ClearAll()
        {
            BulkTaskInfos?.Clear();

            // For these nullable dates, default is null, so both search pickers are emptied.
            SearchStartTime = default;
            SearchEndTime = default;

            OnPropertyChanged(nameof(ShowList));
            OnPropertyChanged(nameof(BulkTaskInfos));
        }

        private ProductSummary GetProductSummaryById(long? productId)
        {
            // A null id returns null without a lookup; otherwise the catalogue service is resolved
            // from the service locator on every call.
            return productId == default ? null : 
                ServiceLocator.Current.GetInstance<IProductCatalogueService>()
                 ?.GetProductSummary(productId.GetValueOrDefault());
        }
    }
}
