/*
 * Three routed event argument types for the routed events declared on
 * LocationGroupedProductLauncherList. Each one binds its event in the base constructor and carries
 * the ProductSummary concerned: a launch with a hint string, an info request, or an add-to-MyEc
 * request. The data stream browser acts on a launch only when the hint is "Select", and it answers
 * an info request by pinning the product's location on the map.
 */
using System.Windows;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect3.ECCatalogueViewer.component
{
    public class LaunchProductEventArgs : RoutedEventArgs
    {
        public LaunchProductEventArgs(ProductSummary productSummary, string hint)
            : base(LocationGroupedProductLauncherList.LaunchProductEvent)
        {
            LaunchHint = hint;
            ProductSummary = productSummary;
        }

        public ProductSummary ProductSummary { get; set; }
        public string LaunchHint { get; set; }
    }

    public class ViewProductInfoEventArgs : RoutedEventArgs
    {
        public ViewProductInfoEventArgs(ProductSummary productSummary)
            : base(LocationGroupedProductLauncherList.ViewProductInfoEvent)
        {
            ProductSummary = productSummary;
        }

        public ProductSummary ProductSummary { get; set; }
    }

    public class AddProdToMyEcEventArgs : RoutedEventArgs
    {
        public AddProdToMyEcEventArgs(ProductSummary productSummary)
            : base(LocationGroupedProductLauncherList.AddProdToMyEcEvent)
        {
            ProductSummary = productSummary;
        }

        public ProductSummary ProductSummary { get; set; }
    }
}
