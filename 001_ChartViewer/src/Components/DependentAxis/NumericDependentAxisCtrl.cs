/*
 * Draws a vertical numeric value axis beside a chart's plot area and keeps the value-to-screen
 * mapping that its plots draw against. On each render it collects the lowest and highest data
 * values from the attached plots and pushes them, with the padding, range, interval and
 * label-format settings, into a ScaleProvider, then asks it to recalculate the ticks. It then
 * draws the axis line, each major tick with its minor ticks and their labels, and a rotated axis
 * title. The title must be drawn last because its position depends on the widest tick label
 * measured while the ticks were drawn. GetScale hands out the same provider instance, so plots see
 * the mapping from the latest recalculation. A left click opens a modal property editor that is
 * rolled back on cancel, and SetAxisProperties copies settings from a numeric axis definition.
 */
using ChartViewer.Components.Plot;
using ChartViewer.Components.PropertyPalette;
using EcChartDefinition.Axis;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ChartViewer.Components.DependentAxis;

/// <summary>
/// Members used here but declared elsewhere, such as Plots, AxisAlignment, IsInnermostAxis,
/// LineBrush, LabelBrush, Label, LabelFontName, UnitOfMeasure, AppendUnitsToLabel and
/// DefaultAxisWidth, come from BaseDependentAxisCtrl or its ancestors. Every property registered
/// below uses AffectsMeasure, AffectsArrange and AffectsRender, so any change schedules a new
/// layout pass and a call to OnRender. OnRender rebuilds the scale from the current values, so no
/// separate change callbacks are needed.
/// </summary>
public class NumericDependentAxisCtrl : BaseDependentAxisCtrl
{
    #region Dependency Properties

