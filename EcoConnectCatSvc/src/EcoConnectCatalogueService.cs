/*
 * Client of the catalogue endpoints: measures, locations, categories and forecast models for the
 * catalogue pack, the update check, and the forecasts available for one product. Follows the
 * other service clients: static calls, a static uri set by SetServerUri once the module is
 * registered, and the http client of the base with the shared credentials.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECWebServiceLocator;

namespace EcoConnectCatSvc
{
    public class EcoConnectCatalogueService : MintakaServerClient
    {
        private static string _uri;
        private static string _productsUri;

        public override void SetServerUri(string uri, string restfulBaseUrl)
        {
            base.SetServerUri(uri, restfulBaseUrl);
            _uri = uri + "/" + restfulBaseUrl + "/catalogue";
            _productsUri = uri + "/" + restfulBaseUrl + "/products";
        }

        public static Task<List<ProductMeasure>> GetMeasures()
        {
            return GetAsync<List<ProductMeasure>>(_uri + "/measures");
        }

        public static Task<List<Location>> GetLocations()
        {
            return GetAsync<List<Location>>(_uri + "/locations");
        }

        public static Task<List<Category>> GetCategories()
        {
            return GetAsync<List<Category>>(_uri + "/categories");
        }

        public static Task<List<ForecastModel>> GetForecastModel()
        {
            return GetAsync<List<ForecastModel>>(_uri + "/forecastmodels");
        }

        public static Task<bool> IsUserCatalogueUpdateAvailableAsync(DateTime lastUpdated)
        {
            return GetAsync<bool>(GetFullUri(_uri + "/updated", new Dictionary<string, object> { { "since", lastUpdated } }));
        }

        public static Task<List<ForecastInstance>> GetAvailableForecastsAsync(long productId, DateTime analysisTimeUtc, long daySpread)
        {
            var queryItems = new Dictionary<string, object>
            {
                {"analysisTime", analysisTimeUtc},
                {"daySpread", daySpread}
            };
            return GetAsync<List<ForecastInstance>>(GetFullUri($"{_productsUri}/{productId}/forecasts", queryItems));
        }

        /// <summary>
        /// Errors reach the caller: the catalogue loader and the update check have their own
        /// handling, and a half-filled catalogue pack is worse than a failed load.
        /// </summary>
        private static Task<T> GetAsync<T>(string requestUri)
        {
            return SendJsonAsync<EcoConnectCatalogueService, T>(HttpMethod.Get, requestUri);
        }
    }
}
