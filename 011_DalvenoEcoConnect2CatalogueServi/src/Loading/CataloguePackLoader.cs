/*
 * Builds, caches and reloads a catalogue snapshot. CatalogueDataLoadPack holds measures,
 * locations, compositions, categories, forecast models and products, plus a LastUpdated stamp.
 * CataloguePackLoader fills it in one of two ways: by calling the catalogue and product services
 * one after another, or by reading an AES-encrypted XML file from the local cache folder. Each
 * successful service load is written back to that cache, so GetPackFromCache returns what
 * GetPackFromService or ForceRefreshPack last stored for the same username and server. The key and
 * IV for both reading and writing come from MD5 hashes of the current server short name and
 * username, and the file name contains both, so a cache file belongs to that credential pair.
 * UpdateExistsForPack hands a pack's LastUpdated to the service to ask whether a newer load is
 * worth doing.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using EcoConnectCatSvc;
using EcoConnectProductSvc;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.CatalogueService.Model;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Cache;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Location = Dalveno.EcoConnect2.ECCommonProduct.Model.Location;
using Measure = Dalveno.EcoConnect2.ECCommonProduct.Model.ProductMeasure;


namespace Dalveno.EcoConnect2.CatalogueService.Loading
{
    /// <summary>
    /// Registers these types with XmlSerializer so that instances of them found under the pack's
    /// properties, including subtypes placed in a base-typed list, can be written to and read back
    /// from the cache file.
    /// </summary>
    [XmlInclude(typeof(Location))]
    [XmlInclude(typeof(PointLocation))]
    [XmlInclude(typeof(AreaLocation))]
    [XmlInclude(typeof(Measure))]
    [XmlInclude(typeof(ProductSummary))]
    [XmlInclude(typeof(ForecastProductSummary))]
    [XmlInclude(typeof(CompositeProductSummary))]
    [XmlInclude(typeof(Category))]
    [XmlInclude(typeof(ProductComposition))]
    [XmlInclude(typeof(ForecastModel))]
    public class CatalogueDataLoadPack
    {
        /// <summary>
        /// Set to the UTC time at which a service load finished; UpdateExistsForPack sends it to
        /// the service to ask whether anything newer exists.
        /// </summary>
        public DateTime LastUpdated { get; set; }
        public string LastUpdateMessages { get; set; }
        /// <summary>
        /// Set to true by GetPackFromCache and GetPackFromService on success; being a public
        /// property, it is also stored in the cache file and read back from it.
        /// </summary>
        public bool Success { get; set; }
        public System.Collections.Generic.List<Location> Locations { get; set; }
        public System.Collections.Generic.List<Measure> Measures { get; set; }
        public System.Collections.Generic.List<ProductSummary> Products { get; set; }
        public System.Collections.Generic.List<Category> Categories { get; set; }
        public System.Collections.Generic.List<ProductComposition> Compositions { get; set; }
        public System.Collections.Generic.List<ForecastModel> ForecastModels { get; set; }
    }

    public class CataloguePackLoader
    {
        /// <summary>
        /// Each log helper resolves the logging service from the service locator on every call and
        /// skips logging when that returns null.
        /// </summary>
        private void LogMessage(string message)
        {
            var logger = ServiceLocator.Current.GetInstance<ILoggingService>();
            logger?.LogInfo(message);
        }

        private void LogError(string error)
        {
            var logger = ServiceLocator.Current.GetInstance<ILoggingService>();
            logger?.LogError(error);
        }

        private void LogException(Exception ex, string error)
        {
            var logger = ServiceLocator.Current.GetInstance<ILoggingService>();
            logger?.LogException(ex, error);
        }

        /// <summary>
        /// Reads the cache on a worker task and never returns null: a missing or unreadable cache
        /// yields an empty pack with Success false, which callers must check before touching its
        /// lists.
        /// </summary>
        public async Task<CatalogueDataLoadPack> GetPackFromCache()
        {
            CatalogueDataLoadPack pack = await Task.Factory.StartNew(() => LoadPackFromCache());
            if (pack != null)
            {
                pack.Success = true;
            }
            else
            {
                pack = new CatalogueDataLoadPack { Success = false };
            }

            return pack;
        }

        /// <summary>
        /// Loads a full pack from the services, writes it to the encrypted cache and marks it
        /// successful. A failed load returns null rather than a pack with Success false. An
        /// exception from writing the cache is rethrown when the write task is awaited.
        /// </summary>
        public async Task<CatalogueDataLoadPack> GetPackFromService(DateTime? lastUpdate)
        {
            // Without a previous update time, 1 January 2000 is passed on as the start date.
            var modifiedSinceDate = new DateTime(2000, 01, 01);

            if (lastUpdate != null)
            {
                modifiedSinceDate = (DateTime)lastUpdate;
            }

            LogMessage("CPL:GetPackFromService: Loading Model");
            var pack = await LoadPackFromWebService(modifiedSinceDate);
            LogMessage("CPL:GetPackFromService: Completed loading Model");

            if (pack != null)
            {
                LogMessage("CPL:GetPackFromService: Persisting Model");
                // The cache is written before Success is set, so the stored pack carries Success
                // false; GetPackFromCache sets it to true again after reading.
                await Task.Factory.StartNew(() => PersistPackToCache(pack));
                pack.Success = true;
                LogMessage("CPL:GetPackFromService: Completed persisting Model");
            }
            else
            {
                LogMessage("CPL:GetPackFromService: Pack was null.");
            }
            return pack;
        }

        public async Task<bool> UpdateExistsForPack(CatalogueDataLoadPack currentPack)
        {
            try
            {
                // With no pack there is nothing to compare, so an update is reported as available.
                if (currentPack == null)
                {
                    return true;
                }

                return await EcoConnectCatalogueService.IsUserCatalogueUpdateAvailableAsync(currentPack.LastUpdated);
            }
            catch (Exception)
            {
                // Any service failure is reported as no update, so callers keep the pack they
                // already have.
                return false;
            }
        }

        /// <summary>
        /// Loads everything from the services with the 2000-01-01 start date, writes it to the
        /// cache and returns it without touching Success; null means the load failed.
        /// </summary>
        public async Task<CatalogueDataLoadPack> ForceRefreshPack()
        {
            var pack = await LoadPackFromWebService(new DateTime(2000, 1, 1));

            if (pack != null)
            {
                await Task.Factory.StartNew(() => PersistPackToCache(pack));
            }

            return pack;
        }

        /// <summary>
        /// Fills a new pack by awaiting each service call in turn. If any call or conversion
        /// throws, the whole pack is dropped and null is returned, so callers never see a partly
        /// filled pack.
        /// </summary>
        private async Task<CatalogueDataLoadPack> LoadPackFromWebService(DateTime lastUpdate)
        {
            CatalogueDataLoadPack pack = new CatalogueDataLoadPack();

            try
            {
                LogMessage("CPL:LoadPackFromWebService: Pre web service call");


                pack.Measures = await EcoConnectCatalogueService.GetMeasures();


                // Locations and products arrive in service form and are turned into model objects
                // by DomainConverter before being stored.
                pack.Locations = await DomainConverter.ConvertLocations(await EcoConnectCatalogueService.GetLocations());


                pack.Compositions = await EcoConnectProductService.GetAllCompositeProducts();


                pack.Categories = await EcoConnectCatalogueService.GetCategories();
                pack.ForecastModels = await EcoConnectCatalogueService.GetForecastModel();


                pack.Products = await DomainConverter.ConvertProducts(await EcoConnectProductService.GetAllProducts());


                // Stamped in UTC, and only after every list has loaded, so the value later handed
                // to the update check reflects a complete load.
                pack.LastUpdated = DateTime.UtcNow;
            }
            catch (Exception ex)
            {
                LogException(ex, "Error to get user catalogue from server");
                return null;
            }

            return pack;
        }

        /// <summary>
        /// Returns null instead of throwing on every failure: no credentials, no cache file
        /// (FileMode.Open throws when it is absent), a decryption or XML error, or a pack whose
        /// Measures list is missing.
        /// </summary>
        private CatalogueDataLoadPack LoadPackFromCache()
        {
            CatalogueDataLoadPack loadPack;

            try
            {
                var credentialManager = ServiceLocator.Current.GetInstance<ICredentialManager>();
                // Both names are required, because they feed the key, the IV and the file name.
                if (credentialManager?.ServerShortName == null || credentialManager?.Username == null)
                {
                    return null;
                }
                // MD5 always yields 16 bytes, which matches the 128-bit AES key and block size.
                // Reading uses the same derivation as PersistPackToCache, so the file must have
                // been written under the same server and username to read back.
                var aesKey = MD5.Create().ComputeHash(StringToUtf8ByteArray(credentialManager.ServerShortName));  // 16 bytes for AES 128
                var aesIV = MD5.Create().ComputeHash(StringToUtf8ByteArray(credentialManager.Username)); // 16 bytes for AES 128
                using (var fileStream = System.IO.File.Open(CacheFileName(credentialManager.Username, credentialManager.ServerShortName), FileMode.Open))
                {
                    using (var aes = Aes.Create())
                    {
                        using (ICryptoTransform decryptor = aes.CreateDecryptor(aesKey, aesIV))
                        {
                            // The serializer reads straight through the decrypting stream, so a
                            // wrong key or a damaged file surfaces as an exception here and is
                            // caught below.
                            using (CryptoStream cryptoStream = new CryptoStream(fileStream, decryptor, System.Security.Cryptography.CryptoStreamMode.Read))
                            {
                                XmlSerializer serializer =
                                    new XmlSerializer(typeof(CatalogueDataLoadPack));
                                loadPack = (CatalogueDataLoadPack)serializer.Deserialize(cryptoStream);
                            }

                        }
                    }
                }

                LogMessage("Rebinding units");
                // ReloadUnits is called on each measure after deserialization and before the pack
                // is handed out.
                foreach (var measure in loadPack.Measures)
                    measure.ReloadUnits();
                LogMessage("Completed rebinding units");

            }
            catch (Exception e)
            {
                LogException(e, "LoadPackFromCache Exception: ");
                //Error opening cached catalogue, or the cached catalog is null
                return null;
            }

            return loadPack;
        }

        /// <summary>
        /// Writes the pack as XML through an AES encrypting stream into the cache file, creating
        /// the cache folder first if needed; File.Create overwrites any earlier file for the same
        /// user and server.
        /// </summary>
        private void PersistPackToCache(CatalogueDataLoadPack pack)
        {
            try
            {
                LogMessage("CPL:PersistPackToCache: Pre setup");
                // A missing server name or username makes the UTF-8 conversion throw, which ends
                // in the catch below.
                var credentialManager = ServiceLocator.Current.GetInstance<ICredentialManager>();
                var aesKey = MD5.Create().ComputeHash(StringToUtf8ByteArray(credentialManager.ServerShortName));  // 16 bytes for AES 128
                var aesIV = MD5.Create().ComputeHash(StringToUtf8ByteArray(credentialManager.Username)); // 16 bytes for AES 128

                using (var aes = Aes.Create())
                {
                    using (ICryptoTransform encryptor = aes.CreateEncryptor(aesKey, aesIV))
                    {
                        if (!System.IO.Directory.Exists(CacheDirectoryName))
                        {
                            System.IO.Directory.CreateDirectory(CacheDirectoryName);
                        }
                        using (var stream = System.IO.File.Create(CacheFileName(credentialManager.Username, credentialManager.ServerShortName)))
                        {
                            // Disposing the CryptoStream writes the final padded block, so the
                            // file is complete only once this using block ends.
                            using (CryptoStream cryptoStream = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
                            {
                                LogMessage("CPL:PersistPackToCache: Pre stream");
                                XmlSerializer serializer = new XmlSerializer(typeof(CatalogueDataLoadPack));
                                serializer.Serialize(cryptoStream, pack);
                                LogMessage("CPL:PersistPackToCache: Post stream");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogException(e, "CPL:PersistPackToCache: exception");
                // The failure is logged and rethrown wrapped, so awaiting callers see it; a file
                // created before the failure may remain on disk partly written.
                throw new Exception("Error writing secure catalogue cache.", e);
            }
        }

        /// <summary>
        /// Asks a new CacheLocator for the folder on every access; both the folder check and the
        /// file name rely on it.
        /// </summary>
        private static string CacheDirectoryName
        {
            get
            {
                var cacheLocator = new CacheLocator();
                string cacheDirectoryName = cacheLocator.GetCacheFolderLocation();

                return cacheDirectoryName;
            }
        }

        /// <summary>
        /// Joins the folder and file name with a backslash; for example, username user1 and server
        /// srv give {folder}\catalogue-ec.user1_srv.ec.
        /// </summary>
        private static string CacheFileName(string username, string serverName)
        {
            return $@"{CacheDirectoryName}\catalogue-ec.{username}_{serverName}.ec";
        }
        /// <summary>
        /// Converts the credential strings to UTF-8 bytes for hashing; a null input throws.
        /// </summary>
        private byte[] StringToUtf8ByteArray(string pXmlString)
        {
            var encoding = new UTF8Encoding();
            var byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

    }
}
