/*
 * Shows a category hierarchy from a CategoryTreeModel as a WPF tree and builds it lazily, one
 * level at a time. Assigning CategoryTreeModel rebuilds the top level from the root category's
 * children. Each item that has children gets a placeholder entry so its expander shows, and the
 * tree-wide Expanded handler swaps that placeholder for the real children the first time the item
 * opens. Selection changes are stored in _selectedTreeViewItem and re-raised as the bubbling
 * CategorySelectionChanged routed event, which carries the selected Category.
 */
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.IO;
using System;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.CatalogueService.Model;

namespace Dalveno.EcoConnect2.CatalogueService.VisualComponents
{
    /// <summary>
    /// Interaction logic for FolderTree.xaml
    /// </summary>

    public partial class FolderTree
    {
        public FolderTree()        {
            InitializeComponent();
            // One handler on the tree catches Expanded as it bubbles up from items at any depth,
            // so sub items created later need no handler of their own.
            categoriesView.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(CategoryExpanded));
        }

        #region Class Methods
        private CategoryTreeModel _categoryTreeModel = new CategoryTreeModel();
        /// <summary>
        /// The setter rebuilds the tree at once; the constructor never calls ResetCategoryModel, so
        /// the initial model is not shown until this property is assigned.
        /// </summary>
        public CategoryTreeModel CategoryTreeModel { get { return _categoryTreeModel; } set { _categoryTreeModel = value; ResetCategoryModel(); } }
        private TreeViewItem _selectedTreeViewItem;

        /// <summary>
        /// A null placeholder child; an item whose only child is this value has not had its
        /// children loaded yet.
        /// </summary>
        private object dummyNode = null;

        /// <summary>
        /// Resets the category model
        /// </summary>
        private void ResetCategoryModel()        {
            categoriesView.Items.Clear();
            _categoryTreeModel.SelectRootCategory();

            foreach (Category cat in _categoryTreeModel.ChildrenOfSelectedCategory)
            {
                TreeViewItem item = new TreeViewItem();
                item.Header = cat.Name;
                item.DataContext = cat;
                if (_categoryTreeModel.GetChildrenOfCategory(cat).Any())
                {
                    item.Items.Add(dummyNode);
                }
                categoriesView.Items.Add(item);
                if (_selectedTreeViewItem == null)
                    _selectedTreeViewItem = item;
            }
            if (_selectedTreeViewItem != null)
            _selectedTreeViewItem.IsSelected = true;
        }

        // Upon expansion of a treeviewitem, loads the children of the treeviewitem
        private void CategoryExpanded(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the item that actually expanded; sender is the tree itself,
            // because the handler is attached there.
            TreeViewItem item = e.OriginalSource as TreeViewItem;
            if (item != null)
            {
                // if it contains just the dummyNode, then clear and load the children
                if (item.Items.Count == 1 && item.Items[0] == dummyNode)
                {
                    // The placeholder is removed before loading, so the check above fails on later
                    // expansions and the children are built once, not again on each collapse and
                    // re-expand.
                    item.Items.Clear();
                    // IOException and UnauthorizedAccessException from the model are swallowed.
                    // The item then keeps only the children added before the failure, and since
                    // the placeholder is already gone, it is never reloaded.
                    try{
                        Category cat = item.DataContext as Category;
                        if (cat != null)
                        {
                            foreach (Category c in _categoryTreeModel.GetChildrenOfCategory(cat))
                            {
                                TreeViewItem subitem = new TreeViewItem();
                                subitem.Header = c.Name;
                                subitem.DataContext = c;
                                if (_categoryTreeModel.GetChildrenOfCategory(c).Count() > 0)
                                {
                                    subitem.Items.Add(dummyNode);
                                }
                                item.Items.Add(subitem);
                            }
                        }
                    }
                    catch (UnauthorizedAccessException) { }
                    catch (IOException) { }
                }
            }
        }

        /// <summary>
        /// Stores the new selection and raises CategorySelectionChanged only when the selection is
        /// a TreeViewItem whose DataContext is a Category. A null selection, such as after
        /// Items.Clear, returns without raising anything.
        /// </summary>
        void OnCatSelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)        {
            _selectedTreeViewItem = categoriesView.SelectedItem as TreeViewItem;
            if (_selectedTreeViewItem== null)
            {
                return;
            }
            Category cat = _selectedTreeViewItem.DataContext as Category;
            if (cat == null)
            {
                return;
            }
            RaiseCategorySelectionChangedEvent(cat);
        }
        #endregion

        #region Event Handling

        #region CategorySelectionChanged Event
        /// <summary>
        /// Event signature and wappered properties
        /// </summary>
        public static readonly RoutedEvent CategorySelectionChangedEvent =
            EventManager.RegisterRoutedEvent("CategorySelectionChanged", RoutingStrategy.Bubble, typeof(CategorySelectionChangedEventHandler), typeof(FolderTree));

        /// <summary>
        /// A CLR wrapper that stores handlers in the routed-event system, so they are called as the
        /// event bubbles through this control.
        /// </summary>
        public event CategorySelectionChangedEventHandler CategorySelectionChanged
        {
            add { AddHandler(CategorySelectionChangedEvent, value); }
            remove { RemoveHandler(CategorySelectionChangedEvent, value); }
        }

        /// <summary>
        /// Raises the Event when After the Category Selection Changes
        /// </summary>
        /// <param name="newCategory"></param>
        private void RaiseCategorySelectionChangedEvent(Category newCategory)        {
            // The args carry CategorySelectionChangedEvent as their RoutedEvent, so RaiseEvent
            // routes them upward from this control as that event.
            var newEventArgs = new CategorySelectionChangedEventArgs(newCategory);
            RaiseEvent(newEventArgs);
        }
        #endregion Event Handling
        #endregion
    }

    /// <summary>
    /// Category Selection Changed Event handling
    /// </summary>
    public class CategorySelectionChangedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Passing the event to the base constructor ties these args to CategorySelectionChanged;
        /// NewCategory is the Category from the selected item's DataContext.
        /// </summary>
        public CategorySelectionChangedEventArgs(Category newCategory)
            : base(FolderTree.CategorySelectionChangedEvent)        {
            NewCategory = newCategory;
        }
        public Category NewCategory { get; set; }
    }
}
