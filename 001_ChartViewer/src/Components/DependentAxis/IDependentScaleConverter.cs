/*
 * Maps dependent-axis values to screen offsets and back, and exposes the converter's value range,
 * padding at each end and the axis unit.
 */
using CommonElements.UnitOfMeasure.Unit;

namespace ChartViewer.Components.DependentAxis
{
    public interface IDependentScaleConverter
    {
        double ValueToScreenOffset(double value);
        double ScreenOffsetToValue(double screenOffset);

        double ScaleConverterMinimum { get; }
        double ScaleConverterMaximum { get; }
        double LowPadding { get; }
        double HighPadding { get; }
        IUnit GetAxisUnit();
    }
}
