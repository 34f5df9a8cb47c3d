/*
 * Describes a chart's plot key: font, background, border, alignment and the per-plot entries in
 * PlotSampleItems. HAlignment and VAlignment together decide placement, and SimpleKeyPostion,
 * IsHorizontal and IsVertical are all derived from that pair and agree with each other. Only the
 * two alignment values need to be stored for the derived results to follow.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using EcChartDefinition.Resources;

namespace EcChartDefinition.Decorators
{
    [Serializable]
    [XmlRoot(ElementName = "PlotKey")]
    public class PlotKey : ChartVisual, FontProperties, Alignable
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

        [XmlAttribute(AttributeName = "HAlignment")]
        public HAlignmentType HAlignment { get; set; } = HAlignmentType.Right;

        [XmlAttribute(AttributeName = "VAlignment")]
        public VAlignmentType VAlignment { get; set; } = VAlignmentType.Center;

        [XmlAttribute(AttributeName = "Margin")]
        public string Margin { get; set; } = "0,0,0,0";

        [XmlAttribute(AttributeName = "OverlayOnChart")]
        public bool OverlayOnChart { get; set; } = true;

        /// <summary>
        /// Read-only and computed, so XmlSerializer does not write it. Only the four edge-centred
        /// combinations map to a position: the defaults Right and Center return Right, while a
        /// corner such as Left with Top falls through to None.
        /// </summary>
        public SimpleKeyPostion SimpleKeyPostion
        {
            get
            {
                if (HAlignment == HAlignmentType.Center && VAlignment == VAlignmentType.Top)
                {
                    return SimpleKeyPostion.Top;
                }
                else if (HAlignment == HAlignmentType.Center && VAlignment == VAlignmentType.Bottom)
                {
                    return SimpleKeyPostion.Bottom;
                }
                else if (HAlignment == HAlignmentType.Left && VAlignment == VAlignmentType.Center)
                {
                    return SimpleKeyPostion.Left;
                }
                else if (HAlignment == HAlignmentType.Right && VAlignment == VAlignmentType.Center)
                {
                    return SimpleKeyPostion.Right;
                }
                else
                {
                    return SimpleKeyPostion.None;
                }
            }
        }
        /// <summary>
        /// XmlSerializer writes this list as a PlotSampleItems element holding one PlotSampleItem
        /// element per entry; the initializer makes it start empty rather than null.
        /// </summary>
        [XmlArrayItem("PlotSampleItem", typeof(PlotSampleItem))]
        public List<PlotSampleItem> PlotSampleItems { get; set; } = new List<PlotSampleItem>();

        /// <summary>
        /// True exactly when SimpleKeyPostion would be Top or Bottom; corner and fully centred
        /// alignments give false here and in IsVertical.
        /// </summary>
        public bool IsHorizontal()
        {
            if ((HAlignment == HAlignmentType.Center && VAlignment == VAlignmentType.Top) ||
                (HAlignment == HAlignmentType.Center && VAlignment == VAlignmentType.Bottom))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True exactly when SimpleKeyPostion would be Left or Right, which includes the default
        /// Right and Center alignment.
        /// </summary>
        public bool IsVertical()
        {
            if ((HAlignment == HAlignmentType.Left && VAlignment == VAlignmentType.Center) ||
                (HAlignment == HAlignmentType.Right && VAlignment == VAlignmentType.Center))
            {
                return true;
            }
            return false;
        }
    }
}
