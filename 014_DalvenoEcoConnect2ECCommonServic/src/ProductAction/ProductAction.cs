/*
 * Describes one user-facing operation on a product class: the class it applies to, a
 * ProductActionKey that tells clients what it does, and the hint, label and icon used to show it.
 * Instances are grouped per class in ProductClassRegistryEntry.Actions.
 */
namespace Dalveno.EcoConnect2.ECCommonServices.ProductAction
{
    public class ProductAction
    {
		/// <summary>
		/// The class of product this action can be performed upon.
		/// </summary>
		public string ProductClass { get; set; }

        /// <summary>
        /// Clients can know what this action means / does through a well defined key.
        /// </summary>
        public ProductActionKey ActionKey { get; set; }

		/// <summary>
		/// The hint to show in the UI for this action.
		/// </summary>
		public string Hint { get; set; }

		/// <summary>
		/// The short friendly label to name the action on a button or menu item.
		/// </summary>
		public string Label { get; set; }
        
        /// <summary>
        /// The URL to an icon resource that can be contextually shown for this product class.
        /// </summary>
        public string IconSource { get; set; }
    }
}
