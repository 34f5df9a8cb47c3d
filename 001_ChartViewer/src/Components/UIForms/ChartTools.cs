/*
 * Builds a panel of four check boxes, each bound two-way to a boolean setting on whatever
 * DataContext the control inherits. Ticking a box writes its setting, and a setting that raises a
 * change notification updates its box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ChartViewer.Model;

namespace ChartViewer.Components.UIForms
{
    /// <summary>
    /// The chart settings a user can change (bound to a ChartToolsViewModel as DataContext).
    /// </summary>
    public class ChartTools : UserControl
    {
        public ChartTools()
        {
            var panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(Option("Show all data series", nameof(ChartToolsViewModel.ShowAllDataSeries)));
            panel.Children.Add(Option("Show the current time marker", nameof(ChartToolsViewModel.EnableDefaultNowMarker)));
            panel.Children.Add(Option("Show values under the mouse", nameof(ChartToolsViewModel.EnableValuesTooltip)));
            panel.Children.Add(Option("Show values of all bands", nameof(ChartToolsViewModel.EnableAllValuesTooltip)));
            Content = panel;
        }

        private static CheckBox Option(string label, string path)
        {
            var box = new CheckBox { Content = label, Margin = new Thickness(0, 0, 0, 6) };
            // The binding path is relative and names no source, so a box reflects nothing until a
            // DataContext is set; a path the context lacks leaves the box at its default.
            box.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding(path) { Mode = BindingMode.TwoWay });
            return box;
        }
    }
}
