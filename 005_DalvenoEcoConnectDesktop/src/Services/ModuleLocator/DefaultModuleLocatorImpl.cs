/*
 * Registers a product viewer by asking it for the product classes it supports.
 */
using Dalveno.EcoConnect2.ECCommonServices.ModuleLocator;

namespace Dalveno.EcoConnectDesktop.Services.ModuleLocator
{
    public class DefaultModuleLocatorImpl : IModuleLocator
    {
        public void RegisterViewer(IProductViewerModule viewer)
        {
            var classes = viewer.GetSupportedProductClasses();
        }
    }
}
