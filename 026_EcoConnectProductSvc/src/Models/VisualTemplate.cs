/*
 * Internal data contract for a visual template, carrying an id, a description, the template text
 * and its last update as a string.
 */
using System.Runtime.Serialization;

namespace EcoConnectProductSvc.Models
{
    [DataContract(Name = "visual-template")]
    internal class VisualTemplate
    {
        [DataMember(Name = "visualId")]
        public long VisualId { get; set; }

        [DataMember(Name = "desc")]
        public string Description { get; set; }

        [DataMember(Name = "template")]
        public string Template { get; set; }

        [DataMember(Name = "update")]
        public string LastUpdate { get; set; }

        /// <summary>
        /// New instances start with version "1".
        /// </summary>
        [DataMember(Name = "version")]
        public string Version { get; set; } = "1";
    }
}
