/*
 * Event data for a product summary update: the product id, an error flag and message, and the
 * summary itself.
 */
using System;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect2.ECCommonServices.Catalogue
{
    public class ProductSummaryUpdatedEventArgs : EventArgs
    {
        public long ProductId { get; set; }

        public bool HasError { get; set; }

        public string ErrorMessage { get; set; }

        public ProductSummary ProductSummary { get; set; }
    }
}
