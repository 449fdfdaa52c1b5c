/*
 * XmlSerializer subclass whose Serialize and Deserialize overloads wrap the target in a writer or
 * reader with fixed settings before calling the base serializer. The static helpers build a new
 * serializer on each call for files and strings. The members hide the base ones with new rather
 * than override, so they apply only when called through a SafeXmlSerializer-typed reference.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Utilities
{
    public class SafeXmlSerializer : XmlSerializer
    {
        public SafeXmlSerializer(System.Type type)
            : base(type) { }

        public new void Serialize(Stream stream, object o)
        {
            XmlWriterSettings xmlSettings = new XmlWriterSettings();
            // Entitize writes line breaks as character references, so a normalizing reader gets
            // them back unchanged. With CheckCharacters off, characters not allowed in XML are
            // written instead of throwing.
            xmlSettings.NewLineHandling = NewLineHandling.Entitize;
            xmlSettings.CheckCharacters = false;
            xmlSettings.Indent = true;
            using (XmlWriter xml = XmlWriter.Create(stream, xmlSettings))
            {
                base.Serialize(xml, o);
            }
        }

        public new void Serialize(TextWriter textWriter, object o)
        {
            XmlWriterSettings xmlSettings = new XmlWriterSettings();
            xmlSettings.NewLineHandling = NewLineHandling.Entitize;
            xmlSettings.CheckCharacters = false;
            xmlSettings.Indent = true;
            using (XmlWriter xml = XmlWriter.Create(textWriter, xmlSettings))
            {
                base.Serialize(xml, o);
            }
        }

        public new void Serialize(XmlWriter xmlWriter, object o)
        {
            XmlWriterSettings xmlSettings = new XmlWriterSettings();
            xmlSettings.NewLineHandling = NewLineHandling.Entitize;
            xmlSettings.CheckCharacters = false;
            xmlSettings.Indent = true;
            using (XmlWriter xml = XmlWriter.Create(xmlWriter, xmlSettings))
            {
                base.Serialize(xml, o);
            }
        }

        public new object Deserialize(Stream stream)
        {
            // All keeps whitespace-only text nodes, and a null XmlResolver stops external
            // resources such as DTDs from being fetched.
            using (var reader = new XmlTextReader(stream) { WhitespaceHandling = WhitespaceHandling.All, XmlResolver = null })
                return base.Deserialize(reader);
        }

        public new object Deserialize(TextReader textReader)
        {
            using (var reader = new XmlTextReader(textReader) { WhitespaceHandling = WhitespaceHandling.All, XmlResolver = null })
                return base.Deserialize(reader);
        }

        public new object Deserialize(XmlReader xmlReader)
        {
            // Callers must pass a Stream or a TextReader; this overload always throws.
            throw new System.NotSupportedException("This serializer member is not supported.");
        }

        public static T Deserialize<T>(string path) where T : class
        {
            using (var reader = new StreamReader(path))
            {
                var serializer = new SafeXmlSerializer(typeof(T));
                // as T yields null when the document deserializes to a different type.
                return serializer.Deserialize(reader) as T;
            }
        }

        public static T DeserializeXML<T>(string xml) where T : class
        {
            using (var reader = new StringReader(xml))
            {
                var serializer = new SafeXmlSerializer(typeof(T));
                return serializer.Deserialize(reader) as T;
            }
        }

        public static void Serialize<T>(T obj, string path)
        {
            using (var writer = new StreamWriter(path))
            {
                // Uses the runtime type, so a derived object passed as a base T is written with
                // its own members; a null obj throws NullReferenceException.
                var serializer = new SafeXmlSerializer(obj.GetType());
                serializer.Serialize(writer, obj);
            }
        }

        public static string Serialize<T>(T obj)
        {
            using (var writer = new StringWriter())
            {
                var serializer = new SafeXmlSerializer(obj.GetType());
                // The XML declaration carries the encoding of StringWriter, which is UTF-16.
                serializer.Serialize(writer, obj);
                return writer.ToString();
            }
        }
    }
}
