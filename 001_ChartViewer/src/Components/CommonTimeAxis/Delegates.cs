using System;

namespace ChartViewer.Components.CommonTimeAxis
{
    public delegate void DateSelectionChangedEventHandler(object sender, DateSelectionChangedEventArgs e);

    public delegate void DateViewportChangedEventHandler(object sender, DateViewportChangedEventArgs e);

    public delegate void DateRangeChangedEventHandler(object sender, DateRangeChangedEventArgs e);

    public delegate void DateSelectorPositionChangedEventHandler(object sender, DateSelectorPositionChangedEventArgs e);

    public delegate void ExtentDeltaEventHandler(object source, ExtentDragDeltaEventArgs e);

    public delegate void ExtentDragStartedEventHandler(object source, ExtentDragStartedEventArgs e);

    public delegate void ExtentDragCompletedEventHandler(object source, ExtentDragCompletedEventArgs e);

    public delegate void DragDeltaEventHandler(object source, DragDeltaEventArgs e);

    public delegate void DragStartedEventHandler(object source, DragStartedEventArgs e);

    public delegate void DragCompletedEventHandler(object source, DragCompletedEventArgs e);

}
