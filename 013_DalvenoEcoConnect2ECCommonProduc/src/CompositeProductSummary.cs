/*
 * Represents a product built from other products. Its data start and end are worked out from the
 * contained products' summaries on every read instead of being stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalveno.EcoConnect2.ECCommonProduct.Model
{
    public class CompositeProductSummary : ProductSummary
    {
        private List<ContainedProduct> _containedProducts = new List<ContainedProduct>();

        public List<ContainedProduct> ContainedProducts
        {
            get { return _containedProducts; }
            set { _containedProducts = value; }
        }

        public override DateTime? DataStart
        {
            get
            {
                if (_containedProducts == null)
                {
                    return null;
                }
                // Min skips null starts and returns null for an empty list, so the result is the
                // earliest known start; DataEnd below does the same with Max.
                return _containedProducts.Min(p => p.Summary.DataStart);
            }
        }

        public override DateTime? DataEnd
        {
            get
            {
                if (_containedProducts == null)
                {
                    return null;
                }
                return _containedProducts.Max(p => p.Summary.DataEnd);
            }
        }
    }
}
