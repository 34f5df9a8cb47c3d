/*
 * Enums used by chart definitions, with member names matching the text that the XML attributes
 * carry. Members without an explicit value are numbered from zero in declaration order, so
 * reordering them or inserting one changes their numbers. The zero member, usually the first, is
 * what default gives.
 */
namespace EcChartDefinition.Resources
{
    // Members with equal values are one setting under the names different parts use.
    // XML is written with the first name and read back under any of them.

    public enum AccumulationIntervalModeType
    {
        Divisor = 0,
        DIVISOR = Divisor,
        RoundUp = 1,
        /// <summary>
        /// ACCMULATE_UP is another name for RoundUp; Summary and Seconds have no other names.
        /// </summary>
        ACCMULATE_UP = RoundUp,
        Summary = 2,
        Seconds = 3
    }

    /// <summary>
    /// Numbered 0 to 3 in declaration order.
    /// </summary>
    public enum ArithemeticOpType
    {
        Addition,
        Subtraction,
        Multiplication,
        Division
    }

    public enum AxisPositionType
    {
        LeftOuter = 0,
        LeftInner = 1,
        /// <summary>
        /// Left and Right name the inner positions, so Left equals LeftInner and never LeftOuter.
        /// </summary>
        Left = LeftInner,
        RightInner = 2,
        Right = RightInner,
        RightOuter = 3,
        Bottom = 4
    }

    public enum ChartDisplayModeType
    {
        GraphView,
        TableView
    }

    public enum CommonAxisType
    {
        Linear,
        Climatology
    }

    public enum ComparisonType
    {
        LT = 0,
        LessThan = LT,
        GTE = 1,
        GreaterThanOrEqual = GTE
    }

    public enum FontDirectionType
    {
        Horizontal,
        Vertical
    }

    public enum FontWeightType
    {
        Normal,
        Bold
    }

    public enum HAlignmentType
    {
        Left,
        Center,
        Right
    }

    public enum VAlignmentType
    {
        Top,
        Center,
        Bottom
    }

    public enum HemisphereType
    {
        /// <summary>
        /// Southern is zero, so an unset hemisphere reads as Southern.
        /// </summary>
        Southern = 0,
        SH = Southern,
        Northern = 1,
        NH = Northern
    }

    public enum LineStyleType
    {
        Solid = 0,
        Dot = 1,
        Dash = 2,
        DotDash = 3,
        /// <summary>
        /// DashDot and DotDash are one style, value 3.
        /// </summary>
        DashDot = DotDash
    }

    public enum MarkerStyleType
    {
        Circle = 0,
        Square = 1,
        Triangle = 2,
        UpPointingTriangle = Triangle,
        InvertedTriangle = 3,
        DownPointingTriangle = InvertedTriangle
    }

    public enum PlimsolLineShadingType
    {
        /// <summary>
        /// None is zero, and each shaded side has three names.
        /// </summary>
        None = 0,
        Above = 1,
        ShadeAboveLine = Above,
        NormalRangeAbove = Above,
        Below = 2,
        ShadeBelowLine = Below,
        NormalRangeBelow = Below
    }

    public enum RangeLabelPointType
    {
        /// <summary>
        /// Max is the only label point.
        /// </summary>
        Max
    }

    public enum RelativeOrAbsoluteDateType
    {
        Absolute,
        Relative
    }

    public enum ScrubberActiviationModeType
    {
        ShowAll,
        AlwaysActive,
        AlwaysActiveSingle
    }

    public enum ScrubberActiviationPositionType
    {
        Top,
        Bottom
    }

    public enum SimpleKeyPostion
    {
        None,
        Top,
        Bottom,
        Left,
        Right
    }

    public enum ThinningCalculationMethod
    {
        Mean,
        Median,
        Max,
        Min
    }

    public enum ThinningType
    {
        /// <summary>
        /// Each alias shares a value with a mode: reading ByTimeInterval gives Statistical, and
        /// reading ByDistance gives Auto.
        /// </summary>
        Sequential = 0,
        ByFrequency = Sequential,
        Statistical = 1,
        ByTimeInterval = Statistical,
        Auto = 2,
        ByDistance = Auto
    }

    public enum TickPositionType
    {
        /// <summary>
        /// Incoming is the same value as Inside.
        /// </summary>
        Outside = 0,
        Inside = 1,
        Incoming = Inside
    }

    public enum ValidityTimePointType
    {
        // the validity time at the start of the segment
        PlotVtVsStartTime = 0,
        /// <summary>
        /// Mid has four names and Right has three, counting the capitalised CENTRE and RIGHT.
        /// </summary>
        Mid = 1,
        Middle = Mid,
        MidPoint = Mid,
        CENTRE = Mid,
        Right = 2,
        End = Right,
        RIGHT = Right
    }

    public enum VectorPlotDirectionType
    {
        Meteorological
    }

    public enum VectorPlotRotateType
    {
        Tail,
        Middle,
        Tip
    }

    public enum VectorPlotType
    {
        /// <summary>
        /// LabelledPointer reads as Pointer; ScaledArrow is 2.
        /// </summary>
        WindBarb = 0,
        Pointer = 1,
        LabelledPointer = Pointer,
        ScaledArrow = 2
    }

    public enum VisibilityGroupSelectorType
    {
        RadioButton,
        CheckBox
    }

    public enum VisibilityType
    {
        Visible,
        Hidden
    }
}
