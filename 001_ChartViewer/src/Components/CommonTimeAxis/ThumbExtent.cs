/*
 * Names which end of a thumb range, upper or lower, is meant.
 */
namespace ChartViewer.Components.CommonTimeAxis
{
    public enum ThumbExtent
    {
        Upper,
        Lower
    }
}
