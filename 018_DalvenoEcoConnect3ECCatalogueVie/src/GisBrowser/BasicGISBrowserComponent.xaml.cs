/*
 * Hosts an ArcGIS map of station locations that also serves as a search front end for the product
 * catalogue. On load it sets the map extent, resolves the catalogue service from the IoC container
 * and draws one graphic per point location. BeginSearch, SetTypeFilters and EndSearch run or clear
 * a catalogue search, narrow the drawn stations to the locations of the matching products, and
 * keep the matches in _searchResults. A click on a station graphic, or an identify request sent to
 * a map server for a clicked point, resolves to location ids whose products are published through
 * the bubbling ShowSearchResults routed event. A separate find request places flag pins for one
 * location, and HideIdentPin removes them later.
 */
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.IdentityManager;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.Client.Tasks;
using ESRI.ArcGIS.Client.Toolkit;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;
using Dalveno.EcoConnect.EcoConnectFoundation;
using System.Data;
using FirstFloor.ModernUI.Windows.Controls;

// ReSharper disable once CheckNamespace
namespace Dalveno.EcoConnect3.ECCatalogueViewer.GisBrowser
{
    public partial class BasicGISBrowserComponent : UserControl
    {
        #region Constructor
        /// <summary>
        /// Runs once per instance, but the Loaded handler below runs on every load, so
        /// InitialiseMap and its service subscription logic have to tolerate repeated calls.
        /// </summary>
        public BasicGISBrowserComponent()
        {
            InitializeComponent();

            // Any exception from runtime initialisation is swallowed so the control can still be
            // constructed.
            try
            {
                ArcGISRuntime.Initialize();
            }
            catch (Exception)
            {
            }

            Loaded += (object sender, RoutedEventArgs args) =>
            {
                InitialiseMap();
            };

            // Detaches the catalogue handler so the service's event no longer references this
            // control once it leaves the tree.
            Unloaded += (object sender, RoutedEventArgs args) =>
            {
                if (_prodCatSvc != null)
                {
                    _prodCatSvc.CatalogueUpdated -= CatalogueServiceUpdated;
                }
            };

            var mvm = new MapViewModel();
            DataContext = mvm;
        }
        #endregion

        private void OnAppUserLoggedOut(object sender, EventArgs e)
        {
            SetZeroFilter();
        }

        #region Radar-type search functions

        /// <summary>
        /// The term is stored before searching so that SetTypeFilters can rerun the same query
        /// later.
        /// </summary>
        public void BeginSearch(string term)
        {
            LastSearchTerm = term;
            DoSearch(term);
        }

        /// <summary>
        /// Returns the map to its unfiltered state. Clearing _searchResults makes GetProducts fall
        /// back to the whole catalogue on later station clicks. Redrawing all user locations drops
        /// the search-based narrowing. The empty list tells listeners to clear their result
        /// display.
        /// </summary>
        public void EndSearch()
        {
            LastSearchTerm = null;
            InitMapFilter();
            _searchResults.Clear();

            // make sure any previously highlighted stations are reset
            InitializeGraphicLayer();

            // clear collection
            RaiseShowBasicSearchResultsEvent(new List<ProductSummary>());
        }

        public string LastSearchTerm { get; set; }

        /// <summary>
        /// These flags only affect searches when NeedFilter is true, because only
        /// SearchDataStreamProducts receives them. With no active search LastSearchTerm is null,
        /// and that null is what gets searched.
        /// </summary>
        public void SetTypeFilters(bool showObs, bool showForecast, bool showObsConstant)
        {
            IncludeObs = showObs;
            IncludeForecasts = showForecast;
            IncludeObsConstants = showObsConstant;
            DoSearch(LastSearchTerm); // re-search with the new filter
        }


        /// <summary>
        /// Redraws every user location. It returns silently until the catalogue service has been
        /// resolved, so a call before InitProductCatSvc has no effect.
        /// </summary>
        private void InitializeGraphicLayer()
        {
            if (_prodCatSvc == null) return;
            var allUserLocations = _prodCatSvc.AllUserLocations();
            AddGraphicLayer(allUserLocations);
        }

