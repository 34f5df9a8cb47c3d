/*
 * Provides a minimal product viewer. The constructor builds a small centred beige grid with a
 * Loading... label, Viewer hands that grid to the host, and OnProductSummaryUpdated replaces the
 * label with the product's name. Dispose and OnLoad do no work.
 */
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dalveno.EcoConnect2.ECCommonServices.Product.Placeholder
{
    public class PlaceholderViewer : IProductViewer
    {
        #region Construction

        public PlaceholderViewer(ProductActionItem actionItem)
        {
            BuildElement();
            var catalogue = ServiceLocator.Current.GetInstance<IProductCatalogueService>();
        }

        #endregion

        #region Events

        public event EventHandler<ReportViewerEventArgs> LoadCompleted;

        public event EventHandler ErrorOnLoad;

        #endregion

        #region IProductViewer

        /// <summary>
        /// When hasError is set, the label shows errorMessage; otherwise productSummary.Name is
        /// read without a check. For a summary named Rainfall, the label becomes Placeholder
        /// viewer for product: Rainfall.
        /// </summary>
        public void OnProductSummaryUpdated(bool hasError, string errorMessage, ProductSummary productSummary)
        {
            if (hasError)
            {
                textBlock.Text = errorMessage;
                return;
            }
            textBlock.Text = "Placeholder viewer for product: " + productSummary.Name;
        }

        public UIElement Viewer { get; private set; }
        public IProductModel ProductModel { get; set; }
        /// <summary>
        /// Kept as a field because BuildElement creates this label and OnProductSummaryUpdated
        /// later rewrites it. The constructor calls BuildElement, so the field is set before any
        /// update can arrive.
        /// </summary>
        private TextBlock textBlock;

        private void BuildElement()
        {
            var grid = new Grid
            {
                Width = 100.0,
                Height = 50.0,
                Background = Brushes.Beige,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };

            textBlock = new TextBlock()
            {
                Text = @"Loading...",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            grid.Children.Add(textBlock);

            // Viewer is assigned only here, so the host always receives the same grid.
            Viewer = grid;
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
        }

        #endregion

        #region Product action callbacks

        public void OnLoad()
        {
        }

        #endregion
    }
}
