/*
 * Declares the delegate signature for handlers that receive AddProdToMyEcEventArgs.
 */
namespace Dalveno.EcoConnect3.ECCatalogueViewer.component;

public delegate void  AddProdToMyEcRoutedEventHandler(object sender, AddProdToMyEcEventArgs e);
