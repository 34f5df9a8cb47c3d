/*
 * Records, for one document pane in a saved layout, the pane name, the product id and product
 * class shown there, and the window title. These are copied out of the layout so they can be read
 * without parsing it.
 */
using System.Linq;

namespace Dalveno.EcoConnect2.ECCommonServices.Model.Layouts
{
    /// <summary>
    /// Nothing here sets defaults, so a pane without a product has ProductId 0 and a null Hint.
    /// </summary>
    public class DocPaneContentMapping
    {
        /// <summary>
        /// In the saved layout, the name of the pane in the doc group.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// For pane instances that show a product
        /// Denormalised - contains the product id of the product associated with this instance
        /// a product can be shown in multiple instances in the layout also
        /// </summary>
        public long ProductId { get; set; }

        /// <summary>
        /// For pane instances that can show a product
        /// Denormalised - contains the product class of the product associated with this instance
        /// a product can be shown in multiple instances in the layout also (of all the supported types)
        /// e.g. csrModelRun or parCatchmentRainfall
        /// </summary>
        public string Hint { get; set; }

        /// <summary>
        /// Deonormalised from the document window header. 
        /// </summary>
        public string Title { get; set; }
    }
}
