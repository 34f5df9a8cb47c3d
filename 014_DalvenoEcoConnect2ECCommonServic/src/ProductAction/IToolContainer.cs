/*
 * Hosts a tool: closes its view, saves and loads settings.
 */
namespace Dalveno.EcoConnect2.ECCommonServices.ProductAction
{
    public interface IToolContainer
    {
        void CloseView(bool retainInMemory);

        void DoSaveSettings();

        void DoLoadSettings();
    }
}
