/*
 * List box for the scrub list: keeps the selected image in view while animation or hovering moves
 * the selection.
 */
using System.Windows.Controls;

namespace DALVENO.EcoConnect2.Module.Image.component
{
    public class ListBoxScroll : ListBox
    {
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem != null)
                ScrollIntoView(SelectedItem);
        }
    }
}
