/*
 * A WPF DataTemplateSelector that picks the template for each product-list item from its
 * ProductSummary.ProductClass. The four template properties are assigned from outside, and the
 * selector only chooses among them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Windows.Media.Animation;

using Dalveno.EcoConnect2.ECCommonServices;
using System.Xml.Serialization;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect2.CatalogueService.VisualComponents
{
    public class ProductListTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DataProdTemplate { get; set; }
        public DataTemplate ImageProdTemplate { get; set; }
        public DataTemplate MapProdTemplate { get; set; }
        public DataTemplate GroupTableProdTemplate { get; set; }

        /// <summary>
        /// Image streams get ImageProdTemplate, numeric streams and CompositeValueProduct get
        /// DataProdTemplate, Map gets MapProdTemplate, and the four summary table classes get
        /// GroupTableProdTemplate. For example, "TemporalForecastStream" returns DataProdTemplate.
        /// Items that are not a ProductSummary, and class names not listed, such as
        /// ForecastCompositeValueTable, return null. A template property that was never set is also
        /// returned as null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)        {
            ProductSummary productSummary = item as ProductSummary;
            if (productSummary != null)
            {
                switch (productSummary.ProductClass)
                {
                    case ("ArealForecastImageStream"):
                    case ("ArealObservationImageStream"):
                        return ImageProdTemplate;

                    case ("TemporalForecastStream"):
                    case ("TemporalObservationDataStream"):
                    case ("CompositeValueProduct"):
                        return DataProdTemplate;

                    case ("Map"):
                        return MapProdTemplate;

                    case ("GroupedSummaryDataSet"):
                    case ("SummaryDataTable"):
                    case ("ForecastSummaryDataTable"):
                    case ("ForecastSummaryTableSet"):
                        return GroupTableProdTemplate;
                    default: return null;

                }

            }
            return null;
        }
    }
}
