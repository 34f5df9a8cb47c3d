/*
 * Declares the delegate signature for handlers that receive LaunchProductEventArgs.
 */
namespace Dalveno.EcoConnect3.ECCatalogueViewer.component;

public delegate void LaunchProductRoutedEventHandler (object sender, LaunchProductEventArgs e);
