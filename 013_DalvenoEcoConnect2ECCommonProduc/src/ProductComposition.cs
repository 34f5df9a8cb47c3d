/*
 * One link in a composite product. It ties the composite's id to a contained product's id at a
 * given position, using the wire names id, contId and index.
 */
using System.Runtime.Serialization;

namespace Dalveno.EcoConnect2.ECCommonProduct.Model
{
    [DataContract(Name = "composite")]
    public class ProductComposition
    {
        [DataMember(Name = "id")]
        public long CompositeId { get; set; }

        [DataMember(Name = "index")]
        public int Index { get; set; }

        [DataMember(Name = "contId")]
        public long ContainedId { get; set; }

        [DataMember(Name = "mnemonic")]
        public string Mnemonic { get; set; }

        public ProductComposition()
        {
        }

        /// <summary>
        /// Leaves Mnemonic null; it must be set separately when needed.
        /// </summary>
        public ProductComposition(long compositeId, long containedId, int index)
        {
            Index = index;
            CompositeId = compositeId;
            ContainedId = containedId;
        }
    }
}
