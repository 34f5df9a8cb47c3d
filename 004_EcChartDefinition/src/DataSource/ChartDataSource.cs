/*
 * Base of the chart data sources, holding the key that names a source; XmlInclude lets
 * XmlSerializer write and read the three listed subtypes through this base type.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace EcChartDefinition.DataSource
{
    [Serializable, System.Xml.Serialization.XmlInclude(typeof(MintakaDataSource)), System.Xml.Serialization.XmlInclude(typeof(MintakaTimeRelativeDataSource)),
     System.Xml.Serialization.XmlInclude(typeof(ArithmeticDataSource))]
    [System.Xml.Serialization.XmlRoot(ElementName = "ChartDataSource")]
    public class ChartDataSource
    {
        private string _key;

        [DisplayName("DataSource Key")]
        [System.Xml.Serialization.XmlAttribute("Key")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(1)]
        public string Key
        {
            get
            {
                return _key;
            }
            // Null, empty or whitespace input is ignored and the previous key kept; a new
            // instance's Key stays null until a non-blank value arrives.
            set
            {
                if (String.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                _key = value;
            }
        }
    }
}
