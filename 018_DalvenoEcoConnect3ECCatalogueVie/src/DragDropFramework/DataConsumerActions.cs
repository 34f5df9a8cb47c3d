/*
 * Bit flags naming the drag-and-drop events a data consumer handles, so several can be combined.
 */
using System;

namespace Dalveno.EcoConnect3.ECCatalogueViewer.DragDropFramework;

[Flags]
public enum DataConsumerActions
{
    // Events handled by data consumers  
    None = 0,  
    DragEnter = 1,  
    DragOver = 2,  
    Drop = 4,  
    DragLeave = 8,  
    /// <summary>
    /// Combines all four consumer events, for checking whether any drop-related event is handled.
    /// </summary>
    AllowDropMask = DragEnter | DragOver | Drop | DragLeave,  
}
