/*
 * Chooses the display template for a report item by its model type. Each template property is set,
 * for example from XAML, to the template for one model kind.
 */
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnect3.ECModReportManager.Model;

namespace Dalveno.EcoConnect3.ECModReportManager.Components
{
    public class PropertyDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultDataTemplate { get; set; }
        public DataTemplate TextDataTemplate { get; set; }
        public DataTemplate ImageDataTemplate { get; set; }
        public DataTemplate BandedChartDataTemplate { get; set; }
        public DataTemplate FieldDataTemplate { get; set; }
        public DataTemplate LineModelTemplate { get; set; }
        public DataTemplate RectangleTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Null or any unlisted type falls back to DefaultDataTemplate. The checks use "is", so
            // a subclass of a listed model gets that model's template, and the first matching
            // branch wins.
            var select = DefaultDataTemplate;
            if (item is TextModel)
                select = TextDataTemplate;
            else if (item is ImageModel)
                select = ImageDataTemplate;
            else if (item is ProductModel)
                select = BandedChartDataTemplate;
            else if (item is FieldDataModel)
                select = FieldDataTemplate;
            else if (item is LineModel)
                select = LineModelTemplate;
            else if (item is RectangleModel)
                select = RectangleTemplate;
            return select;

        }
    }
}
