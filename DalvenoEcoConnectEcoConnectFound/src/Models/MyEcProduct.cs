/*
 * A product saved to My EcoConnect: its category, name, description, viewer class and the text
 * that initialises it, and the product it was made from, if any.
 */
namespace Dalveno.EcoConnect.EcoConnectFoundation.Models
{
    public class MyEcProduct
    {
        public long MyEcProductId { get; set; }

        public long CategoryId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ObjectClass { get; set; }

        public string ProductInitialisationData { get; set; }

        public long? SourceProductId { get; set; }
    }
}
