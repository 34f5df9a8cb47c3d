/*
 * Gives an observable list of MenuItemViewModel a non-generic type name.
 */
using System.Collections.ObjectModel;

namespace Dalveno.EcoConnect2.ECCommonServices.MenuService
{
    public class MenuItemViewModelCollection : ObservableCollection<MenuItemViewModel>
    {
    }
}
