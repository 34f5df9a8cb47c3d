/*
 * Shows a loading message or one of two summary panes. Composite summaries go to the composite
 * pane and all others go to the plain pane.
 */
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using System.Windows;
using System.Windows.Controls;


namespace Dalveno.EcoConnect3.ECCatalogueViewer.viewer
{
    public partial class ProductInfoViewer : UserControl
    {
        public ProductInfoViewer()
        {
            InitializeComponent();
        }

        public void ClearData()
        {
            HomePane.Visibility = Visibility.Collapsed;
            CompHomePane.Visibility = Visibility.Collapsed;
            LoadingMessage.Visibility = Visibility.Visible;
        }

        public ProductSummary ProductSummary { get; set; }

        public void SetProductSummary(ProductSummary ps)
        {
            // ClearData collapses both panes first, so exactly one pane is visible after the
            // branch below. The loading message it shows is hidden again straight away.
            ClearData();
            LoadingMessage.Visibility = Visibility.Collapsed;
            ProductSummary = ps;

            // A null summary is not a CompositeProductSummary, so it falls through to the plain
            // pane.
            if (ps is CompositeProductSummary)
            {
                CompHomePane.Visibility = Visibility.Visible;
                CompSummaryPane.ProductSummary = ProductSummary;
                return;
            }
            HomePane.Visibility = Visibility.Visible;
            SummaryPane.ProductSummary = ProductSummary;
        }
    }
}
