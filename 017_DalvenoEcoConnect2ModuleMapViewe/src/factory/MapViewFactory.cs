/*
 * Builds a map viewer for a content class and a saved state string. Only "GISMap" and "Map" are
 * accepted; any other class throws. The state string is loaded into a new MapViewModel, which
 * becomes the model of a new ViewImpl.
 */
using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.Module.MapViewer.model;
using Dalveno.EcoConnect2.Module.MapViewer.view;
using System;

namespace Dalveno.EcoConnect2.Module.MapViewer.factory
{
    public static class MapViewFactory
    {
        static string ClassName = "GISMap";
        public static IProductViewer BuildView(string contentClass, string contentState)
        {
            if (!contentClass.Equals(ClassName) && !contentClass.Equals("Map"))
            {
                throw new Exception("This content class not supported.");
            }

            MapViewModel mModel = new MapViewModel();
            // The state is loaded before the model is attached to the view.
            mModel.InitialiseFromStateString(contentState);
            ViewImpl mView = new ViewImpl
            {
                ProductModel = mModel
            };

            return mView;
        }
    }
}
