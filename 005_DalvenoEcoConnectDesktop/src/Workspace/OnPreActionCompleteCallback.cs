/*
 * Called when the save check before an action (new, open, close) has finished; mustAbort is true
 * when the user cancelled and the action must stop.
 */
namespace Dalveno.EcoConnectDesktop.Workspace
{
    public delegate void OnPreActionCompleteCallback(bool mustAbort);
}
