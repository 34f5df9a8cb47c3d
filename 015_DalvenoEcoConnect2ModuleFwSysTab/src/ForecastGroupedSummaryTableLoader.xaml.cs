/*
 * Hosts the forecast grouped-table viewer and manages its loading lifecycle. BeginLoad either
 * reacts at once to a model that has already finished or waits for its LoadComplete event. On
 * completion it shows an error box or builds the list viewer into the container. Reload and
 * ReloadData tear the viewer down and subscribe again before asking the model to load, and F5 in
 * the viewer triggers Reload. OnLoadModelCompleted removes its own LoadComplete subscription, so
 * the handler runs once per subscription.
 */
using System;
using System.Windows.Controls;

using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

using Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;

using System.Windows.Input;
using System.Windows;
using System.Threading.Tasks;

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer
{
    public partial class ForecastGroupedSummaryTableLoader : ContentControl, IProductViewer
    {
        ForecastGroupedTableListViewer _viewer;

        public event EventHandler<ReportViewerEventArgs> LoadCompleted;
        public event EventHandler ErrorOnLoad;

        public ForecastGroupedSummaryTableLoader()
        {
            InitializeComponent();
        }

        public ForecastProductSummary ProductSummary { get; set; }

        /// <summary>
        /// Midnight UTC of the latest forecast start's day, or of today when there is no summary or
        /// no start; a start at 17:45 gives 00:00 of that same day.
        /// </summary>
        public DateTime DefaultDate
        {
            get
            {
                DateTime dt = DateTime.UtcNow;
                if(ProductSummary != null)
                {
                    if(ProductSummary.LatestForecastStart != null)
                        dt = ProductSummary.LatestForecastStart.Value;
                }

                return new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0, DateTimeKind.Utc);
            }
        }

        protected ForecastGroupedTableProductModel Model { get; set; }

        public void BeginLoad(ForecastGroupedTableProductModel model)
        {
            Model = model;

            // Completion is handled directly for a model that has already ended in success or
            // error, instead of waiting for an event.
            if (Model.ModelState == ForecastGroupedTableProductModel.State.Loaded ||
                Model.ModelState == ForecastGroupedTableProductModel.State.Error)
            {
                OnLoadModelCompleted(null, null);
                return;
            }

            Model.LoadComplete += OnLoadModelCompleted; ;
        }

        void OnLoadModelCompleted(object sender, EventArgs e)
        {
            LoadingIndicator.Visibility = Visibility.Collapsed;
            Model.LoadComplete -= OnLoadModelCompleted;

            if (Model.ModelState == ForecastGroupedTableProductModel.State.Error)
            {
                Mouse.OverrideCursor = null;
                ShowLoadError();

                return;
            }

            LoadViewer();
        }

        void ShowLoadError()
        {
            ErrorMessage.Text = "Error loading product.";
            ErrorBox.Visibility = Visibility.Visible;
            LoadingScrim.Visibility = Visibility.Collapsed;
            ErrorOnLoad?.Invoke(this, EventArgs.Empty);
        }

        void LoadViewer()
        {
            try
            {
                // The viewer gets this control as both refresh link and wait loader, and it starts
                // with auto refresh on.
                _viewer = new ForecastGroupedTableListViewer()
                {
                    Model = Model,

                    IsAutoRefresh = true,
                    RefreshLink = this,
                    WaitLoader = this
                };

                _viewer.ViewLoadedCompleted += OnViewLoadedCompleted;

                container.Children.Add(_viewer);
                _viewer.InitialiseSelector();

                _viewer.KeyDown += OnKeyDown;

                LoadingScrim.Visibility = Visibility.Collapsed;

            }
            catch (Exception)
            {
                ShowLoadError();
            }
        }

        void OnViewLoadedCompleted(object sender, ReportViewerEventArgs e)
        {
            // Once an outside listener follows load completion, auto refresh is switched off
            // before the listener is told.
            if (LoadCompleted != null)
            {
                _viewer.IsAutoRefresh = false;
            }

            LoadCompleted?.Invoke(this, e);
        }

        /// <summary>
        /// Detaches the viewer from the model and from this control and empties the container,
        /// leaving the model itself intact so a reload can reuse it; does nothing when no viewer
        /// exists.
        /// </summary>
        public void Cleanup()
        {
            if (_viewer == null)
                return;

            _viewer.Model = null;
            _viewer.RefreshLink = null;
            _viewer.WaitLoader = null;

            container.Children.Clear();
            _viewer.ClearViewerItems();

            _viewer = null;
        }

        public async Task Reload()
        {
            LoadingScrim.Visibility = Visibility.Visible;

            Cleanup();

            Model.LoadComplete += OnLoadModelCompleted;

            await Model.Refresh();
        }

        /// <summary>
        /// The new validity start is set before LoadAsync so the load uses it; subscribing first
        /// means the completion of this load rebuilds the viewer.
        /// </summary>
        internal async Task ReloadData(DateTime newValidityTime)
        {
            LoadingScrim.Visibility = Visibility.Visible;

            Cleanup();

            Model.LoadComplete += OnLoadModelCompleted;
            Model.ValidityStartTime = newValidityTime;
            await Model.LoadAsync();
        }

        #region IDisposable members
        /// <summary>
        /// Auto refresh and the F5 handler are turned off before Cleanup drops the viewer
        /// reference, since afterwards the viewer could no longer be reached.
        /// </summary>
        public void Dispose()
        {
            if (_viewer != null)
            {
                _viewer.IsAutoRefresh = false;
                _viewer.KeyDown -= OnKeyDown;
            }

            Cleanup();
        }

        async void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.F5)
                return;

            await Reload();

            e.Handled = true;
        }
        #endregion

        #region IProductViewer members
        public UIElement Viewer { get { return this; } }

        public IProductModel ProductModel { get; set; }

        public void OnLoad()
        {
        }
        #endregion

    }
}
