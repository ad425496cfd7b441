/*
 * Turns objects of an XmlSerializer-compatible type into XML files and back; ReadXml returns null
 * when the file does not exist.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class XmlParser
{
    public static void WriteXml<T>(T obj, string path) where T : class
    {
        var xmlSerializer = new XmlSerializer(typeof(T));
        var newNameSpace = new XmlSerializerNamespaces();
        // An empty prefix and namespace stop the serializer from emitting its default xsi and xsd
        // namespace declarations.
        newNameSpace.Add(string.Empty, string.Empty);
        // Output has no XML declaration, is indented and puts each attribute on its own line;
        // File.Create overwrites an existing file.
        var xmlSetting = new XmlWriterSettings
        {
            OmitXmlDeclaration = true,
            Indent = true,
            NewLineOnAttributes = true
        };

        using (FileStream fs = File.Create(path))
        {
            using (XmlWriter writer = XmlWriter.Create(fs, xmlSetting))
            {
                xmlSerializer.Serialize(writer, obj, newNameSpace);

                writer.Close();
            }

            fs.Close();
        }
    }

    public static T ReadXml<T>(string path) where T : class
    {
        if (!File.Exists(path))
        {
            return null;
        }

        T data;
        var xmlSerializer = new XmlSerializer(typeof(T));
        // A null XmlResolver keeps the reader from resolving external resources, such as DTDs or
        // entities referenced by the file.
        var readerSetting = new XmlReaderSettings
        {
            XmlResolver = null
        };
        using (FileStream fs = File.OpenRead(path))
        {
            using (XmlReader reader = XmlReader.Create(fs, readerSetting))
            {
                data = xmlSerializer.Deserialize(reader) as T;
            }

            fs.Close();
        }

        return data;
    }
}
