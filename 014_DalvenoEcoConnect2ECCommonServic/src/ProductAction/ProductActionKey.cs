/*
 * Action kinds; IActionPanel.FilterActions holds a list of these keys.
 */
namespace Dalveno.EcoConnect2.ECCommonServices.ProductAction
{
    public enum ProductActionKey
    {
        Open,
        Preview,
        Select,
        AddShortcut,
        Subscribe,
        Custom,
        Launch,
        More_Info,
        OpenSummary,
        OpenProduct,
        ViewInformation,
        ViewInViewerWindow,
        ShowMyEcProductDetails
    }
}
