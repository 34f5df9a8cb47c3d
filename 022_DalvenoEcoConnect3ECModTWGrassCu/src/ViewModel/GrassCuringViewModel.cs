/*
 * Drives the grass-curing editor. On construction it checks the user's capabilities, then builds a
 * sorted table of station products from the catalogue service, either at once or when its
 * CatalogueUpdated event fires. Choosing a station fetches that product's curing history, sorts it
 * newest first with local times, and clears the entry fields. Upload asks the user to confirm,
 * parses the typed value, saves it with the validity date in UTC and then fetches the history
 * again. IsNotUpdating is false only while a save is running, and the page uses it to lock the
 * inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using FirstFloor.ModernUI.Windows.Controls;
using Dalveno.EcoConnect.EcoConnectFoundation.Command;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using EcoConnectProductSvc;
using EcoConnectProductSvc.Models;
using Microsoft.Practices.ServiceLocation;

namespace Dalveno.EcoConnect3.ECModTWGrassCuring.ViewModel
{
    public class GrassCuringViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Instance of Model
        /// </summary>
        private static GrassCuringViewModel _instance;

        /// <summary>
        /// Reference to the product catalogue service.
        /// </summary>
        private IProductCatalogueService _productCatalogueService;

        /// <summary>
        /// Product id of the station chosen in the station list; 0 until a selection is made.
        /// </summary>
        private long _selectedProductId;

        /// <summary>
        /// Null when the user lacks the update capability, because the constructor returns before
        /// creating it.
        /// </summary>
        public ICommand UploadCommand { get; set; }

        /// <summary>
        /// True if the logged in user can commit the change, false if it must be committed by a coordinator.
        /// </summary>
        public bool CanCommit { get; set; } = false;

        /// <summary>
        /// The page shows the editor when this is true and the loading message otherwise;
        /// LoadStationList sets it once the station table is built.
        /// </summary>
        private bool _isRequestModelLoaded = false;

        private readonly ILoggingService _logger;
        private bool _isCommitModelLoaded = false;

        public bool IsRequestModelLoaded
        {
            get => _isRequestModelLoaded;
            set
            {
                _isRequestModelLoaded = value;
                OnPropertyChanged(nameof(IsRequestModelLoaded));
            }
        }

        public bool IsCommitModelLoaded
        {
            get => _isCommitModelLoaded;
            set
            {
                _isCommitModelLoaded = value;
                OnPropertyChanged(nameof(IsCommitModelLoaded));
            }
        }

        /// <summary>
        /// Maps product id to station name, inserted by LoadStationList in ascending name order;
        /// null until the catalogue has loaded.
        /// </summary>
        public Dictionary<long, string> ProductIdWithStationName { get; set; }

        public long SelectedProductId
        {
            get => _selectedProductId;
            set
            {
                // Returning early on an unchanged id stops a repeated selection from fetching
                // again and wiping the entered value.
                if (_selectedProductId == value) return;
                _selectedProductId = value;
                OnPropertyChanged(nameof(SelectedProductId));
                // GetGrassCuringData is async void and is not awaited, so ResetValues below runs
                // before the history arrives.
                GetGrassCuringData();
                ResetValues();
            }
        }

        /// <summary>
        /// Holds a sorted copy of the selected product's history; BeginLoadModel sets it to null,
        /// and it stays null until a station is chosen.
        /// </summary>
        public GrassCuringModel SelectedUpdateProduct { get; set; }

        /// <summary>
        /// Newest entry of that history, or null when the product has no data.
        /// </summary>
        public GrassCuringData SelectedLatestValue { get; set; }

        private string _requestLoadingMessage = "Loading...";

        public string RequestLoadingMessage
        {
            get => _requestLoadingMessage;
            set
            {
                _requestLoadingMessage = value;
                OnPropertyChanged(nameof(RequestLoadingMessage));
            }
        }

        private string _newGcTextVal = "";

        public string NewGcTextVal
        {
            get => _newGcTextVal;
            set
            {
                _newGcTextVal = value;
                OnPropertyChanged(nameof(NewGcTextVal));
            }
        }

        /// <summary>
        /// Starts at the current local time; a date picked in the DatePicker arrives at midnight
        /// local time, and it is converted to UTC only when saving.
        /// </summary>
        private DateTime _newValidityDateTime = DateTime.Now;

        public DateTime NewValidityDateTime
        {
            get => _newValidityDateTime;
            set
            {
                _newValidityDateTime = value;
                OnPropertyChanged(nameof(NewValidityDateTime));
            }
        }

        private bool _isNotUpdating = true;

        /// <summary>
        /// True when the editor is not in the middle of changing a parameter, false if it is.
        /// </summary>
        public bool IsNotUpdating
        {
            get => _isNotUpdating;
            set
            {
                // Skipping unchanged values avoids sending needless change notifications to the
                // bound inputs.
                if (_isNotUpdating == value)
                    return;
                _isNotUpdating = value;
                OnPropertyChanged(nameof(IsNotUpdating));
            }
        }

        /// <summary>
        /// Gets the instance of the view model.
        /// </summary>
        /// <returns>Instance of the view model.</returns>
        public static GrassCuringViewModel GetInstance()
        {
            // Creates an instance lazily when none exists; the constructor also replaces _instance
            // with itself once loading has started, so the most recent capable instance is the one
            // returned.
            return _instance ?? (_instance = new GrassCuringViewModel());
        }

        public GrassCuringViewModel()
        {
            _logger = ServiceLocator.Current.GetInstance<ILoggingService>();
            var credentialManager = ServiceLocator.Current.GetInstance<ICredentialManager>();
            // Users without the update capability get an inert view model: no command and no
            // catalogue load. IsRequestModelLoaded stays false, so the page keeps showing the
            // loading message, and _instance is not set.
            if (!credentialManager.HasCapability("FWSYS Allow Grass Curing Update")) return;

            if (credentialManager.HasCapability("FWSYS Allow Grass Curing Change Commit"))
            {
                CanCommit = true;
                // CanCommit is an auto-property that raises no notification of its own, so the
                // change is announced here for bindings.
                OnPropertyChanged(nameof(CanCommit));
            }

            UploadCommand = new Dalveno.EcoConnect.EcoConnectFoundation.Command.Command(param => Upload(), canExecute => !string.IsNullOrEmpty(NewGcTextVal));
            BeginLoadModel();
            // Assigned only after loading has started, so GetInstance returns this instance from
            // now on.
            _instance = this;
        }

        public void BeginLoadModel()
        {
            // Clears any shown history before the station list is rebuilt; the method can be
            // called again because LoadRequestModelAsync rewires its event handler.
            SelectedUpdateProduct = null;
            LoadRequestModelAsync();
        }

        /// <summary>
        /// Loads the view model of what products are available for request from the product catalogue.
        /// </summary>
        private void LoadRequestModelAsync()
        {
            if (_productCatalogueService == null)
            {
                _productCatalogueService = ServiceLocator.Current.GetInstance<IProductCatalogueService>();
            }
            else
            {
                // Detaching here before attaching below keeps a single subscription, so repeated
                // calls don't make each catalogue update rebuild the list several times.
                _productCatalogueService.CatalogueUpdated -= CatalogueUpdated;
            }

            if (_productCatalogueService == null) throw new Exception("Could not access catalogue service.");

            _productCatalogueService.CatalogueUpdated += CatalogueUpdated;
            // If the catalogue already has data, the list is built now; otherwise CatalogueUpdated
            // builds it when the service finishes loading.
            if (_productCatalogueService.IsInitialised)
            {
                LoadStationList();
            }
        }

        /// <summary>
        /// Handles the case where the catalogue updates (when the catalogue service has finished gettign data after login, this is guaranteed to run at least once).
        /// </summary>
        /// <param name="sender">Who sent.</param>
        /// <param name="e">The arguments.</param>
        private void CatalogueUpdated(object sender, EventArgs e)
        {
            LoadStationList();
        }

        private void LoadStationList()
        {
            // Grab out all the available GC datasets
            var productIdsWithLocation = _productCatalogueService.DistinctProductsSummaries
                .Where(p => p.ExternalProductId.ToLower().Contains("obs daily grass_curing:")).ToDictionary(k => k.ProductId, v => v.LocationId);

            // Build a mapping of product id -> name
            var productIdsWithStationName = new Dictionary<long, string>();
            // The filter above matches ExternalProductId case-insensitively by lowercasing it, and
            // ToDictionary throws if two matching summaries share a ProductId.
            foreach (var productId in productIdsWithLocation.Keys)
            {
                var useLocation = productIdsWithLocation[productId];
                // SingleOrDefault throws if two user locations share the Id; a product whose
                // location is absent or unnamed is skipped and never appears in the list.
                var matchingLocation = _productCatalogueService.AllUserLocations().SingleOrDefault(l => l.Id == useLocation);
                var locationName = matchingLocation?.Name;
                if (string.IsNullOrEmpty(locationName))
                {
                    continue;
                }

                productIdsWithStationName.Add(productId, locationName);
            }

            // and build final lookup table
            ProductIdWithStationName =
                productIdsWithStationName.OrderBy(v => v.Value).ToDictionary(p => p.Key, p => p.Value);
            // For example, products 7 at "Beta" and 9 at "Alpha" are inserted as 9 to Alpha, then
            // 7 to Beta; the property raises no notification itself, so this call refreshes the
            // combo box.
            OnPropertyChanged(nameof(ProductIdWithStationName));
            // Setting this hides the loading message and shows the editor.
            IsRequestModelLoaded = true;
        }

        private async void GetGrassCuringData()
        {
            var service = await EcoConnectProductService.GetGrassCuring(SelectedProductId);
            // A failed fetch has been logged by the service and gives null.
            if (service == null) return;

            // Make a copy here so we don't update twice (and screw up our history!)
            var copyData = service.Data.OrderByDescending(d => d.EffectiveDateTime).ToList();
            SelectedUpdateProduct = new GrassCuringModel
            {
                ProductId = service.ProductId,
                Data = copyData
            };

            // And make the dates local
            SelectedUpdateProduct.Data.ForEach(d => d.EffectiveDateTime = d.EffectiveDateTime.ToLocalTime());

            OnPropertyChanged(nameof(SelectedUpdateProduct));

            // Data was sorted by EffectiveDateTime descending, so the first entry is the newest;
            // FirstOrDefault gives null for an empty history.
            SelectedLatestValue = SelectedUpdateProduct.Data.FirstOrDefault();
            OnPropertyChanged(nameof(SelectedLatestValue));
        }

        private void ResetValues()
        {
            // Setting null empties the text box, and the UploadCommand canExecute check treats
            // null as empty.
            NewGcTextVal = null;
            NewValidityDateTime = DateTime.Now;

        }

        /// <summary>
        /// Returns the message that Upload shows rather than throwing; any failure during the save
        /// is logged and reported as a generic message.
        /// </summary>
        private async Task<string> CommitCurrentValueDirect(double newValue)
        {
            try
            {
                // Disables the value box and date picker for the duration of the save.
                IsNotUpdating = false;

                // The local validity time is sent as UTC, the reverse of the ToLocalTime
                // conversion applied to fetched history. A refused save answers false.
                if (!await EcoConnectProductService.SaveGrassCuring(SelectedUpdateProduct.ProductId, newValue,
                    NewValidityDateTime.ToUniversalTime(), direct: true))
                    throw new Exception("The grass curing value was not saved.");

                // Not awaited, so "Data updated." is returned while the refreshed history is still
                // loading.
                GetGrassCuringData();

                ResetValues();
                IsNotUpdating = true;

                return "Data updated.";
            }
            catch (Exception ex)
            {
                // Also re-enables the inputs on failure, leaving the typed value in place for
                // another attempt.
                IsNotUpdating = true;
                _logger?.LogException(ex, "Error saving grass curing:");
                return "An error occurred.";
            }
        }

        private async void Upload()
        {
            // Returns silently for users without commit rights; the page also disables the button
            // through CanCommit.
            if (!CanCommit)
            {
                return;
            }

            // The confirmation comes before the value is parsed, so invalid text is reported only
            // after the user presses OK.
            var dlgRes = ModernDialog.ShowMessage(
    "Your account allows GC value commit.  This update will be committed immediately.",
    "Grass curing update", MessageBoxButton.OKCancel);
    if (dlgRes != MessageBoxResult.OK) return;

            // TryParse uses the current culture, so "45.5" gives 45.5 in most English locales and
            // "abc" fails; no range check is applied to the parsed value.
            if (!double.TryParse(NewGcTextVal, out var newValue))
            {
                ModernDialog.ShowMessage("Please enter a valid number.", "Grass curing update", MessageBoxButton.OK);
                return;
            }

            ModernDialog.ShowMessage(
                await CommitCurrentValueDirect(newValue), "Grass curing update", MessageBoxButton.OK);
        }
    }
}
