/*
 * Writes and reads the payload of a RemoveErrorDefinitionMessage as a flat binary stream. The
 * stream holds the originator Guid, then an Int32 count, then for each definition five strings in
 * a fixed order followed by one byte. Serialize and Deserialize mirror each other field for field,
 * so a change to one must be made in the other. The message key travels in the DataMessage
 * envelope, not in the payload.
 */
using System.IO;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using PRIDETIX.SqlRace.Domain.Extensions;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class RemoveErrorDefinitionMessageSerializer : IMessageSerializer
    {
        public DataMessage Serialize(MessageBase message, ushort messageVersion)
        {
            var request = (RemoveErrorDefinitionMessage)message;
            using (var memoryStream = new MemoryStream())
            {
                memoryStream.WriteGuid(request.MessageOriginator);
                memoryStream.WriteInt32(request.ErrorDefinitions.Count);
                foreach (var item in request.ErrorDefinitions)
                {
                    SerializeErrorDefinition(memoryStream, item);
                }

                return new DataMessage(message.MessageKey, message.MessageType, messageVersion, memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Field order here must match DeserializeErrorDefinition exactly, because the reader has
        /// no field tags to find its place again.
        /// </summary>
        private void SerializeErrorDefinition(Stream memoryStream, ErrorDefinition item)
        {
            if (item != null)
            {
                memoryStream.WriteString(item.ErrorDefinitionName);
                memoryStream.WriteString(item.Group);
                memoryStream.WriteString(item.CurrentErrorIdentifier);
                memoryStream.WriteString(item.LoggedErrorIdentifier);
                memoryStream.WriteString(item.Text);
                memoryStream.WriteByte(item.Bit);
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                var messageOriginatorKey = stream.ReadGuid();
                var errorDefinitionCount = stream.ReadInt32();
                // Every definition takes at least one byte (its Bit), so a count larger than the
                // bytes remaining cannot be valid. For example, a count of 1,000,000 with 40 bytes
                // left is rejected before the list below reserves that capacity.
                if (errorDefinitionCount < 0 || errorDefinitionCount > stream.Length - stream.Position)
                {
                    throw new InvalidDataException(string.Format("Invalid error definition count {0}.", errorDefinitionCount));
                }
                var errorDefinitions = new List<ErrorDefinition>(errorDefinitionCount);
                for (var i = 0; i < errorDefinitionCount; i++)
                {
                    errorDefinitions.Add(DeserializeErrorDefinition(stream));
                }

                return new RemoveErrorDefinitionMessage(messageOriginatorKey, data.MessageKey, errorDefinitions);
            }
        }

        private ErrorDefinition DeserializeErrorDefinition(Stream stream)
        {
            var errorDefinitionName  = stream.ReadString();
            var group = stream.ReadString();
            var currentErrorIdentifier = stream.ReadString();
            var loggedErrorIdentifier = stream.ReadString();
            var text = stream.ReadString();
            // Stream.ReadByte returns an int, -1 at end of stream, and the cast below turns that
            // into 255.
            var bit = stream.ReadByte();
            return new ErrorDefinition(errorDefinitionName, group, currentErrorIdentifier, loggedErrorIdentifier, text, (byte)bit);
        }
    }
}
