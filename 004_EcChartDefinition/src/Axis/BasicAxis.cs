/*
 * Holds an axis's label font settings and writes them to XML as attributes, while a property grid
 * edits typed versions. Font name and colour each exist twice: a string that XmlSerializer writes
 * and a WPF FontFamily or Color that the grid shows. Paired setters keep each pair in step.
 * BackupData adds the editable font values to ChartVisual's own snapshot so that Rollback can put
 * them back.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using Dalveno.EcoConnect.EcoConnectFoundation;

namespace EcChartDefinition.Axis
{
    [Serializable]
    [System.Xml.Serialization.XmlRoot(ElementName = "BasicAxis")]
    public class BasicAxis : ChartVisual, Resources.FontProperties
    {
        /// <summary>
        /// String form of the label colour that reaches XML; the NonSerialized Color field below
        /// mirrors it for the grid.
        /// </summary>
        private string _fontColorInString = Plot.PlotDefaultValue.WhiteColorInString;

        [NonSerialized]
        private Color _fontColor = Plot.PlotDefaultValue.WhiteColor;

        private string _fontName = "Segoe UI";

        [NonSerialized]
        private FontFamily _fontFamily = new FontFamily("Segoe UI");

        [Browsable(false)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "FontStyleKey")]
        public string FontStyleKey
        {
            get;
            set;
        } = "";

        [Category("Label")]
        [DisplayName("Label Font Size")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(4)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "FontSize")]
        public long FontSize
        {
            get;
            set;
        } = 11;

        [Browsable(false)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "FontName")]
        public string FontName
        {
            get => _fontName;
            // Setting the name creates a matching FontFamily, and that setter writes the name
            // back; the equality checks in both setters end the exchange once the two agree, so
            // neither recurses forever.
            set
            {
                if (_fontName == value)
                {
                    return;
                }

                _fontName = value;
                FontFamily = new FontFamily(_fontName);
            }
        }

        [Category("Label")]
        [DisplayName("Label Font")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(3)]
        [System.Xml.Serialization.XmlIgnore]
        public FontFamily FontFamily
        {
            get => _fontFamily;
            set
            {
                if (_fontFamily.Equals(value))
                {
                    return;
                }

                _fontFamily = value;
                FontName = _fontFamily.ToString();
            }
        }

        [Category("Label")]
        [DisplayName("Label Font Weight")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(5)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "FontWeight")]
        public Resources.FontWeightType FontWeight
        {
            get;
            set;
        }

        [Browsable(false)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "FontColour")]
        public string FontColour
        {
            get => _fontColorInString;
            set
            {
                if (_fontColorInString == value)
                {
                    return;
                }
                _fontColorInString = value;

                FontColourInColor = _fontColorInString.ConvertToColor();
            }
        }

        [Category("Label")]
        [DisplayName("Label Colour")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(2)]
        [System.Xml.Serialization.XmlIgnore]
        public Color FontColourInColor
        {
            get => _fontColor;
            // Same two-way exchange as the font pair: the colour is turned into text for
            // FontColour, whose setter converts it back and stops once the values match.
            set
            {
                if (_fontColor == value)
                {
                    return;
                }
                _fontColor = value;
                FontColour = ((Color)_fontColor).ConvertToString();
            }
        }

        /// <summary>
        /// Snapshot taken by BackupData. The string forms are not stored, because restoring the
        /// typed values rewrites FontName and FontColour through the paired setters. FontStyleKey
        /// is not part of the snapshot.
        /// </summary>
        private Color _fontColorBackup;
        private FontFamily _fontFamilyBackup;
        private long _fontSizeBackup;
        private Resources.FontWeightType _fontWeightBackup;

        /// <summary>
        /// Calls the base snapshot first, so ChartVisual's values are captured along with the four
        /// font values.
        /// </summary>
        public override void BackupData()
        {
            base.BackupData();

            _fontColorBackup = FontColourInColor;
            _fontSizeBackup = FontSize;
            _fontFamilyBackup = FontFamily;
            _fontWeightBackup = FontWeight;
        }

        /// <summary>
        /// Restores the values from the last BackupData call, which must have run first since the
        /// backup fields start at their defaults.
        /// </summary>
        public override void Rollback()
        {
            base.Rollback();

            FontColourInColor = _fontColorBackup;
            FontSize = _fontSizeBackup;
            FontFamily = _fontFamilyBackup;
            FontWeight = _fontWeightBackup;
        }
    }
}
