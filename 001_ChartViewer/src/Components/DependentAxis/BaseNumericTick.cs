using System;

namespace ChartViewer.Components.DependentAxis;

public class BaseNumericTick
{
    public string? RenderLabel { get; set; }
    public double Value { get; set; }
    public double CurrentScreenOffset { get; set; }

    /// <summary>
    /// Apply string formatting expression to the raw value and add it as the tick label
    /// </summary>
    public void FormatLabel(string labelFormat)
    {
        if (String.IsNullOrEmpty(labelFormat))
        {
            RenderLabel = "";
            return;
        }
        RenderLabel = Value.ToString(labelFormat);
    }
}
