/*
 * Shows a category model as a WPF tree that loads lazily, and reports each selection by raising a
 * bubbling CategorySelectionChanged routed event. Each TreeViewItem holds its Category as
 * DataContext. Nodes that have children get a placeholder entry so the expander shows, and
 * ExpandNode swaps that entry for real children when the node is expanded. ResetCategoryModel
 * rebuilds the top level from the root and selects the first node; it runs on first load and
 * whenever CategoryTreeModel is replaced. Context-menu handlers add, delete and rename folders
 * through the model while the tree is disabled, then refresh the affected node, which a
 * right-button press has already focused and so selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect3.MyEcSys3.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;

namespace Dalveno.EcoConnect3.MyEcSys3.Components
{
    public delegate void CategorySelectionChangedEventHandler(object sender, CategorySelectionChangedEventArgs e);
    /// <summary>
    /// Interaction logic for MyEcFolderTree.xaml
    /// </summary>
    public partial class MyEcFolderTree : UserControl
    {
        /// <summary>
        /// Starts as a fresh model; the CategoryTreeModel setter can swap it, and swapping rebuilds
        /// the tree.
        /// </summary>
        private MyEcTreeViewModel _categoryTreeModel = new MyEcTreeViewModel();

        /// <summary>
        /// Placeholder child added to nodes that have children so WPF draws an expander; ExpandNode
        /// clears it before adding the real children.
        /// </summary>
        object dummyNode = null;

        #region MyEcTreeViewModel

        /// <summary>
        /// Identifies the CategorySelectionChanged routed event.
        /// </summary>
        public static readonly RoutedEvent CategorySelectionChangedEvent = EventManager.RegisterRoutedEvent("CategorySelectionChanged", RoutingStrategy.Bubble, typeof(CategorySelectionChangedEventHandler), typeof(MyEcFolderTree));

        public MyEcFolderTree()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(MyEcFolderTreeLoaded);
            // Expanded bubbles up from TreeViewItems at any depth, so this one handler on the tree
            // sees every expansion.
            categoriesView.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(CategoryExpanded));
        }

        void MyEcFolderTreeLoaded(object sender, RoutedEventArgs e)
        {
            // A null SelectedCategory is taken as "not yet built": only then is the model
            // initialised and the top level rebuilt. Later loads keep the existing nodes and only
            // refresh child content.
            if(_categoryTreeModel.SelectedCategory == null)
            {
                _categoryTreeModel.Initialise();
                ResetCategoryModel();
            }
            _categoryTreeModel.RefreshChildContent();
        }

        public MyEcTreeViewModel CategoryTreeModel
        {
            get { return this._categoryTreeModel; }
            // Assigning a new model rebuilds the top level at once, which also selects its first
            // category and raises the selection event.
            set
            {
                this._categoryTreeModel = value;
                ResetCategoryModel();
            }
        }

        private void ResetCategoryModel()
        {
            // Clearing drops every expanded subtree; only top-level nodes are recreated here.
            categoriesView.Items.Clear();
            // Pointing the model at the root makes ChildrenOfSelectedCategory yield the top-level
            // categories.
            _categoryTreeModel.SelectRootCategory();

            TreeViewItem tvi = null;

            foreach (Category child in _categoryTreeModel.ChildrenOfSelectedCategory)
            {
                TreeViewItem newTvi = new TreeViewItem();
                newTvi.Header                   = child.Name;
                newTvi.DataContext              = child;

                // Each child costs one extra child lookup, used only to decide whether it needs
                // the placeholder.
                if(_categoryTreeModel.GetChildrenOfCategory(child).Any())
                {
                    newTvi.Items.Add(dummyNode);
                }
                categoriesView.Items.Add(newTvi);
                // Remembers the first top-level node so it can be selected after the loop.
                if(tvi == null)
                {
                    tvi = newTvi;
                }

            }
            // With no top-level categories nothing is selected and no event is raised.
            if(tvi == null)
            {
                return;
            }

            // The first node is selected and its category is reported explicitly through the
            // routed event.
            tvi.IsSelected = true;
            if(!(tvi.DataContext is Category category))
            {
                return;
            }
            RaiseCategorySelectionChangedEvent(category);
        }

        /// <summary>
        /// Event raised when a directory node in the folder tree is
        /// expanded.
        /// </summary>
        void CategoryExpanded(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the item that actually expanded, which may sit deep below the tree
            // that owns this handler.
            TreeViewItem tvi = e.OriginalSource as TreeViewItem;
            if (tvi == null)
            {
                return;
            }
            ExpandNode(tvi);
        }

        void ExpandNode(TreeViewItem item)
        {
            // Clearing removes the placeholder and any earlier children, so every expansion
            // reloads fresh data from the model.
            item.Items.Clear();
            // A model failure is shown in a dialog, and the node keeps only the children added
            // before the failure, possibly none.
            try
            {
                if (item.DataContext is Category parent)
                {
                    foreach (Category child in _categoryTreeModel.GetChildrenOfCategory(parent))
                    {
                        TreeViewItem newTvi = new TreeViewItem();
                        newTvi.Header                   = child.Name;
                        newTvi.DataContext              = child;

                        // Same placeholder rule as for top-level nodes, so grandchildren also load
                        // only on demand.
                        if(_categoryTreeModel.GetChildrenOfCategory(child).Any())
                        {
                            newTvi.Items.Add(dummyNode);
                        }
                        item.Items.Add(newTvi);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ModernDialog.ShowMessage(ex.Message, "Folder", MessageBoxButton.OK);
            }

        }

        void OnCatSelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Items are TreeViewItems added directly, so SelectedItem is the node itself. It is
            // null when the selection is cleared, for example by Items.Clear during a rebuild.
            TreeViewItem treeNode = categoriesView.SelectedItem as TreeViewItem;
            if(treeNode == null)
            {
                return;
            }
            if(!(treeNode.DataContext is Category category))
            {
                return;
            }
            // The model is updated before the event is raised, so handlers that read the model see
            // the new category.
            _categoryTreeModel.SelectedCategory = category;
            RaiseCategorySelectionChangedEvent(category);
        }

        /// <summary>
        /// Occurs when a different category is selected.
        /// </summary>
        public event CategorySelectionChangedEventHandler CategorySelectionChanged
        {
            // Wraps the routed event so that handlers attached with += are routed handlers on this
            // control.
            add { AddHandler(CategorySelectionChangedEvent, value); }
            remove { RemoveHandler(CategorySelectionChangedEvent, value); }
        }

        void RaiseCategorySelectionChangedEvent(Category newCategory)
        {
            // The args constructor binds to CategorySelectionChangedEvent, so RaiseEvent bubbles
            // it upward from this control.
            CategorySelectionChangedEventArgs args = new CategorySelectionChangedEventArgs(newCategory);
            RaiseEvent(args);
        }


        #endregion

        /// <summary>
        /// Event raised to initiate adding a new directory node under the
        /// one that was right-clicked.  The user is prompted to supply a
        /// directory name, then the directory is created and a treeview
        /// node is created to show it.
        /// </summary>
        async void OnAddNewFolder(object sender, RoutedEventArgs e)
        {
            // The target category comes from the menu item's DataContext; any other sender or
            // context does nothing.
            if (!(sender is MenuItem mi))
            {
                return;
            }
            if (!(mi.DataContext is Category parent))
            {
                return;
            }

            StringRequester sr = new StringRequester { Prompt = "Enter a name for the folder" };
            // Cancelling the prompt leaves the model untouched.
            if (!sr.RequestString())
            {
                return;
            }
            string folderName = sr.Value;

            // The tree stays disabled while the model changes, so the user cannot select or expand
            // nodes mid-update.
            categoriesView.IsEnabled = false;
            await CategoryTreeModel.AddChildFolder(parent, folderName);
            categoriesView.IsEnabled = true;

            // The refresh targets the selected node, which is the right-clicked one because
            // OnPreviewItemRmbDown focused it.
            if(!(categoriesView.SelectedItem is TreeViewItem tmpTvi))
            {
                return;
            }
            // Expanding a collapsed node fires Expanded, which reloads it through
            // CategoryExpanded. An already expanded node raises no new event, so it is rebuilt
            // directly.
            if (!tmpTvi.IsExpanded)
            {
                tmpTvi.IsExpanded = true;
            }
            else
            {
                ExpandNode(tmpTvi);
            }
        }

        /// <summary>
        /// Event raised to initiate deleting the directory node that was
        /// right-clicked.  The directory is deleted and the
        /// corresponding treeview node is removed from the display.  Note
        /// that we're deleting a directory that was updated from the database
        /// without regard for whether or not the directory node is empty.  If it
        /// is not empty we delete the directory along with its contents, so
        /// make sure the user knows that.
        /// </summary>
        async void OnDeleteFolder(object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem mi))
            {
                return;
            }
            if (!(mi.DataContext is Category folder))
            {
                return;
            }
            // Anything but Yes cancels before any change.
            if (!ModernDialog.ShowMessage("All child folders and products will be deleted.   Are you sure?",
                                         "Delete folder", System.Windows.MessageBoxButton.YesNo).Equals(System.Windows.MessageBoxResult.Yes))
            {
                return;
            }

            // The node and its parent are captured before the await, because both are needed to
            // update the display afterwards.
            if(!(categoriesView.SelectedItem is TreeViewItem tmpTvi))
            {
                return;
            }
            // A top-level item's Parent is the TreeView, not a TreeViewItem, so a null parentTvi
            // marks a top-level folder.
            if(!(tmpTvi.Parent is TreeViewItem parentTvi))
            {
                parentTvi = null;
            }

            categoriesView.IsEnabled = false;
            await CategoryTreeModel.DeleteFolder(folder);
            categoriesView.IsEnabled = true;
            // Deleting a top-level folder rebuilds the whole top level, which reselects the first
            // root category.
            if (parentTvi == null)
            {
                ResetCategoryModel();
                return;
            }
            // Selecting the parent and reloading its children removes the deleted node from view.
            parentTvi.IsSelected = true;

            ExpandNode(parentTvi);
        }

        /// <summary>
        /// Event raised to rename a directory node.
        /// We rename the directory and update the displayed node.
        /// </summary>
        async void OnRenameFolder(object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem mi))
            {
                return;
            }
            if (!(mi.DataContext is Category categoryToRename))
            {
                return;
            }
            string currentName = categoryToRename.Name;

            // The prompt is prefilled with the current name for editing.
            StringRequester sr = new StringRequester { Prompt = "Enter a name for the folder", Value = currentName };
            if (!sr.RequestString())
            {
                return;
            }
            string newName = sr.Value;

            if(!(categoriesView.SelectedItem is TreeViewItem treeViewItem))
            {
                return;
            }
            categoriesView.IsEnabled = false;
            await CategoryTreeModel.RenameFolder(categoryToRename, newName);
            categoriesView.IsEnabled = true;

            // Only the header text changes; the node's children and expansion are left as they
            // are.
            treeViewItem.Header = newName; ;
        }

        // ============================================================================================================
        // RMB Selection
        // ============================================================================================================

        void OnPreviewItemRmbDown(object sender , System.Windows.Input.MouseButtonEventArgs e)
        {
            // The press usually lands on an inner element such as the header text, so the search
            // climbs the visual tree to the enclosing item.
            if(!(VisualUpwardSearch(e.OriginalSource as DependencyObject) is TreeViewItem item))
            {
                return;
            }

            // In WPF a TreeViewItem selects itself on focus, so the context-menu handlers that
            // read SelectedItem act on this node. Marking the event handled stops further handling
            // of the press.
            item.Focus();
            e.Handled = true;
        }

        static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            // Returns null when no TreeViewItem lies above the source, for example on empty tree
            // space.
            while (source != null && !(source is TreeViewItem))
                source = System.Windows.Media.VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }


        /// <summary>
        /// Reparents a category by id and persists it through the model, then moves its node: it is
        /// removed from its current container and shown again under the new parent by reloading
        /// that parent's children.
        /// </summary>
        public void MoveFolder(TreeViewItem nodeToMove, TreeViewItem newParentNode)
        {
            if(!(nodeToMove.DataContext is Category categoryToMove))
            {
                return;
            }
            if(!(newParentNode.DataContext is Category newParent))
            {
                return;
            }

            categoryToMove.ParentCategoryId = newParent.CategoryId;
            CategoryTreeModel.UpdateCategory(categoryToMove);
            // ItemsControl covers both a TreeView parent (top level) and a TreeViewItem parent.
            if (nodeToMove.Parent is ItemsControl oldParentNode)
            {
                oldParentNode.Items.Remove(nodeToMove);
            }
            // As with adding, a collapsed parent is expanded so its Expanded event reloads it; an
            // already expanded parent is reloaded directly.
            if (!newParentNode.IsExpanded)
            {
                newParentNode.IsExpanded = true;
                return;
            }
            ExpandNode(newParentNode);
        }
    }
}
