/*
 * Contract for a viewer bound to a product model: it exposes a UI element, a load hook, and events
 * reporting whether loading succeeded or failed.
 */
using System;
using System.Windows;
using Dalveno.EcoConnect.EcoConnectFoundation;

namespace Dalveno.EcoConnect2.ECCommonServices.Product
{
    ///<summary>
    /// An object that is viewer for a product model
    ///</summary>
    public interface IProductViewer
    {
        UIElement Viewer { get; }

        ///<summary>
        /// Gets or sets the product model backing this viewer
        ///</summary>
        IProductModel ProductModel { get; set; }

        ///<summary>
        /// Called when viewer has been loaded or reloaded
        ///</summary>
        void OnLoad();

        ///<summary>
        /// Event raised when a view has completed loading
        ///</summary>
        event EventHandler<ReportViewerEventArgs> LoadCompleted;

        ///<summary>
        /// Event raised when a view has failed to load
        ///</summary>
        event EventHandler ErrorOnLoad;

        /// <summary>
        /// Declared here rather than inherited from IDisposable, so a using statement cannot
        /// dispose an IProductViewer; this must be called explicitly.
        /// </summary>
        void Dispose();
    }
}
