/*
 * Holds the XML settings of a data source that refers to two other data sources by name string and
 * stores an arithmetic operation type; the class itself applies no operation.
 */
using System;
using System.Xml.Serialization;
using EcChartDefinition.Resources;

namespace EcChartDefinition.DataSource
{
    [Serializable]
    [XmlRoot(ElementName = "ArithmeticDataSource")]
    public class ArithmeticDataSource : ChartDataSource
    {
        [XmlAttribute(AttributeName = "ArithmeticOperation")]
        public ArithemeticOpType ArithmeticOperation { get; set; }

        [XmlAttribute(AttributeName = "DataSource1")]
        public string DataSource1 { get; set; }

        [XmlAttribute(AttributeName = "DataSource2")]
        public string DataSource2 { get; set; }
    }
}
