using System;
using System.Collections.Generic;
using System.Windows;
using ChartViewer;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect2.ECCommonServices.Product;

namespace DALVENO.EcoConnect3.Module.Chart
{
    /// <summary>
    /// A chart container as a product viewer: the container is the view, and with the state the
    /// view was built from also the product model; its load events are handed on.
    /// </summary>
    public class ChartProductViewer : IProductViewer
    {
        private readonly ChartContainer _container;

        public ChartProductViewer(ChartContainer container, string state)
        {
            _container = container;
            ProductModel = new ChartProductModel(container, state);
            container.ViewLoadedCompleted += (sender, e) => LoadCompleted?.Invoke(this, e);
            container.ViewLoadOnError += (sender, e) => ErrorOnLoad?.Invoke(this, e);
        }

        public UIElement Viewer => _container;

        public IProductModel ProductModel { get; set; }

        public void OnLoad()
        {
            _container.BeginToLoadingChart();
        }

        public event EventHandler<ReportViewerEventArgs> LoadCompleted;

        public event EventHandler ErrorOnLoad;

        public void Dispose()
        {
            _container.Dispose();
        }

        /// <summary>
        /// The container as the pane's product model, giving back the state it was built from, so a
        /// saved workspace opens the chart again.
        /// </summary>
        private class ChartProductModel : IProductModel
        {
            private readonly IProductModel _container;

            public ChartProductModel(IProductModel container, string state)
            {
                _container = container;
                StateString = state;
            }

            public string StateString { get; }

            public void InitialiseFromStateString(string state) => _container.InitialiseFromStateString(state);

            public TimeSpan RefreshInterval => _container.RefreshInterval;

            public bool AutoRefreshEnabled
            {
                get => _container.AutoRefreshEnabled;
                set => _container.AutoRefreshEnabled = value;
            }

            public List<IProductViewer> Views => _container.Views;

            public event EventHandler ModelUpdated
            {
                add => _container.ModelUpdated += value;
                remove => _container.ModelUpdated -= value;
            }
        }
    }
}
