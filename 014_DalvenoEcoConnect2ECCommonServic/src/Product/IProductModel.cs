using Dalveno.EcoConnect.EcoConnectFoundation;
using System.Collections.Generic;

namespace Dalveno.EcoConnect2.ECCommonServices.Product
{
    ///<summary>
    /// Interface for the product model
    ///</summary>
    public interface IProductModel
    {
        ///<summary>
        /// Initialises the product
        ///</summary>
        void InitialiseFromStateString(string state);

        ///<summary>
        /// Gets the state of the product that needs to persist when object undergoes file management functionality
        ///</summary>
        string StateString { get; }

        ///<summary>
        /// Length of time to wait between data refreshes
        ///</summary>
        System.TimeSpan RefreshInterval { get; }

        ///<summary>
        /// True if this model will update data at timed intervals
        ///</summary>
        bool AutoRefreshEnabled { get; set; }

        ///<summary>
        /// Gets views associated with this model object
        ///</summary>
        List<IProductViewer> Views { get; }

        ///<summary>
        /// Fired when the underlying model has been refreshed
        ///</summary>
        event System.EventHandler ModelUpdated;
    }
}
