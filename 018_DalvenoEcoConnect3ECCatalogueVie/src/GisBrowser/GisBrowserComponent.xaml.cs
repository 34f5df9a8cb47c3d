/*
 * Hosts an ArcGIS map that plots catalogue locations as station graphics, overlays current alerts
 * and lets the user find products by text search or by clicking the map. The constructor builds
 * the layers and wires the search box. Once the control loads, the product catalogue service is
 * fetched, and when it is ready the map filter, layer preferences, alerts and station graphics are
 * set up in that order. Searches, station clicks and identify results all end in the bubbling
 * ShowSearchResults routed event, carrying a product list. `_searchResults` is shared state: while
 * it holds items, map clicks only return products from the current search.
 */
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.Client.Tasks;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Point = System.Windows.Point;
using Dalveno.EcoConnect3.EcoConnectAlertSvc;
using Dalveno.EcoConnect3.EcoConnectAlertSvc.Models;
using Dalveno.EcoConnect2.ECAlertManager.Notification;
using Geometry = ESRI.ArcGIS.Client.Geometry.Geometry;


namespace Dalveno.EcoConnect3.ECCatalogueViewer.GisBrowser
{
    public partial class GisBrowserComponent
    {
        /// <summary>
        /// Bubbling routed event. Its payload is a product list, an empty list when a search ends,
        /// or null when the location filter string changes.
        /// </summary>
        public static readonly RoutedEvent ShowSearchResultsEvent = EventManager.RegisterRoutedEvent("ShowSearchResults", RoutingStrategy.Bubble, typeof(ShowSearchResultsEventHandler), typeof(GisBrowserComponent));
        public event ShowSearchResultsEventHandler ShowSearchResults
        {
            add { AddHandler(ShowSearchResultsEvent, value); }
            remove { RemoveHandler(ShowSearchResultsEvent, value); }
        }

        private enum ClickMode
        {
            LeftClick,
            RightClick
        }
        public string DalvenoLayersToken { get; set; }
        /// <summary>
        /// Alert locations mapped to the distinct event names raised there. Rebuilt by LoadAlerts
        /// on every refresh.
        /// </summary>
        private Dictionary<Location, List<string>> _alertLocations;

        /// <summary>
        /// Fixed corners of the startup extent, read as Web Mercator (EPSG 3857) coordinates by
        /// SetMapExtent.
        /// </summary>
        private readonly MapPoint _initialStartPoint = new MapPoint(1.8143766E+07, -4006438.0);
        private readonly MapPoint _initialEndPoint = new MapPoint(2.0026742E+07, -6029266.0);
        /// <summary>
        /// Products from the last search. When non-empty, GetProducts and GetProductByExternalId
        /// pick only from these instead of from the whole catalogue.
        /// </summary>
        private List<ProductSummary> _searchResults = new List<ProductSummary>();

        /// <summary>
        /// Point that ResetMapExtent pans to. Map_ExtentChanged keeps it at the view centre, and
        /// DoIdentify sets it to the clicked point.
        /// </summary>
        private MapPoint _mapCenterPoint;
        /// <summary>
        /// Layer IDs the user wants shown, kept in step with the user preference string. It is null
        /// until InitialDefaultMapLayers runs.
        /// </summary>
        List<string> _defaultMapLayers;
        private const string BaseMapId = "Base Map";
        private IProductCatalogueService _prodCatSvc;
        /// <summary>
        /// Last filter string built by InitMapFilter. A change from a non-null value clears the
        /// shown results.
        /// </summary>
        private string _allUserLocFilter;
        /// <summary>
        /// Last pin graphic added, so HideIdentPin knows which one to remove.
        /// </summary>
        private Graphic _identGraphic;
        private MapUIContainer _mapIOToolContainer;
        private bool rmbEnabled;
        /// <summary>
        /// Guards the AlertsChanged subscription. It is a lambda, so it cannot be removed and must
        /// be added only once.
        /// </summary>
        private bool _alertsChangedAttached;

        public GisBrowserComponent()
        {
            InitializeComponent();
            // Catalogue and extent setup waits for Loaded, so `_prodCatSvc` is null until then and
            // any handler that uses it needs the control loaded first.
            Loaded += (_, _) => InitialiseMap();
            Initialization();
        }

