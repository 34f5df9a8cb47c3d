/*
 * Registers the map viewer with the product action service and builds viewers for the map product
 * classes. Initialize gets the action service from the service locator and registers two class
 * names, "GISMap" and "Map", each with a preview action and a launch action, and passes this
 * module as their handler. Viewers built from a content class and a state string come from
 * MapViewFactory, which restores the map from that state. Viewers built from an action item, and
 * previewers, are placeholders. Under Prism, RegisterTypes runs the same registration.
 */
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.ModuleLocator;
using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.ECCommonServices.Product.Placeholder;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect2.Module.MapViewer.factory;
using Prism.Ioc;
using Prism.Modularity;
using System.Collections.Generic;

namespace Dalveno.EcoConnect2.Module.MapViewer
{
    /// <summary>
    /// Implements both the current and the older Prism IModule interfaces, so either module loader
    /// can load it.
    /// </summary>
    public class MapViewerModule : IProductViewerModule, IModule, Microsoft.Practices.Prism.Modularity.IModule
    {
        /// <summary>
        /// Must stay equal to the class name that MapViewFactory accepts, or BuildView throws for
        /// this class.
        /// </summary>
        private const string ProductClassName = "GISMap";
        // The catalogue names the same map product class "Map".
        private const string CatalogueClassName = "Map";

        public void Initialize()
        {
            IProductActionService productActionService = ServiceLocator.Current.GetInstance<IProductActionService>();
            // Each name gets its own registration with its own copy of the two actions, so
            // products of either class get the same buttons.
            RegisterProductClasses(productActionService, ProductClassName);
            RegisterProductClasses(productActionService, CatalogueClassName);
        }

        private void RegisterProductClasses(IProductActionService productActionService, string productClassName)
        {
            List<ProductAction> actions = new List<ProductAction>();
            // The Preview action is labelled "More info" and the Launch action "Open in viewer",
            // each with its own icon from this assembly.
            actions.Add(new ProductAction { ProductClass = productClassName, ActionKey = ProductActionKey.Preview, Hint = "", Label = "More info", IconSource = "pack://application:,,,/Dalveno.EcoConnect2.Module.MapViewer;component/image/InfOn.png" });
            actions.Add(new ProductAction { ProductClass = productClassName, ActionKey = ProductActionKey.Launch, Hint = "", Label = "Open in viewer", IconSource = "pack://application:,,,/Dalveno.EcoConnect2.Module.MapViewer;component/image/OpenImages.png" });

            productActionService.RegisterProductClass(productClassName, "pack://application:,,,/Dalveno.EcoConnect2.Module.MapViewer;component/image/ListObsImgIcon.png", actions, this);
        }

        public List<string> GetSupportedProductClasses()
        {
            // The same two names that Initialize registers.
            return new List<string>() { ProductClassName, CatalogueClassName };
        }

        public IProductViewer BuildView(ProductActionItem actionItem)
        {
            return new PlaceholderViewer(actionItem);
        }

        public IProductViewer BuildView(string contentClass, string contentState)
        {
            // Throws for any content class other than the two registered names.
            return MapViewFactory.BuildView(contentClass, contentState);
        }

        public IProductPreviewer BuildPreviewer(string productClass)
        {
            return new PlaceholderPreviewer();
        }

        public string BuildNewInstanceState(ProductActionItem productActionItem)
        {
            // A new instance starts from an empty state string.
            return "";
        }

        public string BuildReconstitudedInstanceState(ProductActionItem actionItem, string state)
        {
            // The saved state is handed back unchanged, so the stored string is the state the
            // factory later loads.
            return state;
        }

        #region Prism support

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            Initialize();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            containerProvider.Resolve<MapViewerModule>();
        }

        #endregion

    }
}
