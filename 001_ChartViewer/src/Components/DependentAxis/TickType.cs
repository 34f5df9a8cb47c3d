/*
 * Tells major ticks apart from minor ticks on a dependent axis.
 */
namespace ChartViewer.Components.DependentAxis
{
    public enum TickType
    {
        Major,
        Minor
    }
}
