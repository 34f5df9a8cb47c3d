using System;
using System.Windows;
using ChartViewer;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect2.ECCommonServices.Product;

namespace DALVENO.EcoConnect3.Module.Chart
{
    /// <summary>
    /// A chart container as a product viewer: the container is both the view and the product
    /// model, and its load events are handed on.
    /// </summary>
    public class ChartProductViewer : IProductViewer
    {
        private readonly ChartContainer _container;

        public ChartProductViewer(ChartContainer container)
        {
            _container = container;
            ProductModel = container;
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
    }
}
