/*
 * A labelled text box that asks for a name; NameValue reads and writes the box's text directly,
 * keeping no separate copy.
 */
using System.Windows;
using System.Windows.Controls;

namespace ChartViewer.Components.UIForms
{
    /// <summary>
    /// Asks for a name.
    /// </summary>
    public class NameSubForm : UserControl
    {
        private readonly TextBox _name = new TextBox { MinWidth = 300 };

        public NameSubForm()
        {
            var panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(new TextBlock { Text = "Name", Margin = new Thickness(0, 0, 0, 4) });
            panel.Children.Add(_name);
            Content = panel;
        }

        public string NameValue
        {
            get => _name.Text;
            // Null is shown as an empty box, so reading back after setting null gives an empty
            // string.
            set => _name.Text = value ?? "";
        }
    }
}
