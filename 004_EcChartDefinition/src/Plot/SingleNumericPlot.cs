/*
 * Extends the numeric plot with what a plot bound to one data series needs: a label, a data source
 * key, a runtime data source object, and a line colour and thickness. The line colour is held as a
 * hex string for XML and as a WPF Color for the property grid, and each setter updates the other.
 * GetDataSourceKeys reports the single key, and BackupData and Rollback add the label, colour and
 * thickness to the base snapshot.
 */
using Dalveno.EcoConnect.EcoConnectFoundation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using System.Xml.Serialization;
using EcChartDefinition.DataSource;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace EcChartDefinition.Plot
{
    [Serializable]
    [XmlRoot(ElementName = "SingleNumericPlot")]
    public class SingleNumericPlot:NumericPlot
    {
        [Category("Display")]
        [DisplayName("Label")]
        [PropertyOrder(6)]
        [XmlAttribute("Label")]
        public string Label { get; set; }

        [Browsable(false)]
        [XmlAttribute("DataSourceKey")]
        public string DataSourceKey { get; set; }

        [NonSerialized]
        private Color _lineColor = PlotDefaultValue.WhiteColor;
        private string _lineColorInString = PlotDefaultValue.WhiteColorInString;
        // Backing variables for the properties
        private Color _lineColorBackup;
        private string _labelBackup;
        private Int64 _lineThicknessBackup;
        /// <summary>
        /// The resolved data source object is runtime state, left out here and through XmlIgnore on
        /// its property, so only DataSourceKey is saved for it.
        /// </summary>
        [NonSerialized]
        private ChartDataSource _dataSource;

        [Browsable(false)]
        [XmlAttribute("LineColour")]
        public string LineColour
        {
            get
            {
                return _lineColorInString;
            }
            set
            {
                // Null or empty text is ignored, so an empty LineColour attribute keeps the
                // current colour instead of being converted; unchanged text also returns, which
                // ends the round trip with the Color setter.
                if (_lineColorInString == value || string.IsNullOrEmpty(value))
                {
                    return;
                }
                _lineColorInString = value;
                LineColourInColor = _lineColorInString.ConvertToColor();
            }
        }

        [Category("Plot")]
        [DisplayName("Line Colour")]
        [PropertyOrder(1)]
        [XmlIgnore]
        public Color LineColourInColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                // Returning on an unchanged Color keeps an assignment of the current value from
                // converting the string again.
                if (_lineColor == value)
                {
                    return;
                }
                _lineColor = value;
                LineColour = _lineColor.ConvertToString();
            }
        }

        [Browsable(false)]
        [Category("Developer Settings")]
        [DisplayName("Data Source")]
        [PropertyOrder(1)]
        [XmlIgnore]
        [ExpandableObject]
        public ChartDataSource DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }

        [Category("Plot")]
        [DisplayName("Line Thickness")]
        [PropertyOrder(3)]
        [XmlAttribute("LineThickness")]
        public Int64 LineThickness { get; set; }

        public override List<string> GetDataSourceKeys()
        {
            // Always returns a one-item list; when DataSourceKey is null, that item is null.
            return new List<string>{DataSourceKey};
        }

        public override void BackupData()
        {
            base.BackupData();
            _lineColorBackup = LineColourInColor;
            _labelBackup = Label;
            _lineThicknessBackup = LineThickness;
        }

        public override void Rollback()
        {
            base.Rollback();
            // Restoring through LineColourInColor also rewrites the LineColour string.
            LineColourInColor = _lineColorBackup;
            Label = _labelBackup;
            LineThickness = _lineThicknessBackup;
        }
    }
}
