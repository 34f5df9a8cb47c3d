using System.Runtime.Serialization;

namespace EcoConnectProductSvc.Models
{
    /// <summary>
    /// references a location
    /// </summary>
    [DataContract(Name = "location")]
    public class Location
    {
        [DataMember(Name = "lId")]
        public long LocationId { get; set; }

        [DataMember(Name = "isActive")]
        public bool IsActive { get; set; }

        /// <summary>
        /// External identifier for the location; Allows the client to use their id system to find these locations
        /// </summary>
        [DataMember(Name = "eId")]
        public string ExternalId { get; set; }

        /// <summary>
        /// official name of the location
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// long description of the location
        /// </summary>
        [DataMember(Name = "description")]
        public string Description { get; set; }

        /// <summary>
        /// short name or abbreviation
        /// </summary>
        [DataMember(Name = "shortName")]
        public string ShortName { get; set; }

        /// <summary>
        /// user preferred name of the location
        /// </summary>
        [DataMember(Name = "friendlyName")]
        public string FriendlyName { get; set; }

        [DataMember(Name = "lClass")]
        public string LocationClass { get; set; }

        [DataMember(Name = "latitude")]
        public double Latitude { get; set; }

        [DataMember(Name = "longitude")]
        public double Longitude { get; set; }
    }
}
