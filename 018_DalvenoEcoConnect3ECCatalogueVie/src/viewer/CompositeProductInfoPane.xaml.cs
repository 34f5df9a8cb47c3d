/*
 * Shows one product summary with a parent view and a child view, and only one of them is visible
 * at a time. Setting ProductSummary binds it as the DataContext and resets to the parent view. A
 * button tagged with a contained summary switches to the child view and passes that summary to
 * ChildPane. Closing the child pane restores the parent view.
 */
using FirstFloor.ModernUI.Windows.Controls;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using System.Windows;
using System.Windows.Controls;


namespace Dalveno.EcoConnect3.ECCatalogueViewer.viewer
{
    public partial class CompositeProductInfoPane : UserControl
    {
        private ProductSummary _productSummary;
        public CompositeProductInfoPane()
        {
            InitializeComponent();
        }

        public ProductSummary ProductSummary
        {
            get { return _productSummary; }
            set
            {
                // Any new summary switches back to the parent view, so a child view left open for
                // the previous product never stays on screen.
                _productSummary = value;
                DataContext = ProductSummary;
                ParentView.Visibility = Visibility.Visible;
                ChildView.Visibility = Visibility.Collapsed;
                Visualiser.Refresh();
            }
        }

        void ClickGotoContained(object sender, RoutedEventArgs e)
        {
            var button = sender as ModernButton;
            if (button == null) return;
            var ps = button.Tag as ProductSummary;
            if (ps == null) return;

            // Composite entries are ignored, so only non-composite contained products open in the
            // child view.
            if (ps is CompositeProductSummary) return;

            ParentView.Visibility = Visibility.Collapsed;
            ChildView.Visibility = Visibility.Visible;
            ChildPane.ProductSummary = ps;
        }

        private void OnCopyEpid(object sender, RoutedEventArgs e)
        {
            // This reads the bound object from DataContext instead of the field; the setter has
            // made both the same summary.
            var s = DataContext as ProductSummary;
            if (s == null) return;
            Clipboard.SetText(s.ExternalProductId);
        }

        private void ClickCloseChildPane(object sender, RoutedEventArgs e)
        {
            ParentView.Visibility = Visibility.Visible;
            ChildView.Visibility = Visibility.Collapsed;
        }
    }
}
