/*
 * Holds everything registered for one product class: its name, icon source, the actions offered to
 * users, an optional previewer, and the IProductViewerModule that builds its views.
 * ProductActionRegistry keys entries by ProductClass, so that value must be set and non-empty
 * before the entry is added.
 */
using System.Collections.Generic;
using Dalveno.EcoConnect2.ECCommonServices.ModuleLocator;
using Dalveno.EcoConnect2.ECCommonServices.Product;

namespace Dalveno.EcoConnect2.ECCommonServices.ProductAction
{
    public class ProductClassRegistryEntry
    {
        #region Member variables

        /// <summary>
        /// Starts as an empty list so RegisterProductClass can AddRange into it straight away. The
        /// Actions setter can replace the list, even with null, in which case a later AddRange
        /// throws.
        /// </summary>
        private List<ProductAction> _actions = new List<ProductAction>();

        #endregion

        #region Properties

        /// <summary>
        /// The product class being registered.  For example, cstRenderedCoverage.
        /// </summary>
        public string ProductClass { get; set; }

        /// <summary>
        /// The URL to an icon source that can be used to represent the product class in UIs, such as the catalogue.
        /// </summary>
        public string ClassIconSource { get; set; }

        /// <summary>
        /// The product actions that are applicable for this class, anchored to, and implemented by, the module.
        /// For example, if a module provides a provider that shows a product in an 'explorer' view on some
        /// platform, the Actions for the entry would describe the action as it appears to the user, to invoke
        /// the associated module provider.
        /// </summary>
        public List<ProductAction> Actions
        {
            get { return _actions; }
            set { _actions = value; }
        }

        /// <summary>
        /// The implementation and provider of the product preview.  This can be null if the 
        /// product cannot be previewed.
        /// </summary>
        public IProductPreviewer Previewer { get; set; }

        /// <summary>
        /// A module can provide a product viewer for the products it supports in the reigstry by implementing
        /// a view provider factory.
        /// </summary>
        public IProductViewerModule ViewFactory { get; set; }

        #endregion
    }
}
