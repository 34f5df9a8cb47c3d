/*
 * Lets a menu contributor be told when its menus are added or removed.
 */
namespace Dalveno.EcoConnect2.ECCommonServices.MenuService
{
    public interface IMenuProvider
    {
        void MenuAdded();

        void MenuRemoved();
    }
}
