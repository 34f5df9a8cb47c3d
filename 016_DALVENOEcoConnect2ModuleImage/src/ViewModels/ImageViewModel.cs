/*
 * Drives an image product view by exposing toolbar commands, tracking the selected image and its
 * description, and running playback either locally or through the shared ImageSynchroniser. The
 * setters of the three flags IsAnimating, IsSynced and IsPaused reset one another. They then call
 * RaiseAnimationEvents, RaiseSyncedEvents or RaisePauseEvent, which start or stop either the local
 * DispatcherTimer or the synchroniser. During unsynced animation, each timer tick moves
 * SelectedItem to the next enabled image, and each selection updates Description and raises
 * NotifyReportTemplate. The date dialogs reset the model, subscribe a one-shot OnModelLoaded
 * handler and reload the outline, after which the image connection is started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using CommonElements.Converters;
using DALVENO.EcoConnect2.Module.Image.component;
using DALVENO.EcoConnect2.Module.Image.Model2;
using FirstFloor.ModernUI.Windows.Controls;
using Dalveno.EcoConnect.EcoConnectCommonComponents.UIComponents;
using Dalveno.EcoConnect.EcoConnectCommonComponents.ViewModels;
using Dalveno.EcoConnect.EcoConnectFoundation.Command;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Button = System.Windows.Controls.Button;

namespace DALVENO.EcoConnect2.Module.Image.ViewModels
{
    public class ImageViewModel : NotifyPropertyChanged, ISynchronaisableImageViewer, IDisposable
    {
        /// <summary>
        /// Raised from the SelectedItem setter with the newly selected item and the model's
        /// ProductId, only when the new selection is not null.
        /// </summary>
        public event EventHandler<ImageSelectedEventArgs> NotifyReportTemplate;

        /// <summary>
        /// CurrentView is set first, so this view model becomes its DataContext. A Speed of 50
        /// gives a timer interval of 10000 / 26, about 385 ms. The date command can execute only
        /// while a model is set, and the two series commands only while that model is a forecast.
        /// </summary>
        public ImageViewModel(ImageProductModel model)
        {
            CurrentView = new ImageOverviewContainer();
            CurrentModel = model;

            Speed = 50;

            DateSelectCommand = new Command(param => OpenDateTool(), execute => CurrentModel != null);
            ShowAllDataSeriesCommand = new Command(param => ShowAllDataSeries(),
                                                   execute =>
                                                   (CurrentModel != null) &&
                                                   CurrentModel.IsForecast);
            DisplayDefaultSeriesCommand = new Command(param => DisplayDefaultSeries(),
                                                      execute => (CurrentModel != null) && CurrentModel.IsForecast);

            PauseSyncedCommand = new Command(p => IsPaused = true);
              
            ResumeCommand = new Command(p => IsPaused = false);

            StartAnimationCommand = new Command(p => IsAnimating = true);
            StopAnimationCommand = new Command(p => IsAnimating = false);

            StartSyncedCommand = new Command(p => IsSynced = true);
            StopSyncedCommand = new Command(p => IsSynced = false);

            ExportCommand = new Command(p => ExportImage());
            // A new container instance never equals the current view, so this always swaps in a
            // fresh overview and rebinds its DataContext.
            SelectorCommand = new Command(p => CurrentView = new ImageOverviewContainer());
        }

        #region Commands

        public ICommand DateSelectCommand { get; set; }

        public ICommand ShowAllDataSeriesCommand { get; set; }

        public ICommand DisplayDefaultSeriesCommand { get; set; }

        public ICommand PauseSyncedCommand { get; set; }

        public ICommand StartAnimationCommand { get; set; }

        public ICommand StopAnimationCommand { get; set; }

        public ICommand StartSyncedCommand { get; set; }

        public ICommand StopSyncedCommand { get; set; }

        public ICommand ExportCommand { get; set; }

        public ICommand SelectorCommand { get; set; }

        public ICommand ResumeCommand { get; set;  }

        #endregion

        #region Properties

        private FrameworkElement _currentView;
        public FrameworkElement CurrentView
        {
            get { return _currentView; }
            // Assigning a view also makes this object its DataContext; ShowSetting is raised too
            // because it depends on the view's type.
            set
            {
                if (_currentView == value) return;
                _currentView = value;

                if (_currentView != null)
                    _currentView.DataContext = this;

                OnPropertyChanged("CurrentView");
                OnPropertyChanged("ShowSetting");
            }
        }

        public bool ShowSetting { get { return CurrentView is ImageOverviewContainer;} }

        public string Description { get; set; }

        private bool _isAnimating;
        public bool IsAnimating
        {
            get { return _isAnimating; }
            // Switching animation first clears IsSynced and IsPaused, whose setters stop the
            // synchroniser and resume it if it was paused. Only after that does
            // RaiseAnimationEvents attach or detach this viewer and start or stop the local timer.
            set
            {
                if (_isAnimating == value) return;
                _isAnimating = value;

                IsSynced = false;
                IsPaused = false;

                OnPropertyChanged("IsAnimating");
                OnPropertyChanged("ShowStartSynced");

                RaiseAnimationEvents();
            }
        }

        private bool _isSynced;

        public bool IsSynced
        {
            get { return _isSynced; }
            set
            {
                // Leaving sync also clears IsPaused, so a paused synchroniser is resumed before
                // RaiseSyncedEvents stops it.
                if (_isSynced == value) return;

                _isSynced = value;
                if (!_isSynced)
                    IsPaused = false;

                OnPropertyChanged("IsSynced");
                OnPropertyChanged("ShowStartSynced");
                OnPropertyChanged("ShowPaused");

                RaiseSyncedEvents();
            }
        }

        private bool _isPaused;

        public bool IsPaused
        {
            get { return _isPaused; }
            set
            {
                if (_isPaused == value) return;

                _isPaused = value;

                OnPropertyChanged("IsPaused");
                OnPropertyChanged("ShowPaused");

                RaisePauseEvent();
            }
        }
        /// <summary>
        /// Records whether the default forecast series is shown; it starts true, ShowAllDataSeries
        /// clears it and DisplayDefaultSeries sets it again.
        /// </summary>
        public bool IsDefaultView { get { return _isDefaultView; } set { if (_isDefaultView == value) return; _isDefaultView = value; OnPropertyChanged("IsDefaultView");} }

        //show for animate or synced, but not both
        public bool ShowStartSynced { get { return _isAnimating ^ _isSynced; } }

        //show paused only when synced is true and toggled on
        public bool ShowPaused
        {
            get { 
                // Once synced is known to be true, the XOR reduces to !_isPaused: synced and
                // running gives true, synced and paused gives false.
                if (!_isSynced)
                    return false;
                
                return _isSynced ^ _isPaused; 
            }
        }

        private double _speed;
        public double Speed
        {
            get { return _speed; }
            // A running local timer takes the new interval at once; the synchroniser is told the
            // speed only while synced.
            set
            {
                if (_speed.Equals(value)) return;

                _speed = value;
                OnPropertyChanged("Speed");

                if (_dispatcherTimer != null)
                    _dispatcherTimer.Interval = TimeSpan.FromMilliseconds(GetTimeIntervalInMilliseconds());

                if (!IsSynced)
                    return;

                ImageSynchroniser.Instance.SetSpeed(_speed);
            }
        }

        private ImageProductModel _currentModel;
        private bool _isDefaultView = true;

        public ImageProductModel CurrentModel
        {
            get { return _currentModel;
            }
            // Description is a plain auto-property, so its change is raised here by hand. A null
            // model, as set in Dispose, matches no case and gives a null description.
            set
            {
                if (_currentModel == value) return;
                _currentModel = value;
                OnPropertyChanged("CurrentModel");

                Description = SetDescriptionTitleForModel();
                OnPropertyChanged("Description");
            }
        }

        private ImageItemModel _selectedItem;

        public ImageItemModel SelectedItem
        {
            get { return _selectedItem; }
            // Deselects the previous item before storing the new one. A null value clears the
            // selection, leaves Description unchanged and raises no NotifyReportTemplate. A
            // non-null value needs CurrentModel to be set, since its ProductId goes into the
            // event.
            set
            {
                if (_selectedItem == value)
                    return;

                if (_selectedItem != null)
                    _selectedItem.IsSelected = false;

                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
             
                if (_selectedItem == null)
                    return;

                _selectedItem.IsSelected = true;

                Description = SetDescriptionTitleForImage();
                OnPropertyChanged("Description");

                if (NotifyReportTemplate != null)
                    NotifyReportTemplate(this,
                                         new ImageSelectedEventArgs(null, _selectedItem, CurrentModel.ProductId));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows a modal dialog whose only button is Close, with DownloadImages given the current
        /// model.
        /// </summary>
        internal void ExportImage()
        {
            var dlg = new ModernDialog
                          {
                              Title = "Export Data",
                              Content = new Download.DownloadImages { Model = CurrentModel }
                          };
            dlg.Buttons = new Button[] { dlg.CloseButton };
            dlg.ShowDialog();
        }

        /// <summary>
        /// A forecast model without a current forecast, and any model type other than forecast or
        /// observation, gives a null description.
        /// </summary>
        private string SetDescriptionTitleForModel()
        {
            switch (CurrentModel)
            {
                case ForecastImageProductModel forecast:
                {
                    if (forecast.CurrentForecast == null)
                        return null;

                    return
                        $"Forecast Analysis Time: {GetDateTimeInString(forecast.CurrentForecast.AnalysisTime)}. (Data range: {GetDateTimeInString(forecast.CurrentForecast.DataStart)} - {GetDateTimeInString(forecast.CurrentForecast.DataEnd)}).";
                }
                case ObservationImageProductModel observation:
                    return
                        $"Observed data from {GetDateTimeInString(observation.ViewportStart)} to {GetDateTimeInString(observation.ViewportEnd)}.";
            }
            return null;
        }
        /// <summary>
        /// Expects a non-null SelectedItem. Example: a forecast gives "Forecast analysis time
        /// &lt;analysis&gt; valid at: &lt;validity&gt;", and an observation gives "Observation
        /// valid at: &lt;validity&gt;".
        /// </summary>
        private string SetDescriptionTitleForImage()
        {
            if (!CurrentModel.IsForecast && !CurrentModel.IsObservation)
                return null;

            string value = "";

            if (CurrentModel.IsForecast)
                value = "Forecast analysis time " + GetDateTimeInString(SelectedItem.AnalysisTime);
            else if (CurrentModel.IsObservation)
                value = "Observation";
            
            return value + " valid at: " + SelectedItem.FormattedValidityDateTime;
        }

        /// <summary>
        /// Formatting is delegated to UTCDateTimeToLocalStringConverter, with no converter
        /// parameter or culture passed.
        /// </summary>
        private string GetDateTimeInString(DateTime dateTimeInUtc)
        {
            return (string)
                    new UTCDateTimeToLocalStringConverter().Convert(dateTimeInUtc, typeof(string), null,null);
        }

        /// <summary>
        /// The viewer is attached to the synchroniser whenever animation starts, but the local
        /// timer is started only when not synced.
        /// </summary>
        private void RaiseAnimationEvents()
        {
            var imageSynchroniser = ImageSynchroniser.Instance;

            if (_isAnimating)
            {
                imageSynchroniser.AttachViewer(this);
                if (!_isSynced)
                    StartAnimation();
            }
            else
            {
                imageSynchroniser.DetachViewer(this);
                StopAnimation();
            }
        }

        /// <summary>
        /// Entering sync stops the local timer before the synchroniser starts. Leaving sync stops
        /// the synchroniser and falls back to the local timer if animation is still on.
        /// </summary>
        private void RaiseSyncedEvents()
        {
            var imageSynchroniser = ImageSynchroniser.Instance;

            if (_isSynced)
            {
                StopAnimation();
                imageSynchroniser.StartAnimation();
            }
            else
            {
                imageSynchroniser.StopAnimation();
                if (_isAnimating)
                    StartAnimation();
            }
        }

        private void RaisePauseEvent()
        {
            var imageSynchroniser = ImageSynchroniser.Instance;

            if (_isPaused)
                imageSynchroniser.PauseAnimation();
            else
                imageSynchroniser.ResumeAnimation();
        }

        /// <summary>
        /// Needs a forecast model and a selected item, because the full series is requested for the
        /// selected validity time.
        /// </summary>
        private void ShowAllDataSeries()
        {
            ForecastImageProductModel forecastModel = CurrentModel as ForecastImageProductModel;
            if (forecastModel == null || SelectedItem == null) return;

            IsDefaultView = false;
            forecastModel.GetImages(SelectedItem.ValidityDateTime);
        }

        private void DisplayDefaultSeries()
        {
            // The validity time is captured before the default series is restored, so the matching
            // image can be reselected in the new series. SingleOrDefault throws if two items share
            // that time. With no prior selection, nothing matches and SelectedItem becomes null.
            var validityDate = SelectedItem?.ValidityDateTime;
            var forecastModel = CurrentModel as ForecastImageProductModel;
            if (forecastModel == null) return;

            IsDefaultView = true;
            forecastModel.SetDefaultImageSeries();
            forecastModel.StartImageConnection();

            SelectedItem =
                    CurrentModel.CurrentImageSeries.SingleOrDefault(i => i.ValidityDateTime == validityDate);
        }

        /// <summary>
        /// For model types other than forecast and observation, the command does nothing.
        /// </summary>
        private void OpenDateTool()
        {
            switch (CurrentModel)
            {
                case ForecastImageProductModel forecast:
                    SelectNewForecast(forecast);
                    break;
                case ObservationImageProductModel observation:
                    SelectNewObservationRange(observation);
                    break;
            }
        }

        private void SelectNewObservationRange(ObservationImageProductModel observationModel)
        {
            // The model's UTC times are shown in local time in the dialog and converted back to
            // UTC when the outline is loaded.
            var vm = new DateRangeSelectorViewModel()
                         {
                             MinDate = observationModel.DataStart.ToLocalTime(),
                             MaxDate = observationModel.DataEnd.ToLocalTime(),
                             StartDate = observationModel.ViewportStart.ToLocalTime(),
                             EndDate = observationModel.ViewportEnd.ToLocalTime(),
                         };

            var drs = new DateRangeSelector() {DataContext = vm};

            var dialog = new ModernDialog
                             {
                                 Title = "Select new date range",
                                 Content = drs,
                             };

            dialog.Buttons = new[] {dialog.OkButton, dialog.CancelButton};
            // The OK button binds IsEnabled to the selector view model's EnableOkButton, so it is
            // enabled only while that property is true.
            dialog.OkButton.DataContext = vm;
            var exportBinding = new Binding("EnableOkButton");
            dialog.OkButton.SetBinding(UIElement.IsEnabledProperty, exportBinding);

            dialog.ShowDialog();

            if (!dialog.DialogResult.GetValueOrDefault())
                return;

            // The handler is subscribed before loading starts so the load-complete callback is not
            // missed; the handler removes itself when called.
            observationModel.ResetProduct();
            observationModel.OnModelLoaded += ProductModel_OnModelLoaded;
            CurrentModel.LoadProductOutline(vm.StartDate.GetValueOrDefault().ToUniversalTime(),
                                            vm.EndDate.GetValueOrDefault().ToUniversalTime());
        }

        private void SelectNewForecast(ForecastImageProductModel forecastModel)
        {
            var vm = new ForecastSelectorViewModel() {SelectedProductId = forecastModel.ProductId};

            var fs = new ForecastSelector(vm);

            var dialog = new ModernDialog
                             {
                                 Title = "Select an alternative forecast",
                                 Content = fs,
                                 Width = 1000
                             };

            dialog.Buttons = new[] { dialog.OkButton, dialog.CancelButton };
            var exportButton = dialog.OkButton;
            exportButton.DataContext = vm;
            var exportBinding = new Binding("EnableOkButton");
            exportButton.SetBinding(UIElement.IsEnabledProperty, exportBinding);

            // Cancelling or closing the dialog leaves the current forecast unchanged.
            if (!dialog.ShowDialog().GetValueOrDefault())
                return;

            forecastModel.ResetProduct();
            forecastModel.OnModelLoaded += ProductModel_OnModelLoaded;
            CurrentModel.LoadForecastOutline(vm.SelectedForecast);
        }

        /// <summary>
        /// Includes disabled items, in series order; ShowItemByValidityTime only selects enabled
        /// ones.
        /// </summary>
        public List<DateTime> GetItemValidityTimes()
        {
            return CurrentModel.CurrentImageSeries.Select(model => model.ValidityDateTime).ToList();
        }

        public void ShowItemByValidityTime(DateTime validityTime)
        {
            // With no enabled item at that time, the selection is cleared to null.
            SelectedItem = CurrentModel.CurrentImageSeries.FirstOrDefault(p => p.IsEnabled && p.ValidityDateTime == validityTime);         
        }

        public void SetPlaybackSpeed(long speed)
        {
            // These playback methods go through the property setters, so the setters' side effects
            // and change notifications still apply. While synced, the Speed setter forwards the
            // value to ImageSynchroniser.SetSpeed; an unchanged value returns early.
            Speed = speed;
        }

        public void PlaybackDisSync()
        {
            IsSynced = false;
        }

        public void PlaybackRunning()
        {
            IsSynced = true;
        }

        public void PlaybackPause()
        {
            IsPaused = true;
        }

        public void PlaybackResume()
        {
            IsPaused = false;
        }

        public DateTime GetCurrentValidityTime()
        {
            // Requires a selected item.
            return SelectedItem.ValidityDateTime;
        }

        public void SetSpeedBack(double speed)
        {
            Speed = speed;
        }

        #region Animation DispatcherTimer

        private DispatcherTimer _dispatcherTimer;

        private void StartAnimation()
        {
            // Any existing timer is stopped first, so only one timer ticks for this view model.
            StopAnimation();
            _dispatcherTimer = new DispatcherTimer();
            _dispatcherTimer.Tick += OnDispatcherTimerTick;

            _dispatcherTimer.Interval = TimeSpan.FromMilliseconds(GetTimeIntervalInMilliseconds());
            _dispatcherTimer.Start();
        }

        private void StopAnimation()
        {
            // Does nothing when no timer is running; otherwise it unhooks the tick handler and
            // drops the timer.
            if (_dispatcherTimer == null) return;

            _dispatcherTimer.Stop();
            _dispatcherTimer.Tick -= OnDispatcherTimerTick;
            _dispatcherTimer = null;
        }

        private double GetTimeIntervalInMilliseconds()
        {
            // Simplifies to 10000 / (1 + speed / 2): speed 0 gives 10 s, 50 gives about 385 ms and
            // 100 gives about 196 ms, so a higher speed means faster frames.
            return 10000/(51 - (50 - _speed/2.0));
        }

        private void OnDispatcherTimerTick(object sender, EventArgs e)
        {
            // The enabled list is rebuilt on every tick, ordered by validity time, so images
            // enabled or disabled in the meantime are picked up.
            List<ImageItemModel> enabledItems = CurrentModel.CurrentImageSeries.Where(i => i.IsEnabled).OrderBy(i => i.ValidityDateTime).ToList();

            if (enabledItems.Count == 0) return;

            // IndexOf returns -1 when the selection is not in the list, so playback starts at the
            // first item; from the last item it wraps to index 0. Example: with 3 items and index
            // 2 selected, the next index is 0.
            int ind = enabledItems.IndexOf(SelectedItem);
            SelectedItem = enabledItems[ind == enabledItems.Count - 1 ? 0 : ind + 1];
        }

        #endregion
        #endregion
        #region ModelCallback

        void ProductModel_OnModelLoaded()
        {
            // One-shot: the handler unsubscribes itself first. An error status is shown in a
            // message box, but the image connection is started either way.
            CurrentModel.OnModelLoaded -= ProductModel_OnModelLoaded;

            if (CurrentModel.Status == ImageProductModel.ModelStatus.Error)
                MessageBox.Show("Error loading requested series outline.\n" + CurrentModel.StatusMessage);

            CurrentModel.StartImageConnection();
        }

        #endregion
        #region Disposable
        public void Dispose()
        {
            // Stops the local timer, leaves the synchroniser if animating, then clears the model
            // and view; a null view skips the DataContext assignment.
            StopAnimation();
            if (_isAnimating)
                ImageSynchroniser.Instance.DetachViewer(this);
            CurrentModel = null;
            CurrentView = null;
        }
        #endregion
    }
}
