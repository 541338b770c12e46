/*
 * Turns an XElement into Deflate-compressed UTF-8 bytes and back, so serialized XML is stored
 * compressed.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml.Linq;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class XmlSerializer : ISerializer<XElement>
    {
        public XElement Deserialize(byte[] data)
        {
            // read data into symbol memory stream
            MemoryStream memStream = new MemoryStream();

            // Decompressed output is copied into memStream in 200 KB chunks until Read returns 0,
            // then the whole buffer is decoded and parsed.
            using (var fileCompressionStream = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
            {
                var buffer = new byte[204800];
                int read;
                while ((read = fileCompressionStream.Read(buffer, 0, buffer.Length)) != 0)
                    memStream.Write(buffer, 0, read);
            }

            return XElement.Parse(Encoding.UTF8.GetString(memStream.ToArray()));
        }

        public byte[] Serialize(XElement item)
        {
            var bytes = Encoding.UTF8.GetBytes(item.ToString());

            using (var memStream = new MemoryStream())
            {
                // leaveOpen keeps memStream usable after the DeflateStream is disposed, and that
                // disposal flushes the final compressed block, so ToArray must run after it.
                using (var symCompressionStream = new DeflateStream(memStream, CompressionMode.Compress, true))
                    symCompressionStream.Write(bytes, 0, bytes.Length);

                return memStream.ToArray();
            }
        }
    }
}
