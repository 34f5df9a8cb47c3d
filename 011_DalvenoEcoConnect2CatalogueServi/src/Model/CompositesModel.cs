/*
 * Holds the product compositions and answers which products a composite contains. Refresh swaps in
 * a new list and Clear empties the current one, and both raise ModelChanged so listeners can
 * reload. The list is kept by reference, not copied, so Clear also empties the list the caller
 * passed in.
 */
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.ServiceLocation;

namespace Dalveno.EcoConnect2.CatalogueService.Model
{
    public class CompositesModel
    {
        private List<ProductComposition> _compositions = new List<ProductComposition>();

        public CompositesModel(List<ProductComposition> compositions)
        {
            _compositions = compositions;
        }

        public void Refresh(List<ProductComposition> compositions)
        {
            _compositions = compositions;
            NotifyModelChanged();
        }

        public void Clear()
        {
            _compositions?.Clear();
            NotifyModelChanged();
        }

        public event EventHandler ModelChanged;

        private void NotifyModelChanged()
        {
            ModelChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// get contained products listed in composite product
        /// </summary>
        /// <param name="compositeProductId"></param>
        /// <returns></returns>
        public List<ProductComposition> GetContainedProducts(long compositeProductId)
        {
            // Keeps the entries for this composite and sorts them by Index; OrderBy is stable, so
            // entries with equal Index keep their list order.
            List<ProductComposition> result0 =
                _compositions.Where((c) => { return c.CompositeId == compositeProductId; }).OrderBy(c => c.Index).ToList();

            //remove duplicated node:
            List<ProductComposition> result = new List<ProductComposition>();
            // Drops repeats that match on CompositeId, ContainedId, Index and Mnemonic, keeping
            // the first. For example, three rows for composite 5, two of which share ContainedId
            // 9, Index 1 and Mnemonic A, give two results.
            foreach (ProductComposition pc in result0)
            {
                if (result.FirstOrDefault(p => p.CompositeId == pc.CompositeId && p.ContainedId == pc.ContainedId && p.Index == pc.Index && p.Mnemonic == pc.Mnemonic) == null)
                {
                    result.Add(pc);
                }
            }

            // Removed repeats are logged as an error with both counts (3 and 2 in the example),
            // but the cleaned list is still returned.
            if (result0.Count != result.Count)
            {
                var logger = ServiceLocator.Current.GetInstance<ILoggingService>();
                logger?.LogError($"Error in getting contained products,[{compositeProductId}]: the count from original is {result0.Count} and return result is {result.Count}");
            }

            return result;
        }
    }
}
