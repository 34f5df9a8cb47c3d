/*
 * A panel contract exposing one settable list of ProductActionKey values that narrows the actions
 * it offers.
 */
using System.Collections.Generic;

namespace Dalveno.EcoConnect2.ECCommonServices.ProductAction
{
    public interface IActionPanel
    {
        ///<summary>
        /// Allows the panel to filter out the actions to allow as only one action can run at any one time
        ///</summary>
        List<ProductActionKey> FilterActions { get; set; }
    }
}
