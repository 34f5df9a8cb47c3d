/*
 * Turns raw catalogue records into typed domain objects: location records become point or area
 * locations, and raw product summaries become composite, forecast or plain summaries. Each public
 * converter walks its input list in order and awaits a Task.Run of the private per-item converter
 * for one item at a time. Results are collected in input order. Locations with no recognised class
 * are dropped, and products that fail conversion are logged and skipped, so either output can be
 * shorter than its input. The later namespaces declare event handler delegate signatures for
 * visual components and view models.
 */
namespace Dalveno.EcoConnect2.CatalogueService.Loading
{
    public class DomainConverter
    {
        public static async System.Threading.Tasks.Task<System.Collections.Generic.List<Dalveno.EcoConnect2.ECCommonProduct.Model.Location>> ConvertLocations(System.Collections.Generic.List<Dalveno.EcoConnect2.ECCommonProduct.Model.Location> rawLocations)
        {
            var results = new System.Collections.Generic.List<Dalveno.EcoConnect2.ECCommonProduct.Model.Location>();
            // Each item is awaited before the next starts, so conversions run one after another on
            // pool threads and the results keep the input order.
            foreach (var srcItem in rawLocations)
            {
                var location = await System.Threading.Tasks.Task.Run(() => ConvertLocation(srcItem));
                // ConvertLocation returns null for a null record or an unrecognised class, and
                // such entries are left out of the result.
                if (location != null)
                {
                    results.Add(location);
                }
            }
            return results;
        }

        private static Dalveno.EcoConnect2.ECCommonProduct.Model.Location ConvertLocation(Dalveno.EcoConnect2.ECCommonProduct.Model.Location rawLocation)
        {
            Dalveno.EcoConnect2.ECCommonProduct.Model.Location location = null;
            // Matching is case-insensitive through ToUpper, so "point", "Point" and "POINT" all
            // take the point branch. A null record or null class matches no case and leaves
            // location null.
            switch (rawLocation?.LocationClass?.ToUpper())
            {
                case "POINT":
                    // Missing coordinates default to zero: Latitude null with Longitude 12.5 gives
                    // LatLong(0, 12.5).
                    location = new Dalveno.EcoConnect2.ECCommonProduct.Model.PointLocation
                    {
                        LatLong = new Dalveno.EcoConnect2.ECCommonProduct.Model.LatLong(rawLocation.Latitude.GetValueOrDefault(), rawLocation.Longitude.GetValueOrDefault())
                    };
                    break;
                case "AREA":
                    // The two corners come from the Bl and Tr fields, and each missing value again
                    // becomes 0.
                    location = new Dalveno.EcoConnect2.ECCommonProduct.Model.AreaLocation
                    {
                        BottomLeftLatLong = new Dalveno.EcoConnect2.ECCommonProduct.Model.LatLong(rawLocation.BlLatitude.GetValueOrDefault(), rawLocation.BlLongitude.GetValueOrDefault()),
                        TopRightLatLong = new Dalveno.EcoConnect2.ECCommonProduct.Model.LatLong(rawLocation.TrLatitude.GetValueOrDefault(), rawLocation.TrLongitude.GetValueOrDefault())
                    };
                    break;
            }
            // Clone runs only when a branch built a location, so an unknown class returns null
            // without touching the raw record.
            location?.Clone(rawLocation);
            return location;
        }

