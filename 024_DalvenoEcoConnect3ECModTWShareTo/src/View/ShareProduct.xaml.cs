using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect3.ECModTWShareTools.ViewModel;
using Dalveno.EcoConnect3.MyEcSys3.View;
using Dalveno.EcoConnect3.MyEcSys3.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModTWShareTools.View
{
    /// <summary>
    /// Interaction logic for ShareProduct.xaml
    /// </summary>
    public partial class ShareProduct : UserControl
    {
        private readonly ShareProductViewModel _model;
        private RequestMyEcChartViewModel _myEcRequestModel;

        public ShareProduct()
        {
            InitializeComponent();

            // Set up the view model for chart sharing.
            _model = new ShareProductViewModel();
            DataContext = _model;

            // Kick off loading of the recipients list.
            _model.Reload();
        }

        private void CheckSelectedItemCount(object sender, RoutedEventArgs e)
        {
            _model.UpdateCanPublish();
        }

        private async void OnShareWs(object sender, RoutedEventArgs e)
        {
            var res = ModernDialog.ShowMessage("Are you sure you want to send this chart?",
                "Publish chart", MessageBoxButton.YesNo);
            if (res.Equals(MessageBoxResult.Yes))
            {
                await _model.Publish();
            }
        }

        private void StartRequestMyEcChart()
        {
            MyEcSelectorContainer.Children.Clear();

            // Set up the view model and start requesting a chart.
            _myEcRequestModel = new RequestMyEcChartViewModel();
            _myEcRequestModel.Completed += MyEcRequestCompleted;

            var ctl = new MyEcSelector
            {
                Model = _myEcRequestModel,
            };
            MyEcSelectorContainer.Children.Add(ctl);
            MyEcSelectorContainer.Visibility = Visibility.Visible;
        }

        private void MyEcRequestCompleted(object sender, System.EventArgs e)
        {
            // Make sure to clean stuff up before anything else.
            var selection = _myEcRequestModel.ProductInfo;
            var hasSelection = _myEcRequestModel.HasSelection;
            MyEcSelectorContainer.Children.Clear();
            _myEcRequestModel.Completed -= MyEcRequestCompleted;
            _myEcRequestModel = null;

            // If nothing was selected there is nothing more to do.
            if (!hasSelection)
            {
                return;
            }

            // Assume that we have a value at this point.
            _model.SelectedMyEcProduct = selection;

            // Now see if we can publish and enable/disable the publish button.
            _model.UpdateCanPublish();
        }

        // Handle requests for MyEc product.
        private void OnSelectProduct(object sender, RoutedEventArgs e)
        {
            // Show the dialog box to get an MyEC chart.
            StartRequestMyEcChart();
        }
    }
}
