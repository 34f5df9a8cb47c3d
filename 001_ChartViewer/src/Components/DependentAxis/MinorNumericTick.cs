/*
 * Minor axis tick; adds nothing to the shared value, offset and label.
 */
namespace ChartViewer.Components.DependentAxis;

public class MinorNumericTick : BaseNumericTick
{
}
