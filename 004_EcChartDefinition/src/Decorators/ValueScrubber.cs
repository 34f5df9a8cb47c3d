/*
 * Describes a value scrubber overlay: its font, background and border, the index line's colour,
 * thickness and style, how and where it activates, and the plot entries it lists. PlotSampleItem,
 * the entry type used by both this class and PlotKey, names a plot by its key string and carries
 * per-entry display switches.
 */
using EcChartDefinition.Resources;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EcChartDefinition.Decorators
{
    [Serializable]
    [XmlRoot(ElementName = "ValueScrubber")]
    public class ValueScrubber : ChartVisual
    {
        [XmlAttribute(AttributeName = "FontStyleKey")]
        public string FontStyleKey { get; set; } = "";

        [XmlAttribute(AttributeName = "FontName")]
        public string FontName { get; set; } = "Segoe UI";

        [XmlAttribute(AttributeName = "FontSize")]
        public long FontSize { get; set; } = 11;

        [XmlAttribute(AttributeName = "FontColour")]
        public string FontColour { get; set; } = "#FFFFFFFF";

        [XmlAttribute(AttributeName = "Background")]
        public string Background { get; set; } = "#22000000";

        [XmlAttribute(AttributeName = "BorderBrush")]
        public string BorderBrush { get; set; } = "#00FFFFFF";

        [XmlAttribute(AttributeName = "BorderThickness")]
        public long BorderThickness { get; set; } = 1;

        [XmlAttribute(AttributeName = "AutoPopulate")]
        public bool AutoPopulate { get; set; } = true;

        [XmlAttribute(AttributeName = "FontWeight")]
        public FontWeightType FontWeight { get; set; }

        /// <summary>
        /// These attribute strings are what existing XML is matched against, so renaming a property
        /// keeps old files loading only if its AttributeName string stays the same.
        /// </summary>
        [XmlAttribute(AttributeName = "ActiviationPosition")]
        public ScrubberActiviationPositionType ActiviationPosition { get; set; }

        [XmlArrayItem("PlotSampleItem", typeof(PlotSampleItem))]
        public List<PlotSampleItem> PlotSampleItems { get; set; } = new List<PlotSampleItem>();

        /// <summary>
        /// A double, unlike the long sizes and thicknesses around it, so fractional offsets survive
        /// serialisation; it defaults to 10.
        /// </summary>
        [XmlAttribute(AttributeName = "ActiviationOffset")]
        public double ActiviationOffset { get; set; } = 10;

        [XmlAttribute(AttributeName = "IndexColour")]
        public string IndexColour { get; set; } = "#FF000000";

        [XmlAttribute(AttributeName = "IndexThickness")]
        public long IndexThickness { get; set; } = 1;

        [XmlAttribute(AttributeName = "IndexLineType")]
        public LineStyleType IndexLineType { get; set; } = LineStyleType.DotDash;

        [XmlAttribute(AttributeName = "ValueScrubberMode")]
        public ScrubberActiviationModeType ValueScrubberMode { get; set; } = ScrubberActiviationModeType.ShowAll;
    }

    /// <summary>
    /// Serialisable entry with no XmlRoot, used as the array item type of both
    /// PlotKey.PlotSampleItems and ValueScrubber.PlotSampleItems. LabelOverride has no default, so
    /// it stays null and XmlSerializer omits that attribute until it is set.
    /// </summary>
    public class PlotSampleItem
    {
        [XmlAttribute(AttributeName = "PlotKey")]
        public string PlotKey { get; set; }

        [XmlAttribute(AttributeName = "LabelOverride")]
        public string LabelOverride { get; set; }

        [XmlAttribute(AttributeName = "FontColour")]
        public string FontColour { get; set; } = "#FFFFFFFF";

        [XmlAttribute(AttributeName = "ShowSample")]
        public bool ShowSample { get; set; } = true;

        [XmlAttribute(AttributeName = "ShowUnits")]
        public bool ShowUnits { get; set; } = true;
    }
}
