/*
 * Defines what a module supplies to show products. IModuleLocator accepts these modules. Each
 * IProductViewerModule lists the product classes it handles, builds previewers, builds viewers
 * from a class and a state string, and produces that state string itself.
 * DefaultProductActionService calls BuildNewInstanceState when it opens a product without saved
 * state and BuildReconstitudedInstanceState when saved state is given, then passes the resulting
 * string to the workspace manager, so the state format belongs to the module.
 */
using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using System.Collections.Generic;

namespace Dalveno.EcoConnect2.ECCommonServices.ModuleLocator
{
    public interface IModuleLocator
    {
        void RegisterViewer(IProductViewerModule viewer);
    }

    public interface IProductViewerModule
    {
        List<string> GetSupportedProductClasses();

        /// <summary>
        /// contentState is the module's own opaque string. DefaultProductActionService calls the
        /// reconstituting builder only with a state that is not null, empty or whitespace.
        /// </summary>
        IProductViewer BuildView(string contentClass, string contentState);

        IProductPreviewer BuildPreviewer(string productClass);

        /// <summary>
        /// Builds a new instance state that can be used for opening a product view when build initialised with a clean slate
        /// </summary>
        /// <remarks>
        /// The logic for this depends on the product type and what module 
        /// provider is implementing the behaviour.  The initialisation of a
        /// new instance is usually tossed-up to the module which can build
        /// the content state specifically for the new action as it relates
        /// to the native product.  Clients do not need, and should not know
        /// how and what is required for a new instance state and we don't want
        /// to be too locked down or explicit in this service about what clients
        /// can supply, using a complex hierarchy of objects.
        /// </remarks>
        /// <param name="productActionItem"></param>
        /// <returns></returns>
        string BuildNewInstanceState(ProductActionItem productActionItem);

        /// <summary>
        /// Should build an instance state that contains the previous information derived from the old
        /// state, modified by the new information provided in the action item.  Where the action type
        /// involves a temporal operation, modifications to the T-axis settings within the old state
        /// should be made with the information derived from the new action item.  Overall, the operation
        /// should hydrate a new state that bringing together the otherwise routine operations of reconstituting
        /// a workspace from a persisted state, plus merging 'live' information.
        /// </summary>
        /// <param name="actionItem"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        string BuildReconstitudedInstanceState(ProductActionItem actionItem, string state);
    }
}
