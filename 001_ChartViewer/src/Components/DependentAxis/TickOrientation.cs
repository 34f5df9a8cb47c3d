namespace ChartViewer.Components.DependentAxis
{
    public enum TickOrientation
    {
        None,
        LeftTicks,
        RightTicks
    }
}