        /// <summary>
        /// Rebuilds the station layer from scratch: existing graphics are removed, then one graphic
        /// is added for each PointLocation in the list. Non-point locations and any location named
        /// "Regional" are skipped, which keeps the placeholder locations made in DoSearch and
        /// GetProducts off the map. The LocationId attribute set here is what the station click
        /// handler later reads back.
        /// </summary>
        private void AddGraphicLayer(List<Location> locations)
        {


            // before we re-populate it, clear the layer to remove any highlight property setting on existing graphics
            if (StationGraphicLayer == null) return;

            StationGraphicLayer.Graphics.Clear();

            #region stock graphics layer

            // EPSG 4326 marks the coordinates as longitude/latitude degrees, which is why X takes
            // Lon and Y takes Lat.
            var spatialReference = new SpatialReference(4326);
            IEnumerable<PointLocation> pointLocations = locations.Where(l => l is PointLocation).Cast<PointLocation>();

            // Using batch mode
            var graphics = new List<Graphic>();
            foreach (var pointLocation in pointLocations.Where(l => l.Name != "Regional"))
            {
                var graphic = new Graphic()
                {
                    Geometry = new MapPoint(pointLocation.LatLong.Lon, pointLocation.LatLong.Lat)
                    {
                        SpatialReference = spatialReference
                    },
                    Attributes =
                    {
                        ["Name"] = pointLocation.Name,
                        ["Longitude"] = pointLocation.LatLong.Lon,
                        ["Latitude"] = pointLocation.LatLong.Lat,
                        ["Eid"] = pointLocation.ExternalId,
                        ["LocationId"] = pointLocation.Id
                    }
                };
                graphics.Add(graphic);
            }

            StationGraphicLayer.Graphics.AddRange(graphics);


            #endregion
        }

        /// <summary>
        /// Holds the results of the latest completed search. An empty list means no search is
        /// active, which GetProducts treats as a signal to use the whole catalogue.
        /// </summary>
        List<ProductSummary> _searchResults = new List<ProductSummary>();

        /// <summary>
        /// Incremented at the start of each search. A search whose captured value no longer matches
        /// when it completes has been overtaken, and its results are dropped.
        /// </summary>
        int _searchVersion;

        /// <summary>
        /// Runs the catalogue query on a worker task and resumes on the calling context after the
        /// await, so the map and event updates below follow the query. NeedFilter chooses between
        /// the data stream search, which takes the three type flags, and the plain product search,
        /// whose results are then trimmed by the two Show flags.
        /// </summary>
        private async void DoSearch(string term)
        {
            if (_prodCatSvc == null)
            {
                return;
            }

            var searchVersion = ++_searchVersion;

            List<ProductSummary> results = NeedFilter ? await Task.Factory.StartNew(() => _prodCatSvc.SearchDataStreamProducts(term, IncludeObs, IncludeForecasts, IncludeObsConstants)) : await Task.Factory.StartNew(() => _prodCatSvc.SearchProducts(term));

            // Example: search "ab" takes version 1 and search "abc" takes version 2 before the
            // first one returns. When the first completes, 1 != 2, so only the newer results reach
            // the map and listeners.
            if (searchVersion != _searchVersion)
            {
                return;
            }

            if (NeedFilter == false)
            {
                if (ShowForecastTable == false)
                {
                    results.RemoveAll(p => p.ProductClass == "ForecastSummaryDataTable" ||
                                           p.ProductClass == "ForecastSummaryTableSet" ||
                                           p.ProductClass == "GroupedSummaryDataSet");
                }
                if (ShowForecastImage == false)
                {
                    results.RemoveAll(p => p.ProductClass == "ArealForecastImageStream");
                }
            }

            _searchResults = results;

            // deal with possible null locations
            foreach (var ps in _searchResults)
            {
                // Products without a loaded Location are matched by LocationId against the user's
                // locations. Any that stay unresolved, or have a blank name, get a placeholder
                // named "Regional", so consumers always receive a non-null, named Location.
                if (ps.Location == null)
                {
                    ps.Location = _prodCatSvc.AllUserLocations().FirstOrDefault(p => p.Id == ps.LocationId);
                }
                if (ps.Location == null || string.IsNullOrWhiteSpace(ps.Location.Name))
                {
                    ps.Location = new PointLocation {Name = "Regional"};
                }
            }

            // now filter the station map
            var locationIds = _searchResults.Select(p => p.LocationId.GetValueOrDefault()).Distinct().ToList();

            // A null LocationId became 0 in the line above, and Distinct keeps one id per station
            // even when several products share it.
            FilterStationsFromGraphicLayer(locationIds);

            RaiseShowBasicSearchResultsEvent(_searchResults);
        }

