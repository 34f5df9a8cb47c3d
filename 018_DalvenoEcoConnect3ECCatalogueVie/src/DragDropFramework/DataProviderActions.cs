using System;

namespace Dalveno.EcoConnect3.ECCatalogueViewer.DragDropFramework;

[Flags]  
public enum DataProviderActions  
{  
    // Events handled by data providers  
    None = 0,  
    QueryContinueDrag = 1,  
    GiveFeedback = 2,  
    DoDragDrop_Done = 4,  
}
