/*
 * The IMyEcService that keeps the user's My EcoConnect folders and products on the server through
 * EcoConnectMyEcService. Initialise (and RefreshFromServer) loads both lists into memory without
 * waiting; the lookups answer from memory, and the changes go to the server first and then update
 * memory and raise Updated. A system product is a catalogue product saved by its source id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;

namespace Dalveno.EcoConnect.EcoConnectMyEcSvc
{
    /// <summary>
    /// Holds the only in-memory copy of the user's folders and products. A refresh swaps both lists
    /// for the server's. Each change edits them in place by id, and only after its first server
    /// call returns, so a failing call throws to the caller before memory is touched. Updated fires
    /// after every refresh, whether it succeeded or not, and after each change. Initialise returns
    /// before loading ends, so until then the lookups answer from empty lists.
    /// </summary>
    public class MyEcServiceDefaultImpl : IMyEcService
    {
        private List<Category> _categories = new List<Category>();
        private List<MyEcProduct> _products = new List<MyEcProduct>();

        public bool IsInitialised { get; private set; }

        public bool HasError { get; private set; }

        public string ErrorMessage { get; private set; }

        public bool IsLoading { get; private set; }

        public event EventHandler Updated;

        public void Initialise()
        {
            RefreshFromServer();
        }

        /// <summary>
        /// Being async void, this cannot be awaited. Completion shows only through Updated and
        /// IsLoading, and errors from either server call are caught here.
        /// </summary>
        public async void RefreshFromServer()
        {
            IsLoading = true;
            try
            {
                // Await binds before ??, so a null reply becomes an empty list. If the products
                // call fails, _categories already holds the new folders while _products keeps the
                // earlier list.
                _categories = await EcoConnectMyEcService.GetMyEcCategories() ?? new List<Category>();
                _products = await EcoConnectMyEcService.GetMyEcProducts() ?? new List<MyEcProduct>();
                HasError = false;
                ErrorMessage = null;
                IsInitialised = true;
            }
            catch (Exception ex)
            {
                HasError = true;
                ErrorMessage = ex.Message;
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Unable to load MyEc folders and products.");
            }
            IsLoading = false;
            Updated?.Invoke(this, EventArgs.Empty);
        }

        public List<Category> GetAllCategories()
        {
            // Returns a copy, so callers that add or remove items leave the cache unchanged.
            return _categories.ToList();
        }

        public async Task<Category> UpdateCategory(Category category)
        {
            var saved = await EcoConnectMyEcService.SaveMyEcCategory(category);
            // Replaces the folder by the id the server returned. A new folder is simply added, and
            // an edited one moves to the end of the list.
            _categories.RemoveAll(c => c.CategoryId == saved.CategoryId);
            _categories.Add(saved);
            Updated?.Invoke(this, EventArgs.Empty);
            return saved;
        }

        public async Task DeleteCategory(Category category)
        {
            await EcoConnectMyEcService.DeleteMyEcCategory(category.CategoryId);
            // The server deletes the folder's subfolders and their products too.
            var deleted = new HashSet<long> { category.CategoryId };
            // Each pass removes the folders found so far and adds their children. Take folder 5,
            // with child 7, which has child 9. Pass one removes 5 and adds 7. Pass two removes 7
            // and adds 9. Pass three removes 9. Pass four removes nothing and stops.
            while (_categories.RemoveAll(c => deleted.Contains(c.CategoryId)) > 0)
                deleted.UnionWith(_categories.Where(c => deleted.Contains(c.ParentCategoryId.GetValueOrDefault())).Select(c => c.CategoryId));
            _products.RemoveAll(p => deleted.Contains(p.CategoryId));
            // Added and shared products go to the default folder, so the root keeps one.
            var root = _categories.FirstOrDefault(c => c.ParentCategoryId.GetValueOrDefault() == 0);
            // Runs whenever the root has no child folder left, not only when the deleted folder
            // was the default. UpdateCategory raises Updated itself, so Updated fires twice in
            // that case.
            if (root != null && GetDefaultCategory() == null)
                await UpdateCategory(new Category { Name = "My products", ParentCategoryId = root.CategoryId, CatalogueId = root.CatalogueId });
            Updated?.Invoke(this, EventArgs.Empty);
        }

        public List<MyEcProduct> GetFolderProducts(long folderId)
        {
            // Returns direct members only; products in subfolders are not included.
            return _products.Where(p => p.CategoryId == folderId).ToList();
        }

        public async Task<MyEcProduct> SaveProduct(MyEcProduct product)
        {
            var saved = await EcoConnectMyEcService.SaveMyEcProduct(product);
            _products.RemoveAll(p => p.MyEcProductId == saved.MyEcProductId);
            _products.Add(saved);
            Updated?.Invoke(this, EventArgs.Empty);
            return saved;
        }

        public async Task DeleteProduct(MyEcProduct product)
        {
            await EcoConnectMyEcService.DeleteMyEcProduct(product.MyEcProductId);
            _products.RemoveAll(p => p.MyEcProductId == product.MyEcProductId);
            Updated?.Invoke(this, EventArgs.Empty);
        }

        public bool ContainsSystemProduct(long productId)
        {
            return _products.Any(p => p.SourceProductId == productId);
        }

        public async Task AddSystemProduct(ProductSummary product)
        {
            // Checks only the cached list, so before the first load completes no product counts as
            // present.
            if (ContainsSystemProduct(product.ProductId)) return;
            await SaveProduct(BuildNewInfoFromProductSummary(product));
        }

        /// <summary>
        /// The first folder in the user's root folder, the top level that the folder tree lists.
        /// </summary>
        public Category GetDefaultCategory()
        {
            var root = _categories.FirstOrDefault(c => c.ParentCategoryId.GetValueOrDefault() == 0);
            // The root is the first folder with no parent (null or 0). The result is the root's
            // child with the lowest SortIndex. OrderBy is stable, so ties go to the earlier
            // folder. Returns null when there is no root or it has no children.
            return _categories.Where(c => root != null && c.ParentCategoryId == root.CategoryId).OrderBy(c => c.SortIndex).FirstOrDefault();
        }

        public MyEcProduct BuildNewInfoFromProductSummary(ProductSummary ps)
        {
            // CategoryId is 0 when there is no default folder.
            return new MyEcProduct
            {
                CategoryId = GetDefaultCategory()?.CategoryId ?? 0,
                Name = ps.Name,
                Description = ps.Description,
                ObjectClass = ps.ProductClass,
                SourceProductId = ps.ProductId
            };
        }

        public bool NameExists(string name)
        {
            return GetProductInfoByName(name) != null;
        }

        public MyEcProduct GetProductInfoByName(string name)
        {
            // Uses an exact, case-sensitive comparison; with duplicate names, the first in the
            // list wins.
            return _products.FirstOrDefault(p => p.Name == name);
        }
    }
}
