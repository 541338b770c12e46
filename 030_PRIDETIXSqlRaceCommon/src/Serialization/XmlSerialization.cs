/*
 * Converts objects of a given type to and from XML strings with XmlSerializer, passing through
 * UTF-8 bytes in a memory stream each way.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace PRIDETIX.SqlRace.Common.Serialization
{
    internal static class XmlSerialization
    {
        public static string Serialize<T>(T item)
        {
            var xmlSerializer = new XmlSerializer(typeof(T));

            // The writer emits UTF-8, which is why the bytes are decoded with a UTF-8 encoding
            // below.
            var writer = new XmlTextWriter(new MemoryStream(), Encoding.UTF8);

            // Serialize the item
            xmlSerializer.Serialize(writer, item);

            // The whole buffered stream is copied out and decoded into the XML string.
            return UTF8ByteArrayToString(((MemoryStream)writer.BaseStream).ToArray());
        }

        public static T Deserialize<T>(string xmlString)
        {
            var xmlSerializer = new XmlSerializer(typeof(T));

            // The string is re-encoded as UTF-8 so XmlSerializer can read it from a stream.
            var memoryStream = new MemoryStream(StringToUTF8ByteArray(xmlString));

            // Deserialize the object
            return (T)xmlSerializer.Deserialize(memoryStream);
        }

        private static string UTF8ByteArrayToString(byte[] characters)
        {
            var encoding = new UTF8Encoding();
            return encoding.GetString(characters);
        }

        private static byte[] StringToUTF8ByteArray(string str)
        {
            var encoding = new UTF8Encoding();
            return encoding.GetBytes(str);
        }
    }
}
