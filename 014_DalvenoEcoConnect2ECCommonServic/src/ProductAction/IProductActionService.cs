/*
 * Contract for a registry keyed by product class name. Registering a class supplies an icon
 * source, a list of actions and a viewer module, and the getters return these per class. Actions
 * run either against the active document or against an explicit state string. Tool providers are
 * registered separately and can be listed or looked up by key.
 */
using System.Collections.Generic;
using Dalveno.EcoConnect2.ECCommonServices.ModuleLocator;

namespace Dalveno.EcoConnect2.ECCommonServices.ProductAction
{
    public interface IProductActionService
    {
        ///<summary>
        /// Execute <param name="actionItem"></param> action with state of currently viewing product model
        ///</summary>
        bool ExecuteAction(ProductActionItem actionItem, bool isActiveDocument);

        ///<summary>
        /// Execute <param name="actionItem"></param> action with state
        ///</summary>
        bool ExecuteAction(ProductActionItem actionItem, string state);

        ///<summary>
        /// Register support for a product class
        ///</summary>
        void RegisterProductClass(string productClass, string classIconSource, List<ProductAction> actions, IProductViewerModule viewFactory);

        ///<summary>
        /// Gets view for a class
        ///</summary>
        IProductViewerModule GetViewerModuleForClass(string productClass);

        ///<summary>
        /// Gets actions for a class
        ///</summary>
        List<ProductAction> GetProductClassActions(string productClass);

        ///<summary>
        /// Gets the classes supported by the product action service
        ///</summary>
        List<string> GetRegisteredClasses();

        ///<summary>
        /// Gets the icon source for the product class
        ///</summary>
        string GetProductClassIconSource(string productClass);

        ///<summary>
        /// Registers tools with the product action service
        ///</summary>
        void RegisterToolProvider(IToolProvider provider);

        /// <summary>
        /// No behaviour is specified here; whether it drops registered classes, tools or both
        /// depends on the implementation.
        /// </summary>
        void ClearService();

        ///<summary>
        /// Gets all registered tools
        ///</summary>
        List<IToolProvider> AllTools();

        /// <summary>
        /// Which IToolProvider property the key matches, and the result for an unknown key, are
        /// left to the implementation.
        /// </summary>
        IToolProvider ToolByKey(string key);
    }
}
