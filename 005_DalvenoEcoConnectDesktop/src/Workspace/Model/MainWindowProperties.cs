/*
 * An XML-serialisable snapshot of the main window's maximised flag, top-left position and size,
 * stored inside SerializableWorkspaceData.
 */
using System.Windows;
using System.Xml.Serialization;

namespace Dalveno.EcoConnectDesktop.Workspace.Model
{
    /// <summary>
    /// We (optionally) serialise the main window properties.
    /// </summary>
    [XmlRoot("WindowProperties"), System.Serializable]
    public class MainWindowProperties
    {
        [XmlElement("IsMaximised")]
        public bool IsMaximised { get; set; }

        [XmlElement("TopLeft")]
        public Point TopLeft { get; set; }

        [XmlElement("ConteSizentClass")]
        public Size Size { get; set; }
    }
}
