/*
 * Stores one ProductClassRegistryEntry per product class in a dictionary keyed by the exact,
 * case-sensitive class string. AddEntry keeps the first entry for each class, Find returns the
 * entry or throws, and GetRegisteredClasses returns a snapshot of the keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalveno.EcoConnect2.ECCommonServices.ProductAction
{
    public class ProductActionRegistry
    {
        #region Public methods

        public void AddEntry(ProductClassRegistryEntry entry)
        {
            if (entry == null || string.IsNullOrEmpty(entry.ProductClass))
            {
                throw new ArgumentException("Entry is null or lacks a key.");
            }

            // A duplicate is dropped silently rather than replacing the stored entry or throwing.
            // Registering a class again with new actions has no effect until Clear is called.
            if (!_registry.ContainsKey(entry.ProductClass))
            {
                _registry.Add(entry.ProductClass, entry);
            }
        }

        /// <summary>
        /// Returns the entry for a given product class.
        /// @throws if the requesting string is null or empty, or if the class does not exist in the registry
        /// </summary>
        /// <param name="productClass"></param>
        /// <returns></returns>
        public ProductClassRegistryEntry Find(string productClass)
        {
            if (string.IsNullOrEmpty(productClass))
            {
                throw new ArgumentException("Parameter is null or empty.");
            }

            if (_registry.ContainsKey(productClass))
            {
                return _registry[productClass];
            }
            
            // Every miss throws, so Find never returns null.
            throw new Exception("Requested product class not found. ");
        }

        public void Clear()
        {
            _registry.Clear();
        }

        public List<string> GetRegisteredClasses()
        {
            List<string> ret = null;
            try
            {
                // ToList copies the keys, so the returned list does not change when entries are
                // added or cleared later.
                ret = _registry.Keys.ToList();
            }
            catch (Exception ex)
            {
                ret = new List<string>();
            }


            return ret;
        }

        #endregion

        #region Member variables

        private Dictionary<string, ProductClassRegistryEntry> _registry= new Dictionary<string, ProductClassRegistryEntry>();

        #endregion
    }
}
