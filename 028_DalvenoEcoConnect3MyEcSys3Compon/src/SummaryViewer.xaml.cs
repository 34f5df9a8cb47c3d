/*
 * Forwards a view-link click to subscribers as a plain ViewLinkClicked event with empty arguments.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.MyEcSys3.Components;

public partial class SummaryViewer : UserControl
{
    public SummaryViewer()
    {
        InitializeComponent();
    }

    private void OnViewLinkInfo(object sender, RoutedEventArgs e)
    {
        // The null check skips raising when nobody has subscribed.
        ViewLinkClicked?.Invoke(this, new());
    }

    public event EventHandler? ViewLinkClicked;
}
