/*
 * Describes an opacity plot: a SwatchPlot with a solid fill colour and a value range given by
 * MinimumValue and MaximumValue. As in the other plots, the fill colour is kept both as a hex
 * string for XML and as a WPF Color for the property grid, and each setter updates the other.
 * BackupData and Rollback add the colour and the range to the snapshot the base classes take.
 */
using Dalveno.EcoConnect.EcoConnectFoundation;
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace EcChartDefinition.Plot
{
    [Serializable]
    [XmlRoot(ElementName = "OpacityPlot")]
    [DisplayName("Opacity Plot")]
    public class OpacityPlot : SwatchPlot
    {
        /// <summary>
        /// Here the Color field is the one kept by binary serialization and the string field is
        /// marked NonSerialized; XML still uses the string attribute.
        /// </summary>
        private Color _solidFillColourInColor = PlotDefaultValue.WhiteColor;
        [NonSerialized]  
        private string _solidFillColorInString = PlotDefaultValue.WhiteColorInString;
        private Color _solidFillColorBackup;

        [Browsable(false)]
        [XmlAttribute("SolidFillColour")]
        public string SolidFillColour
        {
            get
            {
                return _solidFillColorInString;
            }
            set
            {
                // Returning on unchanged text stops the round trip when the Color setter writes
                // the converted string back in.
                if (_solidFillColorInString == value)
                {
                    return;
                }
                _solidFillColorInString = value;
                SolidFillColourInColor = _solidFillColorInString.ConvertToColor();
            }
        }

        [Category("Plot")]
        [DisplayName("Solid Fill Colour")]
        [PropertyOrder(4)]
        [XmlIgnore]
        public Color SolidFillColourInColor
        {
            get
            {
                return _solidFillColourInColor;
            }
            set
            {
                // Returning on an unchanged Color keeps an assignment of the current value from
                // converting the string again.
                if (_solidFillColourInColor == value)
                {
                    return;
                }
                _solidFillColourInColor = value;
                SolidFillColour = _solidFillColourInColor.ConvertToString();
            }
        }

        /// <summary>
        /// With no XML attributes the range is 0 to 100, because MinimumValue keeps the double
        /// default of zero.
        /// </summary>
        [Category("Plot")]
        [DisplayName("Maximum Value")]
        [PropertyOrder(8)]
        [XmlAttribute("MaximumValue")]
        public double MaximumValue { get; set; } = 100;

        [Category("Plot")]
        [DisplayName("Minimum Value")]
        [PropertyOrder(7)]
        [XmlAttribute("MinimumValue")]
        public double MinimumValue { get; set; }
        
        // Backing variables for the properties
        private double _minValueBackup;
        private double _maxValueBackup;

        public override void BackupData()
        {
            base.BackupData();
            _solidFillColorBackup = SolidFillColourInColor;
            _maxValueBackup = MaximumValue;
            _minValueBackup = MinimumValue;
        }

        public override void Rollback()
        {
            // The base rollback runs before the colour and range are restored; restoring through
            // SolidFillColourInColor also refreshes the SolidFillColour string.
            base.Rollback();
            SolidFillColourInColor = _solidFillColorBackup;
            MaximumValue = _maxValueBackup;
            MinimumValue = _minValueBackup;
        }
    }
}
