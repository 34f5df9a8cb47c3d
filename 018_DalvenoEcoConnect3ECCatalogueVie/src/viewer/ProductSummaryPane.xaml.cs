/*
 * Shows a single product summary by binding it as the DataContext, and copies its external product
 * id to the clipboard on request.
 */
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using System.Windows;
using System.Windows.Controls;


namespace Dalveno.EcoConnect3.ECCatalogueViewer.viewer
{
    public partial class ProductSummaryPane : UserControl
    {
        private ProductSummary _productSummary;

        public ProductSummary ProductSummary
        {
            get { return _productSummary; }
            set
            {
                // Each assignment rebinds the view and calls Visualiser.Refresh, so replacing the
                // summary needs no other call.
                _productSummary = value;
                DataContext = ProductSummary;
                Visualiser.Refresh();
            }
        }

        public ProductSummaryPane()
        {
            InitializeComponent();
        }

        private void OnCopyEpid(object sender, RoutedEventArgs e)
        {
            // When DataContext holds no ProductSummary, nothing is copied.
            var s = DataContext as ProductSummary;
            if (s == null) return;
            Clipboard.SetText(s.ExternalProductId);
        }
    }
}
