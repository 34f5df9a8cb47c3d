/*
 * Holds a flat list of categories linked by ParentCategoryId and shows one selected category with
 * its direct children, for moving through the tree one level at a time. Refresh replaces the list
 * and selects the first root. Every assignment to SelectedCategory rebuilds
 * ChildrenOfSelectedCategory, and NavigateUp moves to the parent. A ParentCategoryId of null and
 * one of 0 both count as root.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect2.CatalogueService.Model
{
    public class CategoryTreeModel : INotifyPropertyChanged
    {
        #region Implementation

        private Category _selectedCategory;

        public Category SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                _selectedCategory = value;
                InvokePropertyChanged("SelectedCategory");
                // Children are rebuilt after the notice. Setting null leaves the previous children
                // in place.
                UpdateChildrenOfSelected();
            }
        }

        public void Refresh(List<Category> source)
        {
            Categories.Clear();
            // A null source leaves Categories empty, while the selection and the children list
            // keep their old contents.
            if (source == null) return;

            foreach (var cat in source) Categories.Add(cat);
            SelectRootCategory();
        }

        /// <summary>
        /// Orders by SortIndex only, whereas UpdateChildrenOfSelected also breaks ties by Name. The
        /// query runs lazily when enumerated, and parent must not be null.
        /// </summary>
        public IEnumerable<Category> GetChildrenOfCategory(Category parent)
        {
            return from c in Categories
                where c.ParentCategoryId.GetValueOrDefault() == parent.CategoryId
                orderby c.SortIndex ascending
                select c;
        }
        
        public override int GetHashCode()
        {
            if (Categories == null) return default;
            // Folds the category hashes in list order: start at 397, then for each category
            // multiply by 397 and XOR. The same categories in a different order give a different
            // hash.
            return Categories.Aggregate(397, (current, cat) => (current * 397) ^ cat.GetHashCode());
        }

        public void SelectRootCategory()
        {
            // Takes the first root in list order, not by SortIndex. If there is none, null is
            // selected and the children list is left as it was.
            var root = Categories.FirstOrDefault(c => c.ParentCategoryId.GetValueOrDefault() == 0);
            SelectedCategory = root;
        }

        internal void UpdateChildrenOfSelected()
        {
            if (SelectedCategory == null) return;
            var tmp = from c in Categories
                where c.ParentCategoryId.GetValueOrDefault() == SelectedCategory.CategoryId
                orderby c.SortIndex ascending, c.Name ascending
                select c;
            ChildrenOfSelectedCategory.Clear();
            foreach (var cat in tmp) ChildrenOfSelectedCategory.Add(cat);
        }

        public void NavigateUp()
        {
            // Needs a selected category.
            var parentId = SelectedCategory.ParentCategoryId.GetValueOrDefault();

            // A root stays selected. So does a category whose parent id is not in the list.
            if (parentId == 0) return;
            
            var parentCat = Categories.FirstOrDefault(c => c.CategoryId == parentId);
            if (parentCat != null) SelectedCategory = parentCat;
        }

        #endregion

        #region Bindable properties / events

        public ObservableCollection<Category> Categories { get; } = new ObservableCollection<Category>();
        public ObservableCollection<Category> ChildrenOfSelectedCategory { get; } = new ObservableCollection<Category>();

        public event PropertyChangedEventHandler PropertyChanged;

        public void InvokePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
