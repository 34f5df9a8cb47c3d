using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Task = System.Threading.Tasks.Task;

namespace Dalveno.EcoConnect3.ECModReportManager.Model;

public static class SerializerHelper
{
    /// <summary>
    /// Serializes given template object that is serializable. 
    /// </summary>
    public static string Serialize<T>(T template)
    {
        var serializer = new XmlSerializer(template.GetType());

        var result = new StringBuilder();
        using (var writer = new ChartViewer.Preprocessor.EncodingStringWriter(result, Encoding.UTF8))
        {
            serializer.Serialize(writer, template);
        }
        return result.ToString();
    }

    /// <summary>
    /// Deserializes an XML string into an object of type T.
    /// </summary>
    /// <typeparam name="T">The type of object to deserialize.</typeparam>
    /// <param name="xmlSource">The XML string containing the serialized object.</param>
    /// <returns>An instance of type T if deserialization is successful; otherwise, a new parameterless instance of T.</returns>
    public static T Deserialize<T>(string xmlSource) where T : new()
    {
        try
        {
            if (string.IsNullOrEmpty(xmlSource))
            {
                return new T();
            }
            EnsureWellFormedXml(xmlSource);
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StringReader(xmlSource))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
        catch(Exception e)
        {
            var log = ServiceLocator.Current.GetInstance<ILoggingService>();
            log?.LogException(e, $"Failed to deserialize XML source {xmlSource}. Returning default value of {typeof(T).Name}.");

            return new T();
        }
    }

    public static T DeserializeStrict<T>(string xmlSource) where T : new()
    {
        if (string.IsNullOrEmpty(xmlSource))
        {
            throw new ArgumentException("XML source is null or empty.", nameof(xmlSource));
        }

        EnsureWellFormedXml(xmlSource);

        var serializer = new XmlSerializer(typeof(T));

        // Dévolution sûre : on ne remplace pas l'objet, on lève
        serializer.UnknownNode += (_, e) =>
            throw new InvalidDataException($"Unknown XML node '{e.Name}' at line {e.LineNumber}, pos {e.LinePosition}.");
        serializer.UnknownAttribute += (_, e) =>
            throw new InvalidDataException($"Unknown XML attribute '{e.Attr?.Name}' at line {e.LineNumber}, pos {e.LinePosition}.");

        using var reader = new StringReader(xmlSource);
        var obj = (T)serializer.Deserialize(reader)!;  // laisse propager InvalidOperationException
        return obj;
    }

    private static void EnsureWellFormedXml(string xmlSource)
    {
        var settings = new XmlReaderSettings
        {
            DtdProcessing = DtdProcessing.Prohibit,
            IgnoreComments = true,
            IgnoreWhitespace = true
        };
        using (var reader = new StringReader(xmlSource))
        using (var xmlDoc = XmlReader.Create(reader, settings))
        { 
            // keep parsing until the end or an exception is thrown
            while (xmlDoc.Read()) { }
        }
    }
}
