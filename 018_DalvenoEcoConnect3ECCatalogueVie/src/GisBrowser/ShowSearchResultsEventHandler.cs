/*
 * Declares the delegate signature for handlers that receive ShowSearchResultsEventArgs.
 */
namespace Dalveno.EcoConnect3.ECCatalogueViewer.GisBrowser;

public delegate void ShowSearchResultsEventHandler (object sender, ShowSearchResultsEventArgs e);
