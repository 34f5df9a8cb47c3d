/*
 * Runs the creation of a marker plot inside the editor's selector grid. PlacePlot builds a new
 * model and view, subscribes to the model's select, cancel and place events, and adds the view to
 * the grid. Asking for the main data source overlays a DataSourceSelector on the same grid.
 * Completion copies the chosen product summary into the model and then tears the selector down;
 * cancelling only tears it down. The selector and its view model are shared fields that exist only
 * between opening the selector and resetting it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EcChartDefinition.Band;
using EcChartDefinition.DataSource;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect3.ECModChartBuilder.Components;
using Dalveno.EcoConnect3.ECModChartBuilder.Components.PlotCreation;
using Dalveno.EcoConnect3.ECModChartBuilder.EditorView;
using Dalveno.EcoConnect3.ECModChartBuilder.ViewModel;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    public class MarkerGenerator
    {
        protected CreateMarkerPlot View; // complete UI object containing the create plot stuff
        protected CreateMarkerModel CreatePlotModel; // model containing information aboout user setting for the new plot.

        private SelectDataSourceViewModel _selDsViewModel; // model handling the results of the selection of datasources
        private DataSourceSelector _selector; // main datasource UI control.


        public MarkerGenerator(EditorHome editorHome, EditorViewModel model)
        {
            EditorHome = editorHome;
            Model = model;
        }

        protected EditorHome EditorHome { get; set; }
        protected EditorViewModel Model { get; set; }

        /// <summary>
        /// The plot view and the data source selector are both added to this grid, which belongs to
        /// EditorHome.
        /// </summary>
        protected Grid SelectorGrid => EditorHome.SelectorPresenter;

        public void PlacePlot()
        {
            // Each call starts from a new model and view, so no earlier choices carry over.
            CreatePlotModel = new CreateMarkerModel()
            {
                PlotHeadline = "Create new marker plot"
            };
            View = new CreateMarkerPlot();
            // done here as the bottom panel is generic, so we control the content with event handlers from the viewmodel.
            CreatePlotModel.OnSelectMainDataSource += OnSelectMainDataSource;
            CreatePlotModel.OnCancelSelection += OnCancel;
            CreatePlotModel.OnPlacePlot += OnPlacePlot;
            View.Model = CreatePlotModel;
            SelectorGrid.Children.Add(View);
        }

        private void OnCancel(object sender, EventArgs e)
        {
            if (SelectorGrid.Children.Contains(View))
            {
                SelectorGrid.Children.Remove(View);
            }
        }

        private void OnSelectMainDataSource(object sender, EventArgs e)
        {
            // Hides forecasts and observations and disables the forecast toggle in the picker.
            _selDsViewModel = new SelectDataSourceViewModel
            {
                ShowForecasts = false,
                ShowObservations = false,
                EnableShowForecastsUI = false
            };
            _selDsViewModel.OnCancelSelection += OnCancelSelectDataSource;
            _selDsViewModel.OnSelectionComplete += SelectDataSourceComplete;
            _selector = new DataSourceSelector()
            {
                Model = _selDsViewModel
            };
            SelectorGrid.Children.Add(_selector);
        }


        /// <summary>
        /// Unsubscribes both handlers and removes the control, then drops the references. It reads
        /// _selDsViewModel and _selector, so it needs the state set up by OnSelectMainDataSource.
        /// </summary>
        private void ResetSelector()
        {
            // wipe the model
            _selDsViewModel.OnCancelSelection -= OnCancelSelectDataSource;
            _selDsViewModel.OnSelectionComplete -= SelectDataSourceComplete;

            // clear the UI
            if (SelectorGrid.Children.Contains(_selector))
            {
                SelectorGrid.Children.Remove(_selector);
            }

            // wipe the UI and model
            _selector.Model = null;
            _selector = null;
            _selDsViewModel = null;
        }

        private void OnCancelSelectDataSource(object sender, System.EventArgs e)
        {
            ResetSelector();
        }

        private void SelectDataSourceComplete(object sender, EventArgs e)
        {
            // Copies the selection before ResetSelector, because the reset sets _selDsViewModel to
            // null.
            CreatePlotModel.SelectedProductSummary = _selDsViewModel.SelectedProductSummary;
            ResetSelector();
        }

        private void OnPlacePlot(object sender, EventArgs e)
        {
            // Placing the plot only shows a message here.
            MessageBox.Show("Placing Plot");
        }
    }
}
