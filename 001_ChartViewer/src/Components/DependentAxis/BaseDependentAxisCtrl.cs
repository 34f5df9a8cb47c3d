/*
 * Base for the axis controls beside a band's plot area. SetAxisProperties copies an axis
 * definition's label, font, colours, quantity and unit onto the control and requests a redraw. The
 * property page calls it again after each edit. Subclasses supply the value scale that registered
 * plots convert through, and decide how data thinning is switched.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using ChartViewer.Components.Plot;
using CommonElements.UnitOfMeasure;
using CommonElements.UnitOfMeasure.Quantity;
using CommonElements.UnitOfMeasure.Unit;
using EcChartDefinition.Resources;

namespace ChartViewer.Components.DependentAxis
{
    /// <summary>
    /// An axis beside a band's plot area: it scales the plots registered with it.
    /// </summary>
    public abstract class BaseDependentAxisCtrl : Control
    {
        /// <summary>
        /// Width in device-independent pixels that an axis gets when nothing else sets it.
        /// </summary>
        public const double DefaultAxisWidth = 60;

        /// <summary>
        /// Plots scaled by this axis; the property page invalidates each plot's canvas after an
        /// edit.
        /// </summary>
        public List<IPlot> Plots { get; } = new List<IPlot>();
        public EcChartDefinition.Axis.DependentAxis SourceDefinition { get; set; }
        public string Label { get; set; } = "";
        public bool AppendUnitsToLabel { get; set; }
        public Brush LabelBrush { get; set; } = Brushes.Black;
        public Brush LineBrush { get; set; } = Brushes.Black;
        public FontFamily LabelFontName { get; set; } = new FontFamily("Segoe UI");
        public AxisAlignment AxisAlignment { get; set; }
        public bool IsInnermostAxis { get; set; }
        public bool EnableInteraction { get; set; }
        public Quantity Quantity { get; set; }
        public IUnit UnitOfMeasure { get; set; }

        public abstract IDependentScaleConverter GetScale();

        protected abstract void EnableDataThinning(bool enableThinning);

        /// <summary>
        /// Takes the label, colours, font and unit of an axis definition and redraws.
        /// </summary>
        public virtual void SetAxisProperties<T>(T axis) where T : EcChartDefinition.Axis.DependentAxis
        {
            SourceDefinition = axis;
            Label = axis.Label;
            AppendUnitsToLabel = axis.AppendUnitsToLabel;
            LabelFontName = new FontFamily(axis.FontName);
            FontSize = axis.FontSize;
            // Any weight other than Bold maps to Normal.
            FontWeight = axis.FontWeight == FontWeightType.Bold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
            // A brush is replaced only when the converted result is a Color; otherwise the
            // previous brush stays.
            if (ColorConverter.ConvertFromString(axis.FontColour) is Color fontColour)
                LabelBrush = new SolidColorBrush(fontColour);
            if (ColorConverter.ConvertFromString(axis.LineColour) is Color lineColour)
                LineBrush = new SolidColorBrush(lineColour);
            Quantity = Quantities.FindByName(axis.Quantity);
            // The unit is looked up by its XML name; NonNumericScaleProvider returns it as the
            // axis unit.
            UnitOfMeasure = UnitHelper.FindUnitByXmlName(axis.UnitOfMeasure);
            InvalidateVisual();
        }

        /// <summary>
        /// Shaped as a value-validation callback: true only for a boxed double that is zero or
        /// more. NaN, negative values and boxed ints all give false.
        /// </summary>
        public static bool OnValidateNonNegativeDouble(object value)
        {
            return value is double d && d >= 0;
        }
    }
}
