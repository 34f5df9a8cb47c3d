/*
 * Fills a cleared workspace with its first content when the user starts a new workspace.
 */
namespace Dalveno.EcoConnectDesktop.Workspace
{
    public interface INewWorkspaceInitialiser
    {
        void InitialiseWorkspace(Model.Workspace workspace);
    }
}
