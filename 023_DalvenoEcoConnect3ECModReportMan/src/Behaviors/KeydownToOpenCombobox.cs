/*
 * Opens a combo box's drop-down whenever a key is pressed in it; the preview event fires before
 * the combo box handles the key itself. The handler is added on attach and removed on detach, so
 * the combo box stops calling it once the behaviour is removed.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Dalveno.EcoConnect3.ECModReportManager.Behaviors;

public class KeydownToOpenCombobox : Behavior<ComboBox>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
    }

    void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        OpenDropDown(sender);
    }

    private void OpenDropDown(object sender)
    {
        var comboBox = sender as ComboBox;
        if (comboBox is null) return;
        comboBox.IsDropDownOpen = true;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
    }
}
