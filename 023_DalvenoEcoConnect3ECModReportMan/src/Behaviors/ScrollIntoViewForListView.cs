/*
 * Scrolls a list view to its selected item whenever the selection changes, including changes made
 * from code or through a binding.
 */
using System;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Dalveno.EcoConnect3.ECModReportManager.Behaviors;

public class ScrollIntoViewForListView : Behavior<ListView>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;

    }

    void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender is not ListView listView
            || listView.SelectedItem is null)
        {
            return;
        }

        // The dispatcher defers the scroll until the current selection change has finished, and
        // UpdateLayout then brings the item positions up to date.
        listView.Dispatcher.BeginInvoke(new Action(() =>
        {
            listView.UpdateLayout();
            // The selection is checked again because it may have been cleared before the queued
            // call runs.
            if (listView.SelectedItem != null)
            {
                listView.ScrollIntoView(listView.SelectedItem);
            }
        }));

    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
    }
}
