using EcChartDefinition.Resources;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace EcChartDefinition
{
	[Serializable, XmlRoot(ElementName = "ChartVisual")]
	public class ChartVisual
	{
		#region ChartVisualResource
		// ^ These are the awful, awful XmlAttributes that make Visibility Groups work.
		[Browsable(false)]
		[Category("Developer Settings"), DisplayName("Key"), PropertyOrder(0), XmlAttribute(AttributeName = "Key")]
		public string Key { get; set; }
		#endregion
		#region Data
		VisibilityType _visibilityBackup;
		// Yeah, that's right. Visibility Groups. These are default atributes, 
		// they don't really belong Plots or Charts, just given to everything.
		[Category("Display"), DisplayName("Visibility"), PropertyOrder(0), XmlAttribute(AttributeName = "Visibility")]
		public VisibilityType Visibility { get; set; }
		#endregion
		#region PropertyReasons
		#endregion
		#region Commands
		#endregion
		#region PublicMethods
		public virtual void BackupData() => _visibilityBackup = Visibility;
		public virtual void Rollback() => Visibility = _visibilityBackup;

		protected void SetAttribute<T>(string propertyName, object newAttributeValue, string fieldName) where T : Attribute
		{
			// Better Dynamic Dispatch Revisited, var usage adds to less readable code...
			var t = GetType();
			var pd = TypeDescriptor.GetProperties(t);
			var p = pd[propertyName];
			var category = p.Attributes[typeof(T)];
			var field = category.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).FirstOrDefault(field => field.Name.ToUpper().Contains(fieldName.ToUpper()));

			if (field != null)
				field.SetValue(category, newAttributeValue);
		}

		#endregion
	}
}
