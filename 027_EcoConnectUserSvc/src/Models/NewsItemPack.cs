/*
 * Holds one news item returned by the news endpoint. Json.NET honours the DataContract and
 * DataMember attributes, so each property is filled from the JSON key named in its DataMember.
 */
using System;
using System.Runtime.Serialization;

namespace EcoConnectUserSvc.Models
{
    [DataContract]
    public class NewsItemPack
    {
        [DataMember(Name = "id")]
        public long NewsId { get; set; }

        [DataMember(Name = "headline")]
        public string Headline { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "earliestFromDate")]
        public DateTime EarliestFromDate { get; set; }

        [DataMember(Name = "latestToDate")]
        public DateTime LatestToDate { get; set; }

        [DataMember(Name = "public")]
        public bool IsPublic { get; set; }
    }
}
