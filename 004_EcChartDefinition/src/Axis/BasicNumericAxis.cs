/*
 * Extends the dependent axis with a numeric scale range, top and bottom padding, and two tick
 * settings hidden from the property grid, all stored as XML attributes. The defaults give a 0 to
 * 100 scale with padding of 3 at each end. BackupData and Rollback add the scale and padding
 * values to the inherited snapshot, calling the base class first.
 */
using System;
using System.ComponentModel;

namespace EcChartDefinition.Axis
{
    [Serializable]
    [System.Xml.Serialization.XmlRoot(ElementName = "BasicNumericAxis")]
    public class BasicNumericAxis : DependentAxis
    {
        /// <summary>
        /// Browsable(false) keeps both tick settings out of the grid even though they carry a grid
        /// category and order; they still persist to XML.
        /// </summary>
        [Browsable(false)]
        [Category("Developer Settings")]
        [DisplayName("Tick Orientation")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(3)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "TickOrientation")]
        public Resources.TickPositionType TickOrientation
        {
            get;
            set;
        }

        [Browsable(false)]
        [Category("Developer Settings")]
        [DisplayName("Use Internal Tick Marks")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(4)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "InternalTickMarks")]
        public bool InternalTickMarks
        {
            get;
            set;
        } = true;

        [Category("Scale")]
        [DisplayName("Scale Minimum")]
        [ReadOnly(false)]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(2)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "ScaleMin")]
        public double ScaleMin
        {
            get;
            set;
        }

        [Category("Scale")]
        [DisplayName("Scale Maximum")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(3)]
        [ReadOnly(false)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "ScaleMax")]
        public double ScaleMax
        {
            get;
            set;
        } = 100;

        /// <summary>
        /// Shown as Top Padding but written to XML as HighPadding; Bottom Padding and LowPadding
        /// below are split the same way.
        /// </summary>
        [Category("Display")]
        [DisplayName("Top Padding")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(3)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "HighPadding")]
        public int HighPadding
        {
            get;
            set;
        } = 3;


        [Category("Display")]
        [DisplayName("Bottom Padding")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(4)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "LowPadding")]
        public int LowPadding
        {
            get;
            set;
        } = 3;

        /// <summary>
        /// Snapshot of the scale and padding only; the tick settings are not included, so Rollback
        /// leaves them as edited.
        /// </summary>
        private double _scaleMinBackup;
        private double _scaleMaxBackup;
        private int _highPaddingBackup;
        private int _lowPaddingBackup;

        public override void BackupData()
        {
            base.BackupData();

            _highPaddingBackup = HighPadding;
            _lowPaddingBackup = LowPadding;
            _scaleMaxBackup = ScaleMax;
            _scaleMinBackup = ScaleMin;
        }

        /// <summary>
        /// ScaleMin and ScaleMax are plain auto-properties, so the order in which they are restored
        /// has no side effects.
        /// </summary>
        public override void Rollback()
        {
            base.Rollback();

            HighPadding = _highPaddingBackup;
            LowPadding = _lowPaddingBackup;
            ScaleMin = _scaleMinBackup;
            ScaleMax = _scaleMaxBackup;
        }
    }
}
