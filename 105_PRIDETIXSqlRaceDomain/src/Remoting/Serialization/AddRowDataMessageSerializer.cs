/*
 * Holds two wire formats for row-data messages. Each writes a sequence of key, timestamp, channel
 * id list and data bytes to a memory stream and reads them back in the same order. The later
 * format inserts a connection string right after the key. Both register under the same entity type
 * with different versions, so a message must be read by the serializer whose version matches the
 * one it was written with.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Version0 format, with no connection string field.
    /// </summary>
    class AddRowDataMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            AddRowDataMessage addDataMessage = (AddRowDataMessage)message;

            using (MemoryStream stream = new MemoryStream())
            {
                stream.WriteGuid(addDataMessage.MessageKey);
                stream.WriteInt64(addDataMessage.TimeStamp);
                // Channels is turned into a list before writing; on the way back ReadUInt32List
                // returns the same list form.
                stream.WriteUInt32List(addDataMessage.Channels.ToList());
                stream.WriteByteArray(addDataMessage.Data);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (MemoryStream stream = new MemoryStream(data.Message))
            {
                SessionKey SessionKey = (SessionKey)stream.ReadGuid();
                long TimeStamp = stream.ReadInt64();
                List<uint> ChannelIds = stream.ReadUInt32List();
                byte[] Data = stream.ReadByteArray();

                // This format carries no connection string, so the rebuilt message gets null in
                // its place.
                return new AddRowDataMessage(SessionKey, null, TimeStamp, ChannelIds, Data);
            }
        }


        public SerializerSelector selector => new SerializerSelector(MessageEntityType.AddRowDataMessage, MessageVersion);

        public MessageVersion MessageVersion => MessageVersion.Version0;
    }

    /// <summary>
    /// Tagged with Version9; its payload differs from the Version0 format only by the connection
    /// string after the key.
    /// </summary>
    class AddRowDataMessageSerializerV1 : IMessageSerializer, ISelectableSerializer
    {
        public MessageVersion MessageVersion => MessageVersion.Version9;

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.AddRowDataMessage, MessageVersion);

        public MessageBase Deserialize(DataMessage data)
        {
            using (MemoryStream stream = new MemoryStream(data.Message))
            {

                SessionKey SessionKey = (SessionKey)stream.ReadGuid();
                var ConnectionString = stream.ReadString();
                long TimeStamp = stream.ReadInt64();
                List<uint> ChannelIds = stream.ReadUInt32List();
                byte[] Data = stream.ReadByteArray();

                return new AddRowDataMessage(SessionKey, ConnectionString, TimeStamp, ChannelIds, Data);

            }
        }

        public DataMessage Serialize(MessageBase message)
        {
            AddRowDataMessage addDataMessage = (AddRowDataMessage)message;

            using (MemoryStream stream = new MemoryStream())
            {
                stream.WriteGuid(addDataMessage.MessageKey);
                // This string must stay between the key and the timestamp, matching the ReadString
                // call in Deserialize.
                stream.WriteString(addDataMessage.ConnectionString);
                stream.WriteInt64(addDataMessage.TimeStamp);
                stream.WriteUInt32List(addDataMessage.Channels.ToList());
                stream.WriteByteArray(addDataMessage.Data);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

    }
}
