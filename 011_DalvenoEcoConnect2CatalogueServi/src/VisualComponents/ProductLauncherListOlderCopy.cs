/*
 * Part of the ProductLauncherList user control: its constructor, the ShowProductPreview method and
 * three bubbling routed events with their argument classes. The constructor loads the XAML, then
 * gets or creates the shared ComponentCustomisation resource, creates the catalogue model from the
 * SvcTknInjectHdrMsgBeh resource, and hooks Loaded. LaunchProduct, ViewProductInfo and
 * AddProdToMyEc all use ProductEventHandler and are raised through private helpers. Each helper
 * builds an args object that carries a ProductSummary; LaunchProduct also carries a hint string.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnect3.EcoConnectProductSvc;
using Dalveno.EcoConnect2.ECCommonServices;
using Dalveno.EcoConnect2.CatalogueService.Model;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect2.CatalogueService.VisualComponents
{
    /// <summary>
    /// Interaction logic for ProductLauncherList.xaml
    /// </summary>
    public partial class ProductLauncherList : UserControl
    {
        ComponentCustomisation _visualCompCust;//visual component instance respectful customisation settings
        public ProductLauncherList()
        {
            InitializeComponent();
            // InitializeComponent must run first so resources declared in the XAML can be found.
            // The as-cast yields null when the resource found under this key is not a
            // ComponentCustomisation. A new instance is then stored in this control's own
            // resources under the same key, so later lookups from inside the control find it.
            _visualCompCust = this.FindResource("ProdCatalCompCustomisation") as ComponentCustomisation;
            if (_visualCompCust == null)            {
                _visualCompCust = new ComponentCustomisation();
                this.Resources.Add("ProdCatalCompCustomisation", _visualCompCust);
            }

            // If the resource is not a SvcTknInjectHdrMsgBeh, the as-cast passes null to the
            // model.
            _catalogueModel = new ProductCatalogueModel(this.FindResource("SvcTknInjectHdrMsgBeh") as SvcTknInjectHdrMsgBeh);

            // The rest of the setup is left to ProductLauncherList_Loaded, which runs once the
            // control is loaded into the visual tree.
            this.Loaded += ProductLauncherList_Loaded;
        }

        public void ShowProductPreview()
        {
            // Only shows the preview element; nothing here hides it again.
            this.ProductPreview.Visibility = Visibility.Visible;
        }
        #region event Handling
        #region LaunchProductEvent

        /// <summary>
        /// Bubble routing lets any ancestor element handle the launch request. The three events
        /// share ProductEventHandler, so one handler method can serve all of them.
        /// </summary>
        public static readonly RoutedEvent LaunchProductEvent =
                    EventManager.RegisterRoutedEvent("LaunchProduct", RoutingStrategy.Bubble,
                                   typeof(ProductEventHandler), typeof(ProductLauncherList));
        /// <summary>
        /// Sets up an Even handler
        /// </summary>
        public event ProductEventHandler LaunchProduct
        {
            add { AddHandler(LaunchProductEvent, value); }
            remove { RemoveHandler(LaunchProductEvent, value); }
        }
        /// <summary>
        /// The hint is passed through unchanged as LaunchHint.
        /// </summary>
        private void RaiseLaunchProductEvent(ProductSummary productSummary, string hint)        {
            var newEventArgs = new LaunchProductEventArgs(productSummary, hint);
            RaiseEvent(newEventArgs);
        }
        #endregion

        #region ViewProductInfoEvent
        /// <summary>
        /// Raised with a ViewProductInfoEventArgs holding only the product summary.
        /// </summary>
        public static readonly RoutedEvent ViewProductInfoEvent =
            EventManager.RegisterRoutedEvent("ViewProductInfo", RoutingStrategy.Bubble,
                           typeof(ProductEventHandler), typeof(ProductLauncherList));
        /// <summary>
        /// Sets up an Even handler
        /// </summary>
        public event ProductEventHandler ViewProductInfo
        {
            add { AddHandler(ViewProductInfoEvent, value); }
            remove { RemoveHandler(ViewProductInfoEvent, value); }
        }
        private void RaiseViewProductInfoEvent(ProductSummary productSummary)        {
            var newEventArgs = new ViewProductInfoEventArgs(productSummary);
            RaiseEvent(newEventArgs);
        }
        #endregion

        #region AddProdToMyEcEvent
        /// <summary>
        /// Bubbles an add request for the given product to ancestors, in the same way as
        /// LaunchProduct.
        /// </summary>
        public static readonly RoutedEvent AddProdToMyEcEvent =
            EventManager.RegisterRoutedEvent("AddProdToMyEc", RoutingStrategy.Bubble,
                           typeof(ProductEventHandler), typeof(ProductLauncherList));
        /// <summary>
        /// Sets up an Even handler
        /// </summary>
        public event ProductEventHandler AddProdToMyEc
        {
            add { AddHandler(AddProdToMyEcEvent, value); }
            remove { RemoveHandler(AddProdToMyEcEvent, value); }
        }
        private void RaiseAddProdToMyEcEvent(ProductSummary productSummary)        {
            var newEventArgs = new AddProdToMyEcEventArgs(productSummary);
            RaiseEvent(newEventArgs);
        }
        #endregion
        #endregion
    }
    #region  EventHandlingClasses
    /// <summary>
    /// For events from the CatalogueList
    /// </summary>
    public class LaunchProductEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// The base constructor binds these args to LaunchProductEvent, so RaiseEvent routes them
        /// as that event. Both properties have setters, so a handler along the route can change
        /// them.
        /// </summary>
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
        /// <summary>
        /// Bound to ViewProductInfoEvent through the base constructor.
        /// </summary>
        public ViewProductInfoEventArgs(ProductSummary productSummary)
            : base(ProductLauncherList.ViewProductInfoEvent)        {
            ProductSummary = productSummary;
        }
        public ProductSummary ProductSummary { get; set; }
    }
    public class AddProdToMyEcEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Bound to AddProdToMyEcEvent through the base constructor.
        /// </summary>
        public AddProdToMyEcEventArgs(ProductSummary productSummary)
            : base(ProductLauncherList.AddProdToMyEcEvent)        {
            ProductSummary = productSummary;
        }
        public ProductSummary ProductSummary { get; set; }
    }
    #endregion
}
