/*
 * Defines the contract for a user's MyEc folders. An implementation loads categories and saved
 * MyEcProduct records from a local database, creating its tables when they are missing, and
 * reports loading, initialised and error state. It saves, deletes and lists products by folder,
 * adds catalogue products as system products, and looks products up by name for the authenticated
 * user.
 */
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Model;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalveno.EcoConnect2.ECCommonServices.MyEc
{
    public interface IMyEcService
    {
        /// <summary>
        /// Call this to initialise the MyEc service. Categories and MyEc product raw data are loaded from the DB.
        /// Tables are first tested and created if they do not exist already.
        /// </summary>
        void Initialise();

        void RefreshFromServer();

        bool IsInitialised { get; }

        bool HasError { get; }

        string ErrorMessage { get; }

        /// <summary>
        /// Indicates whether the service is currently updating its cache
        /// </summary>
        bool IsLoading { get; }

        #region MyEc product management

        List<Category> GetAllCategories();

        /// <summary>
        /// Category and product changes are asynchronous. UpdateCategory returns the resulting
        /// Category as its task result.
        /// </summary>
        Task<Category> UpdateCategory(Category category);

        Task DeleteCategory(Category category);

        List<MyEcProduct> GetFolderProducts(long folderId);

        /// <summary>
        /// Save a product to MyEc folder. The product can have a native product (the one from the server), or 
        /// can have a customized product instance. Overrides the file based MyEc product implementation. Sets the product update time.
        /// </summary>
        /// <param name="product"></param>
        Task<MyEcProduct> SaveProduct(MyEcProduct product);

        /// <summary>
        /// Deletes a product from the MyEC database
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        Task DeleteProduct(MyEcProduct product);

        /// <summary>
        /// The check takes a catalogue product id, while the add takes the whole ProductSummary.
        /// </summary>
        bool ContainsSystemProduct(long productId);

        Task AddSystemProduct(ProductSummary product);

        /// <summary>
        /// Updated is a plain EventHandler with no data, so listeners must query the service again
        /// to see what changed.
        /// </summary>
        event EventHandler Updated;

        #endregion

        #region Util

        /// <summary>
        /// Gets the default MyEc category.
        /// </summary>
        /// <returns></returns>
        Category GetDefaultCategory();

        /// <summary>
        /// Creates a new workspace MyEc product info based on provided product summary. Product and product
        /// summary could be the same instance if app workspace created from Catalogue.
        /// </summary>
        /// <param name="ps"></param>
        /// <returns></returns>
        MyEcProduct BuildNewInfoFromProductSummary(ProductSummary ps);

        /// <summary>
        /// For the current account/username, checks with the local cache whether the named product (MyEcProduct.Info) exists for the currently
        /// authenticated username.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        bool NameExists(string name);

        /// <summary>
        /// The by-name counterpart of NameExists, matched against the authenticated user's
        /// products.
        /// </summary>
        MyEcProduct GetProductInfoByName(string name);

        #endregion
    }
}
