/*
 * Holds the optional time settings that travel with a ProductActionItem: whether defaults were
 * used, a validity start and end, and an analysis start. Each value is marked as an XML element
 * under a TemporalAction root, which suits XmlSerializer as used in SerializableProperties.
 */
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using System;
using System.Xml.Serialization;

namespace Dalveno.EcoConnect2.ECCommonServices.ProductAction
{
    [Serializable]
    [XmlRoot("TemporalAction")]
	public class TemporalAction
    {
        #region Member variables

        /// <summary>
        /// Defaults to true, so a new instance reports default settings until a caller sets it to
        /// false. The nullable dates stay null until set.
        /// </summary>
        private bool _defaultSettings = true;

        #endregion

        #region Properties

        /// <summary>
        /// Indicates whether the action invoked used the default settings or whether the temporal action information is valid.
        /// </summary>
        [XmlElement]
        public bool DefaultSettings
        {
            get { return _defaultSettings; }
            set { _defaultSettings = value; }
        }

		/// <summary>
        /// Start of the validity period requested in the temporal action.
		/// </summary>
        [XmlElement]
        public DateTime? ValidityStart { get; set; }

		/// <summary>
        /// End of the validity period requested in the temporal action.
		/// </summary>
        [XmlElement]
        public DateTime? ValidityEnd { get; set; }

        /// <summary>
        /// For analysis actions. Returned by the analysis API.
        /// </summary>
        [XmlElement]
        public DateTime? AnalysisStart { get; set; }
        #endregion

	}
}
