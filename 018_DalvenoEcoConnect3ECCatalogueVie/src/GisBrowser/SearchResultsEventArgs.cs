/*
 * Routed event arguments that carry the product summaries found by a search, with one type for
 * each GIS browser. Each type ties itself to its browser component's ShowSearchResultsEvent in the
 * base constructor, so a new instance is already bound to that event. Handlers can replace the
 * list through its setter.
 */
using System.Collections.Generic;
using System.Windows;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect3.ECCatalogueViewer.GisBrowser
{
    public class ShowSearchResultsEventArgs : RoutedEventArgs
    {
        public ShowSearchResultsEventArgs(List<ProductSummary> productSummaries)
            : base(GisBrowserComponent.ShowSearchResultsEvent)
        {
            ProductSummaries = productSummaries;
        }

        public List<ProductSummary> ProductSummaries { get; set; }
    }

    public class ShowBasicSearchResultsEventArgs : RoutedEventArgs
    {
        public ShowBasicSearchResultsEventArgs(List<ProductSummary> productSummaries)
            : base(BasicGISBrowserComponent.ShowSearchResultsEvent)
        {
            ProductSummaries = productSummaries;
        }

        public List<ProductSummary> ProductSummaries { get; set; }
    }

    /// <summary>
    /// The data context of the GIS browsers; no binding reads from it yet.
    /// </summary>
    public class MapViewModel
    {
    }
}
