/*
 * Converts between dates on the shared time axis and screen offsets, and exposes the converter's
 * date range, climatology mode and UTC display flag.
 */
using System;

namespace ChartViewer.Components.CommonTimeAxis
{
    public interface ICommonTimeScaleConverter
    {
        double ValueToScreenOffset(DateTime value);
        DateTime ScreenOffsetToValue(double screenOffset);

        DateTime ScaleConverterMinimum { get; }
        DateTime ScaleConverterMaximum { get; }
        bool ClimatologyMode { get; }

        bool DisplayUtc { get; }
    }
}
