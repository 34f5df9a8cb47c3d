/*
 * Carries the ProductSummary of the data stream the user selected to SelectDataStream handlers.
 * The summary is set once, in the constructor.
 */
using System;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect3.ECCatalogueViewer.DataStreamSelector
{
    public class SelectDataStreamEventArgs : EventArgs
    {
        public SelectDataStreamEventArgs(ProductSummary productSummary)
        {
            ProductSummary = productSummary;
        }

        public ProductSummary ProductSummary { get; }
    }
}
