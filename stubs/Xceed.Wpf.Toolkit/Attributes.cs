// Stand-in for the Xceed Extended WPF Toolkit's property grid attributes and editor types.
using System;
using System.Windows;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    /// <summary>Position of a property within its category.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; }
    }

    /// <summary>The property's value is shown as a nested grid of its own properties.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExpandableObjectAttribute : Attribute
    {
    }

    /// <summary>Position of a category within the grid.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CategoryOrderAttribute : Attribute
    {
        public CategoryOrderAttribute(string name, int order)
        {
            Name = name;
            Order = order;
        }

        public string Name { get; }

        public int Order { get; }
    }
}

namespace Xceed.Wpf.Toolkit.PropertyGrid.Editors
{
    public interface ITypeEditor
    {
        FrameworkElement ResolveEditor(PropertyItem propertyItem);
    }

    /// <summary>Named by [Editor] on collection properties; the stand-in grid has no collection editor.</summary>
    public class CollectionEditor
    {
    }
}
