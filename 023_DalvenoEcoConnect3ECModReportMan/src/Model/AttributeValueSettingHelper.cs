using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Dalveno.EcoConnect3.ECModReportManager.Model
{
    /// <summary>
    /// AttributeValueSettingHelper class use for changing attribute values
    /// </summary>
    public class AttributeValueSettingHelper
    {
        /// <summary>
        /// Sets the attribute value.
        /// </summary>
        /// <typeparam name="T">The type of attribute being changed.</typeparam>
        /// <param name="classType">Class type to change property attribute settings.</param>
        /// <param name="propertyName">Name of the property for attribute setting.</param>
        /// <param name="attributeName">Name of the attribute to change.</param>
        /// <param name="value">New value of the attribute.</param>
        public static void SetAttributeValue<T>(Type classType, string propertyName, string attributeName, object value)
            where T : Attribute
        {
            // find type description
            var typeDecription = (T) TypeDescriptor.GetProperties(classType)[propertyName].Attributes[typeof(T)];

            // find read-only field
            var field = typeDecription.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).FirstOrDefault(f => f.Name.ToUpper().Contains(attributeName.ToUpper()));

            field?.SetValue(typeDecription, value);
        }
    }
}
