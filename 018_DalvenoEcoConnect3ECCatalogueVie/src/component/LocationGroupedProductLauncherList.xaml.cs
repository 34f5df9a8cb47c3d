/*
 * Shows a list of product summaries, optionally filtered down to three stream-like product
 * classes, and lets each row ask for info, open, select or add to MyEc. Assigning ProductList is
 * the entry point: it reloads the button flags and the filter from the shared browser model,
 * rebuilds the list, rebinds the ListView through DataContext, closes the info pane and slides the
 * whole control open or shut. Row buttons pass their product to the browser model or to bubbling
 * routed events. The Info button also fetches a live summary from the catalogue service into the
 * slide-out pane. Both panes resize by animating Width from the current ActualWidth.
 */
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.CatalogueService.ViewModel;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect3.ECCatalogueViewer.viewer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Dalveno.EcoConnect3.ECCatalogueViewer.component
{
    /// <summary>
    /// Interaction logic for LocationGroupedProductLauncherList.xaml
    /// </summary>
    public partial class LocationGroupedProductLauncherList : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// These are bubbling routed events, so any ancestor element can handle a row action
        /// without holding a reference to this control.
        /// </summary>
        public static readonly RoutedEvent LaunchProductEvent = EventManager.RegisterRoutedEvent("LaunchProduct", RoutingStrategy.Bubble, typeof(LaunchProductRoutedEventHandler), typeof(LocationGroupedProductLauncherList));

        public static readonly RoutedEvent ViewProductInfoEvent = EventManager.RegisterRoutedEvent("ViewProductInfo", RoutingStrategy.Bubble, typeof(ViewProductInfoRoutedEventHandler), typeof(LocationGroupedProductLauncherList));

        public static readonly RoutedEvent AddProdToMyEcEvent = EventManager.RegisterRoutedEvent("AddProdToMyEc", RoutingStrategy.Bubble, typeof(AddProdToMyEcRoutedEventHandler), typeof(LocationGroupedProductLauncherList));


        /// <summary>
        /// This list is rebuilt or replaced on each ProductList assignment. Because it is a plain
        /// List, the ListView only sees changes when ProductList is assigned again and DataContext
        /// is reset.
        /// </summary>
        private List<ProductSummary> _productList = new List<ProductSummary>();
        /// <summary>
        /// Until the first RefreshModesFromBrowserModel call, only the Select and Info buttons
        /// show.
        /// </summary>
        private bool _showLaunch = false;
        private bool _showSelect = true;
        private bool _showAddMEC = false;
        private bool _showInfo = true;
        private bool _limitToDataProduct = false;
        /// <summary>
        /// Tracks whether the info pane is open, so repeated open or close calls don't restart its
        /// width animation.
        /// </summary>
        private bool _isInfoVisible = false;
        private bool _isListVisible = true;

        /// <summary>
        /// When false, OpenList and CloseList do nothing, and the control keeps its laid-out width
        /// whatever the list holds.
        /// </summary>
        public bool EnableOpenClose { get; set; }

        public List<ProductSummary> ProductList
        {
            get
            {
                return _productList;
            }

            set
            {
                // Runs before filtering, so LimitToDataProduct reflects the browser model's
                // current setting for this list.
                RefreshModesFromBrowserModel();
                if (LimitToDataProduct && value != null)
                {
                    AddDataStreamProducts(value);
                }
                else
                {
                    _productList = value;
                }
                // The ListView binds ItemsSource to the DataContext itself, so this assignment is
                // what puts the new rows on screen. A null list leaves the view empty.
                base.DataContext = this._productList;
                // Closes any pane still showing a product from the previous list.
                CloseInfoPane();
                // Tested after filtering, so a non-empty input with no stream products still
                // closes the control. For example, three items whose ProductClass matches none of
                // the three names give an empty list, and CloseList runs.
                if ((_productList != null) && (_productList.Count > 0))
                {
                    OpenList();
                }
                else
                {
                    CloseList();
                }
            }
        }

        /// <summary>
        /// Builds a fresh list instead of editing the caller's, and keeps the input order. The
        /// class match is exact and case-sensitive. A null ProductClass never matches, because
        /// Equals is called on the literal.
        /// </summary>
        private void AddDataStreamProducts(List<ProductSummary> value)
        {
            _productList = new List<ProductSummary>();
            foreach (var item in value)
            {
                if (("TemporalForecastStream".Equals(item.ProductClass)) ||
                    ("TemporalObservationDataStream".Equals(item.ProductClass)) ||
                    ("ObservedConstant".Equals(item.ProductClass)))
                {
                    _productList.Add(item);
                }
            
            }
        
        }

        /// <summary>
        /// Only animates when the control is fully collapsed at width 0, growing it to 600 over 200
        /// ms. A partly open control is left as it is.
        /// </summary>
        private void OpenList()
        {
            if (!EnableOpenClose) return;

            if (base.ActualWidth == 0)
            {
                AnimateOpenGrid(this, 600, 200);
            }
        }

        /// <summary>
        /// Shrinks the control to 0 over 200 ms whenever any width remains.
        /// </summary>
        private void CloseList()
        {
            if (!EnableOpenClose) return;

            if (base.ActualWidth > 0)
            {
                AnimateCloseGrid(this, 200);
            }
        }

        public LocationGroupedProductLauncherList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the shared browser properties on every call, so flag changes there take effect on
        /// the next ProductList assignment or the next call here. Each setter raises
        /// PropertyChanged, so the row buttons re-evaluate their Visibility bindings.
        /// </summary>
        public void RefreshModesFromBrowserModel()
        {
            ProductBrowserProperties browserModel = ProductBrowserProperties.GetProductBrowserProperties();
            ShowLaunch = browserModel.ShowLaunch;
            ShowAddMEC = browserModel.ShowAddMEC;
            ShowInfo = browserModel.ShowInfo;
            ShowSelect = browserModel.ShowSelect;
            LimitToDataProduct = browserModel.LimitToDataProduct;

        }

        /// <summary>
        /// The row template binds to this through a RelativeSource on this control. The setter
        /// notifies even when the value is unchanged.
        /// </summary>
        public bool ShowLaunch
        {
            get
            {
                return _showLaunch;
            }

            set
            {
                _showLaunch = value;
                InvokePropertyChanged("ShowLaunch");
            }
        }

        public bool ShowSelect
        {
            get
            {
                return _showSelect;
            }

            set
            {
                _showSelect = value;
                InvokePropertyChanged("ShowSelect");
            }
        }

        public bool ShowAddMEC
        {
            get
            {
                return _showAddMEC;
            }

            set
            {
                _showAddMEC = value;
                InvokePropertyChanged("ShowAddMEC");
            }
        }



        public bool ShowInfo
        {
            get
            {
                return _showInfo;
            }

            set
            {
                _showInfo = value;
                InvokePropertyChanged("ShowInfo");
            }
        }

        public bool LimitToDataProduct
        {
            get
            {
                return _limitToDataProduct;
            }

            set
            {
                _limitToDataProduct = value;
                InvokePropertyChanged("LimitToDataProduct");
            }
        }

        //Attach the LaunchProduct event to the RoutedEvent
        public event LaunchProductRoutedEventHandler LaunchProduct
        {
            add { AddHandler(LaunchProductEvent, value); }
            remove { RemoveHandler(LaunchProductEvent, value); }
        }

        //Raise the LaunchProduct event
        void RaiseLaunchProductEvent(ProductSummary productSummary, string hint)
        {
            // The hint lets handlers tell which action raised the event; ClickSelect passes
            // "Select".
            LaunchProductEventArgs newEventArgs = new LaunchProductEventArgs(productSummary, hint);
            RaiseEvent(newEventArgs);
        } 

        //Attach the ViewProductInfo event to the RoutedEvent
        public event ViewProductInfoRoutedEventHandler ViewProductInfo
        {
            add { AddHandler(ViewProductInfoEvent, value); }
            remove { RemoveHandler(ViewProductInfoEvent, value); }
        }

        //Raise the ViewProductInfo event
        internal void RaiseViewProductInfoEvent(ProductSummary productSummary)
        {
            ViewProductInfoEventArgs newEventArgs = new ViewProductInfoEventArgs(productSummary);
            RaiseEvent(newEventArgs);
        }

        //Attach the AddProdToMyEc event to the RoutedEvent
        public event AddProdToMyEcRoutedEventHandler AddProdToMyEc
        {
            add { AddHandler(AddProdToMyEcEvent, value); }
            remove { RemoveHandler(AddProdToMyEcEvent, value); }
        }

        //Raise theAddProdToMyEc event
        internal void RaiseAddProdToMyEcEvent(ProductSummary productSummary)
        {
            AddProdToMyEcEventArgs newEventArgs = new AddProdToMyEcEventArgs(productSummary);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// This is async void because it is an event handler. Each button's Tag is bound to its
        /// row's ProductSummary, which is how every click handler finds its product.
        /// </summary>
        private async void ClickMoreInfo(object sender, RoutedEventArgs e)
        {
            ModernButton btn = sender as ModernButton;
            if (btn == null) return;

            ProductSummary prod = btn.Tag as ProductSummary;
            if (prod == null) return;

            IProductCatalogueService pcs = ServiceLocator.Current.GetInstance<IProductCatalogueService>();
            if (pcs == null) return;

            // The pane is opened before the await, so it slides out while the live summary is
            // being fetched.
            OpenInfoPane();
            // Replaces the row's summary with the one the service returns for its ProductId. That
            // result, not the list item, is shown and passed to listeners.
            try
            {
                prod = await pcs.GetLiveProductSummary(prod.ProductId);
            }
            catch (Exception ex)
            {
                CloseInfoPane();
                ILoggingService iLog = ServiceLocator.Current.GetInstance<ILoggingService>();
                if (iLog != null)
                {
                    iLog.LogException(ex, "Error occurs:");
                }
                return;
            }
            InfoViewer.SetProductSummary(prod);
            RaiseViewProductInfoEvent(prod);
        }

        /// <summary>
        /// Unlike ClickSelect, this raises no routed event. Exceptions from the browser model are
        /// caught and logged when a logging service is available, so they do not escape the click.
        /// </summary>
        private void ClickOpen(object sender, RoutedEventArgs e)
        {
            try
            {
                ModernButton btn = sender as ModernButton;
                if (btn == null) return;

                ProductSummary prod = btn.Tag as ProductSummary;
                if (prod == null) return;

                ProductBrowserProperties browserModel = ProductBrowserProperties.GetProductBrowserProperties();
                browserModel.InvokeExecProduct(prod, "Open", true);
            }
            catch (Exception ex)
            {
                ILoggingService iLog = ServiceLocator.Current.GetInstance<ILoggingService>();
                if (iLog != null)
                {
                    iLog.LogException(ex, "Error occurs:");
                }
            }
        }

        private void ClickSelect(object sender, RoutedEventArgs e)
        {
            ModernButton btn = sender as ModernButton;
            if (btn == null) return;

            ProductSummary prod = btn.Tag as ProductSummary;
            if (prod == null) return;

            // The routed event fires before the browser model is told, so ancestor handlers run
            // first.
            RaiseLaunchProductEvent(prod, "Select");

            ProductBrowserProperties browserModel = ProductBrowserProperties.GetProductBrowserProperties();
            browserModel.InvokeExecProduct(prod, "Select", true);
        }

        private void ClickAddMyEc(object sender, RoutedEventArgs e)
        {
            ModernButton btn = sender as ModernButton;
            if (btn == null) return;

            ProductSummary prod = btn.Tag as ProductSummary;
            if (prod == null) return;

            ProductBrowserProperties browserModel = ProductBrowserProperties.GetProductBrowserProperties();
            browserModel.InvokeAddProductToMyEc(prod);
        }

        private void ClickCloseInfoPane(object sender, RoutedEventArgs e)
        {
            CloseInfoPane();
            // A null product tells ViewProductInfo listeners that no product info is shown any
            // more.
            RaiseViewProductInfoEvent(null);
        }

        private void OpenInfoPane()
        {
            // The pane is stretched to the list's current width so that it covers the list; both
            // share one grid cell, with the pane aligned left.
            double w = ProdListPage.ActualWidth;
            if (!_isInfoVisible)
            {
                AnimateOpenGrid(DetailViewPage, w, 150);
                _isInfoVisible = true;
            }
        }

        private void CloseInfoPane()
        {
            var w = DetailViewPage.ActualWidth;
            if (_isInfoVisible)
            {
                AnimateCloseGrid(DetailViewPage, 150);
                _isInfoVisible = false;
            }
        }

        /// <summary>
        /// Starting From the current ActualWidth lets an animation begin partway through a previous
        /// one without jumping. For example, closing a pane at width 300 runs from 300 to 0 over
        /// the given milliseconds.
        /// </summary>
        private void AnimateOpenGrid(FrameworkElement target, double destWidth, int millis)
        {
            double w = target.ActualWidth;
            var animation = new DoubleAnimation();
            animation.From = w;
            animation.To = destWidth;
            animation.Duration = new System.TimeSpan(0, 0, 0, 0, millis);
            // Writes the final width as a local value once the animation ends.
            animation.Completed += (o, args) =>
                {
                    target.Width = destWidth;
                };

            target.BeginAnimation(FrameworkElement.WidthProperty, animation);
        }

        private void AnimateCloseGrid(FrameworkElement target, int millis)
        {
            double w = target.ActualWidth;
            double destWidth = 0;
            var animation = new DoubleAnimation();
            animation.From = w;
            animation.To = destWidth;
            animation.Duration = new System.TimeSpan(0, 0, 0, 0, millis);
            animation.Completed += (o, args) =>
                {
                    target.Width = destWidth;
                };

            target.BeginAnimation(FrameworkElement.WidthProperty, animation);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first, so a subscriber removed between the null check
        /// and the call cannot cause a call on null.
        /// </summary>
        public void InvokePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler ex = PropertyChanged;
            if (ex != null)
            {
                ex(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Marks the mouse button event as handled, so it stops routing further.
        /// </summary>
        private void OnMouseRBU(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void MouseRBD(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