        public static async System.Threading.Tasks.Task<System.Collections.Generic.List<Dalveno.EcoConnect2.ECCommonProduct.Model.ProductSummary>> ConvertProducts(System.Collections.Generic.List<Dalveno.EcoConnect2.ECCommonProduct.Model.RawProductSummary> rawProducts)
        {
            // A null list is treated as a failed database fetch and rejected before anything is
            // logged.
            if (rawProducts == null)
            {
                throw new System.ArgumentNullException(nameof(rawProducts), "Can't fetch products from database");
            }

            var summaries = new System.Collections.Generic.List<Dalveno.EcoConnect2.ECCommonProduct.Model.ProductSummary>();
            // The logger is looked up from the service locator on every call, and the
            // null-conditional skips logging when GetInstance returns null.
            Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<Dalveno.EcoConnect2.ECCommonServices.Logging.ILoggingService>()?.LogInfo($"======= Convert Products Starts {System.DateTime.Now}");

            for (int index = 0; index < rawProducts.Count; index++)
            {
                var product = rawProducts[index];
                try
                {
                    // An exception from one product is caught below and logged with its ProductId.
                    // Only that summary is dropped, and the loop goes on to the next product.
                    summaries.Add(await System.Threading.Tasks.Task.Run(() => ConvertProduct(product)));
                }
                catch (System.Exception ex)
                {
                    Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<Dalveno.EcoConnect2.ECCommonServices.Logging.ILoggingService>()?.LogException(ex, $"Error when converting products for {product.ProductId}");
                }
            }

            Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<Dalveno.EcoConnect2.ECCommonServices.Logging.ILoggingService>()?.LogInfo($"======== Convert Products Finished {System.DateTime.Now}");
            return summaries;
        }

        private static Dalveno.EcoConnect2.ECCommonProduct.Model.ProductSummary ConvertProduct(Dalveno.EcoConnect2.ECCommonProduct.Model.RawProductSummary srcProduct)
        {
            Dalveno.EcoConnect2.ECCommonProduct.Model.ProductSummary summary;
            // ProductClass is matched exactly and case-sensitively, and any other value, including
            // null, falls to the plain ProductSummary.
            switch (srcProduct.ProductClass)
            {
                case "CompositeValueProduct":
                case "ForecastCompositeValueTable":
                    summary = new Dalveno.EcoConnect2.ECCommonProduct.Model.CompositeProductSummary();
                    break;
                case "TemporalForecastStream":
                case "ArealForecastImageStream":
                case "ForecastSummaryTableSet":
                case "ForecastSummaryDataTable":
                    // Forecast-style classes carry model fields: a missing ForecastModelId becomes
                    // 0, and ForecastModel is left null here.
                    summary = new Dalveno.EcoConnect2.ECCommonProduct.Model.ForecastProductSummary
                    {
                        ForecastModelId = srcProduct.ForecastModelId.GetValueOrDefault(),
                        LastAnalysis = srcProduct.LastAnalysis,
                        LatestForecastStart = srcProduct.LatestForecastStart,
                        ForecastModel = null
                    };
                    break;
                default:
                    summary = new Dalveno.EcoConnect2.ECCommonProduct.Model.ProductSummary();
                    break;
            }
            // The raw record is passed to Clone on the chosen subtype only after its
            // class-specific fields have been set.
            summary.Clone(srcProduct);
            return summary;
        }
    }
}

namespace Dalveno.EcoConnect2.CatalogueService.VisualComponents
{
    /// <summary>
    /// Each handler signature pairs a sender with its own event argument type for the catalogue's
    /// visual components.
    /// </summary>
    public delegate void AddProdToMyEcRoutedEventHandler(object sender, AddProdToMyEcEventArgs e);
    public delegate void CategorySelectionChangedEventHandler(object sender, CategorySelectionChangedEventArgs e);
    public delegate void LaunchProductRoutedEventHandler(object sender, LaunchProductEventArgs e);
    public delegate void ViewProductInfoRoutedEventHandler(object sender, ViewProductInfoEventArgs e);
}

namespace Dalveno.EcoConnect2.CatalogueService.ViewModel
{
    /// <summary>
    /// These view-model handlers follow the same sender-plus-arguments shape with their own
    /// argument types.
    /// </summary>
    public delegate void AddProductToMyEcEventHandler(object sender, AddProductToMyEcEventArgs e);
    public delegate void ExecProductEventHandler(object sender, ExecProductEventArgs e);
}