        /// <summary>
        /// Runs in the constructor. It shows a wait cursor, which InitializeMapDisplay resets once
        /// the catalogue is ready.
        /// </summary>
        private void Initialization()
        {
            // Set the mouse cursor to indicate a long operation is underway
            Cursor = Cursors.Wait;
            try
            {
                ArcGISRuntime.Initialize();
            }
            catch (Exception exception) { }

            // Layers are set up before the search events are wired, so the layer lists exist
            // before any search handler runs.
            InitializeLayers();

            Searcher.StartSearchClicked += SearcherStartSearchClicked;
            Searcher.EndSearchClicked += SearcherEndSearchClicked;
            var credManager = ServiceLocator.Current.GetInstance<ICredentialManager>();
            if (credManager != null)
                credManager.UserLoggedOut += OnAppUserLoggedOut;

            var mapViewModel = new MapViewModel();
            DataContext = mapViewModel;
        }

        /// <summary>
        /// Tiled layers show at once, while feature layers stay hidden and both layer lists stay
        /// disabled until InitialDefaultMapLayers applies the user's saved choice.
        /// </summary>
        private void InitializeLayers()
        {
            _alertLocations = new Dictionary<Location, List<string>>();
            SetMapLayerVisible<TiledMapServiceLayer>(true);
            SetMapLayerVisible<FeatureLayer>(false);

            // Where is lazy, so each list re-reads Map.Layers whenever it enumerates its source.
            // The flags layer is left out of the user's list.
            LayerList.ItemsSource = Map.Layers.Where(l => (l is FeatureLayer) || (l is GraphicsLayer && !l.ID.Contains("FlagsGraphicsLayer")));
            BaseMapLayerList.ItemsSource = Map.Layers.Where(l => (l is TiledMapServiceLayer) && !l.ID.Contains(BaseMapId));
            LayerList.IsEnabled = false;
            BaseMapLayerList.IsEnabled = false;
        }

        private void InitializeGraphicLayer()
        {
            var allUserLocations = _prodCatSvc.AllUserLocations();
            AddGraphicLayer(allUserLocations);
        }

        /// <summary>
        /// Replaces every station graphic with one point per located, non-Regional PointLocation.
        /// Locations of other types and those missing a latitude or longitude are skipped.
        /// </summary>
        private void AddGraphicLayer(List<Location> locations)
        {
            if (StationGraphicLayer == null)
                return;
            StationGraphicLayer.Graphics.Clear();
            // EPSG 4326 means the point is given in degrees, so longitude goes to X and latitude
            // to Y.
            var spatRef4326 = new SpatialReference(4326);
            var graphics = new List<Graphic>();
            //dont plot the "regional" Station
            foreach (var loc in locations.Where(l => l is PointLocation))
            {
                var location = (PointLocation)loc;
                if (location.Name == "Regional") continue;
                if (location.LatLong?.Lat != null && location.LatLong?.Lon != null)
                {
                    var g = new Graphic();
                    var mp = new MapPoint()
                    {
                        X = location.LatLong.Lon,
                        Y = location.LatLong.Lat,
                        SpatialReference = spatRef4326
                    };
                    g.Geometry = mp;
                    g.Attributes.Add("Name", location.Name);
                    g.Attributes.Add("Longitude", location.LatLong.Lon);
                    g.Attributes.Add("Latitude", location.LatLong.Lat);
                    g.Attributes.Add("Eid", location.ExternalId);
                    // StationGraphicLayer_OnMouseLeftButtonUp reads this LocationId to tell
                    // station graphics apart and to look up their products.
                    g.Attributes.Add("LocationId", loc.Id);

                    graphics.Add(g);
                }
            }

            StationGraphicLayer.Graphics.AddRange(graphics);
        }

        /// <summary>
        /// Sets visibility on every map layer of type T. For example, with T of FeatureLayer, all
        /// feature layers are hidden or shown together.
        /// </summary>
        private void SetMapLayerVisible<T>(bool isVisible)
        {
            foreach (var layer in Map.Layers.Where(l => l is T))
            {
                layer.Visible = isVisible;
            }
        }

