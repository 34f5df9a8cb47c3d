/*
 * A plain record that ties a named product to an owner party, a category and a source product. It
 * also holds a class name, initialisation text and the usernames that created and last changed the
 * record.
 */
namespace Dalveno.EcoConnect2.ECCommonProduct.Model
{
    public class MyEcProductInfo
    {
        public long MyEcProductId { get; set; }

        public long OwnerPartyId { get; set; }

        public long CategoryId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ObjectClass { get; set; }

        public string ProductInitialisationData { get; set; }

        public long SourceProductId { get; set; }

        public string CreatedByUsername { get; set; }

        public string LastModByUsername { get; set; }
    }
}
