/*
 * Summarises a saved workspace for listing: its name, an optional server GUID, the local layout
 * id, the creator and the last update time. Every value is written as an XML attribute, so a
 * summary serialises to a single WorkspaceSummary element.
 */
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;
using System;
using System.Xml.Serialization;


namespace Dalveno.EcoConnect2.ECCommonServices.Model.Layouts
{
    [Serializable]
    [XmlRoot("WorkspaceSummary")]
	public class WorkspaceSummary
    {
        #region Properties
        
        /// <summary>
        /// XmlSerializer writes no attribute for a null string, so a null Name, Guid or
        /// CreatedByUser is simply missing from the XML.
        /// </summary>
        [XmlAttribute("Name")]
        public string Name { get; set; }

        /// <summary>
        /// The GUID for the workspace.  If it has one assigned, the instance was originally loaded from the server and should be synchronised.
        /// </summary>
        [XmlAttribute("Guid")]
        public string Guid { get; set; }

        /// <summary>
        /// Local layout id used by this client.
        /// </summary>
        [XmlAttribute("LayoutId")]
        public long LayoutId { get; set; }

        [XmlAttribute("CreatedByUser")]
        public string CreatedByUser { get; set; }

        [XmlAttribute("LastUpdateUtc")]
        public DateTime LastUpdateUtc { get; set; }

        #endregion
	}
}
