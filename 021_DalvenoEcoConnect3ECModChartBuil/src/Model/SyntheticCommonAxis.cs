/*
 * Maps times to horizontal pixels on a PlotProxyCanvas over a fixed window from 1 May 2010 00:00
 * to 3 May 2010 00:00. Both conversions scale linearly by the canvas ActualWidth, read on each
 * call, so they follow resizes. Climatology and UTC display are always off.
 */
using System.Windows.Controls;
using Dalveno.EcoConnect3.ECModChartBuilder.Components.Plot;

namespace Dalveno.EcoConnect3.ECModChartBuilder.Model
{
    using System;
    using ChartViewer.Components.CommonTimeAxis;
    using ChartViewer.Components.DependentAxis;

    public class SyntheticCommonAxis : ICommonTimeScaleConverter
    {
        // ctor
        public SyntheticCommonAxis(PlotProxyCanvas plotCanvas)
        {
            this.ProxyCanvas = plotCanvas;

            // Conversions use a fixed 48-hour span from the minimum and never read the maximum, so
            // changing it does not move any point.
            this.ScaleConverterMaximum = new DateTime(2010, 5, 3);
            this.ScaleConverterMinimum = new DateTime(2010, 5, 1);

        }

        public PlotProxyCanvas ProxyCanvas { get; set; }

        public double ValueToScreenOffset(DateTime value)
        {
            var actualwidth = ProxyCanvas.ActualWidth;
            
            var totalSeconds = 48*60*60;    // 2 days

            // With a 960-pixel-wide canvas this is 172800 / 960 = 180 seconds per pixel, so 2 May
            // 00:00 (86400 s after the minimum) maps to 480 px.
            double axisUnitPerPixel = totalSeconds / actualwidth;

            var resultPx = value.Subtract(this.ScaleConverterMinimum).TotalSeconds / axisUnitPerPixel;

            return resultPx;
        }

        /// <summary>
        /// Inverse of ValueToScreenOffset: with 960 px, offset 480 gives 480 * 180 = 86400 s, which
        /// is 2 May 00:00.
        /// </summary>
        public DateTime ScreenOffsetToValue(double screenOffset)
        {
            var actualwidth = ProxyCanvas.ActualWidth;

            var totalSeconds = 48*60*60;    // 2 days

            double secondsPerPixel = totalSeconds / actualwidth;

            double resultSec = screenOffset * secondsPerPixel;

            return this.ScaleConverterMinimum.AddSeconds(resultSec);
        }

        public DateTime ScaleConverterMinimum { get; }
        public DateTime ScaleConverterMaximum { get; set; }
        public bool ClimatologyMode
        {
            get
            {
                return false;
            }
        }
        public bool DisplayUtc
        {
            get
            {
                return false;

            }
        }
    }   // SyntheticCommonAxis
}
