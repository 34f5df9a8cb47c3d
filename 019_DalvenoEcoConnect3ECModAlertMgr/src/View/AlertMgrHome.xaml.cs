/*
 * Code-behind for the alert manager home view, which binds to the view model returned by
 * AlertManagerViewModel.ReInstance and runs the product picker for it. When the view model raises
 * ProductSelectBegin, the selector pane fades in and the shared product browser is put into data
 * product selection mode. The chosen product is handed back through SetSelectedProduct, or null
 * when the user cancels. Unloading the control disposes the view model.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Dalveno.EcoConnect2.CatalogueService.ViewModel;
using Dalveno.EcoConnect3.ECModAlertMgr.ViewModel;

namespace Dalveno.EcoConnect3.ECModAlertMgr.View
{
    /// <summary>
    /// Interaction logic for AlertMgrHome.xaml
    /// </summary>
    public partial class AlertMgrHome
    {
        #region Member Variables

        private readonly AlertManagerViewModel _viewModel;

        #endregion

        #region Methods

        public AlertMgrHome()
        {
            InitializeComponent();
            _viewModel = AlertManagerViewModel.ReInstance();
            DataContext = _viewModel;
            _viewModel.ProductSelectBegin += OnProductSelectBegin;
            // The view model is disposed whenever this control unloads, and each new instance
            // fetches one again through ReInstance in its constructor.
            Unloaded += (o, e) =>
            {
                _viewModel.Dispose();
            };
        }

        private void OnProductSelectBegin(object sender, EventArgs e)
        {
            ProductBrowserProperties properies = ProductBrowserProperties.GetProductBrowserProperties();
            // Without a product browser there is nothing to select from, so the pane stays closed.
            if (null == properies)
            {
                return;
            }
            // The handler is attached for each selection and removed in ProductSelected, so each
            // pick is delivered once.
            properies.ExecProduct += ProductSelected;
            OpenInfoPane(ProductSelectorGrid);
            properies.SetSelectDataProductMode();
        }

        private void ProductSelected(object sender, ExecProductEventArgs e)
        {
            ProductBrowserProperties properties = ProductBrowserProperties.GetProductBrowserProperties();
            if (null == properties)
            {
                return;
            }
            properties.ExecProduct -= ProductSelected;
            CloseInfoPane(ProductSelectorGrid);
            _viewModel.SetSelectedProduct(e.ProductSummary);
        }

        private void OnCancelSelector(object sender, RoutedEventArgs e)
        {
            ProductBrowserProperties properties = ProductBrowserProperties.GetProductBrowserProperties();
            if (null != properties)
            {
                properties.ExecProduct -= ProductSelected;
            }
            CloseInfoPane(ProductSelectorGrid);
            _viewModel.SetSelectedProduct(null);
        }

        private void OpenInfoPane(FrameworkElement tgt)
        {
            Double start = 0;
            Double end = 1;

            // The pane is made visible before the fade starts so the opacity change can be seen.
            // Once the fade completes, the browser's selection mode is applied again.
            tgt.Visibility = Visibility.Visible;
            DoubleAnimation animation = new DoubleAnimation
            {
                From = start,
                To = end,
                Duration = new Duration(new TimeSpan(0, 0, 0, 0, 200))
            };
            animation.Completed += (o, args) =>
            {
                ProductBrowserProperties properies = ProductBrowserProperties.GetProductBrowserProperties();
                properies?.SetSelectDataProductMode();
            };
            tgt.BeginAnimation(OpacityProperty, animation);
        }

        private void CloseInfoPane(FrameworkElement tgt)
        {
            double begin = 1;
            double end = 0;

            DoubleAnimation animation = new DoubleAnimation
            {
                From = begin,
                To = end,
                Duration = new Duration(new TimeSpan(0, 0, 0, 0, 200))
            };
            // Collapsing waits until the 200 ms fade has finished; collapsing first would hide the
            // pane before it could fade out.
            animation.Completed += (o, args) =>
            {
                tgt.Visibility = Visibility.Collapsed;
            };
            tgt.BeginAnimation(OpacityProperty, animation);
        }
        #endregion
    }
}
