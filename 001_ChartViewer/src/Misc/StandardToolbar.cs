/*
 * A horizontal strip of buttons, each re-raising its click as a toolbar event with the toolbar as
 * sender, plus a zoom slider flanked by minus and plus buttons. The zoom buttons only move the
 * slider, and the slider's ValueChanged raises Zoom, so every zoom change, from a button or a
 * drag, reaches listeners through that one event. The Print and Tools buttons, the zoom buttons
 * and the slider are exposed for direct use by the host.
 */
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// The chart viewer's toolbar (XAML namespace "clr-namespace:"): table view, date range, add to
/// My EcoConnect, print, export, chart tools and zoom.
/// </summary>
public class StandardToolbar : UserControl
{
    public StandardToolbar()
    {
        var panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
        panel.Children.Add(ToolButton("Table", (s, e) => ViewTable?.Invoke(this, e)));
        panel.Children.Add(ToolButton("Dates", (s, e) => SelectDateRange?.Invoke(this, e)));
        panel.Children.Add(ToolButton("Add to My EC", (s, e) => AddToMyEc?.Invoke(this, e)));
        panel.Children.Add(BtnPrint = ToolButton("Print", (s, e) => Print?.Invoke(this, e)));
        panel.Children.Add(ToolButton("Export", (s, e) => Export?.Invoke(this, e)));
        panel.Children.Add(BtnTools = ToolButton("Tools", (s, e) => Tools?.Invoke(this, e)));
        // Near a limit the slider coerces the step: at 30, minus asks for 20 and stays at 30, and
        // since nothing changed no Zoom is raised.
        panel.Children.Add(ZoomOut = ToolButton("-", (s, e) => ZoomFactor -= 10));
        // The starting value of 100 is set before the handler is attached, so construction raises
        // no Zoom.
        ZoomSlider = new Slider { Minimum = 30, Maximum = 210, Value = 100, Width = 120, VerticalAlignment = VerticalAlignment.Center };
        ZoomSlider.ValueChanged += (s, e) => Zoom?.Invoke(this, new RoutedEventArgs());
        panel.Children.Add(ZoomSlider);
        panel.Children.Add(ZoomIn = ToolButton("+", (s, e) => ZoomFactor += 10));
        Content = panel;
    }

    public Button BtnTools { get; }
    public Button BtnPrint { get; }
    public Button ZoomIn { get; }
    public Button ZoomOut { get; }
    public Slider ZoomSlider { get; }

    /// <summary>
    /// The zoom in percent (30 to 210).
    /// </summary>
    public double ZoomFactor
    {
        get => ZoomSlider.Value;
        set => ZoomSlider.Value = value;
    }

    public event RoutedEventHandler ViewTable;
    public event RoutedEventHandler SelectDateRange;
    public event RoutedEventHandler Zoom;
    public event RoutedEventHandler AddToMyEc;
    public event RoutedEventHandler Print;
    public event RoutedEventHandler Export;
    public event RoutedEventHandler Tools;

    private static Button ToolButton(string label, RoutedEventHandler click)
    {
        var button = new Button { Content = label, Margin = new Thickness(2), Padding = new Thickness(6, 2, 6, 2) };
        button.Click += click;
        return button;
    }
}

/// <summary>
/// The button beside the chart viewer's toolbar (XAML namespace "clr-namespace:").
/// </summary>
public class ToolExpanderButton : Button
{
    /// <summary>
    /// Uses the toolbar buttons' margin and padding so it lines up beside them; clicks are left to
    /// whoever handles Button.Click.
    /// </summary>
    public ToolExpanderButton()
    {
        Content = "\u2630";
        Margin = new Thickness(2);
        Padding = new Thickness(6, 2, 6, 2);
    }
}
