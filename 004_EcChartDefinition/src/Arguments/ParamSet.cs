using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EcChartDefinition.Arguments
{
    // The <InputParams> section of a visualisation template, wrapped for reading
    [Serializable, XmlRoot(ElementName = "ParamSet")]
    public class ParamSet
    {
        [XmlArray("InputParams")]
        [XmlArrayItem("InputParam", Type = typeof(InputParam))]
        public List<InputParam> InputParams { get; set; } = new List<InputParam>();
    }
}
