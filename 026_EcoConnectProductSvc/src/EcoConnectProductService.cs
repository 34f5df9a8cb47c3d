/*
 * Wraps a product REST service in static async calls. SetServerUri builds the shared static
 * endpoint strings, and every other method reads them, opens its own HttpClient through
 * ConstructHttpClient, sends its request and deserializes the JSON reply with either Newtonsoft or
 * DataContractJsonSerializer. GetAllProducts can send several requests, and
 * SaveVisualizationTemplate sends a cache reset before saving. Because the URIs are static and
 * shared by all callers, SetServerUri must run before any request method, and a later call
 * repoints all of them. Most methods catch failures, log them and return a fallback (null,
 * default, an empty list or false) instead of throwing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Newtonsoft.Json;
using System;
using System.Reflection;
using EcoConnectProductSvc.Models;
namespace EcoConnectProductSvc
{
    public class EcoConnectProductService : MintakaServerClient
    {
        /// <summary>
        /// Endpoint strings shared by every caller in the process; they stay null until
        /// SetServerUri fills them, so request methods depend on that call having happened first.
        /// </summary>
        private static string _uri;
        private static string _compositionUri;
        private static string _configUri;
        private static string _visualTemplateUri;
        private static string _grassCuringUri;
        /// <summary>
        /// Cached value for the x-dalveno-app-id header, filled lazily on the first
        /// ConstructHttpClient call and then reused.
        /// </summary>
        private static string _version;
        /// <summary>
        /// Passes both values to the base class first, then derives every endpoint from the same
        /// root, e.g. uri U and restfulBaseUrl B give U/B/products, U/B/products/composites,
        /// U/B/products/visual-templates, U/B/products/grasscuring and U/B/configuration/reset/.
        /// </summary>
        public override void SetServerUri(string uri, string restfulBaseUrl)
        {
            base.SetServerUri(uri, restfulBaseUrl);
            string fullUri = uri + "/" + restfulBaseUrl + "/";
            _uri = fullUri + "products";
            _visualTemplateUri = _uri + "/visual-templates";
            _compositionUri = _uri + "/composites";
            _grassCuringUri = _uri + "/grasscuring";
            _configUri = fullUri + "configuration/reset/";
        }
        /// <summary>
        /// Downloads the complete product summary list page by page, following the server's
        /// x-pagination-next header until it is absent or blank, and returns null if any page or
        /// parse fails, so partial results are never returned.
        /// </summary>
        public static async Task<List<RawProductSummary>> GetAllProducts()
        {
            try
            {
                List<RawProductSummary> products = new List<RawProductSummary>();
                // The limit and page values only shape the first request; every later URL is taken
                // verbatim from the response header.
                int limit = 50000;
                int page = 0;
                using (var client = ConstructHttpClient())
                {
                    string queryUrl = $"{_uri}/list?limit={limit}&page={page}";
                    int pageNumber = 0;
                    while (!string.IsNullOrWhiteSpace(queryUrl))
                    {
                        // Two timings are logged per page: the first covers the request plus
                        // reading the body, the second covers only deserialization.
                        var stopWatch = new System.Diagnostics.Stopwatch();
                        stopWatch.Start();
                        GC.Collect();
                        var response = await client.GetAsync(queryUrl);
                        await response.EnsureSuccessWithDetailAsync();
                        // The next URL is read before the body is parsed; when the header is
                        // missing, paginationNextValues is null, queryUrl becomes null and the
                        // loop ends after this page.
                        response.Headers.TryGetValues("x-pagination-next", out var paginationNextValues);
                        queryUrl = paginationNextValues?.FirstOrDefault();
                        var str = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        stopWatch.Stop();
                        ServiceLocator.Current.GetInstance<ILoggingService>().LogInfo($"Time span for page {pageNumber}, {stopWatch.ElapsedMilliseconds}ms");
                        stopWatch.Restart();
                        // Unknown JSON members are ignored so extra server fields do not break
                        // parsing.
                        var result = JsonConvert.DeserializeObject<List<RawProductSummary>>(str, new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });
                        stopWatch.Stop();
                        ServiceLocator.Current.GetInstance<ILoggingService>().LogInfo($"{pageNumber} deserialization; {stopWatch.ElapsedMilliseconds}ms");
                        products.AddRange(result);
                        pageNumber++;
                    }
                    return products;
                }
            }
            catch (CommunicationException cEx)
            {
                HandleCommonCommsException<EcoConnectProductService>(cEx);
            }
            catch (TaskCanceledException tce)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>().LogException(tce, "Error when getting all products");
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>().LogException(e, "Error when getting all products");
            }
            return null;
        }

        /// <summary>
        /// Posts the product ids as a form and returns the parsed extents; on any caught failure
        /// the initial empty list is returned rather than null.
        /// </summary>
        public static async Task<List<ProductDataExtent>> GetLatestProductsExtentsAsync(List<long> productIds)
        {
            var result = new List<ProductDataExtent>();
            try
            {
                using (var client = ConstructHttpClient())
                {
                    // Each id becomes its own "id" pair, so ids 3 and 7 are sent as the form body
                    // id=3&id=7.
                    var sPostPayload = productIds.Select(id => new KeyValuePair<string, string>("id", id.ToString()));
                    var messageContent = new FormUrlEncodedContent(sPostPayload);
                    // The ?? "" only guards a null _uri; the post then goes to an empty relative
                    // address.
                    var response = await client.PostAsync(_uri ?? "", messageContent);
                    await response.EnsureSuccessWithDetailAsync();
                    string contents = await response.Content.ReadAsStringAsync();
                    // The deserialized list replaces the empty default, so a JSON body of null
                    // makes this method return null.
                    result = JsonConvert.DeserializeObject<List<ProductDataExtent>>(contents);
                }
            }
            catch (CommunicationException cEx)
            {
                HandleCommonCommsException<EcoConnectProductService>(cEx);
            }
            catch (TaskCanceledException tce)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>().LogException(tce, "Error when getting latest product extents in cancel exception:" + string.Join(",", productIds));
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>().LogException(e, "Error when getting latest product extents in exception:" + string.Join(",", productIds));
            }
            return result;
        }

        /// <summary>
        /// Fetches one product's data for an optional date range and mode and deserializes it into
        /// whatever type the caller asks for, returning default(T) on any caught failure.
        /// </summary>
        public static async Task<T> GetProductData<T>(long productId, DateTime? startDateTime = null, DateTime? endDateTime = null, string mode = "multiple")
        {
            try
            {
                using (var client = ConstructHttpClient())
                {
                    var queryItems = new Dictionary<string, object>
                    {
                        {"startDate", startDateTime},
                        {"endDate", endDateTime},
                        {"mode", mode}
                    };
                    // GetFullUri combines the product data path with the query items, which
                    // include the start and end dates even when they are null.
                    string requestUri = GetFullUri($"{_uri}/{productId}/data", queryItems);
                    HttpResponseMessage responseFromServer = await client.GetAsync(requestUri).ConfigureAwait(false);
                    await responseFromServer.EnsureSuccessWithDetailAsync();
                    var response = await responseFromServer.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // A parse error is logged here and rethrown, so the outer general catch logs
                    // it a second time with the request parameters before default(T) is returned.
                    try
                    {
                        return JsonConvert.DeserializeObject<T>(response, new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });
                    }
                    catch (Exception e)
                    {
                        ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, "Error when deserialize json object in GetCompositeProductData()");
                        throw;
                    }
                }
            }
            catch (CommunicationException cEx)
            {
                HandleCommonCommsException<EcoConnectProductService>(cEx);
            }
            catch (TaskCanceledException tce)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>().LogException(tce, $"Error when getting product data for product {productId} in cancel exception");
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>().LogException(e, $"Exception error when getting product data for productId: {productId}, startDateTime: {startDateTime}, endDateTime: {endDateTime}, mode: {mode}");
            }
            return default(T);
        }
        /// <summary>
        /// Posts several product ids plus the date range and mode as one form and returns a list of
        /// ProductData; on a caught failure the empty list created at the start is returned.
        /// </summary>
        public static async Task<List<ProductData>> GetProductDataByIds(List<long> productIds, DateTime? startDateTime = null, DateTime? endDateTime = null, string mode = "multiple")
        {
            List<ProductData> dataModel = new List<ProductData>();
            try
            {
                using (var client = ConstructHttpClient())
                {
                    // Create the form for the request
                    var sPostPayload = productIds.Select(id => new KeyValuePair<string, string>("id", id.ToString()));
                    // The ids are followed by startDate, endDate and mode, so two ids and both
                    // dates give id=1&id=2&startDate=...&endDate=...&mode=multiple.
                    var messageContent = new FormUrlEncodedContent(sPostPayload.Concat(new[]
                    {
                        new KeyValuePair<string, string>("startDate", startDateTime?.ToString("o")),
                        new KeyValuePair<string, string>("endDate", endDateTime?.ToString("o")),
                        new KeyValuePair<string, string>("mode", mode)
                    }));
                    var response = await client.PostAsync(_uri + "/list/data", messageContent);
                    await response.EnsureSuccessWithDetailAsync();
                    var str = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    try
                    {
                        dataModel = JsonConvert.DeserializeObject<List<ProductData>>(str, new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });
                        return dataModel;
                    }
                    catch (Exception e)
                    {
                        ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, "Error when deserialize json object in GetProductDataByIds() for products: " + string.Join(",", productIds));
                        throw;
                    }
                }

            }
            catch (CommunicationException cEx)
            {
                HandleCommonCommsException<EcoConnectProductService>(cEx);
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, $"Error when getting product data for products:{string.Join(",", productIds)}, startDateTime: {startDateTime}, endDateTime: {endDateTime}, mode: {mode}");
            }
            return dataModel;
        }
        /// <summary>
        /// Reads the composition list from the composites root with GetStreamAsync, which throws on
        /// a non-success status instead of going through EnsureSuccessWithDetailAsync.
        /// </summary>
        public static async Task<List<ProductComposition>> GetCompositionProducts()
        {
            List<ProductComposition> response = null;
            try
            {
                using (var client = ConstructHttpClient())
                {
                    var serializer = new DataContractJsonSerializer(typeof(List<ProductComposition>));
                    var stream = await client.GetStreamAsync(_compositionUri).ConfigureAwait(false);
                    // The as cast yields null when the reply does not deserialize into a list of
                    // ProductComposition, and that null is returned.
                    response = serializer.ReadObject(stream) as List<ProductComposition>;
                    return response;
                }

            }
            catch (CommunicationException cEx)
            {
                HandleCommonCommsException<EcoConnectProductService>(cEx);
            }
            return response;
        }
        /// <summary>
        /// Same result shape as GetCompositionProducts but from the composites/list endpoint, with
        /// the status checked first and every exception logged so the caller gets null instead.
        /// </summary>
        public static async Task<List<ProductComposition>> GetAllCompositeProducts()
        {
            List<ProductComposition> response = null;
            try
            {
                using (var client = ConstructHttpClient())
                {
                    var serializer = new DataContractJsonSerializer(typeof(List<ProductComposition>));
                    var responseFromServer = await client.GetAsync(_compositionUri + "/list").ConfigureAwait(false);
                    await responseFromServer.EnsureSuccessWithDetailAsync();
                    var stream = await responseFromServer.Content.ReadAsStreamAsync().ConfigureAwait(false);
                    response = serializer.ReadObject(stream) as List<ProductComposition>;
                    return response;
                }

            }
            catch (CommunicationException cEx)
            {
                HandleCommonCommsException<EcoConnectProductService>(cEx);
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, "Error when getting all composite products");
            }
            return response;
        }
        /// <summary>
        /// Finds compositions containing any of the given ids, optionally narrowed to one
        /// composite, and returns null after logging on failure.
        /// </summary>
        public static async Task<List<ProductComposition>> GetProductCompositionByContainedIds(IEnumerable<long> containedIds, long compositeId = 0)
        {
            List<ProductComposition> response = null;
            try
            {
                using (var client = ConstructHttpClient())
                {

                    string url = _compositionUri;
                    // A compositeId of zero or less means "no composite filter", so the plain
                    // composites path is used.
                    if (compositeId > 0)
                    {
                        url = url + $"/{compositeId}";
                    }
                    // Each id becomes a repeated query key, so ids 4 and 9 with compositeId 12
                    // request composites/12?containedId=4&containedId=9; an empty sequence still
                    // sends containedId= with no value.
                    string query = "containedId=" + string.Join("&containedId=", containedIds);
                    var serializer = new DataContractJsonSerializer(typeof(List<ProductComposition>));
                    var responseFromServer = await client.GetAsync(url + "?" + query).ConfigureAwait(false);
                    await responseFromServer.EnsureSuccessWithDetailAsync();
                    var stream = await responseFromServer.Content.ReadAsStreamAsync().ConfigureAwait(false);
                    response = serializer.ReadObject(stream) as List<ProductComposition>;
                }
            }
            catch (CommunicationException cEx)
            {
                HandleCommonCommsException<EcoConnectProductService>(cEx);
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, $"Error when getting product composition by contained ids {string.Join(",", containedIds)} and composite id {compositeId}");
            }
            return response;
        }
        /// <summary>
        /// Reads the compositions under one product id; only CommunicationException is caught, so
        /// other failures propagate to the caller.
        /// </summary>
        public static async Task<List<ProductComposition>> GetProductCompositionById(long productId)
        {
            List<ProductComposition> response = null;
            try
            {
                using (var client = ConstructHttpClient())
                {
                    var responseFromServer = await client.GetAsync($"{_compositionUri}/{productId}").ConfigureAwait(false);
                    await responseFromServer.EnsureSuccessWithDetailAsync();
                    var serializer = new DataContractJsonSerializer(typeof(List<ProductComposition>));
                    var stream = await responseFromServer.Content.ReadAsStreamAsync().ConfigureAwait(false);
                    response = serializer.ReadObject(stream) as List<ProductComposition>;
                }
            }
            catch (CommunicationException cEx)
            {
                HandleCommonCommsException<EcoConnectProductService>(cEx);
            }
            return response;
        }
        /// <summary>
        /// Uses the same request as GetProductData but parses the reply into CompositeProductModel
        /// and returns null instead of default(T) on a caught failure.
        /// </summary>
        public static async Task<CompositeProductModel> GetCompositeProductData(long productId, DateTime? startDateTime = null, DateTime? endDateTime = null,
            string mode = "multiple")
        {
            CompositeProductModel dataModel = null;
            try
            {
                using (var client = ConstructHttpClient())
                {
                    var queryItems = new Dictionary<string, object>
                    {
                        {"startDate", startDateTime},
                        {"endDate", endDateTime},
                        {"mode", mode}
                    };
                    string requestUri = GetFullUri($"{_uri}/{productId}/data", queryItems);
                    HttpResponseMessage responseFromServer = await client.GetAsync(requestUri).ConfigureAwait(false);
                    await responseFromServer.EnsureSuccessWithDetailAsync();
                    var response = await responseFromServer.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // The parse error is logged and rethrown so that the outer catch, which logs
                    // the request details, decides the null result.
                    try
                    {
                        dataModel = JsonConvert.DeserializeObject<CompositeProductModel>(response, new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });
                    }
                    catch (Exception e)
                    {
                        ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, "Error when deserialize json object in GetCompositeProductData()");
                        throw;
                    }
                }
            }
            catch (CommunicationException cEx)
            {
                HandleCommonCommsException<EcoConnectProductService>(cEx);
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, $"Error when getting composite product data for product {productId}, startDateTime: {startDateTime}, endDateTime: {endDateTime}, mode: {mode}");
            }
            return dataModel;
        }

        /// <summary>
        /// Loads a visual template by id and returns only its Template text, or null when the
        /// request fails, the body does not parse, or the parsed object is not a VisualTemplate.
        /// </summary>
        public static async Task<string> GetVisualizationTemplateById(long templateId)
        {
            try
            {
                using (var client = ConstructHttpClient())
                {
                    string equery = $"{_visualTemplateUri}/{templateId}";
                    var response = await client.GetAsync(equery).ConfigureAwait(false);
                    await response.EnsureSuccessWithDetailAsync();
                    var serializer = new DataContractJsonSerializer(typeof(VisualTemplate));
                    var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
                    return (serializer.ReadObject(stream) as VisualTemplate)?.Template;
                }
            }
            catch (CommunicationException cEx)
            {
                HandleCommonCommsException<EcoConnectProductService>(cEx);
                return null;
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, $"Error when getting visualization template {templateId}");
                return null;
            }
        }
        /// <summary>
        /// Saves a template and reports success as a bool. A positive templateId updates an
        /// existing template: its cached copy is reset first and the body is then sent with POST. A
        /// missing or non-positive id creates a new template with PUT and a VisualId of 0.
        /// </summary>
        public static async Task<bool> SaveVisualizationTemplate(string description, string template, long? templateId)
        {
            try
            {
                using (var client = ConstructHttpClient())
                {
                    // The body is written with DataContractJsonSerializer through
                    // ConvertObjectToJsonString, so the wire format follows the VisualTemplate
                    // data contract.
                    string json = ConvertObjectToJsonString<VisualTemplate>(new VisualTemplate { VisualId = templateId.GetValueOrDefault(), Description = description, Template = template});
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    HttpResponseMessage responseFromServer;
                    if (templateId.GetValueOrDefault() > 0)
                    {
                        // The reset is awaited before the save. Its own failures are logged inside
                        // ResetVisualizationTemplate and do not stop the POST.
                        await ResetVisualizationTemplate(templateId.GetValueOrDefault());
                        responseFromServer = await client.PostAsync(_visualTemplateUri, content).ConfigureAwait(false);
                    }
                    else
                    {
                        responseFromServer = await client.PutAsync(_visualTemplateUri, content).ConfigureAwait(false);
                    }
                    await responseFromServer.EnsureSuccessWithDetailAsync();
                    return true;
                }
            }
            catch (CommunicationException cEx)
            {
                HandleCommonCommsException<EcoConnectProductService>(cEx);
                return false;
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, "Error when saving visualization template " + description);
                return false;
            }
        }

        /// <summary>
        /// Lists every template as an id-to-description map, or null on any caught failure.
        /// </summary>
        public static async Task<Dictionary<long, string>> GetTemplateIdAndDescriptions()
        {
            try
            {
                using (var client = ConstructHttpClient())
                {
                    var uriQuery = _visualTemplateUri;
                    var responseFromServer = await client.GetAsync(uriQuery).ConfigureAwait(false);
                    await responseFromServer.EnsureSuccessWithDetailAsync();
                    var stream = await responseFromServer.Content.ReadAsStreamAsync().ConfigureAwait(false);
                    var serializer = new DataContractJsonSerializer(typeof(List<VisualTemplate>));
                    // ToDictionary throws ArgumentException if two templates share a VisualId. The
                    // general catch logs it and the method returns null.
                    return (serializer.ReadObject(stream) as List<VisualTemplate>)?.ToDictionary(t => t.VisualId, v => v.Description);
                }
            }
            catch (CommunicationException cEx)
            {
                HandleCommonCommsException<EcoConnectProductService>(cEx);
                return null;
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, "Error when getting visualization template descriptions");
                return null;
            }
        }
        

        /// <summary>
        /// Fetches the grass curing record for one product with Newtonsoft, ignoring unknown
        /// members, and returns null after logging on any failure.
        /// </summary>
        public static async Task<GrassCuringModel> GetGrassCuring(long productId)
        {
            GrassCuringModel response = null;
            try
            {
                using (var client = ConstructHttpClient())
                {
                    var responseFromServer = await client.GetAsync($"{_grassCuringUri}/{productId}").ConfigureAwait(false);
                    await responseFromServer.EnsureSuccessWithDetailAsync();
                    var jsonResponse = await responseFromServer.Content.ReadAsStringAsync().ConfigureAwait(false);
                    response = JsonConvert.DeserializeObject<GrassCuringModel>(jsonResponse, new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });
                }
            }
            catch (CommunicationException cEx)
            {
                HandleCommonCommsException<EcoConnectProductService>(cEx);
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, $"Error when getting grass curing for product {productId}");
            }
            return response;
        }

        /// <summary>
        /// Sends one grass curing value for a product and returns true only when the server reports
        /// success.
        /// </summary>
        public static async Task<bool> SaveGrassCuring(long productId, double value, DateTime effectiveTime, bool direct)
        {
            try
            {
                using (var client = ConstructHttpClient())
                {
                    GrassCuringModel postGrassCuring = new GrassCuringModel
                    {
                        ProductId = productId,
                        Data = new List<GrassCuringData>()
                    };
                    postGrassCuring.Data.Add(new GrassCuringData
                    {
                        EffectiveDateTime = effectiveTime.ToUniversalTime(),
                        Value = value
                    });
                    StringContent content = new StringContent(JsonConvert.SerializeObject(postGrassCuring), Encoding.UTF8, "application/json");
                    // The direct flag becomes the commit query value, e.g. direct true posts to
                    // grasscuring?commit=true.
                    string urlQuery = direct ? "true" : "false";
                    var responseFromServer = await client.PostAsync(_grassCuringUri + "?commit=" + urlQuery, content).ConfigureAwait(false);
                    await responseFromServer.EnsureSuccessWithDetailAsync();
                    return true;
                }
            }
            catch (CommunicationException cEx)
            {
                HandleCommonCommsException<EcoConnectProductService>(cEx);
                return false;
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, $"Error when saving grass curing for product {productId} with value {value} and effective time {effectiveTime}");
                return false;
            }
        }
        /// <summary>
        /// Asks the configuration endpoint to drop one cached template, e.g. id 5 requests
        /// U/B/configuration/reset/visualisationtemplate/cache/5. It never throws to
        /// SaveVisualizationTemplate: a non-success status is logged with its body, and exceptions
        /// are caught and logged.
        /// </summary>
        private static async Task ResetVisualizationTemplate(long templateId)
        {
            try
            {
                using (var client = ConstructHttpClient())
                {
                    HttpResponseMessage responseFromServer = await client.GetAsync(_configUri + $"visualisationtemplate/cache/{templateId}").ConfigureAwait(false);
                    ILoggingService loggingService = ServiceLocator.Current.GetInstance<ILoggingService>();
                    if (responseFromServer.IsSuccessStatusCode)
                    {
                        loggingService?.LogInfo($"Reset cached visualization template {templateId} successful");
                    }
                    else
                    {
                        loggingService?.LogError($"Reset cached visualization template {templateId} failed: {responseFromServer.StatusCode} {await responseFromServer.Content.ReadAsStringAsync()}");
                    }
                }
            }
            catch (CommunicationException cEx)
            {
                HandleCommonCommsException<EcoConnectProductImageService>(cEx);
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, $"Error when resetting visualization template {templateId}");
            }
        }
        /// <summary>
        /// Builds a new client for each call, and each caller disposes it through its using block.
        /// Auth is a Bearer token when IsValidToken() holds, otherwise Basic with base64 of
        /// UserName:Password.
        /// </summary>
        private static HttpClient ConstructHttpClient()
        {
            var client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = IsValidToken() ? new AuthenticationHeaderValue("Bearer", TokenInfo.Token) : new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.Default.GetBytes(UserName + ":" + Password)));
            // Both Accept values are added, so the request advertises JSON and plain text.
            client.DefaultRequestHeaders.Add("Accept", "application/json");
            client.DefaultRequestHeaders.Add("Accept", "text/plain");
            if (string.IsNullOrEmpty(_version))
            {
                _version = $"ECD {Assembly.GetEntryAssembly().GetName().Version}";
            }
            client.DefaultRequestHeaders.Add("x-dalveno-app-id", _version);
            return client;
        }
        /// <summary>
        /// Serializes any data-contract object to a JSON string through an in-memory stream.
        /// </summary>
        private static string ConvertObjectToJsonString<T>(T obj)
        {
            var serializer = new DataContractJsonSerializer(typeof(T));
            MemoryStream stream = new MemoryStream();
            serializer.WriteObject(stream, obj);
            // The writer leaves the position at the end of the stream, so it must be rewound or
            // ReadToEnd would return an empty string.
            stream.Position = 0;
            StreamReader sr = new StreamReader(stream);
            return sr.ReadToEnd();
        }
    }
}
