/*
 * Client of the My EcoConnect endpoints: the user's app settings records (by context), the user's
 * folders (categories) and saved products, reading a product as its owner or as an admin, and
 * sharing a product with other users. A missing settings record reads as null. The admin read
 * lets its HttpRequestException through, so a caller can fall back to the owner read on 403.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECWebServiceLocator;

namespace Dalveno.EcoConnect.EcoConnectMyEcSvc
{
    public class EcoConnectMyEcService : MintakaServerClient
    {
        private static string _uri;

        public override void SetServerUri(string uri, string restfulBaseUrl)
        {
            base.SetServerUri(uri, restfulBaseUrl);
            _uri = uri + "/" + restfulBaseUrl + "/myec";
        }

        public static async Task<MyEcAppSettings> GetMyEcAppSettings(string context)
        {
            try
            {
                return await SendAsync<MyEcAppSettings>(HttpMethod.Get, $"{_uri}/appsettings/{Uri.EscapeDataString(context)}");
            }
            catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
        }

        public static Task<MyEcAppSettings> SaveMyEcAppSettings(MyEcAppSettings settings)
        {
            return SendAsync<MyEcAppSettings>(HttpMethod.Post, _uri + "/appsettings", settings);
        }

        public static Task<MyEcProduct> GetMyEcProductById(long id)
        {
            return SendAsync<MyEcProduct>(HttpMethod.Get, $"{_uri}/products/{id}");
        }

        public static Task<MyEcProduct> GetMyEcProductByIdAdmin(long id)
        {
            return SendAsync<MyEcProduct>(HttpMethod.Get, $"{_uri}/admin/products/{id}");
        }

        /// <summary>
        /// Returns the server's message, or the error text when sharing failed.
        /// </summary>
        public static async Task<string> ShareMyEcProduct(long myEcProductId, List<long> partyIds, bool sendNews)
        {
            try
            {
                return await SendAsync<string>(HttpMethod.Post, $"{_uri}/products/{myEcProductId}/share", new { partyIds, sendNews });
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error when sharing MyEc product " + myEcProductId);
                return "Failed to share product: " + ex.Message;
            }
        }

        public static Task<List<Category>> GetMyEcCategories()
        {
            return SendAsync<List<Category>>(HttpMethod.Get, _uri + "/categories");
        }

        public static Task<Category> SaveMyEcCategory(Category category)
        {
            return SendAsync<Category>(HttpMethod.Post, _uri + "/categories", category);
        }

        public static Task DeleteMyEcCategory(long categoryId)
        {
            return SendAsync<object>(HttpMethod.Delete, $"{_uri}/categories/{categoryId}");
        }

        public static Task<List<MyEcProduct>> GetMyEcProducts()
        {
            return SendAsync<List<MyEcProduct>>(HttpMethod.Get, _uri + "/products");
        }

        public static Task<MyEcProduct> SaveMyEcProduct(MyEcProduct product)
        {
            return SendAsync<MyEcProduct>(HttpMethod.Post, _uri + "/products", product);
        }

        public static Task DeleteMyEcProduct(long myEcProductId)
        {
            return SendAsync<object>(HttpMethod.Delete, $"{_uri}/products/{myEcProductId}");
        }

        private static Task<T> SendAsync<T>(HttpMethod method, string requestUri, object body = null)
        {
            return SendJsonAsync<EcoConnectMyEcService, T>(method, requestUri, body);
        }
    }
}
