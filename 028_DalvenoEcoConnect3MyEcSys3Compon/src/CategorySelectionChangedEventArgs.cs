using System.Windows;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect3.MyEcSys3.Components
{
    /// <summary>
    /// Handles event for CategorySelectionChanged event.
    /// </summary>
    public class CategorySelectionChangedEventArgs : RoutedEventArgs
    {
        public Category NewCategory { get; set; }

        /// <summary>
        /// Constructs a CategorySelectionChangedEventArgs given the newly selected category.
        /// </summary>
        /// <param name="newCategory"></param>
        public CategorySelectionChangedEventArgs(Category newCategory) : base(MyEcFolderTree.CategorySelectionChangedEvent)
        {
            NewCategory = newCategory;
        }
    }

}
