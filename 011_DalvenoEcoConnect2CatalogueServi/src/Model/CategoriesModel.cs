/*
 * Keeps a flat list of catalogue categories and answers tree questions about it: the root, a
 * parent's sorted children, and whether a parent has any children. A category's parent is found by
 * matching its ParentCategoryId, with null read as 0, against the parent's CategoryId. Clear
 * empties the list and raises ModelChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect2.CatalogueService.Model
{
    public class CategoriesModel
    {
        private List<Category> _categories = new List<Category>();

        public CategoriesModel(List<Category> categories)
        {
            // A null argument gives an empty model. The categories are copied into the model's own
            // list, so later changes to the caller's list are not seen here.
            if (categories != null) _categories.AddRange(categories);
        }

        /// <summary>
        /// The first category without a parent (a ParentCategoryId of null or 0).
        /// </summary>
        public Category Root => _categories.FirstOrDefault(c => c.ParentCategoryId.GetValueOrDefault() == 0);

        public List<Category> GetChildren(Category parent)
        {
            // Children are sorted by SortIndex, with ties sorted by Name. For example, (2, "A"),
            // (1, "C") and (1, "B") come out as B, C, A.
            return _categories.Where(c => c.ParentCategoryId.GetValueOrDefault() == parent.CategoryId)
                              .OrderBy(c => c.SortIndex)
                              .ThenBy(c => c.Name).ToList();
        }

        public bool HasChildren(Category parent)
        {
            return _categories.Any(c => c.ParentCategoryId.GetValueOrDefault() == parent.CategoryId);
        }

        public void Clear()
        {
            _categories?.Clear();
            NotifyModelChanged();
        }

        public event EventHandler ModelChanged;

        private void NotifyModelChanged()
        {
            ModelChanged?.Invoke(this, new EventArgs());
        }
    }
}
