using System.Collections.Generic;
using System.Windows;

namespace Dalveno.EcoConnect2.ECCommonServices.ProductAction
{
    ///<summary>
    /// A provider for tools
    ///</summary>
    public interface IToolProvider
    {
        ///<summary>
        /// Gets the path to icon source
        ///</summary>
        string IconSource { get; }

        ///<summary>
        /// Name of the tool
        ///</summary>
        string Name { get; }

        ///<summary>
        /// Description to be displayed on the dialog header
        ///</summary>
        string Description { get; }

        ///<summary>
        /// The key associated with loading settings for this tool in the properties
        ///</summary>
        string SettingsKey { get; }

        ///<summary>
        /// The view of the tool
        ///</summary>
        UIElement View { get; }

        ///<summary>
        /// Gets the capability keys required to allow interaction with view
        ///</summary>
        List<string> GetLaunchCapabilityRequirement();

        ///<summary>
        /// Gets the secondary capabilities required to fine tune behaviour or interaction with the map
        ///</summary>
        List<string> GetAdditionalCapabilityRequirement();
    }
}