        /// <summary>
        /// Redraws only the user locations whose Id is in the list, so the map shows just the
        /// stations that have matching products. An empty list leaves the layer empty.
        /// </summary>
        private void FilterStationsFromGraphicLayer(List<long> locationIds)
        {
            #region stock graphics layer

            var locations = _prodCatSvc.AllUserLocations().Where(l => locationIds.Contains(l.Id)).ToList();
            AddGraphicLayer(locations);

            #endregion
        }

        /// <summary>
        /// Graphics built by AddGraphicLayer carry LocationId, so clicking one selects it alone and
        /// publishes that station's products. A graphic without that attribute instead zooms the
        /// map in around it.
        /// </summary>
        private void StationGraphicLayer_OnMouseLeftButtonUp(object sender, GraphicMouseButtonEventArgs e)
        {
            var graphicsLayer = sender as GraphicsLayer;
            if (graphicsLayer == null) return;

            var locIds = new List<long>();

            if (e.Graphic.Attributes.Keys.Contains("LocationId"))
            {
                graphicsLayer.ClearSelection();
                locIds.Add(Convert.ToInt64(e.Graphic.Attributes["LocationId"]));
                e.Graphic.Selected = true;
                GetProducts(locIds);
            }
            else
            {
                CenterAndZoom_via_ZoomToResolution(e.Graphic.Geometry as MapPoint);
            }
        }

        /// <summary>
        /// The point passed to ZoomToResolution is A = (P - r*C) / (1 - r), which solves P = A +
        /// r*(C - A). In other words, scaling the current centre C toward A by r lands exactly on
        /// the clicked point P. Example: ZoomFactor 2 gives r = 0.5; with C.X = 0 and P.X = 10, A.X
        /// = 10 / 0.5 = 20, and 20 + 0.5 * (0 - 20) = 10.
        /// </summary>
        private void CenterAndZoom_via_ZoomToResolution(MapPoint myMapPoint)
        {
            // default zoom to factor 1.2  (needed for button zoom, perhaps not for map zoom)
            // number < 1 to zoom in      0 < 1
            // number > 1 to zoom out     3 > 1

            double newResolution = Map.Resolution * (1.0 / Map.ZoomFactor);
            // The resolution cancels out here, so the ratio is always 1 / ZoomFactor.
            var ratio = newResolution / Map.Resolution;

            var center = Map.Extent.GetCenter();
            double newCenterX = ((myMapPoint.X - ratio * center.X) / (1 - ratio));
            double newCenterY = ((myMapPoint.Y - ratio * center.Y) / (1 - ratio));
            
            MapPoint newCenter = new MapPoint(newCenterX, newCenterY);
            Map.ZoomToResolution(newResolution, newCenter);
        }
        #endregion

        // Create a callback method to handle returned credential.
        private void handleCredsCallback(Credential credential)
        {
        }

        #region Map Initialization
        /// <summary>
        /// Order matters: the extent is set first, and the graphic layer can only be filled once
        /// InitProductCatSvc has resolved the service.
        /// </summary>
        private void InitialiseMap()
        {
            SetInitialExtent();

            InitProductCatSvc();

            InitializeGraphicLayer();

        }

        /// <summary>
        /// The catalogue service may still be loading, in which case the map filter is deferred to
        /// CatalogueUpdated. Removing the handler before adding it keeps a single subscription when
        /// Loaded fires more than once. Failures are logged rather than thrown, which on first load
        /// leaves _prodCatSvc null; the search and layer methods check for that.
        /// </summary>
        private void InitProductCatSvc()
        {
            try
            {
                _prodCatSvc = SimpleIoc.Default.GetInstance<IProductCatalogueService>();
                if (_prodCatSvc != null)
                {
                    if (_prodCatSvc.IsInitialised)
                    {
                        InitMapFilter();
                    }
                    else
                    {
                        _prodCatSvc.CatalogueUpdated -= CatalogueServiceUpdated;
                        _prodCatSvc.CatalogueUpdated += CatalogueServiceUpdated;
                    }
                }
            }
            catch (Exception ex)
            {
                // ok this isn't going to work, but lets not blow up.
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error initializing product catelogue service:");
            }
        }

        /// <summary>
        /// Unsubscribes after the first notification that finds the service initialised, so the
        /// filter is built once. Notifications that arrive earlier are ignored.
        /// </summary>
        private void CatalogueServiceUpdated(object sender, EventArgs e)
        {
            if (_prodCatSvc.IsInitialised)
            {
                _prodCatSvc.CatalogueUpdated -= CatalogueServiceUpdated;
                InitMapFilter();
            }
        }

