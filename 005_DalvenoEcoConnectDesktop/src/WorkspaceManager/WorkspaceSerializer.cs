/*
 * Declares an empty class with no members in the workspace manager namespace.
 */
using System.Xml.Serialization;

namespace Dalveno.EcoConnectDesktop.WorkspaceManager
{
    public class WorkspaceSerializer
    {
    }
}
