/*
 * Data contracts for a product's grass curing series: a product id plus a list of date and value
 * pairs, serialized under the keys "date" and "value".
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EcoConnectProductSvc.Models
{
    [DataContract(Name = "grasscuring")]
    public class GrassCuringModel
    {
        [DataMember(Name = "id")]
        public long ProductId { get; set; }

        [DataMember(Name = "data")]
        public List<GrassCuringData> Data { get; set; }
    }

    [DataContract(Name = "ObservedScalarTuple")]
    public class GrassCuringData
    {
        [DataMember(Name = "date")]
        public DateTime EffectiveDateTime { get; set; }
        [DataMember(Name = "value")]
        public double Value { get; set; }
    }
}
