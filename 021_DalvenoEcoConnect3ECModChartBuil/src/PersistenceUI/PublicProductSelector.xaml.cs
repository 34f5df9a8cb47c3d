/*
 * Lets the user pick a product for a chart through the shared product browser. The constructor
 * attaches ProductSelected to its ExecProduct event and switches the browser to chart-product
 * selection mode. A selection or closing the editor detaches that handler and then ends the
 * selection on the view model. Model must be set before either of these happens, because both
 * handlers write to it.
 */
using System.Windows.Markup;

namespace Dalveno.EcoConnect3.ECModChartBuilder.PersistenceUI
{
    using System.Windows;
    using Dalveno.EcoConnect3.ECModChartBuilder.ViewModel;

    public partial class PublicProductSelector : IComponentConnector
    {
        private RequestPublicChartViewModel _model;

        public PublicProductSelector()
        {
            this.InitializeComponent();

            var pbProperties = EcoConnect2.CatalogueService.ViewModel.ProductBrowserProperties.GetProductBrowserProperties();
            // With no product browser available, nothing is attached, so only closing the editor
            // can end the selection.
            if (pbProperties == null)
                return;

            pbProperties.ExecProduct += this.ProductSelected;
            pbProperties.SetSelectChartProductMode();
        }

        private void ProductSelected(object sender, EcoConnect2.CatalogueService.ViewModel.ExecProductEventArgs e)
        {
            this.Model.SelectedProductId = e.ProductSummary.ProductId;
            this.Model.HasSelection = true;

            var pbProperties = EcoConnect2.CatalogueService.ViewModel.ProductBrowserProperties.GetProductBrowserProperties();
            if (pbProperties != null)
                pbProperties.ExecProduct -= this.ProductSelected;
            
            this.Model.EndSelection();
        }

        public RequestPublicChartViewModel Model
        {
            get { return _model; }
            set
            {
                _model = value;
                // Setting the DataContext here makes the XAML bindings follow whichever view model
                // is assigned.
                this.DataContext = this.Model;
            }
        }

        private void OnCloseEditor(object sender, RoutedEventArgs e)
        {
            var pbProperties = EcoConnect2.CatalogueService.ViewModel.ProductBrowserProperties.GetProductBrowserProperties();
            if (pbProperties != null)
                pbProperties.ExecProduct -= this.ProductSelected;

            // Marks that no product was chosen before ending, so the view model can tell a cancel
            // apart from a pick.
            this.Model.HasSelection = false;
            this.Model.EndSelection();
        }
    }    // Product selector

}
