/*
 * Event argument types that hand a ProductSummary to handlers. ExecProductEventArgs also carries a
 * hint string, and AddProductToMyEcEventArgs carries only the summary. Both are read-only once
 * constructed.
 */
using System;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect2.CatalogueService.ViewModel
{
    public class ExecProductEventArgs : EventArgs
    {
        public ExecProductEventArgs(ProductSummary ps, string hint)
        {
            ProductSummary = ps;
            Hint = hint;
        }

        public ProductSummary ProductSummary { get; }

        public string Hint { get; }
    }

    public class AddProductToMyEcEventArgs : EventArgs
    {
        public AddProductToMyEcEventArgs(ProductSummary ps)
        {
            ProductSummary = ps;
        }

        public ProductSummary ProductSummary { get; }
    }
}
