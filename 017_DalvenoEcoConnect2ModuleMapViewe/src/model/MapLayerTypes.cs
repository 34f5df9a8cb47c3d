/*
 * Names the kinds of map layer as string constants: online or local tiled services, online
 * dynamic, feature and image services, and graphics layers.
 */
namespace Dalveno.EcoConnect2.Module.MapViewer.model
{
    public static class MapLayerTypes
    {
        public const string OnlineTiledService = "ArcGISTiledMapServiceLayer";
        public const string LocalTiledService = "ArcGISLocalTiledLayer";
        public const string OnlineDynamicService = "ArcGISDynamicMapServiceLayer";
        public const string OnlineFeatureService = "FeatureLayer";
        public const string OnlineImageService = "ArcGISImageServiceLayer";
        public const string Graphics = "GraphicsLayer";
    }
}
