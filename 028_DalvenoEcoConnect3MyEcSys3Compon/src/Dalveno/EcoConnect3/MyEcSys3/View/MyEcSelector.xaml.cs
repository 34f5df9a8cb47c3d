/*
 * Lets the user pick one of their My EcoConnect products for a RequestMyEcChartViewModel: the
 * folder tree picks a folder, the product list shows its products, the summary shows the product
 * whose info was asked for, and its link selects it. Cancel ends the request without a selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect3.MyEcSys3.Components;
using Dalveno.EcoConnect3.MyEcSys3.ViewModel;

namespace Dalveno.EcoConnect3.MyEcSys3.View
{
    public partial class MyEcSelector : UserControl
    {
        private RequestMyEcChartViewModel _model;

        public MyEcSelector()
        {
            InitializeComponent();
        }

        public RequestMyEcChartViewModel Model
        {
            get => _model;
            set
            {
                _model = value;
                DataContext = _model;
            }
        }

        private void OnFolderSelected(object sender, CategorySelectionChangedEventArgs e)
        {
            Model?.SelectFolder(e.NewCategory);
            Summary.Visibility = Visibility.Collapsed;
        }

        private void OnViewProductInfo(object sender, ViewProductInfoEventArgs e)
        {
            Summary.DataContext = e.ProductSummary;
            Summary.Visibility = Visibility.Visible;
        }

        private void OnSelectProduct(object sender, EventArgs e)
        {
            Model?.Select(Summary.DataContext as MyEcProduct);
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            Model?.Cancel();
        }
    }
}
