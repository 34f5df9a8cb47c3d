/*
 * The identity of a product that every product data payload carries: its id, external id and
 * product class as the server sends them, and the number format the client shows its values in.
 */
using System.Runtime.Serialization;

namespace EcoConnectProductSvc.Models
{
    [DataContract]
    public class ProductSummaryBasicData
    {
        [DataMember(Name = "productId")]
        public long ProductId { get; set; }

        [DataMember(Name = "externalProductId")]
        public string ExternalProductId { get; set; }

        [DataMember(Name = "productClass")]
        public string ProductClass { get; set; }

        public string ValueFormat { get; set; }
    }
}
