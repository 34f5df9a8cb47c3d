/*
 * Hosts the table list as a product viewer beside a loading indicator and an error box, and passes
 * on the view model's load events. If the model finishes loading before the inner list is loaded,
 * the viewer wires the list up and fills it directly. Failures on either path come out through
 * ErrorOnLoad. When the list reports it is filled, the display grid is sized to the row count and
 * handed out through LoadCompleted.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect.Module.CompositeTableSys.ViewModel;
using Dalveno.EcoConnect2.ECCommonServices.Product;

namespace Dalveno.EcoConnect.Module.CompositeTableSys.Viewer
{
    public partial class ForecastCompositeTableViewer : IProductViewer
    {
        CompositeTableViewModel  _viewModel;
        public ForecastCompositeTableViewer(CompositeTableViewModel viewModel)
        {
            InitializeComponent();

            DataContext = viewModel;
            _viewModel = viewModel;
            viewModel.ModelLoadCompleted += ViewModel_ModelLoadCompleted;
            viewModel.ErrorOnLoaded += ViewModel_ErrorOnLoaded;
            TableViewer.LoadCompleted += TableViewer_LoadCompleted;
        }

        private void ViewModel_ModelLoadCompleted(object sender, EventArgs e)
        {
            try
            {
                // A loaded list has subscribed through its own Loaded handler, so only an unloaded
                // one is wired here.
                if (TableViewer.IsLoaded) return;
                TableViewer.OnLoaded();
                TableViewer.LoadModelCompleted(sender, e);
            }
            catch
            {
               ErrorOnLoad?.Invoke(this, new EventArgs());
            }
        }

        private void ViewModel_ErrorOnLoaded(object sender, EventArgs e)
        {
            ErrorOnLoad?.Invoke(sender,e);
        }

        private void TableViewer_LoadCompleted(object sender, EventArgs e)
        {
            // Does nothing while no one listens. After the first handled completion it
            // unsubscribes, so later reloads neither resize the grid nor raise LoadCompleted
            // again.
            if (LoadCompleted == null) return;

            TableViewer.LoadCompleted -= TableViewer_LoadCompleted;
            var displayGrid = TableViewer.DisplayGrid;
            // Allows 33 units per row plus 15: for example, 10 rows give 345.
            var tableHeight = (_viewModel.SelectedTableModel.Data.Rows.Count*33) + 15;
            displayGrid.Height = tableHeight;
            LoadCompleted?.Invoke(this, new ReportViewerEventArgs(displayGrid, null, null));
        }
        public UIElement Viewer => this;
        public IProductModel ProductModel { get; set; }

        public void OnLoad()
        {
        }

        public event EventHandler<ReportViewerEventArgs> LoadCompleted;

        public event EventHandler ErrorOnLoad;
        public void Dispose()
        {
            if (_viewModel != null)
            {
                _viewModel.ModelLoadCompleted -= ViewModel_ModelLoadCompleted;
                _viewModel.ErrorOnLoaded -= ViewModel_ErrorOnLoaded;
                _viewModel.ModelLoadCompleted -= TableViewer.LoadModelCompleted;
            }
            _viewModel = null;
        }
    }
}
