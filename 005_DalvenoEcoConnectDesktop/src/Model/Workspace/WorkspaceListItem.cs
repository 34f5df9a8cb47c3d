/*
 * One saved workspace in the welcome screen's lists, and the entry those lists show while the
 * workspaces are loading.
 */
using System;

namespace Dalveno.EcoConnectDesktop.Model.Workspace
{
    public class WorkspaceListItem
    {
        public string Header { get; set; }

        public long Id { get; set; }

        public DateTime LastUpdate { get; set; }

        public string CreatedByUser { get; set; }
    }

    public class WorkspaceListLoadingPlaceholder : WorkspaceListItem
    {
        public WorkspaceListLoadingPlaceholder()
        {
            Header = "Loading workspaces...";
        }
    }
}
