using System.Windows;

namespace Dalveno.EcoConnect2.ECCommonServices.Product
{
    ///<summary>
    /// An object which is a viewer which can preview a model
    ///</summary>
    public interface IProductPreviewer
    {
        ///<summary>
        /// Gets the UIElement to be previewed
        ///</summary>
        UIElement RootElement { get; }
    }
}
