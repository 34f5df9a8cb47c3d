/*
 * Registers two image product classes with the product action service, each with a "More info" and
 * an "Open in viewer" action, and then acts as the viewer module for both. Control starts in
 * Initialize, reached directly or through Prism's OnInitialized. Initialize fetches the action
 * service from the service locator and registers both classes, passing this module as the owner.
 * For viewing, BuildNewInstanceState asks the model for a default state string, and BuildView
 * builds an ImageViewProductModel from a state string and wraps it in a ViewContainer.
 */
using System.Collections.Generic;
using Microsoft.Practices.ServiceLocation;
using Prism.Ioc;
using Prism.Modularity;

using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect2.ECCommonServices.ModuleLocator;
using DALVENO.EcoConnect2.Module.Image.Model;

namespace DALVENO.EcoConnect2.Module.Image
{
    public class ImageModule : IModule, IProductViewerModule, Microsoft.Practices.Prism.Modularity.IModule
    {
        public void Initialize()
        {
            // The service comes from the global ServiceLocator rather than by injection, so the
            // locator must already be configured when Initialize runs.
            IProductActionService productActionService = ServiceLocator.Current.GetInstance<IProductActionService>();
            RegisterProductClasses(productActionService); 
        }

        private void RegisterProductClasses(IProductActionService productActionService)
        {
            // Both classes share the same open and info icons; only the class icon differs.
            RegisterImageProductClass(productActionService,
                                      "ArealObservationImageStream",
                                      "pack://application:,,,/Dalveno.EcoConnect2.Module.Image;component/image/ListObsImgIcon.png",                                      
                                      "pack://application:,,,/Dalveno.EcoConnect2.Module.Image;component/image/OpenImages.png",                                      
                                      "pack://application:,,,/Dalveno.EcoConnect2.Module.Image;component/image/InfOn.png");


            RegisterImageProductClass(productActionService,
                                      "ArealForecastImageStream",
                                      "pack://application:,,,/Dalveno.EcoConnect2.Module.Image;component/image/ListFCImgIcon.png",
                                      "pack://application:,,,/Dalveno.EcoConnect2.Module.Image;component/image/OpenImages.png",
                                      "pack://application:,,,/Dalveno.EcoConnect2.Module.Image;component/image/InfOn.png");
        }

        private void RegisterImageProductClass(
            IProductActionService productActionService,
            string productClass,
            string classIconSource,            
            string openIconSource,
            string infoIconSource
            )
        {
            // The list gets the info action first, then the open action, and that is the order it
            // is passed to the service.
            List<ProductAction> actionItems = new List<ProductAction>();
           
            // Set up actions
            ProductAction infoAction = new ProductAction
            {
                ProductClass = productClass,
                ActionKey = ProductActionKey.ViewInformation,
                Hint = "",
                Label = "More info",
                IconSource = infoIconSource
            };
            actionItems.Add(infoAction);


            ProductAction openAction = new ProductAction
            {
                ProductClass = productClass,
                ActionKey = ProductActionKey.ViewInViewerWindow,
                Hint = "",
                Label = "Open in viewer",
                IconSource = openIconSource
            };
            // Both actions carry the same productClass, and this module is passed with them when
            // the class is registered.
            actionItems.Add(openAction);

            // Register the product class
            productActionService.RegisterProductClass(productClass, classIconSource, actionItems, this);

        }

        /// <summary>
        /// Returns the list of product classes that this module supports
        /// 
        /// </summary>
        /// <returns> List of product class names</returns>       
        public List<string> GetSupportedProductClasses()
        {
            // A new list is built on every call, so a caller can change it without affecting later
            // calls.
            List<string> productClasses = new List<string>();            

            // These names must stay identical to the productClass strings passed in
            // RegisterProductClasses, since the two sets are written out separately.
            productClasses.Add("ArealObservationImageStream");
            productClasses.Add("ArealForecastImageStream");

            return productClasses;
        }


        public IProductViewer BuildView(string contentClass, string contentState)
        {
            // contentClass is not read, so both registered classes get the same image view.
            ViewContainer viewContainer = new ViewContainer();

            ImageViewProductModel viewModel = new ImageViewProductModel();
            
            // The model is initialised from the state string before it is attached to the
            // container.
            viewModel.InitialiseFromStateString(contentState);                

            viewContainer.ProductModel = viewModel;
                 
            return viewContainer;
        }

        public IProductPreviewer BuildPreviewer(string productClass)
        {
            // The same placeholder previewer is returned for every productClass.
            return new Dalveno.EcoConnect2.ECCommonServices.Product.Placeholder.PlaceholderPreviewer();
           
        }

        /// <summary>
        /// Returns a state string suitable for constructing 
        /// a default instance of the product in the viewer window.
        /// </summary>
        /// <param name="productActionItem"></param>
        /// <returns>State string</returns>
        public string BuildNewInstanceState(ProductActionItem productActionItem)
        {
            // The default state is built by ImageViewProductModel from the action item alone.
            return ImageViewProductModel.BuildDefaultNewState(productActionItem);
        }

        /// <summary>
        /// Returns a state string suitable for re-constituting a 
        /// product view. 
        /// </summary>
        /// <param name="actionItem"></param>
        /// <param name="state"></param>
        /// <returns> state string </returns>
        public string BuildReconstitudedInstanceState(ProductActionItem actionItem, string state)
        {
            // The saved state is returned unchanged, and actionItem is not used.
            return state;
        }

        /// <summary>
        /// Left empty, so the module registers no types with the Prism container.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Prism's initialization hook runs the same Initialize used by the other IModule
            // interface, so registration has a single path.
            this.Initialize();
        }

    }
}
