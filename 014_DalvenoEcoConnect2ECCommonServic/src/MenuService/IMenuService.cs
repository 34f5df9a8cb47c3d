/*
 * Defines the application menu service. It holds the menu tree as an observable collection and
 * inserts items or separators located by tag, under a parent tag and after a sibling tag, each
 * recorded against its IMenuProvider.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Dalveno.EcoConnect2.ECCommonServices.MenuService
{
    public interface IMenuService
    {
        void SetApplicationMenu(ObservableCollection<MenuItemViewModel> appMenu);

        ObservableCollection<MenuItemViewModel> GetApplicationMenu();

        MenuItemViewModel AddMenuItem(string label, string tag, string parentTag, string insertAfterTag, ICommand command, string commandParameter, IMenuProvider provider);

        MenuItemViewModel AddSeparator(string tag, string parentTag, string insertAfterTag, IMenuProvider provider);

        void ResetDynamicMenus();
    }
}
