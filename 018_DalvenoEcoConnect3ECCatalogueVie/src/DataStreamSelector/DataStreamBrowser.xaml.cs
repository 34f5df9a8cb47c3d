/*
 * Finds a data stream (observation, forecast or observed-constant product) by search term and map,
 * and hands the one the user selects to the host through SelectDataStream. The search box drives
 * the basic GIS browser, whose results fill the product list; an info click there pins the
 * product's location on the map. The type filter check boxes bind to the host's data context.
 */
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnect2.CatalogueService.ViewModel;
using Dalveno.EcoConnect3.ECCatalogueViewer.component;
using Dalveno.EcoConnect3.ECCatalogueViewer.GisBrowser;

namespace Dalveno.EcoConnect3.ECCatalogueViewer.DataStreamSelector
{
    public partial class DataStreamBrowser : UserControl
    {
        public DataStreamBrowser()
        {
            InitializeComponent();
            Searcher.StartSearchClicked += (_, _) =>
            {
                TheMap.BeginSearch(Searcher.SearchTerm);
                Searcher.EnableEndMode();
            };
            Searcher.EndSearchClicked += (_, _) => TheMap.EndSearch();
            Loaded += (_, _) => ProductBrowserProperties.GetProductBrowserProperties().SetSelectDataProductMode();
        }

        public event SelectDataStreamEventHandler SelectDataStream;

        public bool CanCreateTemplate { get; set; }

        private void OnShowSearchResults(object sender, ShowBasicSearchResultsEventArgs e)
        {
            TheList.ProductList = e.ProductSummaries;
        }

        private void OnLaunchProduct(object sender, LaunchProductEventArgs e)
        {
            if (e.LaunchHint == "Select")
            {
                SelectDataStream?.Invoke(this, new SelectDataStreamEventArgs(e.ProductSummary));
            }
        }

        private void OnViewProductInfo(object sender, ViewProductInfoEventArgs e)
        {
            if (e.ProductSummary?.Location == null)
            {
                TheMap.HideIdentPin();
                return;
            }
            TheMap.ShowIdentPin(e.ProductSummary.Location);
        }

        private void OnTypeFilterChanged(object sender, RoutedEventArgs e)
        {
            TheMap.SetTypeFilters(ObsCheck.IsChecked == true, ForecastCheck.IsChecked == true, ObsConstantCheck.IsChecked == true);
        }
    }
}
