/*
 * Links a product summary to its sort position and mnemonic within a composite.
 */
namespace Dalveno.EcoConnect2.ECCommonProduct.Model
{
    public class ContainedProduct
    {
        public long SortIndex { get; set; }

        public string Mnemonic { get; set; }

        public ProductSummary Summary { get; set; }
    }
}
