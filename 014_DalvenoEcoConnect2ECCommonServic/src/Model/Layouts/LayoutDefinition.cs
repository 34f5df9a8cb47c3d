/*
 * Describes one saved workspace layout: its name and update time, the serialised layout XML,
 * product information, the main window's bounds and maximised state, and the per-pane product
 * mappings. The XmlText attribute makes StreamedLayout the element's text content when the class
 * is XML-serialised, instead of a child element.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Dalveno.EcoConnect2.ECCommonServices.Model.Layouts
{
    /// <summary>
    /// DocPaneMappings is not initialised, so it is null until a caller assigns a list.
    /// </summary>
    public class LayoutDefinition
    {
        /// <summary>
        /// The name of the layout	
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Date the layout was last updated
        /// </summary>
        public DateTime LastUpdate { get; set; }

        /// <summary>
        /// Streamed XML containing layout information 
        /// </summary>
        [System.Xml.Serialization.XmlText]
        public string StreamedLayout { get; set; }

        /// <summary>
        /// ProductInfo contained in the content of the pane 
        /// </summary>
        public string ProductInfo { get; set; }

        #region Workspace State properties
        
        /// <summary>
        /// Last known dimensions of the main window
        /// </summary>
        public Rect MainWinRect { get; set; }

        /// <summary>
        /// True if the window was maximised when the layout was saved
        /// </summary>
        public bool IsMainWinMaximized { get; set; }

        /// <summary>
        /// A list of the role instances present in the layout which can contain products
        /// This is used to denormalise product info to make querying the database faster
        /// </summary>
        public List<DocPaneContentMapping> DocPaneMappings { get; set; }
        
        #endregion

    }
}