        /// <summary>
        /// Applies the comma-separated preference: layers whose ID contains "Base Map" are always
        /// visible, and any other layer is visible only if its ID is listed. For example,
        /// "Roads,,Rivers" yields the two IDs Roads and Rivers, since empty entries are dropped.
        /// </summary>
        private void InitialDefaultMapLayers()
        {
            var userSvc = ServiceLocator.Current.GetInstance<IUserPrefsService>();
            if (userSvc == null)
                return;

            _defaultMapLayers = userSvc.DefaultMapLayers.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();

            foreach (var l in Map.Layers)
            {
                l.Visible = l.ID.Contains(BaseMapId) ? true : _defaultMapLayers.Contains(l.ID);
            }

            LayerList.IsEnabled = true;
            BaseMapLayerList.IsEnabled = true;
            // Drops saved IDs that match no layer. It walks backwards so that removing an item
            // does not skip the one after it.
            for (var i = _defaultMapLayers.Count - 1; i >= 0; i--)
            {
                var id = _defaultMapLayers[i];
                if (Map.Layers.SingleOrDefault(l => l.ID == id) == null)
                    _defaultMapLayers.Remove(id);
            }

            IdentifyIconGraphicsLayer.Visible = true;
        }
        /// <summary>
        /// async void, so callers cannot await it. Every failure is caught and logged here. The
        /// layer and dictionary are only cleared and rebuilt when CurrentEvents is non-null.
        /// </summary>
        private async void LoadAlerts()
        {
            try
            {
                var service = ServiceLocator.Current.GetInstance<IAlertNotificationService>();
                var alertGraphics = new List<Graphic>();

                if (service.CurrentEvents != null)
                {
                    AlertLayer.Graphics.Clear();
                    _alertLocations.Clear();
                    // Keeps one event per alert definition, the first in CurrentEvents order, so
                    // repeated firings of the same definition are fetched only once.
                    var distinctEvents =
                        service.CurrentEvents.GroupBy(e => e.AlertDefinitionId)
                            .Select(e => e.First()).ToList();
                    foreach (var i in distinctEvents)
                    {
                        // Each awaited fetch runs one after another. The products named in the
                        // event's condition results decide which locations get a marker.
                        var alertEvent = await EcoConnectAlertUserService.GetAlertEvent(i.EventId);
                        var productIds = alertEvent.ConditionResults.Select(e => e.ProductId).Distinct().ToList();

                        foreach (var id in productIds)
                        {
                            var product = _prodCatSvc.AllProductsSummaries.FirstOrDefault(p => p.ProductId == id);
                            if (product?.LocationId != null)
                            {
                                // Uses the product's own location if set, otherwise looks it up in
                                // the user's locations by LocationId.
                                var location = product.Location ??
                                               _prodCatSvc.AllUserLocations()
                                                   .FirstOrDefault(l => l.Id == product.LocationId);

                                if (location is PointLocation pointLocation)
                                {
                                    if (location.Name != "Regional")
                                    {
                                        // Matches existing keys by Id, so a second Location object
                                        // with the same Id reuses the first entry's message list.
                                        var key = _alertLocations.Keys.SingleOrDefault(l => l.Id == pointLocation.Id);
                                        if (key == null)
                                        {
                                            key = pointLocation;
                                            _alertLocations.Add(key, new List<string>());
                                        }

                                        var msgList = _alertLocations[key];
                                        // Keeps each event name once per location, even when
                                        // several of that location's products matched the same
                                        // event.
                                        if (!msgList.Contains(alertEvent.EventName))
                                            msgList.Add(alertEvent.EventName);
                                    }

                                }
                            }
                        }
                    }

                    // Builds one graphic per location. All of that location's event names go into
                    // one attribute.
                    foreach (var loc in _alertLocations)
                    {
                        if (loc.Key is PointLocation location)
                        {
                            if (location.Name != "Regional" && location.LatLong != null)
                            {
                                var g = new Graphic
                                {
                                    Geometry = new MapPoint(location.LatLong.Lon, location.LatLong.Lat, new SpatialReference(4326))
                                };
                                g.Attributes.Add("Name", location.Name);
                                // Names are joined with newlines. For example, events "Wind" and
                                // "Flood" at one site give "Wind\nFlood".
                                g.Attributes.Add("Alert_Message", string.Join("\n", loc.Value));
                                alertGraphics.Add(g);
                            }
                        }
                    }

                    AlertLayer.Graphics.AddRange(alertGraphics);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error loading alerts:");
            }
        }

        /// <summary>
        /// Adds a 8000-length editable string field to the layer's field list. It does nothing when
        /// the layer info has no field list or already has a field of that name.
        /// </summary>
        private void AddFeatureField(FeatureLayer featureLayer, string fieldName)
        {
            var fields = featureLayer?.LayerInfo?.Fields;
            if (fields == null || fields.SingleOrDefault(f => f.FieldName == fieldName) != null)
                return;

            var alertMessageField = new Field
            {
                FieldName = fieldName,
                Alias = fieldName,
                Type = Field.FieldType.String,
                Length = 8000,
                Editable = true
            };
            fields.Add(alertMessageField);
        }

        private void OnAppUserLoggedOut(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Ending a search resets the filter, empties the results so clicks search the whole
        /// catalogue again, redraws all stations and sends an empty list.
        /// </summary>
        private void SearcherEndSearchClicked(object sender, EventArgs e)
        {
            InitMapFilter();
            _searchResults?.Clear();
            InitializeGraphicLayer();
            RaiseShowSearchResultsEvent(new List<ProductSummary>());
        }

        /// <summary>
        /// Blank terms are ignored. DoSearch is async void and returns at its first await, so end
        /// mode and the initial extent are applied before results arrive.
        /// </summary>
        private void SearcherStartSearchClicked(object sender, EventArgs e)
        {
            var term = Searcher.SearchTerm;

            if (string.IsNullOrWhiteSpace(term))
            {
                return;
            }

            DoSearch(term);
            Searcher.EnableEndMode();
            SetInitialExtent();
        }

        /// <summary>
        /// Runs the search off the UI thread. The code after the await then returns to the UI
        /// context to update graphics and raise the event.
        /// </summary>
        private async void DoSearch(string term)
        {
            // A null result also sets `_searchResults` to null, after which GetProducts falls back
            // to the catalogue.
            _searchResults = await Task.Factory.StartNew(() => _prodCatSvc.SearchProducts(term));
            if (_searchResults == null)
            {
                return;
            }

            // Each product gets a location: its own, one looked up by LocationId, or a placeholder
            // PointLocation named "Regional" when none is found or the name is blank.
            // AddGraphicLayer and ShowPinInStationGraphicLayer skip that name.
            foreach (var ps in _searchResults)
            {
                if (ps.Location == null)
                {
                    ps.Location = _prodCatSvc.AllUserLocations().FirstOrDefault(p => p.Id == ps.LocationId);
                }
                if (ps.Location == null || string.IsNullOrWhiteSpace(ps.Location.Name))
                {
                    ps.Location = new PointLocation { Name = "Regional" };
                }
            }

            // Products with no LocationId count as 0, so they only match a location whose Id is 0.
            var distinctLocationIds =
               _searchResults.Select(p => p.LocationId.GetValueOrDefault()).Distinct().ToList();

            // Station graphics are cut down to the locations that have results, before the list is
            // published and the map pans back.
            FilterStationsFromGraphicLayer(distinctLocationIds);
            RaiseShowSearchResultsEvent(_searchResults);
            ResetMapExtent();
        }
        private void FilterStationsFromGraphicLayer(List<long> locationIds)
        {
            var locations = _prodCatSvc.AllUserLocations().Where(l => locationIds.Contains(l.Id)).ToList();
            AddGraphicLayer(locations);
        }

        /// <summary>
        /// Loaded handler. It fixes the view first, then starts the catalogue setup that fills the
        /// map.
        /// </summary>
        private void InitialiseMap()
        {
            SetInitialExtent();
            InitProductCatSvc();
        }

        /// <summary>
        /// Loads alerts now if the service is ready. Later refreshes come from AlertsChanged, which
        /// is hooked only on the first call even though InitializeMapDisplay can run on every
        /// catalogue update.
        /// </summary>
        private void InitAlertService()
        {
            var service = ServiceLocator.Current.GetInstance<IAlertNotificationService>();
            if (service.IsInitialised)
                LoadAlerts();

            if (_alertsChangedAttached)
                return;
            _alertsChangedAttached = true;
            service.AlertsChanged += (sender, e) => LoadAlerts();
        }

        /// <summary>
        /// The catalogue service comes from the SimpleIoc container, unlike the other services
        /// here, which use ServiceLocator. A null service leaves the map unpopulated.
        /// </summary>
        private void InitProductCatSvc()
        {
            _prodCatSvc = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<IProductCatalogueService>();
            //if the product catalogue service is null
            if (_prodCatSvc == null)
                return;

            if (_prodCatSvc.IsInitialised)
            {
                InitializeMapDisplay();
                return;
            }

            // Removing before adding keeps a single subscription if Loaded fires again before the
            // catalogue is ready.
            _prodCatSvc.CatalogueUpdated -= CatalogueServiceUpdated;
            _prodCatSvc.CatalogueUpdated += CatalogueServiceUpdated;
        }

        /// <summary>
        /// Order matters: the filter is built first, then layer preferences enable the layer lists,
        /// alerts are hooked, and the stations are drawn last.
        /// </summary>
        private void InitializeMapDisplay()
        {
            if (!_prodCatSvc.IsInitialised)
                return;

            Cursor = Cursors.Arrow;
            InitMapFilter();
            InitialDefaultMapLayers();
            InitAlertService();

            InitializeGraphicLayer();
        }

        private void CatalogueServiceUpdated(object sender, EventArgs e)
        {
            InitializeMapDisplay();
        }

        /// <summary>
        /// The first call only stores the filter. Later calls that produce a different string send
        /// a null result list, so listeners clear what they show.
        /// </summary>
        private void InitMapFilter()
        {
            var filterStr = ConstructFilterString(_prodCatSvc.AllUserLocations().Where(p => p is PointLocation).ToList());
            if (_allUserLocFilter != null)
                if (filterStr != _allUserLocFilter)
                {
                    RaiseShowSearchResultsEvent(null);
                }
            _allUserLocFilter = filterStr;
        }

        /// <summary>
        /// Builds an attribute query from the locations' external ids. For example, ids A1 and B2
        /// give "EXTERNAL_PRODUCT_ID in ('A1','B2',)", and the replace turns it into
        /// "EXTERNAL_PRODUCT_ID in ('A1','B2')". An empty list returns null.
        /// </summary>
        private string ConstructFilterString(List<Location> locations)
        {
            if (locations.Count == 0)
            {
                return null;
            }

            var sb = new StringBuilder();
            sb.Append("EXTERNAL_PRODUCT_ID in (");
            foreach (var location in locations)
            {
                sb.Append("\'");
                sb.Append(location.ExternalId);
                sb.Append("\',");
            }
            sb.Append(")");
            //Replace the last "," with ")"
            return sb.ToString().Replace(",)", ")");
        }

        public void SetInitialExtent()
        {
            SetMapExtent(_initialStartPoint, _initialEndPoint);
        }

        /// <summary>
        /// With no argument, pans back to the last stored centre without changing the scale.
        /// </summary>
        public void ResetMapExtent(MapPoint centerPoint = null)
        {
            if (centerPoint == null)
            {
                centerPoint = _mapCenterPoint;
            }

            Map.PanTo(centerPoint);
        }

        /// <summary>
        /// The two points are opposite corners of the envelope. 3857 is Web Mercator, so the points
        /// must use that projection's units.
        /// </summary>
        private void SetMapExtent(MapPoint mapPoint1, MapPoint mapPoint2)
        {
            var ext = new Envelope(mapPoint1, mapPoint2);
            ext.SpatialReference = new SpatialReference(3857);
            Map.Extent = ext;
        }

        private void Map_MouseClick(object sender, ESRI.ArcGIS.Client.Map.MouseEventArgs args)
        {
            try
            {
                DoIdentify(args.MapPoint, ClickMode.LeftClick);
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error doing identiy:");
            }
        }
        /// <summary>
        /// Stores the click as the new centre, queries every layer of the station map service at
        /// that point, and sends the results to the left- or right-click handler.
        /// </summary>
        private void DoIdentify(MapPoint mapPoint, ClickMode clickMode)
        {
            _mapCenterPoint = mapPoint;
            // A new task is made per click, so completion handlers never pile up on a shared
            // instance.
            IdentifyTask identifyTask = new IdentifyTask("https://ecogis.example/arcgis/rest/services/StationLocations/MapServer") { Token = DalvenoLayersToken };
            // The extent and pixel size let the server turn the 7-unit tolerance into a search
            // radius around the point.
            var identifyParams = new IdentifyParameters
            {
                LayerOption = LayerOption.all,
                MapExtent = Map.Extent,
                Width = (int)Map.ActualWidth,
                Height = (int)Map.ActualHeight,
                Geometry = mapPoint,
                SpatialReference = new ESRI.ArcGIS.Client.Geometry.SpatialReference(3857),
                Tolerance = 7
            };

            if (clickMode == ClickMode.LeftClick)
            {
                identifyTask.ExecuteCompleted += IdentifyTaskLeftClickCompleted;
            }
            else
            {
                identifyTask.ExecuteCompleted += IdentifyTaskRightClickCompleted;
            }

            identifyTask.Failed += IdentifyTaskFailed;
            identifyTask.ExecuteAsync(identifyParams, null);
            // Runs before the identify replies. It pans so the clicked point becomes the centre.
            ResetMapExtent();
        }

        private void IdentifyTaskFailed(object sender, TaskFailedEventArgs e)
        {
            System.Console.WriteLine(e.Error);
        }

        /// <summary>
        /// Shows the products at the single location whose external id matches, taken from the
        /// current search if one is active or else from the catalogue. SingleOrDefault throws if
        /// several locations share that id.
        /// </summary>
        private void GetProductByExternalId(string locationExternalId)
        {
            if (string.IsNullOrEmpty(locationExternalId))
            {
                return;
            }

            var locId = _prodCatSvc.AllUserLocations().SingleOrDefault(p => p.ExternalId != null && p.ExternalId.Equals(locationExternalId));

            List<ProductSummary> products;
            if (_searchResults != null && _searchResults.Count > 0)
            {
                products = _searchResults.Where(p => p.LocationId.GetValueOrDefault() == locId.Id).ToList();
            }
            else
            {
                products =
                    _prodCatSvc.DistinctProductsSummaries.Where(p => p.LocationId.GetValueOrDefault() == locId.Id)
                        .ToList();
            }
            foreach (var ps in products)
            {
                if (ps.Location == null)
                {
                    ps.Location = _prodCatSvc.AllUserLocations().FirstOrDefault(p => p.Id == ps.LocationId);
                }
                if (ps.Location == null || string.IsNullOrWhiteSpace(ps.Location.Name))
                {
                    ps.Location = new PointLocation { Name = "Regional" };
                }
            }

            RaiseShowSearchResultsEvent(products);
        }

        /// <summary>
        /// Turns each external id into its location Id, then hands the whole list to GetProducts.
        /// </summary>
        private void GetProductByLocationExternalIds(List<String> locationExternalIds)
        {
            if (locationExternalIds == null || locationExternalIds.Count == 0)
            {
                return;
            }


            List<long> locIds = new List<long>();
            foreach (var locationExternalId in locationExternalIds)
            {
                var locId = _prodCatSvc.AllUserLocations().SingleOrDefault(p => p.ExternalId != null && p.ExternalId.Equals(locationExternalId));
                locIds.Add(locId.Id);
            }

            GetProducts(locIds);
        }

        /// <summary>
        /// Maps each identified feature's EXTERNAL_PRODUCT_ID to a user location and ignores
        /// features that match none. An empty identify result sends nothing.
        /// </summary>
        private void IdentifyTaskLeftClickCompleted(object sender, IdentifyEventArgs args)
        {
            if (args.IdentifyResults.Count > 0)
            {
                var locationIds = new List<long>();
                foreach (var result in args.IdentifyResults)
                {
                    var epid = (string)result.Feature.Attributes["EXTERNAL_PRODUCT_ID"];
                    var loc = _prodCatSvc.AllUserLocations().SingleOrDefault(p => p.ExternalId != null && p.ExternalId.Equals(epid));
                    if (loc != null) locationIds.Add(loc.Id);
                }
                GetProducts(locationIds);
            }
        }

        /// <summary>
        /// While a search has results, picks only from them, otherwise from the catalogue's
        /// distinct summaries. Locations are filled in as in DoSearch. An empty id list still
        /// raises the event, with no products.
        /// </summary>
        private void GetProducts(List<long> locIds)
        {
            if (locIds == null)
                return;

            List<ProductSummary> products;
            if (_searchResults != null && _searchResults.Count > 0)
            {
                products = _searchResults.Where(p => locIds.Contains(p.LocationId.GetValueOrDefault())).ToList();
            }
            else
            {
                products =
                    _prodCatSvc.DistinctProductsSummaries.Where(p => locIds.Contains(p.LocationId.GetValueOrDefault()))
                        .ToList();
            }
            foreach (var ps in products)
            {
                if (ps.Location == null)
                {
                    ps.Location = _prodCatSvc.AllUserLocations().FirstOrDefault(p => p.Id == ps.LocationId);
                }
                if (ps.Location == null || string.IsNullOrWhiteSpace(ps.Location.Name))
                {
                    ps.Location = new PointLocation { Name = "Regional" };
                }
            }

            RaiseShowSearchResultsEvent(products);
        }

        private void IdentifyTaskRightClickCompleted(object sender, IdentifyEventArgs args)
        {
            if (args.IdentifyResults.Count > 0)
            {
                var displayValue = "";
                foreach (var result in args.IdentifyResults)
                {
                    displayValue += result.Value?.ToString() + Environment.NewLine;
                }
            }
        }

        /// <summary>
        /// Public entry for showing one location pin. Regional and non-point locations show
        /// nothing.
        /// </summary>
        public void ShowIdentPin(Location location)
        {
            ShowPinInStationGraphicLayer(location);
        }

        internal void RaiseShowSearchResultsEvent(List<ProductSummary> productSummaries)
        {
            var newEventArgs = new ShowSearchResultsEventArgs(productSummaries);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Removes the stored pin from the layer with ID "FlagsGraphicsLayer" and forgets it. It
        /// returns quietly if that lookup does not give a GraphicsLayer.
        /// </summary>
        public void HideIdentPin()
        {
            try
            {
                if (!(Map.Layers["FlagsGraphicsLayer"] is GraphicsLayer gLayer))
                    return;

                gLayer.Graphics.Remove(_identGraphic);
                _identGraphic = null;
            }
            catch (Exception exception)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(exception, "Error hiding identify pin:");
            }
        }


        /// <summary>
        /// Clears the identify-icon layer first, so at most one pin shows. The Location is stored
        /// on the graphic so later handlers can read it back.
        /// </summary>
        private void ShowPinInStationGraphicLayer(Location location)
        {
            if (location is not PointLocation pointLocation || pointLocation.Name == "Regional")
                return;

            IdentifyIconGraphicsLayer.Graphics.Clear();
            var g = new Graphic
            {
                Geometry = new MapPoint { SpatialReference = new SpatialReference(4326), X = pointLocation.LatLong.Lon, Y = pointLocation.LatLong.Lat },
                MapTip = new IdentToolTip{DisplayName = location.Name}
            };
            g.Attributes.Add("Location",location);
            _identGraphic = g;
            IdentifyIconGraphicsLayer.Graphics.Add(g);
        }

        /// <summary>
        /// Adds a flag graphic with a name tooltip for each find result. `_identGraphic` ends up
        /// holding only the last one added, so HideIdentPin removes just that one.
        /// </summary>
        private void FindTaskExecuteCompleted(object sender, FindEventArgs e)
        {
            foreach (ESRI.ArcGIS.Client.Tasks.FindResult result in e.FindResults)
            {
                try
                {
                    if (!(Map.Layers["FlagsGraphicsLayer"] is GraphicsLayer gLayer))
                        return;

                    var flag = MapperRoot.Resources["AnemometerFlag"];
                    var toolTip = new IdentToolTip();
                    var epid = result.Feature.Attributes["EXTERNAL_PRODUCT_ID"] as string;
                    var location = _prodCatSvc.GetLocationByEpid(epid);
                    toolTip.DisplayName = location.Name;

                    _identGraphic = new Graphic
                    {
                        Geometry = result.Feature.Geometry,
                        MapTip = toolTip
                    };
                    _identGraphic.Attributes.Add("Location",location);

                    gLayer.Graphics.Add(_identGraphic);
                }
                catch (Exception exception)
                {
                    ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(exception, "Error finidng excution task:");
                }
            }
        }

        private void FindTask_Failed(object sender, TaskFailedEventArgs e)
        {
        }

        /// <summary>
        /// Station graphics from AddGraphicLayer have a LocationId. Clicking one selects only that
        /// station and lists its products. Any other graphic makes the map zoom in, centred on it.
        /// </summary>
        private void StationGraphicLayer_OnMouseLeftButtonUp(object sender, GraphicMouseButtonEventArgs e)
        {
            if (!(sender is GraphicsLayer geoElementLayer)) return;
            var locIds = new List<long>();
            if (e.Graphic.Attributes.Keys.Contains("LocationId"))
            {
                geoElementLayer.ClearSelection();
                locIds.Add(Convert.ToInt64(e.Graphic.Attributes["LocationId"]));
                e.Graphic.Selected = true;
                GetProducts(locIds);
                ResetMapExtent();
            }
            else
                CenterAndZoom_via_ZoomToResolution(e.Graphic.Geometry as MapPoint);
        }

        /// <summary>
        /// Zooms in one step and ends centred on the point. ZoomToResolution keeps its given point
        /// fixed on screen, so the code solves P = A + s(C − A) for that anchor A. For example,
        /// ZoomFactor 2 gives s = 0.5; with centre x 100 and point x 200, A is (200 − 50) / 0.5 =
        /// 300, and zooming about 300 moves the centre to 300 + 0.5 × (100 − 300) = 200.
        /// </summary>
        private void CenterAndZoom_via_ZoomToResolution(MapPoint myMapPoint)
        {
            double newResolution = Map.Resolution * (1.0 / Map.ZoomFactor);
            double scaling = newResolution / Map.Resolution;
            MapPoint mapCenter = Map.Extent.GetCenter();
            double x = (myMapPoint.X - scaling * mapCenter.X) / (1 - scaling);
            double y = (myMapPoint.Y - scaling * mapCenter.Y) / (1 - scaling);
            MapPoint targetCenter = new MapPoint(x, y);
            Map.ZoomToResolution(newResolution, targetCenter);
        }

        /// <summary>
        /// Only when rmbEnabled is set, opens a tool container placed at the graphic's screen
        /// position through its top-left margin.
        /// </summary>
        private void OnGLRightMBUp(object sender, GraphicMouseButtonEventArgs e)
        {
            if (!rmbEnabled)
            {
                return;
            }

            var rmbPoint = e.Graphic.Geometry as MapPoint;
            var mapScreen = Map.MapToScreen(rmbPoint);
            var mapIoPoint = e.GetPosition(MapperRoot);

            _mapIOToolContainer = new MapUIContainer
            {
                Margin = new Thickness(mapScreen.X, mapScreen.Y, 0, 0)
            };

            MapperRoot.Children.Add(_mapIOToolContainer);
        }

        /// <summary>
        /// Keeps the pan target in step with the view, so ResetMapExtent returns to where the user
        /// last was.
        /// </summary>
        private void Map_ExtentChanged(object sender, ExtentEventArgs e)
        {
            _mapCenterPoint = Map.Extent.GetCenter();
        }

        private void ResetMapClick(object sender, RoutedEventArgs e)
        {
            SetInitialExtent();
        }

        /// <summary>
        /// Treats the checkbox text as the layer ID. It adds or removes that ID and saves the list
        /// back as a comma-joined preference, which InitialDefaultMapLayers reads on the next
        /// start.
        /// </summary>
        private void LayerVisibleChanged(object sender, RoutedEventArgs e)
        {
            if (!(sender is CheckBox cb))
            {
                return;
            }

            var userSvc = ServiceLocator.Current.GetInstance<IUserPrefsService>();
            if (userSvc == null)
                return;

            var isChecked = cb.IsChecked.GetValueOrDefault();
            var layerId = (string)cb.Content.ToString();

            if (isChecked && !_defaultMapLayers.Contains(layerId))
            {
                _defaultMapLayers.Add(layerId);
            }
            else if (!isChecked && _defaultMapLayers.Contains(layerId))
            {
                _defaultMapLayers.Remove(layerId);
            }

            userSvc.DefaultMapLayers = string.Join(",", _defaultMapLayers);
        }

        /// <summary>
        /// Clears any graphics still selected in the feature layer so only the clicked one stays
        /// selected, then identifies at its location.
        /// </summary>
        private void StationsLayer_MouseLeftButtonUp(object sender, GraphicMouseButtonEventArgs e)
        {
            if (!(sender is FeatureLayer featLayer))
            {
                return;
            }

            foreach (var gra in featLayer.Graphics.Where(g => g.Selected)) //coz the graphics don't get deselected!?
            {
                gra.Selected = false;
            }
            e.Graphic.Selected = true;
            DoIdentify((MapPoint)e.Graphic.Geometry, ClickMode.LeftClick);
        }
    }
}
