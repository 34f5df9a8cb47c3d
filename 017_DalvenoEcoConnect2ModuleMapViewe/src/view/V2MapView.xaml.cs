/*
 * Code-behind that links the map control to a fly-out list of results. When the map reports search
 * results, the view opens the results container, puts the browser into browse mode, gives the list
 * the product summaries and hides the ident pin. Picking a product in the list pins its location
 * on the map, and an empty pick hides the pin. Opening animates the container width to 600 pixels
 * and closing animates it to 0, both starting from the current actual width. Resizing the map grid
 * resets the map extent.
 */
using ESRI.ArcGIS.Client.Geometry;
using Dalveno.EcoConnect2.CatalogueService.ViewModel;
using Dalveno.EcoConnect3.ECCatalogueViewer.component;
using Dalveno.EcoConnect3.ECCatalogueViewer.GisBrowser;
using System;
using System.Windows;
using FrameworkElement = System.Windows.FrameworkElement;
using System.Windows.Media.Animation;

namespace Dalveno.EcoConnect2.Module.MapViewer.view
{
    /// <summary>
    /// Interaction logic for V2MapView.xaml
    /// </summary>
    public partial class V2MapView
    {

        public V2MapView()
        {
            InitializeComponent();
            TheMap.ShowSearchResults += TheMapShowSearchResults;
            TheList.ViewProductInfo += TheListViewProductInfo;
        }

        private void TheListViewProductInfo(object sender, ViewProductInfoEventArgs e)
        {
            // A null summary means nothing is selected, so the pin is removed and no location is
            // read.
            if (e.ProductSummary == null)
            {
                TheMap.HideIdentPin();
                return;
            }

            TheMap.ShowIdentPin(e.ProductSummary.Location);
        }

        private void TheMapShowSearchResults(object sender, ShowSearchResultsEventArgs e)
        {
            // shows fly out list after opened by clicking on map
            TryOpenResultContainer();

            // Browse mode is set before the new list is assigned.
            ProductBrowserProperties.GetProductBrowserProperties().SetBrowseMode();
            TheList.ProductList = e.ProductSummaries;
            TheMap.HideIdentPin();
        }

        private void OnCloseResultsContainer(object sender, RoutedEventArgs e)
        {
            TryCloseResultContainer();
        }

        private void TryOpenResultContainer()
        {
            // Below 1 pixel the container counts as closed, so a container that is already open is
            // not animated again.
            if (ResultsContainer.ActualWidth < 1.0)
            {
                AnimateOpenGrid(ResultsContainer, 600, 200);
            }
        }

        private void TryCloseResultContainer()
        {
            // Any width above zero counts as open, so a container still partly open is closed as
            // well.
            if (ResultsContainer.ActualWidth > 0.0)
            {
                AnimateCloseGrid(ResultsContainer, 200);
            }
        }

        private void AnimateOpenGrid(FrameworkElement target, double destWidth, int millis)
        {
            // Starting from the actual width makes a half-open container grow from where it is.
            // From 250, the animation runs 250 to 600 in 200 ms.
            double from = target.ActualWidth;

            DoubleAnimation anim = new DoubleAnimation();
            anim.From = from;
            anim.To = destWidth;
            anim.Duration = new TimeSpan(0, 0, 0, 0, millis);
            anim.Completed += (o, args) =>
            {
                // When the animation ends, the end width is also written to the local Width value.
                target.Width = destWidth;
            };

            target.BeginAnimation(WidthProperty, anim);
        }

        private void AnimateCloseGrid(FrameworkElement target, int millis)
        {
            double from = target.ActualWidth;
            double destWidth = 0.0;

            DoubleAnimation anim = new DoubleAnimation();
            anim.From = from;
            anim.To = destWidth;
            anim.Duration = new TimeSpan(0, 0, 0, 0, millis);
            anim.Completed += (o, args) =>
            {
                target.Width = destWidth;
            };

            target.BeginAnimation(WidthProperty, anim);
        }

        private void MapGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The cast makes the call use the overload that takes a MapPoint, passing null as the
            // point.
            TheMap.ResetMapExtent((MapPoint)null);
        }
    }
}
