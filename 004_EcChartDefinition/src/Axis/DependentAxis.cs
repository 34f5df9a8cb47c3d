/*
 * Base for axes that plots are drawn against, saved as XML attributes by XmlSerializer and edited
 * through an Xceed WPF property grid. The line colour is kept twice, as a string for XML and as a
 * Color for the grid, and each setter updates the other. Quantity and unit are stored by name and
 * resolved only when read. FindPlots returns nothing here, and subclasses override it with their
 * own plot lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using CommonElements.UnitOfMeasure;
using CommonElements.UnitOfMeasure.Unit;
using Dalveno.EcoConnect.EcoConnectFoundation;

namespace EcChartDefinition.Axis
{
    [Serializable]
    [System.Xml.Serialization.XmlRoot(ElementName = "DependentAxis")]
    public class DependentAxis : BasicAxis
    {
        private string _lineColorInString = Plot.PlotDefaultValue.WhiteColorInString;

        /// <summary>
        /// NonSerialized keeps the Color out of binary serialization, so only the string form is
        /// stored; both fields start as white.
        /// </summary>
        [NonSerialized]
        private Color _lineColor = Plot.PlotDefaultValue.WhiteColor;

        [Category("Label")]
        [DisplayName("Label")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(1)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Label")]
        public string Label { get; set; }

        [Category("Label")]
        [DisplayName("Append Units To Label")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(6)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "AppendUnitsToLabel")]
        public bool AppendUnitsToLabel { get; set; }

        [Browsable(false)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "AxisAlignment")]
        public Resources.AxisPositionType AxisAlignment { get; set; }

        [Browsable(false)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "LineColour")]
        public string LineColour
        {
            get => _lineColorInString;
            set
            {
                // Setting either colour property calls the other's setter, which sets this one
                // back with the converted value. The recursion stops once that value equals the
                // stored one.
                if (_lineColorInString == value)
                {
                    return;
                }
                _lineColorInString = value;
                LineColourInColor = _lineColorInString.ConvertToColor();
            }
        }

        [Category("Display")]
        [DisplayName("Line Colour")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(1)]
        [System.Xml.Serialization.XmlIgnore]
        public Color LineColourInColor
        {
            get => _lineColor;
            set
            {
                if (_lineColor == value)
                {
                    return;
                }
                _lineColor = value;
                LineColour = _lineColor.ConvertToString();
            }
        }

        // quantity name, for Quantities.FindByName
        [Browsable(false)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Quantity")]
        public string Quantity { get; set; }

        // unit XML name, for UnitHelper.FindUnitByXmlName
        [Browsable(false)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "UnitOfMeasure")]
        public string UnitOfMeasure { get; set; }

        /// <summary>
        /// Looked up again from the UnitOfMeasure string on every read, not cached.
        /// </summary>
        [Browsable(false)]
        [System.Xml.Serialization.XmlIgnore]
        public IUnit UnitOfMeasureInUnit => UnitHelper.FindUnitByXmlName(UnitOfMeasure);

        // the plots drawn against this axis (plimsol lines aside)
        public virtual IEnumerable<Plot.Plot> FindPlots()
        {
            return Enumerable.Empty<Plot.Plot>();
        }
    }
}
