/*
 * Declares the delegate signature for handlers that receive ShowBasicSearchResultsEventArgs.
 */
namespace Dalveno.EcoConnect3.ECCatalogueViewer.GisBrowser;

public delegate void ShowBasicSearchResultsEventHandler (object sender, ShowBasicSearchResultsEventArgs e);