        /// <summary>
        /// Caches the filter clause after its first build; later calls reuse it even if the user's
        /// locations change.
        /// </summary>
        string _allUserLocFilter;

        /// <summary>
        /// Builds a where clause listing the external ids of every point location. Example: ids A
        /// and B give EXTERNAL_PRODUCT_ID in ('A','B',), and the replace then turns the trailing ,)
        /// into ). With no point locations the result is EXTERNAL_PRODUCT_ID in ().
        /// </summary>
        private void InitMapFilter()
        {
            if (_allUserLocFilter == null)
            {
                var allUserLocations =
                    _prodCatSvc.AllUserLocations().Where(p => p is PointLocation);

                var filterSB = new StringBuilder();
                filterSB.Append("EXTERNAL_PRODUCT_ID in (");
                foreach (var loc in allUserLocations)
                {
                    filterSB.Append("'");
                    filterSB.Append(loc.ExternalId);
                    filterSB.Append("',");
                }
                filterSB.Append(")");

                var filter = filterSB.ToString();
                filter = filter.Replace(",)", ")");

                _allUserLocFilter = filter;

            }

            FilterStationLayer(_allUserLocFilter);
        }

        private void SetInitialExtent()
        {
            // This map uses meters as its units.
            // Note that compared to a point in latlong using code, this envelope is somewhere
            // off the bottom left of NZ
            var env = new Envelope(1.8143766e+007, -4.0064380e+006, 2.0026742e+007, -6.0292660e+006);
            env.SpatialReference = new SpatialReference(3857); // This is the code for the EPSG of this map (i.e. epsg:3857)

            Map.Extent = env;
        }

        private void FilterStationLayer(string filter)
        {
        }

        private void SetZeroFilter()
        {
        }

        #endregion

        #region RHC Identity Handling

        /// <summary>
        /// The click position is taken relative to this control, converted to map coordinates, and
        /// used for an identify request in right-click mode.
        /// </summary>
        private void MapRightMouseClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var point = e.GetPosition(this);
            var mp = Map.ScreenToMap(point);

            DoIdentify(mp, ClickMode.RightClick);
        }
        private void MapLeftMouseClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var point = e.GetPosition(this);

