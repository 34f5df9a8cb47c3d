/*
 * Models visibility group selectors. Each selector has a key, a label and a selector type, and
 * holds a list of VisibilityGroups. Each group has a key, a label, a selected flag, a TrueValue
 * and a list of chart visual keys stored as plain strings. TrueValue uses the same VisibilityType
 * as ChartVisual.Visibility.
 */
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using EcChartDefinition.Resources;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace EcChartDefinition
{
	[Serializable, XmlRoot(ElementName = "VisibilityGroupSelector")]
	public class VisibilityGroupSelector
	{
		#region CS
		[XmlAttribute(AttributeName = "Key")]
		public string Key { get; set; }

		[XmlAttribute(AttributeName = "Label")]
		public string Label { get; set; }

		// RadioButton or CheckBox
		[XmlAttribute(AttributeName = "GroupSelectorType")]
		public VisibilityGroupSelectorType GroupSelectorType { get; set; }

		[XmlArray("VisibilityGroupList")]
		[XmlArrayItem("VisibilityGroup", Type = typeof(VisibilityGroup))]
		public List<VisibilityGroup> VisibilityGroups { get; set; } = new List<VisibilityGroup>();
		#endregion
	}


	[Serializable, XmlRoot(ElementName = "VisibilityGroup")]
	public class VisibilityGroup
    {
		#region CS
		[XmlAttribute(AttributeName = "Key")]
		public string Key { get; set; }

		[XmlAttribute(AttributeName = "Label")]
		public string Label { get; set; }

		[XmlAttribute(AttributeName = "TrueValue")]
		public VisibilityType TrueValue { get; set; }

		[XmlAttribute(AttributeName = "IsSelected")]
		public bool IsSelected { get; set; }

		/// <summary>
		/// Each key is written as a ChartVisualKey element holding the text; nothing here checks
		/// the keys against any ChartVisual.Key.
		/// </summary>
		[XmlArray("ChartVisualKeyList")]
		[XmlArrayItem("ChartVisualKey", Type = typeof(string))]
		public List<string> ChartVisualKeys { get; set; } = new List<string>();
		#endregion
	}
}
