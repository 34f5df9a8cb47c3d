/*
 * Carries one request to perform a ProductAction on a product: the action, the product, optional
 * temporal settings, the name for the new view and free-form initialisation data.
 * DefaultProductActionService reads Action.ProductClass and InitialName from the request and
 * passes the whole item to the viewer module, which builds the view state from it.
 */
namespace Dalveno.EcoConnect2.ECCommonServices.ProductAction
{
    public class ProductActionItem
    {
        /// <summary>
        /// The action being performed.
        /// </summary>
        public ProductAction Action { get; set; }
        
        /// <summary>
        /// The ID of the product that the action is performed upon.
        /// </summary>
        public long ProductId { get; set; }

        /// <summary>
        /// Action can optionally contain temporal state.  Depending on the product and action
        /// the system will use whatever it deems appropriate.  The temporal settings guide the
        /// type of analysis that is run, or the time period viewed.  Generally, the other settings
        /// for the product will be 'ignored', but under certain circumstances the operation may
        /// modify the product state.  For example, when viewing a dynamically sourced point product
        /// it would be reasonable to assume that action applied to the product will open in the
        /// viewer a plot for the temporal range specified, whilst retaining the original product for
        /// presentation when necessary.
        /// </summary>
        public TemporalAction TemporalInfo { get; set; }
    
        /// <summary>
        /// When initialising a new instance, what should the initial name of it be as presented to the system
        /// </summary>
        public string InitialName { get; set; }

        /// <summary>
        /// Some providers operate on the basis of receiving initialisation data against the native product model
        /// also, or instead of, an ID.  This field allows data of any kind to be passed to a provider that can take advantage
        /// of it.
        /// </summary>
        public string InitialisationData { get; set; }

        /// <summary>
        /// ProductId, MyEcId and MyEcCatId are long values that stay 0 when the caller leaves them
        /// unset, so a reader cannot tell an unset id from an id of 0.
        /// </summary>
        public long MyEcId { get; set; }

        public long MyEcCatId { get; set; }
    }
}
