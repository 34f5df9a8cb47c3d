/*
 * Lets the user pick a product from the embedded stream browser. The view model passed in becomes
 * the data context, and choosing a data stream stores its product summary on that view model and
 * then closes the selector.
 */
using System.Windows;
using Dalveno.EcoConnect3.ECCatalogueViewer.DataStreamSelector;
using Dalveno.EcoConnect3.ECModReportManager.ViewModel;

namespace Dalveno.EcoConnect3.ECModReportManager.Components
{ 
    /// <summary>
    /// Interaction logic for EcoConnectProductSelector.xaml
    /// </summary>
    public partial class EcoConnectProductSelector
    {
        private readonly EcSelectorViewModel _viewModel;

        public EcoConnectProductSelector(EcSelectorViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = _viewModel;
            // Subscribed once at construction; this handler is where the chosen product reaches
            // the view model.
            StreamBrowser.SelectDataStream += OnSelectDataStream;
        }

        private void OnSelectDataStream(object sender, Dalveno.EcoConnect3.ECCatalogueViewer.DataStreamSelector.SelectDataStreamEventArgs e)
        {
            _viewModel.SelectedProduct = e.ProductSummary;
            Close();
        }
    }
}
