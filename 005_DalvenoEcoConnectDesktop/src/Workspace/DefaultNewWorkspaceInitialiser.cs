/*
 * Fills a new workspace with one default document: a map view that is active, visible and selected
 * and cannot be closed. It then hands the workspace an initial settings record whose environment
 * group wraps fixed test values.
 */
using Dalveno.EcoConnectDesktop.Workspace.Model;
using System;

namespace Dalveno.EcoConnectDesktop.Workspace
{
    // Base test class, each sections would have it's own independent initialisation class instance
    public class DefaultNewWorkspaceInitialiser : INewWorkspaceInitialiser
    {
        public void InitialiseWorkspace(Dalveno.EcoConnectDesktop.Workspace.Model.Workspace workspace)
        {

            ManagedContentModel mapTest = new ManagedContentModel();
            mapTest.Title = "Map Explorer";
            mapTest.IsActive = true;

            mapTest.ContentClass = "GISMap";

            // A new GUID on every call gives each default map document a unique content id.
            mapTest.ContentId = Guid.NewGuid().ToString();
            mapTest.ContentState = "";
            mapTest.Description = "Interactive map.";
            mapTest.IsDirty = false;
            mapTest.IsVisible = true;
            mapTest.IsSelected = true;
            mapTest.CanClose = false;

            workspace.DocumentModels.Add(mapTest);
            workspace.ActiveDocument = mapTest;

            // create an environment shared group
            SerializedPropertyGroup mainAppGroup = new SerializedPropertyGroup()
            {
                ContainedClassName = "MainAppSettings",
                Version = "3.0"
            };
            // SetContent stores this test group inside the property group, which becomes the
            // workspace's environment settings.
            TestEnvironmentGroup testGroup =
                new TestEnvironmentGroup("Main param a", "Main param b", "Main param c", 42.42);
            mainAppGroup.SetContent(testGroup);

            // set initial settings
            SerializableWorkspaceData settings = new SerializableWorkspaceData()
            {
                Version = "3.0",
                Name = null,
                WorkspaceId = Guid.NewGuid().ToString(),
                EnvironmentSettings = mainAppGroup
            };

            // The settings leave Name null and carry a freshly generated workspace id, and they
            // are passed in after the map document has been added.
            workspace.NewWorkspace(settings);

        }


    }
}
