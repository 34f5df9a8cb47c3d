/*
 * Declares the delegate signature for handlers that receive ViewProductInfoEventArgs.
 */
namespace Dalveno.EcoConnect3.ECCatalogueViewer.component;

public delegate void ViewProductInfoRoutedEventHandler(object sender, ViewProductInfoEventArgs e);
