/*
 * Converts a T to an XML string and back with XmlSerializer. Any failure in either direction,
 * including a null or malformed input string, is rethrown as a plain Exception whose
 * InnerException holds the serializer's error.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Dalveno.EcoConnect2.ECCommonServices.Product
{
    public class SerializableProperties<T>
    {
        public static string ToXml(T model)
        {
            try
            {
                // XmlSerializer needs T to be a public type with a public parameterless
                // constructor, so any other type fails here and reaches the caller as the wrapped
                // exception.
                var serializer = new XmlSerializer(typeof (T));
                var stringWriter = new StringWriter();
                serializer.Serialize(stringWriter, model);
                return stringWriter.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to serialise model.", ex);
            }
        }

        public static T FromXmlString(string xml)
        {
            try
            {
                var model = default(T);
                using (TextReader stringReader = new StringReader(xml))
                {
                    var serializer = new XmlSerializer(typeof (T));
                    model = (T) serializer.Deserialize(stringReader);
                }
                return model;
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to deserialise model.", ex);
            }
        }
    }
}
