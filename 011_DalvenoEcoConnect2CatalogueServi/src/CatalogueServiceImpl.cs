/*
 * Holds the product catalogue in memory and answers category, product, location and measure
 * lookups from it. Initialise creates the update command and starts LoadCatalogueAsync. That
 * method reads a cached pack unless forced, falls back to the network, and rebuilds the models
 * through ClearModels and CompleteModelLoad. It then runs RefreshFromServer when the service
 * reports a newer pack. Each load replaces the model properties wholesale, and every lookup method
 * reads them, so lookups made before a load completes see null or cleared models. The GetLive
 * methods take catalogue summaries and overlay the latest data extents fetched from the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CommonElements.UnitOfMeasure.Unit;
using EcoConnectCatSvc;
using EcoConnectProductSvc;
using EcoConnectProductSvc.Models;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation.Command;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.CatalogueService.Loading;
using Dalveno.EcoConnect2.CatalogueService.Model;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Location = Dalveno.EcoConnect2.ECCommonProduct.Model.Location;

namespace Dalveno.EcoConnect2.CatalogueService
{
    public class CatalogueServiceImpl : NotifyPropertyChanged, IProductCatalogueService
    {
        /// <summary>
        /// Maps a composite product id to its contained products. It is built in CompleteModelLoad
        /// alongside the public models and read only by the composite methods.
        /// </summary>
        private CompositesModel _compositesModel;
        public LocationsModel Locations { get; private set; }

        public ForecastModelsModel ForecastModels { get; private set; }

        public MeasuresModel Measures { get; private set; }

        public CategoriesModel Categories { get; private set; }

        public ProductsModel Products { get; private set; }

        /// <summary>
        /// Assigned in Initialise with a predicate of !IsUpdating, so it is null until Initialise
        /// has run.
        /// </summary>
        public ICommand UpdateCatalogCommand { get; set; }

        /// <summary>
        /// CurrentStatus compares against this constant to derive HasUpdateError, so the status
        /// text and the flag stay in step.
        /// </summary>
        private const string UpdateFailMessage = "Catalogue download failed.";

        private bool _isLoading;

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                // Notifies only on an actual change, unlike most setters here, which notify on
                // every assignment.
                if (_isLoading != value)
                {
                    _isLoading = value;
                    OnPropertyChanged("IsLoading");
                }
            }
        }

        private bool _isUpdating;

        private bool _isInitialised;

        /// <summary>
        /// Event raised after the catalogue is updated
        /// </summary>
        public event EventHandler CatalogueUpdated;

        public bool IsInitialised
        {
            get { return _isInitialised; }
            private set
            {
                _isInitialised = value;
                OnPropertyChanged("IsInitialised");
            }
        }

        private bool _hasError;

        public bool HasError
        {
            get { return _hasError; }
            private set
            {
                _hasError = value;
                OnPropertyChanged("HasError");
            }
        }

        private string _currentStatus = "Awaiting initialisation";

        private string _errorMessage = "";

        public string ErrorMessage
        {
            get { return _errorMessage; }
            private set
            {
                _errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        public string CurrentStatus
        {
            get { return _currentStatus; }
            private set
            {
                _currentStatus = value;
                // HasUpdateError is true only while the status equals UpdateFailMessage, which
                // CompleteModelLoad sets for a null pack. Its auto-property raises no
                // notification, so one is raised here by hand.
                HasUpdateError = _currentStatus == UpdateFailMessage;
                OnPropertyChanged("CurrentStatus");
                OnPropertyChanged("HasUpdateError");
            }
        }

        /// <summary>
        /// Sent to GetPackFromService before any pack has loaded. Each successful load overwrites
        /// it with the pack's LastUpdated.
        /// </summary>
        private DateTime _lastUpdate = new DateTime(2000, 1, 1);

        public DateTime LastUpdate
        {
            get { return _lastUpdate; }
            set
            {
                _lastUpdate = value;
                OnPropertyChanged("LastUpdate");
            }
        }

        private string _lastUpdateMessage = "";

        public string LastUpdateMessage
        {
            get { return _lastUpdateMessage; }
            set
            {
                _lastUpdateMessage = value;
                OnPropertyChanged("LastUpdateMessage");
            }
        }

        /// <summary>
        /// Set from UpdateExistsForPack after a cache load and cleared after each network fetch.
        /// LoadCatalogueAsync reads it both to start RefreshFromServer and to leave IsUpdating
        /// raised in its finally block.
        /// </summary>
        private bool _updateAvailable;

        public bool UpdateAvailable
        {
            get { return _updateAvailable; }
            set
            {
                _updateAvailable = value;
                OnPropertyChanged("UpdateAvailable");
            }
        }

        public bool IsUpdating
        {
            get { return _isUpdating; }
            set
            {
                if (_isUpdating != value)
                {
                    _isUpdating = value;
                    OnPropertyChanged("IsUpdating");
                }
            }
        }

        public bool HasUpdateError { get; set; }

        /// <summary>
        /// Sends an updated event.
        /// </summary>
        public void InvokeCatalogueUpdated()
        {
            // Handlers run synchronously, so the completion message is logged after all of them
            // return. With no subscribers, only the notice is logged.
            LogMessage("CatSvc: Attempting to send updated event.");
            if (CatalogueUpdated != null)
            {
                CatalogueUpdated(this, new EventArgs());
                LogMessage("CatSvc: Completed send updated event.");
            }
            else
            {
                LogMessage("CatSvc: Nothing registered to receive updated event.");
            }
        }

        public Category GetRootCategory()
        {
            // The null-conditional gives null before the first load. GetChildCategories and
            // HasChildCategories dereference Categories directly, so they need a completed load.
            return Categories?.Root;
        }

        public List<Category> GetChildCategories(Category parentCategory)
        {
            return Categories.GetChildren(parentCategory);
        }

        public bool HasChildCategories(Category parentCategory)
        {
            return Categories.HasChildren(parentCategory);
        }

        public List<ProductSummary> AllProductsSummaries
        {
            get { return Products.All(); }
        }

        /// <summary>
        /// Keeps the first summary per ProductId in the order All returns them. For example, ids 5,
        /// 7, 5 give the first 5 and then 7.
        /// </summary>
        public List<ProductSummary> DistinctProductsSummaries =>
            Products.All().GroupBy(x => x.ProductId).Select(group => group.First()).ToList();

        /// <summary>
        /// Setup things that need configuring so we can actually ask for more data from the server.
        /// This must be run before we can do anything else.
        /// </summary>
        public void Initialise(bool isForceUpdate = false)
        {
            // LoadCatalogueAsync is async void and is not awaited, so Initialise returns while
            // loading is still under way. IsInitialised and CatalogueUpdated signal when it is
            // done, and isForceUpdate skips the cache read.
            UpdateCatalogCommand = new Command(param => UpdateCatalog(), execute => !IsUpdating);
            LoadCatalogueAsync(isForceUpdate);
        }

        private void UpdateCatalog()
        {
            // RefreshFromServer does not set IsLoading itself, but its finally block clears it.
            IsLoading = true;
            RefreshFromServer();
        }

        public async void RefreshFromServer()
        {
            // Callers cannot await this async void method, so all exceptions are handled inside
            // it. Raising IsUpdating first turns the update command's predicate false for the
            // whole refresh.
            IsUpdating = true;
            var loader = new CataloguePackLoader();
            CurrentStatus = "Loading catalogue.";
            try
            {
                LogMessage("RefreshFromServer: Getting catalogue pack");
                var dataPack = await loader.GetPackFromService(LastUpdate);
                UpdateAvailable = false;
                LogMessage("RefreshFromServer: Completed get catalogue pack");
                // An unsuccessful pack is treated the same as no pack. It reaches
                // CompleteModelLoad as null, which sets the failure status and leaves the current
                // models uncleared.
                if (dataPack != null && !dataPack.Success) dataPack = null;

                if (dataPack != null)
                {
                    LogMessage("RefreshFromServer: Loading Model");
                    ClearModels();
                }

                CompleteModelLoad(dataPack);
                // LastUpdate advances only when a pack arrived, so a failed refresh asks again
                // from the same point next time.
                if (dataPack != null) LastUpdate = dataPack.LastUpdated;
                LogMessage("RefreshFromServer: Completed loading Model");
            }
            catch (Exception ex)
            {
                LogException(ex,"Exception in RefreshFromServer");                
                ErrorMessage = ex.ToString();
                HasError = true;
                // Unlike the null-pack path, an exception marks the service uninitialised.
                // Listeners are still notified so they can read HasError and ErrorMessage.
                IsInitialised = false;
                this.InvokeCatalogueUpdated();
            }
            finally
            {
                // Always runs, so the update command becomes executable again even after a
                // failure.
                IsLoading = false;
                IsUpdating = false;
            }
        }

        private void LogMessage(string message)
        {
            // Resolves the logger on each call. The null-conditional skips logging only when the
            // resolved instance is null.
            ServiceLocator.Current.GetInstance<ILoggingService>()?.LogInfo(message);
        }

        private void LogError(string error)
        {
            ServiceLocator.Current.GetInstance<ILoggingService>()?.LogError(error);
        }
        private void LogException(Exception ex, string error)
        {
            ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, error);
        }

        /// <summary>
        /// Like RefreshFromServer, this is async void, and callers learn the outcome only through
        /// the status properties and CatalogueUpdated.
        /// </summary>
        private async void LoadCatalogueAsync(bool isForceUpdate)
        {
            var loader = new CataloguePackLoader();
            CurrentStatus = "Loading catalogue.";
            //Show loader and also disable the settings button until we either timeout or download is complete
            IsUpdating = true;
            IsLoading = true;
            try
            {
                LogMessage("CatalogueLoadAsync: Beginning loader.GetPackFromCache.");               
                // A forced update skips the cache and goes straight to the network.
                var dataPack = isForceUpdate ? null : await loader.GetPackFromCache();
                
                // Both a missing cached pack and an unsuccessful one fall through to the network.
                if (dataPack == null || !dataPack.Success)
                {
                    LogMessage("CatalogueLoadAsync: loader.GetPackFromCache failed - retrieving from network");

                    CurrentStatus = "Loading catalogue from web.  This may take a few seconds.";
                    dataPack = await loader.GetPackFromService(LastUpdate);

                    LogMessage("CatalogueLoadAsync: retrieving from network completed");
                    // A pack just fetched from the network counts as current, so no further update
                    // is flagged at this point.
                    UpdateAvailable = false;                        
                }                

                // If the pack reports failure, nothing is cleared or rebuilt, and CurrentStatus
                // keeps its loading text.
                if (dataPack.Success)
                {
                    ClearModels();
                    LogMessage("CatalogueLoadAsync: Beginning post process");
                    CompleteModelLoad(dataPack);
                    LogMessage("CatalogueLoadAsync: Completed post process");

                    LastUpdate = dataPack.LastUpdated;

                    // Checked only on the cache path. A forced load keeps the false value set
                    // after its network fetch.
                    if (!isForceUpdate)
                        UpdateAvailable = await loader.UpdateExistsForPack(dataPack);
                }
                
                // Starts RefreshFromServer without awaiting it. UpdateAvailable is still true when
                // the finally block below runs, so IsUpdating stays raised until
                // RefreshFromServer's own finally clears it.
                if (UpdateAvailable) RefreshFromServer();
            }
            catch (Exception ex)
            {
                LogException(ex, "CatalogueLoadAsync: Exception caught.");
                ErrorMessage = ex.ToString();

                // A failed forced load retries through the cache path by calling itself with
                // false. That nested call is not awaited, handles its own errors, and cannot
                // recurse again.
                if (isForceUpdate)
                {
                    LogMessage("CatalogueLoadAsync: Force to get the catalogue from server failed, getting the catalogue from cached file...");
                    LoadCatalogueAsync(false);
                }
                else
                {
                    // Reached only by a non-forced load, so this failure is final and listeners
                    // are told.
                    HasError = true;
                    IsInitialised = false;
                    InvokeCatalogueUpdated();
                }
            }
            finally
            {
                // Remove the catalogue loader
                IsLoading = false;
                // Leaves IsUpdating raised when a refresh was started above, handing its reset to
                // RefreshFromServer.
                if (!UpdateAvailable) IsUpdating = false;
            }
        }

        /// <summary>
        /// The null-conditionals cover the first load, when no models exist yet. Listeners are
        /// notified while IsInitialised is false, and CompleteModelLoad then replaces each model
        /// with a new instance.
        /// </summary>
        public void ClearModels()
        {
            IsInitialised = false;
            _compositesModel?.Clear();
            Products?.Clear();
            ForecastModels?.Clear();
            Categories?.Clear();
            Measures?.Clear();
            Locations?.Clear();

            this.InvokeCatalogueUpdated();
        }

        private void CompleteModelLoad(CatalogueDataLoadPack pack)
        {
            // A null pack keeps whatever models exist and flags an error. It still sets
            // IsInitialised true and the UpdateFailMessage status, which also turns HasUpdateError
            // on.
            if (pack == null)
            {
                LogMessage("CompleteModelLoad: Pack is empty");
                HasError = true;
                ErrorMessage = "Error occurred loading catalogue.";
                IsInitialised = true;
                CurrentStatus = UpdateFailMessage;
                InvokeCatalogueUpdated();
            }
            else
            {
                // Each model is built from its part of the pack. IsInitialised becomes true only
                // after all six exist, so an exception in any constructor propagates to the
                // calling load's catch with the flags unchanged.
                Locations = new LocationsModel(pack.Locations);
                LogMessage("CompleteModelLoad: Locations processed");

                Measures = new MeasuresModel(pack.Measures);
                LogMessage("CompleteModelLoad: Meassures processed");
                Categories = new CategoriesModel(pack.Categories);
                LogMessage("CompleteModelLoad: Categories processed");
                ForecastModels = new ForecastModelsModel(pack.ForecastModels);
                LogMessage("CompleteModelLoad: FC Models processed");
                Products = new ProductsModel(pack.Products);
                LogMessage("CompleteModelLoad: Products processed");
                _compositesModel = new CompositesModel(pack.Compositions);
                LogMessage("CompleteModelLoad: Composites processed");
                HasError = false;
                ErrorMessage = "";
                IsInitialised = true;
                CurrentStatus = "Catalogue download complete.";
                this.InvokeCatalogueUpdated();
            }
        }

        public async Task<ProductSummary> GetLiveSummaryByEpid(string epid)
        {
            // The catalogue entry is used only for its ProductId, and the summary is then reloaded
            // through GetLiveProductSummary.
            ProductSummary ps = Products.GetByEpid(epid);
            ps = await GetLiveProductSummary(ps.ProductId);
            return ps;
        }

        /// <summary>
        /// Returns the summary for the product Id, but does not populate the contained, location or datetime fields
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public ProductSummary GetProductSummary(long productId)
        {
            // Any failure, including a missing product, returns null. Failed Range or Domain
            // lookups are swallowed one by one, so the summary is still returned with those fields
            // left as they were.
            try
            {
                var product =  Products.GetById(productId);
                
                // RangeId is nullable, and a null id also differs from 0, so it is looked up as id
                // 0 through GetValueOrDefault.
                if (product.RangeId != 0)
                {
                    try
                    {
                        product.Range = Measures.GetById(product.RangeId.GetValueOrDefault());
                    }
                    catch (Exception)
                    {
                    }
                }

                if (product.DomainId != 0)
                {
                    try
                    {
                        product.Domain = Measures.GetById(product.DomainId.GetValueOrDefault());
                    }
                    catch (Exception)
                    {
                    }
                }
                return product;
           
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the product summary and also attempts to populate latest information from product collections
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public async Task<ProductSummary> GetLiveProductSummary(long productId)
        {
            // Dispatches on the runtime type: composite, forecast, or otherwise treated as an
            // observation. Each helper fetches fresh extents from the service.
            ProductSummary ps = Products.GetById(productId);
            if (ps is CompositeProductSummary)
            {
                ps = await GetLiveCompositeProduct(ps);
            }
            else if (ps is ForecastProductSummary)
            {
                ps = await GetLiveForecastSummary(ps);
            }
            else
            {
                ps = await GetLiveObsSummary(ps);
            }

            // The helpers already fill Range and Domain when they are null. This pass reassigns
            // both from Measures and ignores lookup failures.
            if (ps.RangeId != 0)
            {
                try
                {
                    ps.Range = Measures.GetById(ps.RangeId.GetValueOrDefault());
                }
                catch (Exception)
                {
                }
            }

            if (ps.DomainId != 0)
            {
                try
                {
                    ps.Domain = Measures.GetById(ps.DomainId.GetValueOrDefault());
                }
                catch (Exception)
                {
                }
            }
            return ps;
        }

        /// <summary>
        /// Updates the product's DataStart and DataEnd fields with live data.
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public async Task<ProductSummary> UpdateProductSummaryInfo(long productId)
        {
            // A composite takes its extents from all of its contained products, and any other
            // product takes only its own.
            var product = Products.GetById(productId);
            List<long> idsToCheckExtents;
            if (product is CompositeProductSummary compSummary)
            {
                idsToCheckExtents = _compositesModel.GetContainedProducts(compSummary.ProductId)
                    .Select(c => c.ContainedId).ToList();
            }
            else
            {
                idsToCheckExtents = new List<long> { productId };
            }
            
            var dataExtents = await EcoConnectProductService.GetLatestProductsExtentsAsync(idsToCheckExtents);

            if (dataExtents?.Count == 0) return product;

            // Starting at the extremes lets the loop find the earliest start and the latest end.
            // For example, extents 3–5 and 1–4 give 1–5. GetValueOrDefault maps a missing date to
            // MinValue, so a missing start pulls dataStart to MinValue, while a missing end never
            // wins.
            var dataStart = DateTime.MaxValue;
            var dataEnd = DateTime.MinValue;
            foreach (var extent in dataExtents)
            {
                if (extent.DataStart.GetValueOrDefault() < dataStart)
                {
                    dataStart = extent.DataStart.GetValueOrDefault();
                }

                if (extent.DataEnd.GetValueOrDefault() > dataEnd)
                {
                    dataEnd = extent.DataEnd.GetValueOrDefault();
                }
            }
            // Converted with ToLocalTime, unlike the GetLive helpers, which copy extent dates
            // unconverted.
            product.DataStart = dataStart.ToLocalTime();
            product.DataEnd = dataEnd.ToLocalTime();

            return product;
        }

        public List<Location> AllUserLocations()
        {
            return Locations?.GetAll();
        }

        public List<ProductMeasure> AllUserMeasures()
        {
            // Unlike AllUserLocations, this does not guard against Measures being null before the
            // first load.
            return Measures.GetAll();
        }

        private async Task<ProductSummary> GetLiveObsSummary(ProductSummary ps)
        {
            // Asks for a single id but still matches on ProductId, so a response without that id
            // leaves the dates unchanged.
            var dataExtents = await EcoConnectProductService.GetLatestProductsExtentsAsync(new List<long> { ps.ProductId });

            if (dataExtents.Count > 0)
            {
                var extent = dataExtents.FirstOrDefault(p => p.ProductId.Equals(ps.ProductId));
                if (extent != null)
                {
                    ps.DataStart = extent.DataStart;
                    ps.DataEnd = extent.DataEnd;
                    ps.LastIngestion = extent.LatestIngestion;
                }
            }

            // Only missing references are filled, so values set by an earlier call are kept. A
            // null LocationId is looked up as 0.
            if (ps.Location == null)
            {
                ps.Location = Locations.GetById(ps.LocationId.GetValueOrDefault());
            }

            if (ps.Range == null)
            {
                ps.Range = Measures.GetById(ps.RangeId.GetValueOrDefault());
            }

            if (ps.Domain == null)
            {
                ps.Domain = Measures.GetById(ps.DomainId.GetValueOrDefault());
            }

            return ps;
        }

        private async Task<ProductSummary> GetLiveForecastSummary(ProductSummary ps)
        {
            // The type check follows the fetch, so a non-forecast summary is returned unchanged
            // after the service call.
            var dataExtents = await EcoConnectProductService.GetLatestProductsExtentsAsync(new List<long> { ps.ProductId });

            if (!(ps is ForecastProductSummary forecastSummary))
            {
                // Exit as should be null!
                return ps;
            }

            // There is no count check here, because FirstOrDefault on an empty list gives null and
            // the copy is skipped.
            var extent = dataExtents.FirstOrDefault(p => p.ProductId.Equals(ps.ProductId));
            if (extent != null)
            {
                forecastSummary.DataStart = extent.DataStart;
                forecastSummary.DataEnd = extent.DataEnd;
                forecastSummary.LastIngestion = extent.LatestIngestion;
                forecastSummary.LastAnalysis = extent.LatestAnalysis;
                forecastSummary.LatestForecastStart = extent.LatestForecastStart;
            }

            if (forecastSummary.Location == null)
            {
                forecastSummary.Location = Locations.GetById(forecastSummary.LocationId.GetValueOrDefault());
            }
            if (forecastSummary.Range == null)
            {
                forecastSummary.Range = Measures.GetById(forecastSummary.RangeId.GetValueOrDefault());
            }
            if (forecastSummary.Domain == null)
            {
                forecastSummary.Domain = Measures.GetById(forecastSummary.DomainId.GetValueOrDefault());
            }
            if (forecastSummary.ForecastModel == null)
            {
                // Find by Db Id as we are the ForecastModelsModel
                forecastSummary.ForecastModel = ForecastModels.FindById(forecastSummary.ForecastModelId);
            }

            return forecastSummary;
        }

        /// <summary>
        /// Static with a count of one, so composite refreshes run one at a time across every
        /// instance. It guards the clearing and refilling of ContainedProducts.
        /// </summary>
        private static SemaphoreSlim _semaphoreSlim =  new SemaphoreSlim(1, 1);

        private async Task<ProductSummary> GetLiveCompositeProduct(ProductSummary ps)
        {
            // Awaited before the try, so the Release in finally runs only after a successful
            // acquire.
            await _semaphoreSlim.WaitAsync();
            try
            {
                // Thrown inside the try, so the semaphore is still released.
                if (!(ps is CompositeProductSummary cps))
                {
                    throw new Exception("Invalid product class.");
                }
    
                var comps = _compositesModel.GetContainedProducts(cps.ProductId);
                // One service call covers every contained id, and the results are matched back to
                // each component below.
                var dataExtents = await EcoConnectProductService.GetLatestProductsExtentsAsync(comps.Select(pc => pc.ContainedId).ToList());
                
                var dataStart = DateTime.MaxValue;
                var dataEnd = DateTime.MinValue;
                
                // Rebuilt on every call so that repeated refreshes do not pile up entries.
                cps.ContainedProducts.Clear();
                foreach (var comp in comps)
                {
                    // Keeps the first component per Mnemonic in the order GetContainedProducts
                    // returns them. For example, two components both named X with different
                    // contained ids keep only the first.
                    if (cps.ContainedProducts.Any(c => c.Mnemonic == comp.Mnemonic)){
                        continue;//Skip this one as already encountered
                    }
                    var contained = new ContainedProduct { Mnemonic = comp.Mnemonic, SortIndex = comp.Index, Summary = Products.GetById(comp.ContainedId) };
                    var cSum = contained.Summary;
                    if (cSum == null)
                    {
                        // A contained id missing from Products aborts the whole refresh. The
                        // exception reaches the caller after the semaphore is released.
                        throw new Exception($"Found an invalid contained summary for composite id={comp.CompositeId} and contained id={comp.ContainedId} and mnemonic ={comp.Mnemonic}");
                    }
    
                    if (dataExtents != null)
                    {
                        var extent = dataExtents.FirstOrDefault(p => p.ProductId.Equals(comp.ContainedId));
                        if (extent != null)
                        {
                            cSum.DataStart = extent.DataStart;
                            cSum.DataEnd = extent.DataEnd;
                            cSum.LastIngestion = extent.LatestIngestion;
                            // Only dates that are present widen the composite's range, so a
                            // missing date neither sets it nor blocks it.
                            if (extent.DataStart.HasValue && extent.DataStart.Value < dataStart)
                            {
                                dataStart = extent.DataStart.Value;
                            }
                            if (extent.DataEnd.HasValue && extent.DataEnd.Value > dataEnd)
                            {
                                dataEnd = extent.DataEnd.Value;
                            }
                            if (cSum is ForecastProductSummary)
                            {
                                var comp_fc = contained.Summary as ForecastProductSummary;
                                if (comp_fc == null)
                                {
                                    // Must be a rubbish fc product
                                    throw new Exception("Found an invalid contained forecast summary");
                                }
    
                                comp_fc.LastAnalysis = extent.LatestAnalysis;
                                comp_fc.LatestForecastStart = extent.LatestForecastStart;
                                
                                if (comp_fc.ForecastModel == null)
                                {
                                    // Find by Db Id as we are the ForecastModelsModel
                                    comp_fc.ForecastModel = ForecastModels.FindById(comp_fc.ForecastModelId);
                                }
                            }
                        }
                    }
    
                    // Add other information
                    if (cSum.Location == null)
                    {
                        cSum.Location = Locations.GetById(cSum.LocationId.GetValueOrDefault());
                    }
    
                    if (cSum.Range == null)
                    {
                        cSum.Range = Measures.GetById(cSum.RangeId.GetValueOrDefault());
                    }
    
                    if (cSum.Domain == null)
                    {
                        cSum.Domain = Measures.GetById(cSum.DomainId.GetValueOrDefault());
                    }
    
                    cps.ContainedProducts.Add(contained);
                }
    
                // Add location if the composite product doesn't have one (Doesn't need to have one - but handy for catalogue editor)
                if (cps.Location == null)
                {
                    // ps and cps are the same object, so this reads the composite's own
                    // LocationId.
                    cps.Location = Locations.GetById(ps.LocationId.GetValueOrDefault());
                }
    
                // A bound still at its sentinel means no component supplied that date, so the
                // composite keeps its previous value.
                if (dataStart != DateTime.MaxValue)
                {
                    cps.DataStart = dataStart;
                }
    
                if (dataEnd != DateTime.MinValue)
                {
                    cps.DataEnd = dataEnd;
                }
    
                return cps;
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        public List<ProductSummary> FilterProductsByCategoryId(long categoryId)
        {
            // Orders category members by SortOrder and then Name. Unlike the search methods, it
            // does not drop duplicate ProductIds.
            return Products.All().Where(p => p.CategoryId == categoryId)
                                 .OrderBy(p => p.SortOrder)
                                 .ThenBy(p => p.Name).ToList() ;
        }

        public List<ProductSummary> SearchProducts(string term)
        {
            // Returns null before the first load, whereas the other search methods need Products
            // to exist.
            if (Products == null)
            {
                return null;
            }

            var products = Products.All();

            // A null or empty term returns every product. Otherwise the term is lower-cased for
            // MatchesSearch. Either way the result keeps the first summary per ProductId and is
            // sorted by Name.
            var searchResults = (string.IsNullOrEmpty(term) ? products : products.FindAll(p => p.MatchesSearch(term.ToLower())))
                                     .GroupBy(x => x.ProductId)
                                     .Select(group => group.First()).ToList()
                                     .OrderBy(p => p.Name);
            return searchResults.ToList();            
        }

        public List<ProductSummary> SearchDataStreamProducts(string term, bool includeObs, bool includeForecasts, bool includeObsConstants)
        {
            var searchResults = new List<ProductSummary>();
            var products = Products.All();

            if (!string.IsNullOrEmpty(term))
            {
                // Filtered by term first and then reduced to one entry per ProductId.
                products = Products.All().FindAll(p => p.MatchesSearch(term.ToLower()));
            }

            products = products.GroupBy(x => x.ProductId).Select(group => group.First()).ToList();
            // Results are appended in class order: observations, then forecasts, then observed
            // constants. Within each class they keep the deduplicated order and are not sorted.
            if (includeObs)
            {
                searchResults.AddRange(products.FindAll(p => p.ProductClass.Equals("TemporalObservationDataStream")));
            }
            if (includeForecasts)
            {
                searchResults.AddRange(products.FindAll(p => p.ProductClass.Equals("TemporalForecastStream")));
            }
            if (includeObsConstants)
            {
                searchResults.AddRange(products.FindAll(p => p.ProductClass.Equals("ObservedConstant")));
            }
            
            return searchResults;
        }

        /// <summary>
        /// Based on the given location names, find the products with matching product names.
        /// </summary>
        /// <param name="names"></param>
        /// <returns></returns>
        public List<ProductSummary> SearchLocations(List<string> names)
        {
            var searchResults = new List<ProductSummary>();
            var products = Products.All();

            foreach (var name in names)
            {
                // Matches are concatenated name by name without deduplication, so a product that
                // matches two names appears twice.
                searchResults.AddRange(products.FindAll(p => p.MatchesLocationSearch(name)));
            }

            return searchResults;
        }

        /// <summary>
        /// Returns the location of the Epid
        /// </summary>
        /// <param name="epid"></param>
        /// <returns></returns>
        public Location GetLocationByEpid(string epid)
        {
            // SingleOrDefault throws when several locations share this ExternalId and returns null
            // when none match.
            return Locations.GetAll().SingleOrDefault(p => p.ExternalId.Equals(epid));
        }

        public ProductMeasure GetMeasureForUnit(IUnit unit)
        {
            return Measures.GetMeasureForUnit(unit);
        }

        public async Task<List<ForecastInstance>> GetAvailableForecasts(long productId, DateTime analysisTimeUtc, long daySpread)
        {
            // With ConfigureAwait(false), the continuation, including the ProductId stamping
            // below, may run off the caller's context.
            var availableForecasts = await EcoConnectCatalogueService.GetAvailableForecastsAsync(productId, analysisTimeUtc, daySpread).ConfigureAwait(false);

            // Each instance is stamped with the requested product id before it is returned.
            availableForecasts.ForEach(s=> s.ProductId = productId);

            return availableForecasts;
        }
         
        public Dictionary<long,string> GetLocationNames(List<long> productIds)
        {
            // Keyed by product id, but only the first product for each distinct location name is
            // kept. For example, ids 1 and 2 both at a location named A give {1: A}. Products
            // whose location has no resolvable name are skipped.
            var locDict = new Dictionary<long, string>();
            foreach (var id in productIds)
            {
                var ds = Products.GetById(id);
                var loc = Locations.GetById(ds.LocationId.GetValueOrDefault())?.Name;
                if (loc == null)
                    continue;
                if (locDict.ContainsValue(loc))
                    continue;
                locDict.Add(id, loc);
            }

            return locDict;
        }
    }
}
