// Stand-in for the Xceed Extended WPF Toolkit's property grid attributes and editor types.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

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

    /// <summary>
    /// Named by [Editor] on collection properties: a plain list whose items are added, removed and
    /// edited (in a nested grid); Apply writes the additions and removals back to the collection.
    /// </summary>
    public class CollectionEditor : ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            var target = (IList)propertyItem.Value;
            var items = new ObservableCollection<object>(target.Cast<object>());
            var list = new ListBox { ItemsSource = items, MinHeight = 40 };
            var itemGrid = new PropertyGrid();
            itemGrid.SetBinding(PropertyGrid.SelectedObjectProperty, new Binding("SelectedItem") { Source = list });
            var add = new Button { Content = "Add" };
            add.Click += (s, e) =>
            {
                items.Add(Activator.CreateInstance(target.GetType().GetGenericArguments()[0]));
                list.SelectedIndex = items.Count - 1;
            };
            var remove = new Button { Content = "Remove" };
            remove.Click += (s, e) => items.Remove(list.SelectedItem);
            var apply = new Button { Content = "Apply" };
            apply.Click += (s, e) =>
            {
                foreach (var removed in target.Cast<object>().Except(items).ToList())
                    target.Remove(removed);
                foreach (var added in items.Except(target.Cast<object>()).ToList())
                    target.Add(added);
                propertyItem.RaiseEvent(new PropertyValueChangedEventArgs(PropertyGrid.PropertyValueChangedEvent, propertyItem, target, target));
            };
            return new StackPanel { Children = { list, new StackPanel { Orientation = Orientation.Horizontal, Children = { add, remove, apply } }, itemGrid } };
        }
    }
}
