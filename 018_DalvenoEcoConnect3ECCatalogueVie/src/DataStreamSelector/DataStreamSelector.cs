/*
 * Declares the delegate signature for handlers that receive SelectDataStreamEventArgs.
 */
namespace Dalveno.EcoConnect3.ECCatalogueViewer.DataStreamSelector;

public delegate void SelectDataStreamEventHandler (object sender, SelectDataStreamEventArgs e);
