// Stand-in for the Xceed Extended WPF Toolkit's PropertyGrid: lists the browsable properties of
// SelectedObject by category, in CategoryOrder/PropertyOrder, with a plain editor for each (or the
// ITypeEditor that [Editor] names), and raises PropertyValueChanged when an edit is written back.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    public delegate void PropertyValueChangedEventHandler(object sender, PropertyValueChangedEventArgs e);

    public class PropertyValueChangedEventArgs : RoutedEventArgs
    {
        public PropertyValueChangedEventArgs(RoutedEvent routedEvent, object source, object oldValue, object newValue)
            : base(routedEvent, source)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }

        public object NewValue { get; }
    }

    /// <summary>
    /// The grid is always grouped by category and has no search box, sort buttons or description
    /// area, whereas the toolkit's grid offers all of these and can also list properties
    /// alphabetically.
    /// </summary>
    public class PropertyGrid : ContentControl
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register("SelectedObject",
            typeof(object), typeof(PropertyGrid), new PropertyMetadata(null, (d, e) => ((PropertyGrid)d).Build()));

        /// <summary>Bubbles, so edits in a nested (expandable) grid reach the outer one too.</summary>
        public static readonly RoutedEvent PropertyValueChangedEvent = EventManager.RegisterRoutedEvent("PropertyValueChanged",
            RoutingStrategy.Bubble, typeof(PropertyValueChangedEventHandler), typeof(PropertyGrid));

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        public event PropertyValueChangedEventHandler PropertyValueChanged
        {
            add { AddHandler(PropertyValueChangedEvent, value); }
            remove { RemoveHandler(PropertyValueChangedEvent, value); }
        }

        private void Build()
        {
            var panel = new StackPanel();
            var instance = SelectedObject;
            if (instance != null)
            {
                var categoryOrder = instance.GetType().GetCustomAttributes<CategoryOrderAttribute>(true)
                    .GroupBy(a => a.Name).ToDictionary(g => g.Key, g => g.First().Order);
                var categories = TypeDescriptor.GetProperties(instance).Cast<PropertyDescriptor>()
                    .Where(p => p.IsBrowsable)
                    .GroupBy(p => p.Category)
                    .OrderBy(g => categoryOrder.TryGetValue(g.Key, out var order) ? order : int.MaxValue);
                foreach (var category in categories)
                {
                    panel.Children.Add(new TextBlock { Text = category.Key, FontWeight = FontWeights.Bold, Margin = new Thickness(2, 6, 2, 2) });
                    foreach (var property in category.OrderBy(p => p.Attributes.OfType<PropertyOrderAttribute>().FirstOrDefault()?.Order ?? int.MaxValue))
                    {
                        panel.Children.Add(new PropertyItem(instance, property));
                    }
                }
            }
            Content = new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }
    }

    /// <summary>One row of the grid: the property's name and an editor bound to Value.</summary>
    public class PropertyItem : ContentControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object),
            typeof(PropertyItem), new PropertyMetadata(null, (d, e) => ((PropertyItem)d).WriteBack(e.OldValue, e.NewValue)));

        private readonly object _instance;
        private readonly PropertyDescriptor _property;
        private readonly bool _loading;

        public PropertyItem(object instance, PropertyDescriptor property)
        {
            _instance = instance;
            _property = property;
            _loading = true;
            // Value is read only once here, so later changes made to the object elsewhere are not
            // shown, whereas the toolkit's rows stay bound to the property.
            Value = property.GetValue(instance);
            _loading = false;

            var grid = new Grid { Margin = new Thickness(2) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.Children.Add(new TextBlock { Text = property.DisplayName, ToolTip = property.Description, VerticalAlignment = VerticalAlignment.Center });
            var editor = CreateEditor();
            if (!(editor is Expander))
            {
                editor.IsEnabled = !IsReadOnly;
            }
            Grid.SetColumn(editor, 1);
            grid.Children.Add(editor);
            Content = grid;
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public bool IsReadOnly => _property.IsReadOnly;

        private FrameworkElement CreateEditor()
        {
            var type = Nullable.GetUnderlyingType(_property.PropertyType) ?? _property.PropertyType;
            var binding = new Binding("Value") { Source = this, Mode = IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay };
            FrameworkElement editor;
            var typeEditor = _property.Attributes.OfType<EditorAttribute>().Select(a => Type.GetType(a.EditorTypeName)).FirstOrDefault(t => typeof(ITypeEditor).IsAssignableFrom(t));
            if (typeEditor != null && Value != null)
            {
                return ((ITypeEditor)Activator.CreateInstance(typeEditor)).ResolveEditor(this);
            }
            if (_property.Attributes.OfType<ExpandableObjectAttribute>().Any() && Value != null)
            {
                return new Expander { Content = new PropertyGrid { SelectedObject = Value } };
            }
            if (type == typeof(bool))
            {
                editor = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
                editor.SetBinding(ToggleButton.IsCheckedProperty, binding);
            }
            else if (type.IsEnum)
            {
                editor = new ComboBox { ItemsSource = Enum.GetValues(type) };
                editor.SetBinding(Selector.SelectedItemProperty, binding);
            }
            else if (type == typeof(Color))
            {
                editor = new ColorPicker();
                editor.SetBinding(ColorPicker.SelectedColorProperty, binding);
            }
            else
            {
                // Numbers, dates and every other type not handled above get a plain text box,
                // converted through the TypeConverter, whereas the toolkit gives numbers and dates
                // their own up-down editors.
                binding.Converter = new TypeConverterAdapter(_property.Converter);
                binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
                editor = new TextBox();
                editor.SetBinding(TextBox.TextProperty, binding);
            }
            return editor;
        }

        private void WriteBack(object oldValue, object newValue)
        {
            if (_loading)
            {
                return;
            }
            _property.SetValue(_instance, newValue);
            RaiseEvent(new PropertyValueChangedEventArgs(PropertyGrid.PropertyValueChangedEvent, this, oldValue, newValue));
        }

        /// <summary>Text to and from the property's type through its TypeConverter; text that does not convert is not written.</summary>
        private class TypeConverterAdapter : IValueConverter
        {
            private readonly TypeConverter _converter;

            public TypeConverterAdapter(TypeConverter converter)
            {
                _converter = converter;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return _converter.ConvertToString(null, culture, value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                try
                {
                    return _converter.ConvertFromString(null, culture, (string)value);
                }
                catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is ArgumentException || ex.InnerException is FormatException)
                {
                    return DependencyProperty.UnsetValue;
                }
            }
        }
    }
}
