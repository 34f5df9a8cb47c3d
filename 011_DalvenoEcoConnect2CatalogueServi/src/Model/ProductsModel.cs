/*
 * Holds product summaries and finds one by internal id or external id, raising ModelChanged on
 * Refresh and Clear. The list is kept by reference, so Clear empties the caller's list, and
 * GetById or GetByEpid throw if the model was built with null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect2.CatalogueService.Model
{
    public class ProductsModel
    {
        private List<ProductSummary> _productSummaries;

        public ProductsModel(List<ProductSummary> productSummaries)
        {
            _productSummaries = productSummaries;
        }

        public void Refresh(List<ProductSummary> productSummaries)
        {
            _productSummaries = productSummaries;
            NotifyModelChanged();
        }

        public void Clear()
        {
            _productSummaries?.Clear();
            NotifyModelChanged();
        }

        public event EventHandler ModelChanged;

        private void NotifyModelChanged()
        {
            ModelChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Ids of zero or below throw ArgumentException. A valid id with no match returns null, and
        /// when several match, the first one wins.
        /// </summary>
        public ProductSummary GetById(long productId)
        {
            if (productId <= 0)
            {
                throw new ArgumentException("Product id should be bigger than zero",nameof(productId));
            }

            return _productSummaries.FirstOrDefault(p => p.ProductId == productId);
        }

        /// <summary>
        /// A null, empty or whitespace id throws. Matching is an exact, case-sensitive string
        /// comparison, and null is returned when nothing matches.
        /// </summary>
        public ProductSummary GetByEpid(string externalProductId)
        {
            if (string.IsNullOrWhiteSpace(externalProductId))
            {
                throw new ArgumentException("External product id should not be null or empty",nameof(externalProductId));
            }

            return _productSummaries.FirstOrDefault(p => p.ExternalProductId == externalProductId);
        }

        /// <summary>
        /// Returns the stored list itself, not a copy.
        /// </summary>
        public List<ProductSummary> All()
        {
            return _productSummaries;
        }
    }
}
