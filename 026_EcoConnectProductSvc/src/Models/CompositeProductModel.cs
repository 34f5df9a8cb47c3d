/*
 * Serializes a product summary together with the product data entries it contains, under the key
 * "contains".
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EcoConnectProductSvc.Models
{
    [DataContract(Name = "compositeProductData")]
    public class CompositeProductModel : ProductSummaryBasicData
    {
        [DataMember(Name = "contains")]
        public List<ProductData> ProductContains { get; set; }
    }
}
