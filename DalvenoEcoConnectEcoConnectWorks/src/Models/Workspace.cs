/*
 * A stored workspace (docking layout): Description is its name and DefinitionData the layout
 * XML. The header is the list entry, without the layout.
 */
using System;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;

namespace Dalveno.EcoConnect.EcoConnectWorkspaceSvc.Models
{
    public class Workspace
    {
        public long Id { get; set; }

        public string Description { get; set; }

        public string DefinitionData { get; set; }
    }

    public class WorkspaceHeader
    {
        public long Id { get; set; }

        public string Description { get; set; }

        public DateTime LastModifiedDate { get; set; }

        public User CreatedBy { get; set; }
    }
}
