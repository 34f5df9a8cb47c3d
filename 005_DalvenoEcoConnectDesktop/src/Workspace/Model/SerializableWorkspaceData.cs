/*
 * The root object for one saved workspace. It holds identity and version attributes, the skin,
 * window placement, environment settings and preferences, the dock layout as a string, the
 * catalogue pane id and the list of pane models. FromXmlString and ToXmlString convert it to and
 * from XML with XmlSerializer and wrap any failure in a new exception that keeps the cause as its
 * inner exception. SerializedPropertyGroup stores an arbitrary object as a nested XML string
 * through SetContent and GetContent, with the type chosen by the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Dalveno.EcoConnectDesktop.Services.UserPreferences;

namespace Dalveno.EcoConnectDesktop.Workspace.Model
{
    /// <summary>
    /// Class encapsulating serialisable workspace data.
    /// </summary>
    [XmlRoot("WorkspaceData"), Serializable]
    [XmlInclude(typeof(SerializedPropertyGroup))]
    [XmlInclude(typeof(MainWindowProperties))]
    [XmlInclude(typeof(ManagedContentModel))]
    public class SerializableWorkspaceData 
    {
        /// <summary>
        /// Written as an attribute; the constructor supplies "2.0", which deserialising replaces
        /// whenever the stored attribute is present.
        /// </summary>
        [XmlAttribute("Version")]
        public string Version { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Starts at 0 for a newly constructed instance.
        /// </summary>
        [XmlAttribute("DbId")]
        public long DatabaseId { get; set; }
        
        [XmlAttribute("Id")]
        public string WorkspaceId { get; set; }

        [XmlElement("SkinName")]
        public string SkinName { get; set; }
        
        [XmlElement("MainWindowProperties")]
        public MainWindowProperties MainWindowProperties { get; set; }
        
        [XmlElement("EnvironmentSettingsXml")]
        public SerializedPropertyGroup EnvironmentSettings { get; set; }
        
        [XmlElement("LayoutXml"), XmlText]
        public string LayoutXml { get; set; }

        [XmlElement("CatalogueContentId")]
        public string CatalogueViewContentId { get; set; }
                
        [XmlElement("EnvironmentPrefs")]
        public PrefsSerialObject EnvironmentPrefs { get; set; }
        
        /// <summary>
        /// Used internally to store content state.
        /// </summary>
        [XmlArray("ContentItems"), XmlArrayItem("ContentItem")]
        public List<ManagedContentModel> ContentItems { get; set; } = new List<ManagedContentModel>();

        /// <summary>
        /// XmlSerializer runs this constructor before reading, so XML that lacks Id gets a fresh
        /// GUID, and XML without ContentItems still yields an empty, non-null list.
        /// </summary>
        public SerializableWorkspaceData()
        {
            DatabaseId = 0;
            Version = "2.0";
            WorkspaceId = Guid.NewGuid().ToString();
        }
        
        /// <summary>
        /// Deserialises from an xml string and returns the object.
        /// </summary>
        public static SerializableWorkspaceData FromXmlString(string xml)
        {
            // A new serializer is built on every call; a null string makes StringReader throw, and
            // that error is wrapped like any other.
            try
            {
                SerializableWorkspaceData item;

                using (StringReader reader = new StringReader(xml))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SerializableWorkspaceData));
                    item = (SerializableWorkspaceData) serializer.Deserialize(reader);
                }
                return item;
            }
            catch (Exception e)
            {
                // Every failure, including malformed XML, is rethrown under one message with the
                // original exception as the inner exception.
                throw new Exception("Unable to deserialise workspace.", e);
            }
        }
        
        /// <summary>
        /// Serialise to an xml string.
        /// </summary>
        public static string ToXmlString(SerializableWorkspaceData workspaceItem)
        {
            try
            {
                // The whole object graph, including each ContentItems entry, is written by a
                // single serializer for the root type.
                XmlSerializer serializer = new XmlSerializer(typeof(SerializableWorkspaceData));
                StringWriter writer = new StringWriter();
                serializer.Serialize(writer, workspaceItem);
                return writer.ToString();
            }
            catch (Exception e)
            {
                throw new Exception("Unable to serialise workspace.", e);
            }
        }
    }
    
    /// <summary>
    /// Container class for a generically-serialisable object.
    /// </summary>
    [XmlRoot("SerializedPropertyGroup"), Serializable]
    public class SerializedPropertyGroup
    {
        /// <summary>
        /// Not set by SetContent; callers fill it in themselves if they need it.
        /// </summary>
        [XmlAttribute("ClassName")]
        public string ContainedClassName { get; set; }

        [XmlAttribute("Version")]
        public string Version { get; set; }

        [XmlElement("Content"), XmlText]
        public string SerializedContent { get; set; }

        /// <summary>
        /// T is the static type used to serialise, so GetContent must be called with the same T to
        /// read the content back.
        /// </summary>
        public void SetContent<T>(T t)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                StringWriter writer = new StringWriter();
                serializer.Serialize(writer, t);
                SerializedContent = writer.ToString();
            }
            catch (Exception e)
            {
                throw new Exception("Error encoding property group: ", e);
            }
        }

        /// <summary>
        /// A null SerializedContent makes StringReader throw, and the error comes back wrapped as a
        /// deserialisation failure.
        /// </summary>
        public T GetContent<T>()
        {
            try
            {
                T item;

                using (StringReader reader = new StringReader(SerializedContent))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    item = (T) serializer.Deserialize(reader);
                }
                return item;
            }
            catch (Exception e)
            {
                throw new Exception("Unable to deserialise property group.", e);
            }
        }
    }
}
