/*
 * Measures exactly as Canvas does, because the override returns the base result unchanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModReportManager.View
{
    public class CanvasAutoSize : Canvas
    {
        protected override Size MeasureOverride(Size constraint)
        {
            return base.MeasureOverride(constraint);
        }
    }
}
