/*
 * Property grid editor that is itself an Xceed DateTimePicker. ResolveEditor binds its Value to
 * the grid's property item and returns the same control. Once the template is applied, text typed
 * into the inner text box is parsed into Value on each change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Dalveno.EcoConnect3.ECModReportManager.Editor;

public class DateTimePickerEditor : Xceed.Wpf.Toolkit.DateTimePicker, ITypeEditor
{
    public DateTimePickerEditor()
    {
        Initialize();
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // PART_TextBox is looked up by name in the applied template; if it is absent, no
        // typed-text handler is attached.
        DatePickerTextBox = Template.FindName("PART_TextBox", this) as TextBox;
        if (DatePickerTextBox != null)
        {
            DatePickerTextBox.TextChanged += _datePickerTextBox_TextChanged;
        }
    }

    private void _datePickerTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        // TryParse uses the current culture; text that does not parse leaves Value unchanged.
        if (DateTime.TryParse(DatePickerTextBox.Text, out var dt))
        {
            Value = dt;
        }
    }

    private void Initialize()
    {
        Format = DateTimeFormat.FullDateTime;
        TimePickerVisibility = Visibility.Visible;
        ShowButtonSpinner = false;
        AutoCloseCalendar = true;
        TextAlignment = TextAlignment.Left;
    }

    public FrameworkElement ResolveEditor(PropertyItem propertyItem)
    {
        // Read-only items get a one-way binding so the editor never writes back; PropertyChanged
        // pushes each new Value at once.
        var binding = new Binding("Value")
        {
            Source = propertyItem,
            Mode = propertyItem.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        };

        SetBinding(ValueProperty, binding);

        return this;
    }


    protected TextBox DatePickerTextBox;
}