            var mp = Map.ScreenToMap(point);
            DoIdentify(mp, ClickMode.LeftClick);
        }

        /// <summary>
        /// Follows the same identify path as MapLeftMouseClick but uses the map point the map event
        /// already supplies. Exceptions are logged instead of escaping the event handler.
        /// </summary>
        private void Map_MouseClick(object sender, ESRI.ArcGIS.Client.Map.MouseEventArgs args)
        {
            try
            {
                DoIdentify(args.MapPoint, ClickMode.LeftClick);
            }
            catch (Exception ex)
            {
                // ok this isn't going to work, but lets not blow up.
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error doing identity:");
            }
        }

        private enum ClickMode { LeftClick, RightClick }

        /// <summary>
        /// Sends an identify request for the clicked point to the station map server, along with
        /// the current extent and the map's pixel size, which the server needs to turn the
        /// tolerance into map distance. A new task is created for each call, so the completion
        /// handlers attached below never pile up on one task.
        /// </summary>
        private void DoIdentify(MapPoint mapPoint, ClickMode clickMode)
        {
            var url = "https://ecogis.example/arcgis/rest/services/StationLocations/MapServer";

            var idTask = new IdentifyTask(url);
            idTask.Token = DalvenoLayersToken;
            idTask.Failed += IdentifyTask_Failed;

            var idParams = new IdentifyParameters
            {
                LayerOption = LayerOption.all,
                MapExtent = Map.Extent,
                Width = (int) Map.ActualWidth,
                Height = (int) Map.ActualHeight,
                // geometry to identify on
                Geometry = mapPoint,
                SpatialReference = new SpatialReference(3857),
                // how far out to consider when trying to find matching features
                Tolerance = 6
            };


            // The click mode only decides which completion handler receives the results.
            if (clickMode == ClickMode.LeftClick)
            {
                idTask.ExecuteCompleted += IdentifyTaskLeftClickCompleted;
            }
            else
            {
                idTask.ExecuteCompleted += IdentifyTaskRightClickCompleted;
            }
            idTask.ExecuteAsync(idParams);
        }

        /// <summary>
        /// Narrows the products to the given stations. When a search is active only its matches are
        /// considered; otherwise every distinct product in the catalogue is. Example: after a
        /// search whose matches sit at stations 5 and 7, clicking station 5 shows only the matching
        /// products there, not all of station 5's products.
        /// </summary>
        private void GetProducts(List<long> locIds)
        {
            if (locIds == null) return;

            List<ProductSummary> productSummeries;
            if (_searchResults != null && _searchResults.Count > 0)
            {
                productSummeries = _searchResults.Where(p => locIds.Contains(p.LocationId.GetValueOrDefault())).ToList();
            }
            else
            {
                productSummeries = _prodCatSvc.DistinctProductsSummaries.Where(p => locIds.Contains(p.LocationId.GetValueOrDefault())).ToList();
            }

            // deal with possible null locations
            foreach (var ps in productSummeries)
            {
                if (ps.Location == null)
                {
                    ps.Location = _prodCatSvc.AllUserLocations().FirstOrDefault(p => p.Id == ps.LocationId);
                }
                if (ps.Location == null || string.IsNullOrWhiteSpace(ps.Location.Name))
                {
                    ps.Location = new PointLocation {Name = "Regional"};
                }
            }

            // Raise event to show the user this product
            RaiseShowBasicSearchResultsEvent(productSummeries);
        }

        /// <summary>
        /// Maps each identified feature back to a user location through its EXTERNAL_PRODUCT_ID
        /// attribute, skipping features with no matching location. SingleOrDefault expects at most
        /// one location per external id and throws if two share it.
        /// </summary>
        private void IdentifyTaskLeftClickCompleted(object sender, IdentifyEventArgs args)
        {
            if (args.IdentifyResults == null || args.IdentifyResults.Count <= 0)
            {
                return;
            }

            var locationIds = new List<long>();

            foreach (IdentifyResult result in args.IdentifyResults)
            {
                var epid = (string)result.Feature.Attributes["EXTERNAL_PRODUCT_ID"];

                var loc = _prodCatSvc.AllUserLocations().SingleOrDefault(p => p.ExternalId != null && p.ExternalId.Equals(epid));

                if (loc != null)
                {
                    locationIds.Add(loc.Id);
                }
            }

            GetProducts(locationIds);
        }



        private void IdentifyTaskRightClickCompleted(object sender, IdentifyEventArgs args)
        {
            if (args.IdentifyResults.Count > 0)
            {
                string result = "";
                foreach (var v in args.IdentifyResults)
                {
                    result += v.Value.ToString() + Environment.NewLine;
                }
            }
        }



        private void IdentifyTask_Failed(object sender, TaskFailedEventArgs args)
        {
        }

        /// <summary>
        /// Exposed as a bubbling routed event, so ancestors in the visual tree can handle results
        /// without holding a reference to this control.
        /// </summary>
        public event ShowBasicSearchResultsEventHandler ShowSearchResults
        {
            add { AddHandler(ShowSearchResultsEvent, value); }
            remove { RemoveHandler(ShowSearchResultsEvent, value); }
        }

        /// <summary>
        /// Every publication of results goes through here, including the empty list raised by
        /// EndSearch.
        /// </summary>
        internal void RaiseShowBasicSearchResultsEvent(List<ProductSummary> productSummaries)
        {
            RoutedEventArgs newEventArgs = new ShowBasicSearchResultsEventArgs(productSummaries);
            RaiseEvent(newEventArgs);
        }

        public static readonly RoutedEvent ShowSearchResultsEvent =
            EventManager.RegisterRoutedEvent("ShowSearchResults", RoutingStrategy.Bubble,
                typeof(ShowBasicSearchResultsEventHandler), typeof(BasicGISBrowserComponent));

        /// <summary>
        /// The token attached to each identify request.
        /// </summary>
        public string DalvenoLayersToken { get; set; }

        /// <summary>
        /// These three type flags matter only when NeedFilter is true.
        /// </summary>
        public bool IncludeObs { get; set; } = true;
        public bool IncludeForecasts { get; set; } = true;
        public bool IncludeObsConstants { get; set; } = true;
        /// <summary>
        /// When this is false, the plain product search is used, and the two Show flags below trim
        /// its results by product class instead.
        /// </summary>
        public bool NeedFilter { get; set; } = true;  // default is filter which match Data Stream

        public bool ShowForecastTable { get; set; } = true;
        public bool ShowForecastImage { get; set; } = true;

        #endregion

        private IProductCatalogueService _prodCatSvc;


        #region Miscellaneous

        public void Reset()
        {
        }

        public void AllStations()
        {
        }
        #endregion
        #region Identify
        // Identify icon pin
        public void ShowIdentPin(Location location)
        {
            // Starts an asynchronous find; the pin only appears when FindTaskExecuteCompleted
            // runs.
            ShowPinBeginFind(location.ExternalId);
        }

        /// <summary>
        /// Removes only the pins this control added, as tracked in _identGraphics, and leaves other
        /// graphics on the flags layer alone. If no layer with that ID exists, nothing is removed
        /// and the list is kept.
        /// </summary>
        public void HideIdentPin()
        {
            try
            {
                if (Map.Layers["FlagsGraphicsLayer"] is GraphicsLayer identLayer)
                {
                    foreach (var graphic in _identGraphics)
                    {
                        identLayer.Graphics.Remove(graphic);
                    }
                    _identGraphics.Clear();
                }
            }
            catch (Exception ex)
            {
                // ok this isn't going to work, but lets not blow up.
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error hiding identify pin:");
            }
        }

        /// <summary>
        /// Pins currently shown: filled by FindTaskExecuteCompleted and emptied by HideIdentPin.
        /// </summary>
        private readonly List<Graphic> _identGraphics = new List<Graphic>();

        /// <summary>
        /// Searches layers 0, 1 and 2 of the station service for features whose EXTERNAL_PRODUCT_ID
        /// matches the given id, with geometry returned in the map's 3857 reference.
        /// </summary>
        private void ShowPinBeginFind(string epid)
        {
            var findTask = new FindTask("https://ecogis.example/arcgis/rest/services/StationLocations/MapServer");
            findTask.ExecuteCompleted += FindTaskExecuteCompleted;

            var findParams = new FindParameters();
            findParams.LayerIds.AddRange(new [] { 0, 1, 2 });

            findParams.SearchFields.AddRange(new[] { "EXTERNAL_PRODUCT_ID" });
            findParams.SpatialReference = new SpatialReference(3857);
            findParams.SearchText = epid;

            findTask.ExecuteAsync(findParams);
        }

        /// <summary>
        /// Adds one flag pin with a name tooltip for each found feature. A missing flags layer ends
        /// the whole handler at the first result, while any other error is logged and skips only
        /// that result. Pins are not cleared first, so calling ShowIdentPin twice without
        /// HideIdentPin leaves both sets on the map.
        /// </summary>
        private void FindTaskExecuteCompleted(object sender, FindEventArgs e)
        {
            foreach (var result in e.FindResults)
            {
                try
                {
                    if (!(Map.Layers["FlagsGraphicsLayer"] is GraphicsLayer identLayer)) return;

                    var flag = MapperRoot.Resources["AnemometerFlag"];

                    var tt = new IdentToolTip();

                    var epid = result.Feature.Attributes["EXTERNAL_PRODUCT_ID"] as string;
                    var loc = _prodCatSvc.GetLocationByEpid(epid);
                    tt.DisplayName = loc.Name;

                    var identGraphic = new Graphic
                    {
                        Geometry = result.Feature.Geometry,
                        Symbol = flag as Symbol
                        , MapTip = tt  // Let's provide some MapTips for the find results!
                    };
                    // The Location object is stored on the graphic so that code reading the pin
                    // can get back to the catalogue location.
                    identGraphic.Attributes.Add("Location", loc);

                    identLayer.Graphics.Add(identGraphic);
                    _identGraphics.Add(identGraphic);
                }
                catch (Exception ex)
                {
                    // ok this isn't going to work, but lets not blow up.
                    ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error finding task execution:");
                }
            }
        }


        #endregion
        bool rmbEnabled;

        MapUIContainer _mapIOToolContainer;

        #region Station graphic right-click

        /// <summary>
        /// Does nothing unless rmbEnabled is true. The new container is placed by its top-left
        /// margin at the station's screen position. Each call adds another container to MapperRoot,
        /// and the field keeps only the latest one.
        /// </summary>
        private void OnGLRightMBUp(object sender, GraphicMouseButtonEventArgs e)
        {
            if (rmbEnabled == false) return;

            var mapPoint = e.Graphic.Geometry as MapPoint;
            var centerPt = Map.MapToScreen(mapPoint);

            var screenPt = e.GetPosition(MapperRoot);

            // Create the context menu container
            _mapIOToolContainer = new MapUIContainer();

            // Margin using the station X & Y
            _mapIOToolContainer.Margin = new Thickness(centerPt.X, centerPt.Y, 0, 0);  // left, top, right, bottom

            // Place the context menu over the station graphic.
            MapperRoot.Children.Add(_mapIOToolContainer);
        }

        #endregion


    }
}
