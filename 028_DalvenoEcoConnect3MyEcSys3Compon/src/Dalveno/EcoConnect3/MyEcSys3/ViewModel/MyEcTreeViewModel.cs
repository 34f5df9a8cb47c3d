/*
 * The user's My EcoConnect folders as a tree, one selected folder at a time (as CategoryTreeModel
 * does for the catalogue). The folders come from the MyEc service, which also keeps the changes:
 * adding, renaming, moving and deleting a folder go to the service, which saves them on the server.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;
using Microsoft.Practices.ServiceLocation;

namespace Dalveno.EcoConnect3.MyEcSys3.ViewModel
{
    /// <summary>
    /// The folder tree works on the service's category list, fetched anew each time. Initialise
    /// must run before any folder change, since those call the service directly. Each change
    /// refreshes the selected folder's children afterwards.
    /// </summary>
    public class MyEcTreeViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// This is null until Initialise runs; until then the reads below see an empty list.
        /// </summary>
        private IMyEcService _myEcService;
        private Category _selectedCategory;

        /// <summary>
        /// Every set, even to the same folder, rebuilds ChildrenOfSelectedCategory.
        /// </summary>
        public Category SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                _selectedCategory = value;
                OnPropertyChanged("SelectedCategory");
                RefreshChildContent();
            }
        }

        public ObservableCollection<Category> ChildrenOfSelectedCategory { get; } = new ObservableCollection<Category>();

        /// <summary>
        /// Each access asks the service again, so one call here can trigger several fetches.
        /// </summary>
        private List<Category> Categories => _myEcService?.GetAllCategories() ?? new List<Category>();

        public void Initialise()
        {
            _myEcService = ServiceLocator.Current.GetInstance<IMyEcService>();
        }

        public void SelectRootCategory()
        {
            // The root is the first category whose parent id is null or zero; if there is none,
            // the selection becomes null.
            SelectedCategory = Categories.FirstOrDefault(c => c.ParentCategoryId.GetValueOrDefault() == 0);
        }

        public void RefreshChildContent()
        {
            // With no selection, the current child list is left unchanged.
            if (SelectedCategory == null) return;
            ChildrenOfSelectedCategory.Clear();
            foreach (var cat in GetChildrenOfCategory(SelectedCategory)) ChildrenOfSelectedCategory.Add(cat);
        }

        public IEnumerable<Category> GetChildrenOfCategory(Category parent)
        {
            // Children are ordered by SortIndex, with ties broken by name.
            return Categories.Where(c => c.ParentCategoryId.GetValueOrDefault() == parent.CategoryId)
                             .OrderBy(c => c.SortIndex).ThenBy(c => c.Name).ToList();
        }

        /// <summary>
        /// The new folder goes last among its siblings; for example, with three children, its
        /// SortIndex is 3.
        /// </summary>
        public async Task AddChildFolder(Category parent, string name)
        {
            await UpdateCategory(new Category
            {
                Name = name,
                ParentCategoryId = parent.CategoryId,
                CatalogueId = parent.CatalogueId,
                SortIndex = GetChildrenOfCategory(parent).Count()
            });
        }

        public async Task RenameFolder(Category category, string name)
        {
            // The name is changed on the object itself before the service stores it.
            category.Name = name;
            await UpdateCategory(category);
        }

        public async Task DeleteFolder(Category category)
        {
            await _myEcService.DeleteCategory(category);
            RefreshChildContent();
        }

        public async Task UpdateCategory(Category category)
        {
            await _myEcService.UpdateCategory(category);
            RefreshChildContent();
        }
    }
}
