/*
 * Gives every ManagedContentModel, document or tool pane alike, the single ManagedLoaderTemplate,
 * which stays null until set; items of any other type fall back to the base selector.
 */
using Dalveno.EcoConnectDesktop.Workspace.Model;
using System.Windows;
using System.Windows.Controls;

namespace Dalveno.EcoConnectDesktop.Workspace.Converter
{
    class PanesTemplateSelector : DataTemplateSelector
    {
        public PanesTemplateSelector()
        {
        }
        public DataTemplate ManagedLoaderTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ManagedContentModel)
            {
                return ManagedLoaderTemplate;
            }

            return base.SelectTemplate(item, container);
        }
    }
}
