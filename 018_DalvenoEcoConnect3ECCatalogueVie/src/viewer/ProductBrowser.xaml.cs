/*
 * Browses the product catalogue: the category tree lists the products of the selected category,
 * the search box lists the products matching a term, and an info click shows the product's live
 * summary beside the list. Open, select and add-to-MyEc go from the list to the shared
 * ProductBrowserProperties, whose mode the host sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnect2.CatalogueService.Model;
using Dalveno.EcoConnect2.CatalogueService.VisualComponents;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Microsoft.Practices.ServiceLocation;

namespace Dalveno.EcoConnect3.ECCatalogueViewer.viewer
{
    public partial class ProductBrowser : UserControl
    {
        /// <summary>
        /// Null until the first Loaded event resolves the catalogue service, which is why the
        /// search and show handlers reach it with ?. before use.
        /// </summary>
        private IProductCatalogueService _prodCatSvc;
        /// <summary>
        /// Remembered so that ending a search can return the list to the category that was shown
        /// before the search started.
        /// </summary>
        private Category _selectedCategory;

        public ProductBrowser()
        {
            InitializeComponent();
            // A search clicked before Loaded has resolved the service sets the list's source to
            // null.
            Searcher.StartSearchClicked += (_, _) =>
            {
                TheList.ProductsSource = _prodCatSvc?.SearchProducts(Searcher.SearchTerm);
                Searcher.EnableEndMode();
            };
            // If no category has been selected yet, ShowCategory returns at once and the search
            // results stay in the list.
            Searcher.EndSearchClicked += (_, _) => ShowCategory(_selectedCategory);
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can be raised again each time the control is put back into the visual tree,
            // so this guard keeps the lookup and the CatalogueUpdated subscription to one.
            if (_prodCatSvc != null) return;
            _prodCatSvc = ServiceLocator.Current.GetInstance<IProductCatalogueService>();
            // Dispatcher.Invoke runs LoadCategories on the UI thread, whichever thread raises the
            // event, and the tree is rebuilt on every update.
            _prodCatSvc.CatalogueUpdated += (_, _) => Dispatcher.Invoke(LoadCategories);
            // If the service is not yet initialised, this call shows nothing, and the tree stays
            // empty until a CatalogueUpdated event runs it again.
            LoadCategories();
        }

        private void LoadCategories()
        {
            // With no initialised service or no root, the current tree model is left in place.
            var root = _prodCatSvc.IsInitialised ? _prodCatSvc.GetRootCategory() : null;
            if (root == null) return;

            var categories = new List<Category>();
            // The tree is flattened depth first with each parent before its children, for example
            // root, A, A1, A2, B.
            AddWithChildren(root, categories);
            var model = new CategoryTreeModel();
            model.Refresh(categories);
            Tree.CategoryTreeModel = model;
        }

        private void AddWithChildren(Category category, List<Category> categories)
        {
            categories.Add(category);
            if (!_prodCatSvc.HasChildCategories(category)) return;
            // The recursion goes one call deeper for each level of the category tree.
            foreach (var child in _prodCatSvc.GetChildCategories(category)) AddWithChildren(child, categories);
        }

        private void OnCategorySelectionChanged(object sender, CategorySelectionChangedEventArgs e)
        {
            _selectedCategory = e.NewCategory;
            ShowCategory(_selectedCategory);
        }

        private void ShowCategory(Category category)
        {
            // With no category or no summaries loaded yet, the list keeps whatever it showed
            // before.
            if (category == null || _prodCatSvc?.AllProductsSummaries == null) return;
            // For example, summaries (SortOrder 1, "Rain"), (1, "Frost") and (0, "Wind") in this
            // category are listed as Wind, Frost, Rain.
            TheList.ProductsSource = _prodCatSvc.AllProductsSummaries.Where(p => p.CategoryId == category.CategoryId)
                                                                     .OrderBy(p => p.SortOrder).ThenBy(p => p.Name).ToList();
        }

        private async void OnViewProductInfo(object sender, ViewProductInfoEventArgs e)
        {
            // The panel is shown and cleared before the await, so the previous product's details
            // never appear while the live summary loads.
            InfoViewer.Visibility = Visibility.Visible;
            InfoViewer.ClearData();
            try
            {
                InfoViewer.SetProductSummary(await _prodCatSvc.GetLiveProductSummary(e.ProductSummary.ProductId));
            }
            catch (Exception ex)
            {
                // This is an async void handler, so the exception is caught here; the panel is
                // hidden and the error is logged if a logging service resolves.
                InfoViewer.Visibility = Visibility.Collapsed;
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error showing product info:");
            }
        }
    }
}