    /// <summary>
    /// Multi-use property to determine tick positions, orientation, and to feed back the tick
    /// positions (for plotting against) to the view model
    /// </summary>
    public static readonly DependencyProperty TickOrientationProperty = DependencyProperty.Register(
                                                                                                    nameof(TickOrientation),
                                                                                                    typeof(TickOrientation),
                                                                                                    typeof(NumericDependentAxisCtrl),
                                                                                                    new FrameworkPropertyMetadata(TickOrientation.LeftTicks,
                                                                                                         FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Turns inward-pointing ticks on, but RenderInternalTicks only honours it when the axis is
    /// also the innermost one.
    /// </summary>
    public static readonly DependencyProperty InternalTickMarksProperty = DependencyProperty.Register(
                                                                                                      nameof(InternalTickMarks),
                                                                                                      typeof(bool),
                                                                                                      typeof(NumericDependentAxisCtrl),
                                                                                                      new FrameworkPropertyMetadata(false,
                                                                                                           FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// When true, UpdateScale sets the provider's AutoSize and also forces the provider's
    /// FixedMinimum to true.
    /// </summary>
    public static readonly DependencyProperty AutoScaleProperty = DependencyProperty.Register(
                                                                                              nameof(AutoScale),
                                                                                              typeof(bool),
                                                                                              typeof(NumericDependentAxisCtrl),
                                                                                              new FrameworkPropertyMetadata(false,
                                                                                                   FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Used when the AutoScale feature is turned off.
    /// </summary>
    public static readonly DependencyProperty ScaleMaxProperty = DependencyProperty.Register(
                                                                                              nameof(ScaleMax),
                                                                                              typeof(double),
                                                                                              typeof(NumericDependentAxisCtrl),
                                                                                              new FrameworkPropertyMetadata(100.0,
                                                                                                   FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Used when the AutoScale feature is turned off.
    /// </summary>
    public static readonly DependencyProperty ScaleMinProperty = DependencyProperty.Register(
                                                                                              nameof(ScaleMin),
                                                                                              typeof(double),
                                                                                              typeof(NumericDependentAxisCtrl),
                                                                                              new FrameworkPropertyMetadata(0.0,
                                                                                                   FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// WPF calls OnValidateNonNegativeDouble before accepting a value for this and for each
    /// property below that names it, and a false result makes SetValue throw. The interval is
    /// passed unchanged to the provider on each UpdateScale.
    /// </summary>
    public static readonly DependencyProperty MajorTickIntervalProperty = DependencyProperty.Register(
                                                                                                      nameof(MajorTickInterval),
                                                                                                      typeof(double),
                                                                                                      typeof(NumericDependentAxisCtrl),
                                                                                                      new FrameworkPropertyMetadata(10.0,
                                                                                                           FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender),
                                                                                                      OnValidateNonNegativeDouble);

    /// <summary>
    /// Default 5 against a major default of 10. The minor ticks come back from the provider
    /// attached to their major tick.
    /// </summary>
    public static readonly DependencyProperty MinorTickIntervalProperty = DependencyProperty.Register(
                                                                                                      nameof(MinorTickInterval),
                                                                                                      typeof(double),
                                                                                                      typeof(NumericDependentAxisCtrl),
                                                                                                      new FrameworkPropertyMetadata(5.0,
                                                                                                           FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender),
                                                                                                      OnValidateNonNegativeDouble);

    /// <summary>
    /// Pixels left unused at the bottom of the axis. For example, with a height of 300 the axis
    /// line ends at y = 280 when this is 20. It is also passed to the provider as
    /// CurrentLowPaddingPels.
    /// </summary>
    public static readonly DependencyProperty LowPaddingProperty = DependencyProperty.Register(
                                                                                               nameof(LowPadding),
                                                                                               typeof(double),
                                                                                               typeof(NumericDependentAxisCtrl), new FrameworkPropertyMetadata(0.0,
                                                                                                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender),
                                                                                               OnValidateNonNegativeDouble);

    /// <summary>
    /// Pixels left unused at the top of the axis. Because WPF's y grows downward, the axis line
    /// starts at y = HighPadding.
    /// </summary>
    public static readonly DependencyProperty HighPaddingProperty = DependencyProperty.Register(
                                                                                                nameof(HighPadding),
                                                                                                typeof(double),
                                                                                                typeof(NumericDependentAxisCtrl),
                                                                                                new FrameworkPropertyMetadata(0.0,
                                                                                                     FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender),
                                                                                                OnValidateNonNegativeDouble);

    public static readonly DependencyProperty IsLogProperty = DependencyProperty.Register(
                                                                                         nameof(IsLog),
                                                                                         typeof(bool),
                                                                                         typeof(NumericDependentAxisCtrl),
                                                                                         new FrameworkPropertyMetadata(false,
                                                                                              FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty LogBaseProperty = DependencyProperty.Register(
                                                                                            nameof(LogBase),
                                                                                            typeof(long),
                                                                                            typeof(NumericDependentAxisCtrl),
                                                                                            new FrameworkPropertyMetadata(10L,
                                                                                                 FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// When this is exactly 1, OnRender swaps it for the width of one physical pixel when drawing
    /// the ticks. The axis line itself always uses the raw value.
    /// </summary>
    public static readonly DependencyProperty MajorTickThicknessProperty = DependencyProperty.Register(
                                                                                                       nameof(MajorTickThickness),
                                                                                                       typeof(double),
                                                                                                       typeof(NumericDependentAxisCtrl),
                                                                                                       new FrameworkPropertyMetadata(1.0,
                                                                                                            FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender),
                                                                                                       OnValidateNonNegativeDouble);

    /// <summary>
    /// When this is exactly 1, OnRender swaps it for the width of one physical pixel, in the same
    /// way as the major thickness.
    /// </summary>
    public static readonly DependencyProperty MinorTickThicknessProperty = DependencyProperty.Register(
                                                                                                       nameof(MinorTickThickness),
                                                                                                       typeof(double),
                                                                                                       typeof(NumericDependentAxisCtrl),
                                                                                                       new FrameworkPropertyMetadata(1.0,
                                                                                                            FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender),
                                                                                                       OnValidateNonNegativeDouble);

    /// <summary>
    /// Besides the tick length itself, this value is also used to place the text of every tick on a
    /// right-aligned normal axis and on a left-aligned normal axis, so minor and major labels line
    /// up in one column.
    /// </summary>
    public static readonly DependencyProperty MajorTickLengthProperty = DependencyProperty.Register(
                                                                                                    nameof(MajorTickLength),
                                                                                                    typeof(double),
                                                                                                    typeof(NumericDependentAxisCtrl),
                                                                                                    new FrameworkPropertyMetadata(8d,
                                                                                                         FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender),
                                                                                                    OnValidateNonNegativeDouble);

    /// <summary>
    /// Only sets the drawn length of minor ticks. The title position uses the larger of this and
    /// the major length.
    /// </summary>
    public static readonly DependencyProperty MinorTickLengthProperty = DependencyProperty.Register(
                                                                                                    nameof(MinorTickLength),
                                                                                                    typeof(double),
                                                                                                    typeof(NumericDependentAxisCtrl),
                                                                                                    new FrameworkPropertyMetadata(6d,
                                                                                                         FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender),
                                                                                                    OnValidateNonNegativeDouble);

    /// <summary>
    /// Passed to the provider as MajorTickFormat. Under .NET custom numeric formatting, "0.##"
    /// shows at most two decimal places, so 12.345 becomes 12.35 and 3.0 becomes 3.
    /// </summary>
    public static readonly DependencyProperty MajorTickLabelFormatProperty = DependencyProperty.Register(
                                                                                                         nameof(MajorTickLabelFormat),
                                                                                                         typeof(string),
                                                                                                         typeof(NumericDependentAxisCtrl),
                                                                                                         new FrameworkPropertyMetadata("0.##",
                                                                                                              FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty MinorTickLabelFormatProperty = DependencyProperty.Register(
                                                                                                         nameof(MinorTickLabelFormat),
                                                                                                         typeof(string),
                                                                                                         typeof(NumericDependentAxisCtrl),
                                                                                                         new FrameworkPropertyMetadata("",
                                                                                                              FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// The default FontFamily instance is created once at registration and shared as the default by
    /// every instance of the control.
    /// </summary>
    public static readonly DependencyProperty TickLabelFontFamilyProperty = DependencyProperty.Register(
                                                                                                       nameof(TickLabelFontFamily),
                                                                                                       typeof(FontFamily),
                                                                                                       typeof(NumericDependentAxisCtrl),
                                                                                                       new FrameworkPropertyMetadata(new FontFamily("Arial"),
                                                                                                            FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Used both to measure and to draw tick labels. SetAxisProperties fills it from the
    /// definition's FontSize, not the control's own FontSize.
    /// </summary>
    public static readonly DependencyProperty TickLabelFontSizeProperty = DependencyProperty.Register(
                                                                                                      nameof(TickLabelFontSize),
                                                                                                      typeof(double),
                                                                                                      typeof(NumericDependentAxisCtrl),
                                                                                                      new FrameworkPropertyMetadata(8.0,
                                                                                                           FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender),
                                                                                                      OnValidateNonNegativeDouble);

    public static readonly DependencyProperty FixedMinimumProperty = DependencyProperty.Register(
                                                                                                 nameof(FixedMinimum),
                                                                                                 typeof(bool),
                                                                                                 typeof(NumericDependentAxisCtrl),
                                                                                                 new FrameworkPropertyMetadata(false,
                                                                                                      FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

    #endregion Dependency Properties

    #region Other properties

    /// <summary>
    /// Placed between a tick and its label on both sides of the axis.
    /// </summary>
    protected const double TextGapLength = 5.0;  // the length of space between a tick and text in pixels.

    /// <summary>
    /// Spacing used when placing the axis title and tick labels. It also trims the title's wrap
    /// width so the title stops short of the top of the control.
    /// </summary>
    protected const double XCommonPadding = 10;

    #endregion Other properties

    #region Private

    /// <summary>
    /// Created once per control and reused for every scale update. The same instance is returned by
    /// GetScale.
    /// </summary>
    private readonly ScaleProvider _scaleProvider;

    #endregion Private

    #region Constructors

    /// <summary>
    /// Aliased edge mode keeps the thin tick lines sharp rather than blurred across two pixels. The
    /// axis title temporarily switches this off while it is drawn.
    /// </summary>
    public NumericDependentAxisCtrl()
    {
        _scaleProvider = new ScaleProvider(this);

        RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
        Width = DefaultAxisWidth;
        MouseLeftButtonUp += OnAxisClick;
    }

    /// <summary>
    /// Builds a property page bound to this axis and shows it in a modal ModernDialog. ShowDialog
    /// blocks until the dialog is closed.
    /// </summary>
    private void OnAxisClick(object sender, MouseButtonEventArgs e)
    {
        try
        {
            var propertyPage = new GeneralAxisPropsMainPage();
            propertyPage.InitialisePropertyPage(this);
            var windowHost = new ModernDialog
            {
                Title = "Change Axis and Plots",
                Content = propertyPage,
                MaxHeight = 900
            };

            windowHost.Buttons = new[] { windowHost.OkButton, windowHost.CancelButton };

            windowHost.ShowDialog();
            // Only an explicit false result, from the Cancel button, rolls the page's edits back.
            // A true result or a null result keeps whatever the page applied.
            if (windowHost.DialogResult.HasValue
                && !windowHost.DialogResult.Value)
            {
                propertyPage.Rollback();
            }
        }
        catch (Exception ex)
        {
            // Any failure while building or showing the editor is reported to the user and logged
            // rather than propagated. The null-conditional call skips logging when no logging
            // service is registered.
            ModernDialog.ShowMessage("There was an error creating the property editor for this axis.", "Unable to edit definition.", MessageBoxButton.OK);
            ServiceLocator.Current.GetInstance<ILoggingService>()?.LogError(ex.ToString());
        }
    }

    #endregion Constructors

    #region CLR

    public TickOrientation TickOrientation
    {
        get => (TickOrientation)GetValue(TickOrientationProperty);
        set => SetValue(TickOrientationProperty, value);
    }

    public bool InternalTickMarks
    {
        get => (bool)GetValue(InternalTickMarksProperty);
        set => SetValue(InternalTickMarksProperty, value);
    }

    public bool AutoScale
    {
        get => (bool)GetValue(AutoScaleProperty);
        set => SetValue(AutoScaleProperty, value);
    }

    public double ScaleMax
    {
        get => (double)GetValue(ScaleMaxProperty);
        set => SetValue(ScaleMaxProperty, value);
    }

    public double ScaleMin
    {
        get => (double)GetValue(ScaleMinProperty);
        set => SetValue(ScaleMinProperty, value);
    }

    public double MajorTickInterval
    {
        get => (double)GetValue(MajorTickIntervalProperty);
        set => SetValue(MajorTickIntervalProperty, value);
    }

    public double MinorTickInterval
    {
        get => (double)GetValue(MinorTickIntervalProperty);
        set => SetValue(MinorTickIntervalProperty, value);
    }

    public double LowPadding
    {
        get => (double)GetValue(LowPaddingProperty);
        set => SetValue(LowPaddingProperty, value);
    }

    public double HighPadding
    {
        get => (double)GetValue(HighPaddingProperty);
        set => SetValue(HighPaddingProperty, value);
    }

    public bool IsLog
    {
        get => (bool)GetValue(IsLogProperty);
        set => SetValue(IsLogProperty, value);
    }

    public long LogBase
    {
        get => (long)GetValue(LogBaseProperty);
        set => SetValue(LogBaseProperty, value);
    }

    public double MajorTickThickness
    {
        get => (double)GetValue(MajorTickThicknessProperty);
        set => SetValue(MajorTickThicknessProperty, value);
    }

    public double MinorTickThickness
    {
        get => (double)GetValue(MinorTickThicknessProperty);
        set => SetValue(MinorTickThicknessProperty, value);
    }

    public double MajorTickLength
    {
        get => (double)GetValue(MajorTickLengthProperty);
        set => SetValue(MajorTickLengthProperty, value);
    }

    public double MinorTickLength
    {
        get => (double)GetValue(MinorTickLengthProperty);
        set => SetValue(MinorTickLengthProperty, value);
    }

    public string MajorTickLabelFormat
    {
        get => (string)GetValue(MajorTickLabelFormatProperty);
        set => SetValue(MajorTickLabelFormatProperty, value);
    }

    public string MinorTickLabelFormat
    {
        get => (string)GetValue(MinorTickLabelFormatProperty);
        set => SetValue(MinorTickLabelFormatProperty, value);
    }

    public FontFamily TickLabelFontFamily
    {
        get => (FontFamily)GetValue(TickLabelFontFamilyProperty);
        set => SetValue(TickLabelFontFamilyProperty, value);
    }

    public double TickLabelFontSize
    {
        get => (double)GetValue(TickLabelFontSizeProperty);
        set => SetValue(TickLabelFontSizeProperty, value);
    }

    public bool FixedMinimum
    {
        get => (bool)GetValue(FixedMinimumProperty);
        set => SetValue(FixedMinimumProperty, value);
    }

    /// <summary>
    /// True only when inward ticks are requested and this axis is the innermost one. Four-way
    /// branches elsewhere in the class switch on this value together with AxisAlignment.
    /// </summary>
    public bool RenderInternalTicks
    {
        get
        {
            if (!InternalTickMarks || !IsInnermostAxis)
                return false;
            return true;
        }
    }

    #endregion CLR

    #region Rendering properties

    /// <summary>
    /// Pen widths for the current render pass. They are recomputed at the start of each OnRender
    /// from the thickness properties and the display's pixel scale.
    /// </summary>
    private double CurrentMajorPenWidth { get; set; }
    private double CurrentMinorPenWidth { get; set; }

    /// <summary>
    /// Reset to 0 before the ticks are drawn and raised by each labelled tick.
    /// CalculateAxisLabelOrigin reads it afterwards to keep the title clear of the tick labels.
    /// </summary>
    protected double WidestTickLabel { get; set; }

    #endregion Rendering properties

    #region Public

    /// <summary>
    /// Returns the live provider, so callers see the ticks and mapping from the most recent
    /// UpdateScale rather than a snapshot.
    /// </summary>
    public override IDependentScaleConverter GetScale() => _scaleProvider;

    /// <summary>
    /// Controls whether data thinning is on or off for associated plot controls.
    /// </summary>
    /// <param name="enableThinning">True if data thinning is on, false otherwise.</param>
    protected override void EnableDataThinning(bool enableThinning)
    {
        // Applies the same flag to every attached plot with no further check.
        foreach (IPlot plot in Plots)
        {
            plot.EnableThinning = enableThinning;
        }
    }

    /// <summary>
    /// Lets callers refresh the provider's ticks without waiting for a render. Unlike OnRender, it
    /// runs even when ActualHeight is 0 and passes that length on.
    /// </summary>
    public void ForceScaleUpdate()
    {
        UpdateScale(ActualHeight);
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        // Any exception during drawing is logged and swallowed, so a failed pass leaves whatever
        // was already drawn instead of stopping the UI.
        try
        {
            if (ActualHeight <= 0)  // Otherwise we get divide by zero problems and stuff
                return;

            // First  determine the scale again as the height of the control may have changed
            UpdateScale(ActualHeight);

            // The x position of the axis line and the anchor for every tick, chosen from alignment
            // and tick direction by DeriveXCommon.
            double tickXCommon = DeriveXCommon();
            // Render an empty rectangle so we can get the right-click events over the control
            var r = new Rect(new Point(0, 0), new Size(ActualWidth, ActualHeight));
            drawingContext.DrawRectangle(Brushes.Transparent, null, r);

            //Render the outer-most line
            if (TickOrientation != TickOrientation.NoTicks)
            {
                // Runs vertically from HighPadding to ActualHeight - LowPadding. With a height of
                // 300 and both paddings at 10, it runs from y = 10 to y = 290.
                drawingContext.DrawLine(new Pen(LineBrush, MajorTickThickness),
                                        new Point(tickXCommon, 0 + HighPadding),
                                        new Point(tickXCommon, ActualHeight - LowPadding));
            }

            // A thickness of exactly 1 is snapped to one physical pixel. TransformToDevice.M11 is
            // the horizontal device-pixels-per-unit scale, so at 150% scaling M11 = 1.5 and the
            // pen width becomes about 0.667 units. Any other thickness is kept as set.
            CurrentMajorPenWidth = MajorTickThickness;
            CurrentMinorPenWidth = MinorTickThickness;
            PresentationSource source = PresentationSource.FromVisual(this);
            // No presentation source exists before the control is shown in a window, so the
            // unsnapped widths are used then.
            if (source != null && source.CompositionTarget != null)
            {
                Matrix m = source.CompositionTarget.TransformToDevice;
                double pixelSize = 1 / m.M11;
                if (CurrentMajorPenWidth == 1)
                {
                    CurrentMajorPenWidth = pixelSize;
                }
                if (CurrentMinorPenWidth == 1)
                {
                    CurrentMinorPenWidth = pixelSize;
                }
            }

            // Must be cleared before the tick loop and read only after it, because RenderAxisLabel
            // depends on the value gathered here.
            WidestTickLabel = 0;
            // Each major tick is drawn before its own minor ticks. Both go through the same
            // dispatcher, which picks the geometry from alignment and tick direction.
            foreach (var tick in _scaleProvider.MajorTicks)
            {
                RenderTick(drawingContext, tickXCommon, tick);
                foreach (var minorTick in tick.MinorTicks)
                {
                    RenderTick(drawingContext, tickXCommon, minorTick);
                }
            }

            // Drawn last so that WidestTickLabel already reflects every tick label from this pass.
            RenderAxisLabel(drawingContext);
        }
        catch (Exception ex)
        {
            ServiceLocator.Current.GetInstance<ILoggingService>()?.LogError(ex.ToString());
        }
    }

    /// <summary>
    /// Determines where the axis is drawn. If this is at the left or top of the control, there is a margin between control edge and the axis. The line
    /// is only drawn if the tick orientation is not set to no ticks, so there is no tick mark location.
    /// If this is the right or bottom of the control ( assuming the control is stacked in a vertical fashion above/below another plot control)
    /// we had better leave a gap to allow the user to clearly distinguish a boundary between two controls.
    /// </summary>
    /// <returns></returns>
    private double DeriveXCommon()
    {
        // We are the left hand dependentAxis of the plotview. It's a vertical Y axis that is on the Left hand of the plot area.
        if (AxisAlignment == AxisAlignment.Left && RenderInternalTicks)
        {
            // Inward ticks on a left axis start one unit past the control's right edge, so they
            // reach into the plot area to the right.
            return ActualWidth + 1;
        }
        else if (AxisAlignment == AxisAlignment.Left && !RenderInternalTicks)
        {
            // A normal left axis sits on the right edge of the control, and its ticks and labels
            // extend leftward from there.
            return ActualWidth;
        }
        // We're the right hand dependentAxis of the plotview (which is a vertical axis that is on the Right hand of the plot area.
        else if (AxisAlignment == AxisAlignment.Right && RenderInternalTicks)
        {
            // A right axis always anchors at x = 0. Inward ticks are drawn at negative x, into the
            // plot area on the left, while normal ticks are drawn at positive x.
            return 0;
        }
        else if (AxisAlignment == AxisAlignment.Right && !RenderInternalTicks)
        {
            return 0;
        }

        // Any alignment other than Left or Right also anchors at x = 0.
        return 0;
    }

    /// <summary>
    /// Pushes inputs into the provider and then recalculates, so RecalculateTicks must stay last.
    /// Data limits may be null when no plot has data, and the provider receives them as they are.
    /// </summary>
    private void UpdateScale(double screenSize)
    {
        // First  determine values that we can't control. Like the data limits, and screen scale.
        _scaleProvider.CurrentDataMinimum = GetCurrentDataMinimum();
        _scaleProvider.CurrentDataMaximum = GetCurrentDataMaximum();
        _scaleProvider.CurrentHighPaddingPels = HighPadding;
        _scaleProvider.CurrentLowPaddingPels = LowPadding;
        _scaleProvider.AutoSize = AutoScale;
        // With AutoScale on, the provider's FixedMinimum is forced true. With AutoScale off, the
        // provider's FixedMinimum keeps whatever value it already held, because this control's
        // FixedMinimum property is not passed here.
        if (AutoScale)
            _scaleProvider.FixedMinimum = true;

        // Second these are the limits that have been specified by the UI, and which we can control.
        _scaleProvider.Minimum = ScaleMin;
        _scaleProvider.Maximum = ScaleMax;
        _scaleProvider.MajorTickInterval = MajorTickInterval;
        _scaleProvider.MinorTickInterval = MinorTickInterval;
        // The screen length is the control's height, since the axis runs vertically.
        _scaleProvider.CurrentScreenLength = screenSize;
        // A fixed label height of 12 is passed whatever TickLabelFontSize is set to.
        _scaleProvider.CurrentLabelHeight = 12;
        _scaleProvider.MajorTickFormat = MajorTickLabelFormat;
        _scaleProvider.MinorTickFormat = MinorTickLabelFormat;

        _scaleProvider.RecalculateTicks();
    }

    /// <summary>
    /// Chooses one of four geometries from alignment and inward or normal ticks. An alignment other
    /// than Left or Right draws nothing for the tick.
    /// </summary>
    protected void RenderTick(DrawingContext dc, double tickXCommon, BaseNumericTick tick)
    {
        // No ticks at all are to be rendered
        if (TickOrientation == TickOrientation.NoTicks)
            return;

        // Yeah we have to repeat ourselves here. But this method is called a good 1000 times or more per
        // each chart wthout the caching 1500 object allocations making the chart completely useless
        // to animation.
        if (AxisAlignment == AxisAlignment.Left && RenderInternalTicks)  // Axis is on left of control
        {
            // Inward ticks on a left axis point right, into the plot area.
            RenderLeftInternal(dc, tick, tickXCommon);
        }
        else if (AxisAlignment == AxisAlignment.Left && !RenderInternalTicks)
        {
            // Normal ticks on a left axis point left, toward the labels.
            RenderLeftNormal(dc, tick, tickXCommon);
        }
        else if (AxisAlignment == AxisAlignment.Right && RenderInternalTicks)
        {
            RenderRightInternal(dc, tick, tickXCommon);
        }
        else if (AxisAlignment == AxisAlignment.Right && !RenderInternalTicks)
        {
            RenderRightNormal(dc, tick, tickXCommon);
        }
    }

    /// <summary>
    /// Draws the tick from the anchor rightward by the major or minor length and right-aligns the
    /// label five units from the control's right edge. For example, with a width of 80 and a
    /// 20-wide label, the text starts at x = 55.
    /// </summary>
    private void RenderLeftInternal(DrawingContext dc, BaseNumericTick tick, double tickXCommon)
    {
        double tickLineStart = tickXCommon;
        double tickLineEnd = (tick is MajorNumericTick) ? tickLineStart + MajorTickLength : tickLineStart + MinorTickLength;
        // Converts the provider's bottom-up offset into WPF's top-down y. With a height of 300, an
        // offset of 100 gives y = 200.
        double tickYPos = ActualHeight - tick.CurrentScreenOffset;
        var textOrigin = new Point(ActualWidth - (CalculateLabelWidth(tick.RenderLabel) + TextGapLength), tickYPos);
        RenderTick(dc, tick, tickYPos, tickLineStart, tickLineEnd, textOrigin);
    }

    /// <summary>
    /// The tick runs left from the anchor by its length. The label is right-aligned against the
    /// room taken by the major tick length, the common padding and the text gap.
    /// </summary>
    private void RenderLeftNormal(DrawingContext dc, BaseNumericTick tick, double tickXCommon)
    {
        double tickLineStart = tickXCommon;
        double tickLineEnd = (tick is MajorNumericTick) ? tickLineStart - MajorTickLength : tickLineStart - MinorTickLength;
        double tickYPos = ActualHeight - tick.CurrentScreenOffset;
        // With a width of 80, a 20-wide label and a major length of 8, the text starts at 80 - (20
        // + 8 + 10 + 5) = 37, so its right edge is at 57.
        var textOrigin = new Point(ActualWidth - (CalculateLabelWidth(tick.RenderLabel) + MajorTickLength + XCommonPadding + TextGapLength),
                                                  tickYPos);
        // Passes the end before the start so the line is given left to right. The order does not
        // change the drawn segment.
        RenderTick(dc, tick, tickYPos, tickLineEnd, tickLineStart, textOrigin);
    }

    /// <summary>
    /// Inward ticks on a right axis start at negative x and end at the anchor, so they lie to the
    /// left of the control in the plot area. The label sits at x = 5 inside the control.
    /// </summary>
    private void RenderRightInternal(DrawingContext dc, BaseNumericTick tick, double tickXCommon)
    {
        double tickLineStart = (tick is MajorNumericTick) ? 0 - MajorTickLength : 0 - MinorTickLength;
        double tickLineEnd = tickXCommon;
        double tickYPos = ActualHeight - tick.CurrentScreenOffset;
        var textOrigin = new Point(TextGapLength, tickYPos);
        RenderTick(dc, tick, tickYPos, tickLineStart, tickLineEnd, textOrigin);
    }

    /// <summary>
    /// Normal ticks on a right axis run right from the anchor. Labels start past the major tick
    /// length plus the text gap, at x = 13 with the defaults.
    /// </summary>
    private void RenderRightNormal(DrawingContext dc, BaseNumericTick tick, double tickXCommon)
    {
        double tickLineStart = tickXCommon;
        double tickLineEnd = (tick is MajorNumericTick) ? tickLineStart + MajorTickLength : tickLineStart + MinorTickLength;
        double tickYPos = ActualHeight - tick.CurrentScreenOffset;
        var textOrigin = new Point(tickXCommon + MajorTickLength + TextGapLength, tickYPos);
        // Outside the designer, the tick start moves one unit left so the tick overlaps the axis
        // line. A major tick then runs from -1 to 8.
        if (!DesignerProperties.GetIsInDesignMode(this))
            tickLineStart--;
        RenderTick(dc, tick, tickYPos, tickLineStart, tickLineEnd, textOrigin);
    }

    /// <summary>
    /// Shared drawing step for every tick. It draws the horizontal tick mark with the pass's
    /// snapped pen width, then draws the label if there is one and records the widest label width
    /// seen so far.
    /// </summary>
    private void RenderTick(DrawingContext dc, BaseNumericTick tick, double tickLineYPos, double tickLineXFrom, double tickLineXTo, Point textPos)
    {
        double thickness = (tick is MajorNumericTick) ? CurrentMajorPenWidth : CurrentMinorPenWidth;
        dc.DrawLine(new Pen(LineBrush, thickness), new Point(tickLineXFrom, tickLineYPos), new Point(tickLineXTo, tickLineYPos));

        // Ticks with an empty label draw only the mark and leave WidestTickLabel unchanged.
        if (tick.RenderLabel.Length > 0)
        {
            // These text settings match CalculateLabelWidth, so the width measured for placement
            // equals the width drawn. FormattedText is given a fixed culture and the control's
            // current DPI.
            var typeFace = new Typeface(TickLabelFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            var formattedText = new FormattedText(tick.RenderLabel,
                                                  System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                                                  FlowDirection.LeftToRight,
                                                  typeFace,
                                                  TickLabelFontSize,
                                                  LineBrush,
                                                  VisualTreeHelper.GetDpi(this).PixelsPerDip);

            if (WidestTickLabel < formattedText.Width)
            {
                WidestTickLabel = formattedText.Width;
            }

            // Moves the text up by half its height so the label is centred vertically on the tick.
            // Point is a struct passed by value, so the caller's copy is unchanged.
            textPos.Y -= formattedText.Height / 2;
            dc.DrawText(formattedText, textPos);
        }
    }

    /// <summary>
    /// Measures a tick label with the same font, size and DPI used to draw it. The left-aligned
    /// geometries use this width to right-align labels. It runs once per tick on every render.
    /// </summary>
    private double CalculateLabelWidth(string label)
    {
        var typeFace = new Typeface(TickLabelFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
        var formattedText = new FormattedText(label,
                                              System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                                              FlowDirection.LeftToRight,
                                              typeFace,
                                              TickLabelFontSize,
                                              LineBrush,
                                              VisualTreeHelper.GetDpi(this).PixelsPerDip);
        return formattedText.Width;
    }

    private void RenderAxisLabel(DrawingContext dc)
    {
        // The title uses the base class's LabelFontName, the control's FontSize and LabelBrush,
        // not the tick-label font settings.
        var typeFace = new Typeface(LabelFontName, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
        var formattedText = new FormattedText(GetAxisLabel(),
                                              System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                                              FlowDirection.LeftToRight,
                                              typeFace,
                                              FontSize,
                                              LabelBrush,
                                              VisualTreeHelper.GetDpi(this).PixelsPerDip);
        // The title wraps within the control's height less the common padding, because after
        // rotation its width runs along the height. With a height of 300 the wrap width is 290.
        // Math.Max keeps the width from going negative on very short controls.
        formattedText.MaxTextWidth = Math.Max(0, ActualHeight - XCommonPadding);
        // Limits the title to 30 units of text height, which also limits how far it can reach
        // across the axis.
        formattedText.MaxTextHeight = 30;

        // Centre alignment within the wrap width places the title midway up the rotated span.
        formattedText.TextAlignment = TextAlignment.Center;

        // Needs the measured text height, and relies on WidestTickLabel from the tick pass just
        // completed.
        Point axisLabelOrigin = CalculateAxisLabelOrigin(formattedText.Height);

        // Edge mode is unset while the title is drawn and then restored to Aliased, the mode the
        // constructor sets for the tick lines.
        RenderOptions.SetEdgeMode(this, EdgeMode.Unspecified);

        //Draw axis label *its a bit clunky with the text rotation.*
        var transform = new RotateTransform(-90, axisLabelOrigin.X, axisLabelOrigin.Y);
        dc.PushTransform(transform);
        dc.DrawText(formattedText, axisLabelOrigin);
        dc.Pop();
        RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
    }

    /// <summary>
    /// Returns the unrotated origin for the title. The first coordinate is horizontal despite its
    /// variable's name, and the second is always the control's bottom edge. The four cases keep the
    /// title clear of the tick labels and tick marks on the side where they are drawn.
    /// </summary>
    private Point CalculateAxisLabelOrigin(double textHeight)
    {
        double axisLabelY = XCommonPadding;
        if (AxisAlignment == AxisAlignment.Left && RenderInternalTicks)  // Axis is on left of control
        {
            // For an inward left axis the tick marks sit outside the control, so only the widest
            // label, the title height and one padding are subtracted. With a width of 80, a widest
            // label of 20 and a title height of 14, x = 36.
            axisLabelY = ActualWidth - (WidestTickLabel + textHeight + XCommonPadding);
        }
        else if (AxisAlignment == AxisAlignment.Left && !RenderInternalTicks)
        {
            // For a normal left axis the longer tick and two paddings are also reserved. With a
            // width of 80, a widest label of 20, a title height of 14 and lengths of 8 and 6, x =
            // 80 - (20 + 14 + 8 + 20) = 18.
            axisLabelY = ActualWidth - (WidestTickLabel + textHeight + Math.Max(MinorTickLength, MajorTickLength) + (2 * XCommonPadding));
        }
        else if (AxisAlignment == AxisAlignment.Right && RenderInternalTicks)
        {
            // For an inward right axis the labels start at x = 5, so the title goes just past the
            // widest label plus one padding.
            axisLabelY = WidestTickLabel + XCommonPadding;
        }
        else if (AxisAlignment == AxisAlignment.Right && !RenderInternalTicks)
        {
            // For a normal right axis the title moves past the widest label, the longer tick and
            // two paddings. With a widest label of 20 and a major length of 8, x = 48.
            axisLabelY = WidestTickLabel + (2 * XCommonPadding) + Math.Max(MinorTickLength, MajorTickLength);
        }

        return new Point(axisLabelY, ActualHeight);
    }

    /// <summary>
    /// Despite its name this returns the height of the title text when it is set in the tick-label
    /// font and size, wrapped as described below.
    /// </summary>
    private double CalculateAxisLabelWidth(double maxHeight)
    {
        var typeFace = new Typeface(TickLabelFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
        var formattedText = new FormattedText(GetAxisLabel(),
                                              System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                                              FlowDirection.LeftToRight,
                                              typeFace,
                                              TickLabelFontSize,
                                              LineBrush,
                                              VisualTreeHelper.GetDpi(this).PixelsPerDip);
        formattedText.TextAlignment = TextAlignment.Center;
        // The wrap width is only applied for heights strictly between 5 and 1800. For a height of
        // 200 the title wraps at 195, and the returned height grows with each wrapped line. Other
        // heights measure the title on a single line.
        if (maxHeight > 5 && maxHeight < 1800)
            formattedText.MaxTextWidth = Math.Max(0, maxHeight - 5);

        return formattedText.Height;
    }

    /// <summary>
    /// Builds the title text. When AppendUnitsToLabel is set, the unit symbol is added in
    /// parentheses after the label, so a label of Pressure with a symbol of bar becomes "Pressure
    /// (bar)".
    /// </summary>
    internal string GetAxisLabel()
    {
        if (AppendUnitsToLabel)
            return Label + " (" + GetAxisUnitSymbol() + ")";
        return Label;
    }

    /// <summary>
    /// Returns an empty string when no unit of measure is set, and the unit's Symbol otherwise.
    /// </summary>
    private string GetAxisUnitSymbol()
    {
        if (UnitOfMeasure == null)
            return "";
        return UnitOfMeasure.Symbol;
    }

    /// <summary>
    /// Returns the smallest non-null minimum over all plots, or null when there are no plots. Plots
    /// that return null are skipped, and if none returns a value the starting sentinel survives and
    /// null is returned. For example, plot minimums of 3, null and -2 give -2.
    /// </summary>
    private double? GetCurrentDataMinimum()
    {
        if (Plots.Count == 0)
            return null;
        double currentMin = double.MaxValue;
        foreach (IPlot plot in Plots)
        {
            double? plotMin = plot.GetPlotDataMinimum();
            if (plotMin != null && plotMin < currentMin)
            {
                currentMin = (double)plotMin;
            }
        }
        // The sentinel check turns "no plot had data" into null, so the provider can tell a
        // missing range from a real value.
        return currentMin >= double.MaxValue ? null : (double?)currentMin;
    }

    /// <summary>
    /// Mirrors the minimum search, starting from double.MinValue, the most negative finite double.
    /// Plot maximums of 3, null and 7 give 7, and no usable maximum gives null.
    /// </summary>
    private double? GetCurrentDataMaximum()
    {
        if (Plots.Count == 0)
            return null;
        double currentMax = double.MinValue;
        foreach (IPlot plot in Plots)
        {
            double? plotMax = plot.GetPlotDataMaximum();
            if (plotMax != null && plotMax > currentMax)
            {
                currentMax = (double)plotMax;
            }
        }
        return currentMax <= double.MinValue ? null : (double?)currentMax;
    }

    /// <summary>
    /// The base class applies its common settings first. Numeric settings are then copied only when
    /// the definition is a NumericPlotDependentAxis, and any other definition gets the base
    /// settings alone.
    /// </summary>
    public override void SetAxisProperties<T>(T axis)
    {
        base.SetAxisProperties(axis);

        if (!(axis is NumericPlotDependentAxis axisDef))
        {
            return;
        }

        TickLabelFontSize = axisDef.FontSize;

        // Each assignment invalidates layout and rendering through the property metadata, and the
        // next OnRender passes the new values to the provider.
        AutoScale = axisDef.AutoScale;
        ScaleMax = axisDef.ScaleMax;
        ScaleMin = axisDef.ScaleMin;
        MajorTickInterval = axisDef.MajorTickInterval;
        MinorTickInterval = axisDef.MinorTickInterval;
        HighPadding = axisDef.HighPadding;
        LowPadding = axisDef.LowPadding;
    }

    #endregion Public
}
