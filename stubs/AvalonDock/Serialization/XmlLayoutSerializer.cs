// Stand-in for AvalonDock's XmlLayoutSerializer (AvalonDock.Layout.Serialization): writes a
// DockingManager's layout as XML (panels, panes and each pane's ContentId) and reads it back,
// asking LayoutSerializationCallback for the content of every pane by its ContentId. Panes that get
// no content are dropped when the rebuilt layout is handed to the manager.
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace AvalonDock.Layout.Serialization
{
    /// <summary>
    /// These args have no Cancel property, so a handler cannot drop a pane here, unlike AvalonDock,
    /// whose callback args let a handler cancel a pane's restore.
    /// </summary>
    public class LayoutSerializationCallbackEventArgs : EventArgs
    {
        public LayoutSerializationCallbackEventArgs(LayoutContent model)
        {
            Model = model;
        }

        public LayoutContent Model { get; }

        public object Content { get; set; }
    }

    public class XmlLayoutSerializer
    {
        private static readonly GridLengthConverter Lengths = new GridLengthConverter();
        private readonly DockingManager _manager;

        public XmlLayoutSerializer(DockingManager manager)
        {
            _manager = manager;
        }

        public event EventHandler<LayoutSerializationCallbackEventArgs> LayoutSerializationCallback;

        /// <summary>
        /// Only the root panel is written here; AvalonDock's serializer also stores floating
        /// windows, auto-hide side panels and hidden anchorables, so those are lost on a round trip
        /// through this stub.
        /// </summary>
        public void Serialize(TextWriter writer)
        {
            var root = new XElement("LayoutRoot");
            if (_manager.Layout.RootPanel != null)
                root.Add(Write(_manager.Layout.RootPanel, "RootPanel"));
            new XDocument(root).Save(writer);
        }

        public void Deserialize(TextReader reader)
        {
            var root = XDocument.Load(reader).Root;
            var panelElement = root.Element("RootPanel");
            var layout = new LayoutRoot { RootPanel = panelElement == null ? new LayoutPanel() : ReadPanel(panelElement) };

            // Panes kept outside the root panel (hidden or auto-hidden ones) are shown in panes of their own.
            var outside = root.Descendants().Where(e => !e.AncestorsAndSelf("RootPanel").Any()).ToList();
            var anchorables = new LayoutAnchorablePane();
            foreach (var element in outside.Where(e => e.Name == "LayoutAnchorable"))
                anchorables.Children.Add(new LayoutAnchorable { ContentId = (string)element.Attribute("ContentId") });
            var documents = new LayoutDocumentPane();
            foreach (var element in outside.Where(e => e.Name == "LayoutDocument"))
                documents.Children.Add(new LayoutDocument { ContentId = (string)element.Attribute("ContentId") });
            if (anchorables.Children.Count > 0)
                layout.RootPanel.Children.Add(anchorables);
            if (documents.Children.Count > 0)
                layout.RootPanel.Children.Add(documents);

            foreach (var content in DockingManager.Panes(layout.RootPanel).SelectMany(DockingManager.Children))
            {
                var args = new LayoutSerializationCallbackEventArgs(content);
                LayoutSerializationCallback?.Invoke(this, args);
                content.Content = args.Content;
            }
            _manager.Layout = layout;
        }

        private static XElement Write(ILayoutPanelElement element, string name = null)
        {
            switch (element)
            {
                case LayoutPanel panel:
                    return new XElement(name ?? "LayoutPanel", new XAttribute("Orientation", panel.Orientation),
                        panel.Children.Select(c => Write(c)));
                case LayoutAnchorablePane pane:
                    return new XElement("LayoutAnchorablePane",
                        new XAttribute("DockWidth", Lengths.ConvertToInvariantString(pane.DockWidth)),
                        new XAttribute("DockHeight", Lengths.ConvertToInvariantString(pane.DockHeight)),
                        pane.Children.Select(c => WriteContent("LayoutAnchorable", c)));
                default:
                    return new XElement("LayoutDocumentPane",
                        ((LayoutDocumentPane)element).Children.Select(c => WriteContent("LayoutDocument", c)));
            }
        }

        private static XElement WriteContent(string name, LayoutContent content)
        {
            return new XElement(name, content.ContentId == null ? null : new XAttribute("ContentId", content.ContentId));
        }

        /// <summary>
        /// Any nested element other than the two pane kinds comes back as a plain LayoutPanel with
        /// only its orientation, so pane groups from AvalonDock's XML lose their type, where
        /// AvalonDock restores LayoutAnchorablePaneGroup and LayoutDocumentPaneGroup.
        /// </summary>
        private static LayoutPanel ReadPanel(XElement element)
        {
            var orientation = (string)element.Attribute("Orientation");
            var panel = new LayoutPanel
            {
                Orientation = orientation == null ? Orientation.Horizontal : Enum.Parse<Orientation>(orientation)
            };
            foreach (var child in element.Elements())
            {
                if (child.Name == "LayoutAnchorablePane")
                {
                    var pane = new LayoutAnchorablePane();
                    if (child.Attribute("DockWidth") != null)
                        pane.DockWidth = (GridLength)Lengths.ConvertFromInvariantString((string)child.Attribute("DockWidth"));
                    if (child.Attribute("DockHeight") != null)
                        pane.DockHeight = (GridLength)Lengths.ConvertFromInvariantString((string)child.Attribute("DockHeight"));
                    foreach (var content in child.Descendants("LayoutAnchorable"))
                        pane.Children.Add(new LayoutAnchorable { ContentId = (string)content.Attribute("ContentId") });
                    panel.Children.Add(pane);
                }
                else if (child.Name == "LayoutDocumentPane")
                {
                    var pane = new LayoutDocumentPane();
                    foreach (var content in child.Descendants("LayoutDocument"))
                        pane.Children.Add(new LayoutDocument { ContentId = (string)content.Attribute("ContentId") });
                    panel.Children.Add(pane);
                }
                else if (child.Descendants().Any(d => d.Name == "LayoutAnchorable" || d.Name == "LayoutDocument"))
                {
                    // Nested panels and pane groups.
                    panel.Children.Add(ReadPanel(child));
                }
            }
            return panel;
        }
    }
}
