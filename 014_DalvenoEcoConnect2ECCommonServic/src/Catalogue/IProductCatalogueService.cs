/*
 * Defines the catalogue contract. An implementation loads the product catalogue from the server,
 * reports progress through IsInitialised, HasError, ErrorMessage and CurrentStatus, and raises
 * CatalogueUpdated when loading ends. It then serves a category tree, product summaries, user
 * locations and measures, text searches, and lookups by product id or epid. Some calls are
 * asynchronous and fetch fresh summaries or forecast instances. ProductSummaryUpdatedDelegate has
 * the same parameters as IProductViewer.OnProductSummaryUpdated, so that method fits it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommonElements.UnitOfMeasure.Unit;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;

namespace Dalveno.EcoConnect2.ECCommonServices.Catalogue
{
    public delegate void ProductSummaryUpdatedDelegate(bool hasError, string errorMessage, ProductSummary productSummary);

    /// <summary>
    /// Initialise's isForceUpdate defaults to false. C# compiles that default into each calling
    /// site, so changing it affects callers only once they are rebuilt.
    /// </summary>
    public interface IProductCatalogueService
    {
        /// <summary>
        /// Initialise the catalogue service. Service will load catalogue information from the server, and
        /// update subscribing clients when this process is finished.
        /// </summary>
        void Initialise(bool isForceUpdate = false);

        void RefreshFromServer();

        bool IsInitialised { get; }

        bool HasError { get; }

        string ErrorMessage { get; }

        string CurrentStatus { get; }

        /// <summary>
        /// CatalogueUpdated is a plain EventHandler with no data, so listeners must read the status
        /// properties and lists again to learn the result.
        /// </summary>
        event EventHandler CatalogueUpdated;

        #region Categories

        Category GetRootCategory();

        List<Category> GetChildCategories(Category parentCategory);

        bool HasChildCategories(Category parentCategory);

        #endregion

        #region Products

        List<ProductSummary> AllProductsSummaries { get; }

        /// <summary>
        /// Returns a defensive copy of the cached product summary versus accessing a live and potentially mutating instance.
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        System.Threading.Tasks.Task<ProductSummary> GetLiveProductSummary(long productId);

        /// <summary>
        /// Returns a new instance of the product summary from the product service.  Use it when you need updated product information
        /// Can be used for updating local pp in cache. Throws exeption if error.
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        System.Threading.Tasks.Task<ProductSummary> UpdateProductSummaryInfo(long productId);

        List<Location> AllUserLocations();

        List<ProductMeasure> AllUserMeasures();
        
        List<ProductSummary> SearchProducts(string term);
        /// <summary>
        /// The search term is narrowed by three flags, one for each kind of data-stream product
        /// named in the parameters.
        /// </summary>
        List<ProductSummary> SearchDataStreamProducts(string term, bool includeObs, bool includeForecasts, bool includeObsConstants);

        #endregion

        List<ProductSummary> DistinctProductsSummaries { get; }

        /// <summary>
        /// GetLocationByEpid returns a Location directly, while GetLiveSummaryByEpid returns a Task
        /// that must be awaited for its summary.
        /// </summary>
        Location GetLocationByEpid(string epid);
        /// <summary>
        /// Returns a live instance of a ProductSummary
        /// </summary>
        /// <param name="epid"></param>
        /// <returns></returns>
        System.Threading.Tasks.Task<ProductSummary> GetLiveSummaryByEpid(string epid);

        ProductMeasure GetMeasureForUnit(IUnit unit);

        ProductSummary GetProductSummary(long productId);

        /// <summary>
        /// Get forecast instances available with the given time spread for the product. Throws exception on error.
        /// </summary>
        /// <param name="productId">ID of the analytic product.</param>
        /// <param name="analysisTimeUtc">Analysis time to search around (UTC time).</param>
        /// <param name="daySpread">Number of days before and after analysis time to search coverage</param>
        /// <returns>List of forecast instances found.</returns>
        System.Threading.Tasks.Task<List<ForecastInstance>> GetAvailableForecasts(long productId, DateTime analysisTimeUtc, long daySpread);

        /// <summary>
        /// Locations are all returned in one list - this function returns the location name map to return 
        /// only the locations we are interested in, based upon a list of product ids
        /// returns a dictionary keyed on long, containing the location name to work out if the product is a downstream or downstream product
        /// </summary>
        /// <param name="productIds"></param>
        /// <returns></returns>
        Dictionary<long, string> GetLocationNames(List<long> productIds);
	}
}
