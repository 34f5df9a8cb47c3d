/*
 * Base for plots fed by several sources, where the user picks low, high, median, outer high and
 * outer low products in turn. Each request event on the model opens the data source selector and
 * subscribes the matching completion handler. That handler stores the chosen summary in its own
 * slot on the CreateSpreadPlotModel and then resets the selector, which detaches all five
 * handlers. So at most one slot is filled per selection, and a subclass must assign a
 * CreateSpreadPlotModel to CreatePlotModel before calling PlacePlot.
 */
using System;
using System.Linq;
using EcChartDefinition.Axis;
using EcChartDefinition.Band;
using EcChartDefinition.DataSource;
using EcChartDefinition.Resources;
using Dalveno.EcoConnect3.ECModChartBuilder.EditorView;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    public abstract class PlotsGenerator : PlotGenerator
    {
        protected PlotsGenerator(EditorHome editorHome, EditorViewModel model)
            : base(editorHome, model)
        {
        }

        public override void PlacePlot()
        {
            // This is a cast, not an as-test. If CreatePlotModel is not a CreateSpreadPlotModel it
            // throws InvalidCastException, and a null model throws NullReferenceException on the
            // first subscription.
            var model = ((CreateSpreadPlotModel) CreatePlotModel);
            model.OnSelectLowDataSource += OnSelectLowDataSource;
            model.OnSelectHighDataSource += OnSelectHighDataSource;
            model.OnSelectMedianDataSource += OnSelectMedianDataSource;
            model.OnSelectOuterHighDataSource += OnSelectOuterHighDataSource;
            model.OnSelectOuterLowDataSource += OnSelectOuterLowDataSource;
            base.PlacePlot();
        }


        protected override void ResetSelector()
        {
            // All five handlers are removed because the pending one is not tracked, and removing a
            // handler that is not subscribed has no effect.
            SelDsViewModel.OnSelectionComplete -= SelectLowDataSourceComplete;
            SelDsViewModel.OnSelectionComplete -= SelectHighDataSourceComplete;
            SelDsViewModel.OnSelectionComplete -= SelectMedianDataSourceComplete;
            SelDsViewModel.OnSelectionComplete -= SelectOuterHighDataSourceComplete;
            SelDsViewModel.OnSelectionComplete -= SelectOuterLowDataSourceComplete;
            base.ResetSelector();
        }

        #region implements PlotGenerator

        private void SelectLowDataSourceComplete(object sender, EventArgs e)
        {
            ((CreateSpreadPlotModel) CreatePlotModel).SelectedLowProductSummary = SelDsViewModel.SelectedProductSummary;
            // Resetting also detaches this handler, so a later selection cannot overwrite the low
            // slot unless the low request fires again.
            ResetSelector();
        }

        private void SelectMedianDataSourceComplete(object sender, EventArgs e)
        {
            ((CreateSpreadPlotModel) CreatePlotModel).SelectedMedianProductSummary = SelDsViewModel.SelectedProductSummary;
            ResetSelector();
        }

        private void SelectOuterHighDataSourceComplete(object sender, EventArgs e)
        {
            ((CreateSpreadPlotModel) CreatePlotModel).SelectedOuterHighProductSummary = SelDsViewModel.SelectedProductSummary;
            ResetSelector();
        }

        private void SelectOuterLowDataSourceComplete(object sender, EventArgs e)
        {
            ((CreateSpreadPlotModel) CreatePlotModel).SelectedOuterLowProductSummary = SelDsViewModel.SelectedProductSummary;
            ResetSelector();
        }

        private void SelectHighDataSourceComplete(object sender, EventArgs e)
        {
            ((CreateSpreadPlotModel) CreatePlotModel).SelectedHighProductSummary = SelDsViewModel.SelectedProductSummary;
            ResetSelector();
        }

        private void OnSelectHighDataSource(object sender, EventArgs e)
        {
            // The selector is initialised before subscribing, so the handler attaches to whatever
            // SelDsViewModel that call leaves in place.
            InitialSelectDataSourceViewModel();
            SelDsViewModel.OnSelectionComplete += SelectHighDataSourceComplete;
        }

        private void OnSelectLowDataSource(object sender, EventArgs e)
        {
            InitialSelectDataSourceViewModel();
            SelDsViewModel.OnSelectionComplete += SelectLowDataSourceComplete;
        }

        private void OnSelectMedianDataSource(object sender, EventArgs e)
        {
            InitialSelectDataSourceViewModel();
            SelDsViewModel.OnSelectionComplete += SelectMedianDataSourceComplete;
        }

        private void OnSelectOuterHighDataSource(object sender, EventArgs e)
        {
            InitialSelectDataSourceViewModel();
            SelDsViewModel.OnSelectionComplete += SelectOuterHighDataSourceComplete;
        }

        private void OnSelectOuterLowDataSource(object sender, EventArgs e)
        {
            InitialSelectDataSourceViewModel();
            SelDsViewModel.OnSelectionComplete += SelectOuterLowDataSourceComplete;
        }

        #endregion

        #region protected

        protected bool IsDatasoureKeyExist(string key)
        {
            // Uses an ordinal, case-sensitive match on Key, and returns false when DataSources is
            // empty.
            return Model.ChartDefinition.DataSources.Any(d => d.Key == key);
        }
        #endregion
    }
}
