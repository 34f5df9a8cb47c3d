/*
 * Names the side, left or right, on which a dependent axis sits.
 */
namespace ChartViewer.Components.DependentAxis
{
    public enum AxisAlignment
    {
        Left,
        Right
    }
}
