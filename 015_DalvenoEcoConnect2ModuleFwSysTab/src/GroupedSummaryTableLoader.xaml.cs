/*
 * Product viewer of the observed grouped summary tables: waits for the model to load, then shows
 * one table viewer per table. Refresh loads the model again; Download exports the tables.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FirstFloor.ModernUI.Windows.Controls;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer
{
    public partial class GroupedSummaryTableLoader : ContentControl, IProductViewer
    {
        /// <summary>
        /// Raised after the table viewers are added. It passes the panel that holds them.
        /// </summary>
        public event EventHandler<ReportViewerEventArgs> LoadCompleted;
        /// <summary>
        /// Raised instead of LoadCompleted when the model ends in its Error state.
        /// </summary>
        public event EventHandler ErrorOnLoad;

        public GroupedSummaryTableLoader()
        {
            InitializeComponent();
        }

        protected GroupedTableProductModel Model { get; set; }

        /// <summary>
        /// A model that is already Loaded or in Error is shown at once. A model in any other state
        /// is shown when it raises LoadComplete.
        /// </summary>
        public void BeginLoad(GroupedTableProductModel model)
        {
            Model = model;

            if (Model.ModelState == GroupedTableProductModel.State.Loaded ||
                Model.ModelState == GroupedTableProductModel.State.Error)
            {
                // Passing null sender and args works because the handler reads only Model.
                OnLoadModelCompleted(null, null);
                return;
            }

            Model.LoadComplete += OnLoadModelCompleted;
        }

        void OnLoadModelCompleted(object sender, EventArgs e)
        {
            LoadingIndicator.Visibility = Visibility.Collapsed;
            // The handler detaches itself on every call. Because BeginLoad, Reload and ReloadData
            // each attach it again, each load is handled exactly once and subscriptions never pile
            // up.
            Model.LoadComplete -= OnLoadModelCompleted;

            if (Model.ModelState == GroupedTableProductModel.State.Error)
            {
                ErrorMessage.Text = "Error loading product.";
                ErrorBox.Visibility = Visibility.Visible;
                // Clears any cursor override so the error is shown with the normal cursor.
                Mouse.OverrideCursor = null;
                ErrorOnLoad?.Invoke(this, EventArgs.Empty);
                return;
            }

            foreach (var table in Model.TableModels)
            {
                // Viewers are built through the virtual CreateTableViewer so a subclass can hook
                // into each one, as the hourly loader does to catch row picks.
                TheContentPanel.Children.Add(CreateTableViewer(table));
            }

            LoadCompleted?.Invoke(this, new ReportViewerEventArgs(TheContentPanel));
        }

        /// <summary>
        /// Override point for subclasses. Overrides that call the base get back a viewer that
        /// already holds the table.
        /// </summary>
        protected virtual GroupedTableViewer CreateTableViewer(SummaryTableModel table)
        {
            return new GroupedTableViewer { Model = table };
        }

        /// <summary>
        /// Shows the given view in place of the tables, or the tables again when it is null.
        /// </summary>
        protected void ShowView(UIElement view)
        {
            // The container holds the swapped-in view. SummaryView, which holds the tables, is
            // hidden whenever a view is shown and made visible again for null.
            container.Children.Clear();
            if (view != null)
                container.Children.Add(view);
            SummaryView.Visibility = view == null ? Visibility.Visible : Visibility.Collapsed;
        }

        protected virtual void Cleanup()
        {
            // Resets the control to a blank loading state: tables view visible, no table viewers,
            // error hidden and loading indicator shown. Model is kept, so a new load can follow at
            // once.
            ShowView(null);
            TheContentPanel.Children.Clear();
            ErrorBox.Visibility = Visibility.Collapsed;
            LoadingIndicator.Visibility = Visibility.Visible;
        }

        public virtual async Task Reload()
        {
            Cleanup();

            // The handler is attached before Refresh, so the refreshed tables are drawn when the
            // model reports completion.
            Model.LoadComplete += OnLoadModelCompleted;
            await Model.Refresh();
        }

        public async Task ReloadData(DateTime newValidityTime)
        {
            Cleanup();

            Model.LoadComplete += OnLoadModelCompleted;
            // The new validity time is set on the model before LoadAsync starts the load.
            Model.ValidityTime = newValidityTime;
            await Model.LoadAsync();
        }

        /// <summary>
        /// Refresh button handler. Because Reload is virtual, the hourly loader reloads the history
        /// here when a history is shown.
        /// </summary>
        async void OnRefreshToolButton(object sender, RoutedEventArgs e)
        {
            await Reload();
        }

        void OnDownload(object sender, RoutedEventArgs e)
        {
            var dlg = new ModernDialog
            {
                Title = "Export data",
                Content = new DataExportOptions { Model = Model }
            };
            // The dialog offers only its Close button.
            dlg.Buttons = [dlg.CloseButton];
            dlg.ShowDialog();
        }

        #region IProductViewer members
        public UIElement Viewer => this;

        public IProductModel ProductModel { get; set; }

        public void OnLoad()
        {
        }

        public void Dispose()
        {
            // Disposing resets the view through Cleanup, which subclasses extend with their own
            // cleanup.
            Cleanup();
        }
        #endregion
    }
}
