/*
 * Adds an ignore tolerance to the common plot settings and carries it through the BackupData and
 * Rollback chain.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace EcChartDefinition.Plot
{
    [Serializable]
    [XmlRoot(ElementName = "NumericPlot")]
    public class NumericPlot : Plot
    {
        /// <summary>
        /// Defaults to NaN, so a plot whose XML omits IgnoreTolerance keeps NaN rather than zero.
        /// </summary>
        [Category("Display")]
        [DisplayName("Ignore Tolerance")]
        [PropertyOrder(7)]
        [XmlAttribute("IgnoreTolerance")]
        public double IgnoreTolerance { get; set; } = double.NaN;

        // Backing variables for the properties
        private double _ignoreToleranceBackup;

        public override void BackupData()
        {
            base.BackupData();
            _ignoreToleranceBackup = IgnoreTolerance;
        }

        public override void Rollback()
        {
            base.Rollback();
            IgnoreTolerance = _ignoreToleranceBackup;
        }
    }

   
}
