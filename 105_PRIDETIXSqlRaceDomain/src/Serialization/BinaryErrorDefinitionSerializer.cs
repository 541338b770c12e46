/*
 * Reads and writes an ErrorDefinition as one byte (Bit) followed by five strings: current error
 * identifier, name, group, logged error identifier and text. Two entry points share this layout.
 * The Stream pair works on the caller's stream at its current position, and the byte-array pair
 * wraps its own MemoryStream. Both pairs must change together, since data written by one may be
 * read by the other. The selector property marks the class for ErrorDefinition entities at message
 * version 0.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class BinaryErrorDefinitionSerializer : IStreamSerializer2<ErrorDefinition>, ISerializer<ErrorDefinition>, ISelectableSerializer
    {
        /// <summary>
        /// Reads from the stream's current position and stops just after the text, so definitions
        /// can be read back to back; the stream is not disposed here.
        /// </summary>
        public ErrorDefinition Deserialize(Stream stream)
        {
            var bit = (byte)stream.ReadByte();
            var currentErrorIdentifier = stream.ReadString();
            var name = stream.ReadString();
            var group = stream.ReadString();
            var loggedIdentifier = stream.ReadString();
            var text = stream.ReadString();
            // The constructor takes name and group before the identifiers, unlike the wire order,
            // so the locals are passed in a different order than they were read.
            return new ErrorDefinition(name, group, currentErrorIdentifier, loggedIdentifier, text, bit);
        }

        public void Serialize(ErrorDefinition item, Stream stream)
        {
            // Bit goes first, then the strings in exactly the order Deserialize reads them.
            stream.WriteByte(item.Bit);
            stream.WriteString(item.CurrentErrorIdentifier);
            stream.WriteString(item.ErrorDefinitionName);
            stream.WriteString(item.Group);
            stream.WriteString(item.LoggedErrorIdentifier);
            stream.WriteString(item.Text);
        }

        public ErrorDefinition Deserialize(byte[] data)
        {
            using (var mem = new MemoryStream(data))
            {
                var bit = (byte)mem.ReadByte();
                var currentErrorIdentifier = mem.ReadString();
                var name = mem.ReadString();
                var group = mem.ReadString();
                var loggedIdentifier = mem.ReadString();
                var text = mem.ReadString();
                return new ErrorDefinition(name, group, currentErrorIdentifier, loggedIdentifier, text, bit);
            }
        }

        /// <summary>
        /// Same layout as the stream overload; ToArray returns every byte written from the start of
        /// the stream.
        /// </summary>
        public byte[] Serialize(ErrorDefinition item)
        {
            using (var mem = new MemoryStream())
            {
                mem.WriteByte(item.Bit);
                mem.WriteString(item.CurrentErrorIdentifier);
                mem.WriteString(item.ErrorDefinitionName);
                mem.WriteString(item.Group);
                mem.WriteString(item.LoggedErrorIdentifier);
                mem.WriteString(item.Text);
                return mem.ToArray();
            }
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.ErrorDefinition, MessageVersion.Version0);
    }
}
