using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonElements.UnitOfMeasure;
using CommonElements.UnitOfMeasure.Quantity;
using CommonElements.UnitOfMeasure.Unit;
using EcChartDefinition;
using EcChartDefinition.Axis;
using EcChartDefinition.Band;
using EcChartDefinition.DataSource;
using EcChartDefinition.Resources;
using Dalveno.EcoConnect3.ECModChartBuilder.Components;
using Dalveno.EcoConnect3.ECModChartBuilder.Components.PlotCreation;
using Dalveno.EcoConnect3.ECModChartBuilder.EditorView;
using Dalveno.EcoConnect3.ECModChartBuilder.ViewModel;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    public abstract class PlotGenerator
    {
        protected PlotGenerator(EditorHome editorHome, EditorViewModel model)
        {
            EditorHome = editorHome;
            Model = model;
        }

        protected EditorHome EditorHome { get; }
        protected EditorViewModel Model { get; set; }
        protected Grid SelectorGrid => EditorHome.SelectorPresenter;
        protected UserControl View { get; set; } // complete UI object containing the plot type UI stuff
        protected CreatePlotModelBase CreatePlotModel { get; set; } // model containing information about user setting for the new plot.
        protected SelectDataSourceViewModel SelDsViewModel { get; set; } // model handling the results of the selection of datasources
        private DataSourceSelector _selector; // main datasource selector UI control.

        protected void OnSelectMainDataSource(object sender, EventArgs e)
        {
            InitialSelectDataSourceViewModel();
            SelDsViewModel.OnSelectionComplete += SelectDataSourceComplete;
        }

        //Initiate Select Data Source UI
        protected void InitialSelectDataSourceViewModel()
        {
            // model handelling the results of the selection of datasources
            SelDsViewModel = new SelectDataSourceViewModel();
            SelDsViewModel.OnCancelSelection += OnCancelSelectDataSource;

            // main datasource UI control.
            _selector = new DataSourceSelector
            {
                Model = SelDsViewModel,
                CanCreateTemplate = Model.CanCreateTemplate
            };
            SelectorGrid.Children.Add(_selector);
        }

        // handler for the closing of the selection of main datasource.
        protected virtual void ResetSelector()
        {
            // wipe the model
            SelDsViewModel.OnCancelSelection -= OnCancelSelectDataSource;

            // clear the UI
            if (SelectorGrid.Children.Contains(_selector))
            {
                SelectorGrid.Children.Remove(_selector);
            }

            // wipe the UI
            _selector.Model = null;
            _selector = null;

            // wipe the model
            SelDsViewModel = null;
        }

        protected virtual void SelectDataSourceComplete(object sender, EventArgs e)
        {
        }


        #region Plot Area Stuff

        protected NumericPlotDependentAxis CreateNewAxis(AxisPositionType? axisAlignment)
        {
            return new NumericPlotDependentAxis
            {
                Label = CreatePlotModel.PlotName,
                AxisAlignment = axisAlignment.GetValueOrDefault(),
                Quantity = CreatePlotModel.SelectedQuantity.Name,
                UnitOfMeasure = UnitHelper.XmlNameForUnit(CreatePlotModel.SelectedUnit),
                LineColour = PlotDefaultValues.DefaultLineColor,
                FontColour = PlotDefaultValues.DefaultLineColor
            };
        }

        #endregion

        #region Data Source Creation

        /// <summary>
        /// Create a New Banded Chart if it does not already exist
        /// </summary>
        protected void CreateBandedChart(string key)
        {
            var chart = Model.ChartDefinition;
            // Get existing data sources and return if key already exists, otherwise add new product data source
            if (chart.DataSources.Any(d => d.Key == key))
            {
                return;
            }

            // Add new product data source
            MintakaDataSource d = new MintakaDataSource
            {
                Key = key,
                ProductId = CreatePlotModel.GetProductSummary().ProductId,
                
            };
            
            chart.DataSources.Add(d);

            SetCommonXDataSourceKey(chart, key);
        }

        #endregion

        #region Timeline common stuff

        protected void SetCommonXDataSourceKey(BandedChart chartDef, string key)
        {
            if (CreatePlotModel.UseAsTimelineStart || string.IsNullOrEmpty(chartDef.CommonXAxis.StartInitialisingDataSourceKey) || chartDef.CommonXAxis.StartInitialisingDataSourceKey.Contains("null"))
            {
                chartDef.CommonXAxis.StartInitialisingDataSourceKey = key;
            }

            if (CreatePlotModel.UseAsTimelineEnd || string.IsNullOrEmpty(chartDef.CommonXAxis.EndInitialisingDataSourceKey) || chartDef.CommonXAxis.EndInitialisingDataSourceKey.Contains("null"))
            {
                chartDef.CommonXAxis.EndInitialisingDataSourceKey = key;
            }
        }

        #endregion

        #region EventHandlers

        private void OnCancel(object sender, EventArgs e)
        {
            if (SelectorGrid.Children.Contains(View))
            {
                SelectorGrid.Children.Remove(View);
            }
        }

        private void OnCancelSelectDataSource(object sender, EventArgs e)
        {
            ResetSelector();
        }

        protected void OnPlacePlot(object sender, EventArgs e)
        {
            SelectorGrid.Children.Remove(View);
            Model.DropPlot(this);
        }

        #endregion

        #region Virtual methods

        public virtual void PlacePlot()
        {
            // done here as the bottom panel is generic, so we control the content with event handlers from the viewmodel.
            CreatePlotModel.OnCancelSelection += OnCancel;
            CreatePlotModel.OnPlacePlot += OnPlacePlot;
            View.DataContext = CreatePlotModel;
            SelectorGrid.Children.Add(View);
        }

        #endregion

        #region Misc
        public IQuantity GetQuantity()
        {
            return CreatePlotModel.SelectedQuantity;
        }
        #endregion


        public abstract void CompletePlotExistingAxis(DependentAxis axisDefinition);

        public abstract void CompletePlotWithAxis(AxisPositionType? axisAlignment, PlotBand definition);
    }
}
