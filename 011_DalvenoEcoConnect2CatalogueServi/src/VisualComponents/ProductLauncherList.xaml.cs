/*
 * Shows a list of product summaries with per-item buttons, optionally filtered to data-stream or
 * chart-capable product classes. Assigning ProductsSource first pulls the display and filter flags
 * from the shared ProductBrowserProperties instance, then filters the list and binds it. Button
 * clicks recover the ProductSummary from the button's Tag. The info button raises a bubbling
 * routed event, while open, select and add-to-collection are handed to the shared properties
 * object. The flag properties report changes through INotifyPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows.Controls;
using Dalveno.EcoConnect2.CatalogueService.ViewModel;

namespace Dalveno.EcoConnect2.CatalogueService.VisualComponents
{
    /// <summary>
    /// Interaction logic for ProductLauncherList.xaml
    /// </summary>
    public partial class ProductLauncherList : UserControl, INotifyPropertyChanged
    {
        private List<ProductSummary> _productsSource;

        private bool _showLaunch;

        /// <summary>
        /// Select and info start enabled and the other flags start off;
        /// RefreshModesFromBrowserModel overwrites all of them whenever it runs.
        /// </summary>
        private bool _showSelect = true;
        private bool _showAddMEC;
        private bool _showInfo = true;

        private bool _limitToDataProduct;
        private bool _limitToChartProduct;

        public ProductLauncherList()
        {
            InitializeComponent();
        }

        public List<ProductSummary> ProductsSource
        {
            get { return _productsSource; }
            set
            {
                // Flags are refreshed first so the filter below uses the shared model's current
                // limits rather than those from the previous assignment.
                RefreshModesFromBrowserModel();

                // Chart filtering wins when both limits are set, and it keeps a superset of the
                // data filter's classes. Example: an input of a forecast stream, a composite
                // product and one other summary yields two items under the chart limit and one
                // under the data limit.
                if (LimitToChartProduct)
                {
                    AddChartProducts(value);
                }
                else if (LimitToDataProduct)
                {
                    AddDataStreamProducts(value);
                }
                else
                {
                    // Unfiltered, the caller's own list is held. A List gives the ListBox no
                    // change notifications, so later edits to it appear only after the property is
                    // assigned again.
                    _productsSource = value;
                }

                // A null value leaves the ListBox showing its previous items. Under a filter the
                // previous filtered list is also kept, since the helpers return before replacing
                // it.
                if (_productsSource != null)
                {
                    ProductListView.ItemsSource = _productsSource;
                }
            }
        }

        private void AddChartProducts(List<ProductSummary> value)
        {
            if (value == null) return;

            // A fresh list is built so the caller's list is never altered; input order is
            // preserved.
            _productsSource = new List<ProductSummary>();
            foreach (ProductSummary summary in value)
            {
                // Equals is called on the literal, so a summary with a null ProductClass is
                // skipped instead of throwing.
                if ("TemporalForecastStream".Equals(summary.ProductClass)
                    || "TemporalObservationDataStream".Equals(summary.ProductClass)
                    || "CompositeValueProduct".Equals(summary.ProductClass))
                {
                    _productsSource.Add(summary);
                }
            }
        }

        private void AddDataStreamProducts(List<ProductSummary> value)
        {
            if (value == null) return;

            _productsSource = new List<ProductSummary>();
            foreach (ProductSummary summary in value)
            {
                // This is the chart filter without CompositeValueProduct.
                if ("TemporalForecastStream".Equals(summary.ProductClass)
                    || "TemporalObservationDataStream".Equals(summary.ProductClass))
                {
                    _productsSource.Add(summary);
                }
            }
        }

        #region define RoutedEvents

        // Define a custom routed event
        public static readonly RoutedEvent LaunchProductEvent = EventManager.RegisterRoutedEvent(
            "LaunchProduct", RoutingStrategy.Bubble, typeof(LaunchProductRoutedEventHandler), typeof(ProductLauncherList));


        // Provide CLR accessors for the event
        public event LaunchProductRoutedEventHandler LaunchProduct
        {
            add { AddHandler(LaunchProductEvent, value); }
            remove { RemoveHandler(LaunchProductEvent, value); }
        }

        /// <summary>
        /// The event bubbles up from this control, so any ancestor that registered a LaunchProduct
        /// handler receives the summary and hint.
        /// </summary>
        void RaiseLaunchProductEvent(ProductSummary productSummary, string hint)
        {
            var newEventArgs = new LaunchProductEventArgs(productSummary, hint);
            RaiseEvent(newEventArgs);
        }

        // Define a custom routed event
        public static readonly RoutedEvent ViewProductInfoEvent = EventManager.RegisterRoutedEvent(
            "ViewProductInfo", RoutingStrategy.Bubble, typeof(ViewProductInfoRoutedEventHandler), typeof(ProductLauncherList));


        // Provide CLR accessors for the event
        public event ViewProductInfoRoutedEventHandler ViewProductInfo
        {
            add { AddHandler(ViewProductInfoEvent, value); }
            remove { RemoveHandler(ViewProductInfoEvent, value); }
        }

        /// <summary>
        /// In this class it is raised only by ClickMoreInfo, and it bubbles to ancestors handling
        /// ViewProductInfo.
        /// </summary>
        internal void RaiseViewProductInfoEvent(ProductSummary productSummary)
        {
            var newEventArgs = new ViewProductInfoEventArgs(productSummary);
            RaiseEvent(newEventArgs);
        }

        // Define a custom routed event
        public static readonly RoutedEvent AddProdToMyEcEvent = EventManager.RegisterRoutedEvent(
            "AddProdToMyEc", RoutingStrategy.Bubble, typeof(AddProdToMyEcRoutedEventHandler), typeof(ProductLauncherList));


        // Provide CLR accessors for the event
        public event AddProdToMyEcRoutedEventHandler AddProdToMyEc
        {
            add { AddHandler(AddProdToMyEcEvent, value); }
            remove { RemoveHandler(AddProdToMyEcEvent, value); }
        }

        internal void RaiseAddProdToMyEcEvent(ProductSummary productSummary)
        {
            var newEventArgs = new AddProdToMyEcEventArgs(productSummary);
            RaiseEvent(newEventArgs);
        }
        #endregion

        public void RefreshModesFromBrowserModel()
        {
            // The properties object comes from a static accessor and is read on every call, so its
            // changes reach this control only when this method runs again.
            ProductBrowserProperties model = ProductBrowserProperties.GetProductBrowserProperties();

            ShowLaunch = model.ShowLaunch;
            ShowAddMEC = model.ShowAddMEC;
            ShowInfo = model.ShowInfo;
            ShowSelect = model.ShowSelect;

            LimitToDataProduct = model.LimitToDataProduct;
            LimitToChartProduct = model.LimitToChartProduct;
        }

        public bool ShowLaunch
        {
            get
            {
                return _showLaunch;
            }
            set
            {
                // This setter, like the others, raises PropertyChanged even when the value is
                // unchanged.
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

        public bool LimitToChartProduct
        {
            get
            {
                return _limitToChartProduct;
            }
            set
            {
                _limitToChartProduct = value;
                InvokePropertyChanged("LimitToChartProduct");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        public void InvokePropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null dereference.
            var propChanged = PropertyChanged;
            if (propChanged != null)
                propChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        #region Click Events

        private void ClickMoreInfo(object sender, RoutedEventArgs e)
        {
            // Each button's Tag is bound to its list item, so the clicked row's ProductSummary is
            // recovered here; any other sender or tag is ignored.
            ModernButton modernButton = sender as ModernButton;
            if (modernButton == null) return;
            ProductSummary productSummary = modernButton.Tag as ProductSummary;
            if (productSummary == null) return;
            RaiseViewProductInfoEvent(productSummary);
        }

        private void ClickOpen(object sender, RoutedEventArgs e)
        {
            ModernButton modernButton = sender as ModernButton;
            if (modernButton == null) return;
            ProductSummary productSummary = modernButton.Tag as ProductSummary;
            if (productSummary == null) return;
            // Open is not raised as a routed event. It goes to the shared properties object with
            // the "Open" hint.
            ProductBrowserProperties.GetProductBrowserProperties().InvokeExecProduct(productSummary, "Open", true);
        }


        private void ClickSelect(object sender, RoutedEventArgs e)
        {
            ModernButton modernButton = sender as ModernButton;
            if (modernButton == null) return;
            ProductSummary productSummary = modernButton.Tag as ProductSummary;
            if (productSummary == null) return;
            // This is the same path as ClickOpen; the two calls differ only in the hint string.
            ProductBrowserProperties.GetProductBrowserProperties().InvokeExecProduct(productSummary, "Select", true);
        }

        private void ClickAddMyEc(object sender, RoutedEventArgs e)
        {
            ModernButton modernButton = sender as ModernButton;
            if (modernButton == null) return;
            ProductSummary productSummary = modernButton.Tag as ProductSummary;
            if (productSummary == null) return;
            // Adding to the collection also goes through the shared properties object rather than
            // the AddProdToMyEc routed event.
            ProductBrowserProperties.GetProductBrowserProperties().InvokeAddProductToMyEc(productSummary);
        }
        #endregion

    }

    #region  EventHandlingClasses (kept from the older ProductLauncherListOlderCopy.cs, which is left out of the build)
    /// <summary>
    /// For events from the CatalogueList
    /// </summary>
    public class LaunchProductEventArgs : RoutedEventArgs
    {
        public LaunchProductEventArgs(ProductSummary productSummary, string hint)
            : base(ProductLauncherList.LaunchProductEvent)        {
            LaunchHint = hint;
            ProductSummary = productSummary;
        }
        public ProductSummary ProductSummary { get; set; }
        public string LaunchHint { get; set; }
    }
    public class ViewProductInfoEventArgs : RoutedEventArgs
    {
        public ViewProductInfoEventArgs(ProductSummary productSummary)
            : base(ProductLauncherList.ViewProductInfoEvent)        {
            ProductSummary = productSummary;
        }
        public ProductSummary ProductSummary { get; set; }
    }
    public class AddProdToMyEcEventArgs : RoutedEventArgs
    {
        public AddProdToMyEcEventArgs(ProductSummary productSummary)
            : base(ProductLauncherList.AddProdToMyEcEvent)        {
            ProductSummary = productSummary;
        }
        public ProductSummary ProductSummary { get; set; }
    }
    #endregion
}
