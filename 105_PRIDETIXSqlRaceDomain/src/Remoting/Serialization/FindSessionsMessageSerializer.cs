/*
 * Converts a FindSessionsMessage to and from a Version1 DataMessage payload made of session data
 * item filters. The payload is an Int32 item count, then for each item its type as an Int32, its
 * name, and a value whose encoding depends on that type. This version carries no sender id, so
 * deserialized messages get Guid.Empty. It shares the FindSessions entity type with the Version8
 * serializer, and the two are told apart only by version.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;
using System.Collections.Generic;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    class FindSessionsMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            // This is the only line to change for the different message Types of this class.
            var typedMessage = (FindSessionsMessage)message;
            using (var memoryStream = new MemoryStream())
            {
                // The count is written before the items so that Deserialize can loop exactly that
                // many times.
                memoryStream.WriteInt32(typedMessage.SessionDataItems.Count);
                foreach (var item in typedMessage.SessionDataItems)
                {
                    SerializeSessionDataItem(memoryStream, item);
                }

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, memoryStream.ToArray());
            }
        }

        private void SerializeSessionDataItem(Stream memoryStream, SessionDataItem item)
        {
            if (item != null)
            {
                // The type is written ahead of the name and value because Deserialize needs it to
                // choose how to read the value.
                memoryStream.WriteInt32((int)item.ItemType);
                memoryStream.WriteString(item.Name);
                switch (item.ItemType)
                {
                    case SessionItemType.Bool:
                        // Each cast unboxes Value, so the boxed value must be exactly the type
                        // named by ItemType; for example, a Long item holding a boxed int throws
                        // InvalidCastException here.
                        memoryStream.WriteBoolean((bool)item.Value);
                        break;
                    case SessionItemType.DateTime:
                        memoryStream.WriteDateTime((DateTime)item.Value);
                        break;
                    case SessionItemType.Double:
                        memoryStream.WriteDouble((double)item.Value);
                        break;
                    case SessionItemType.Long:
                        memoryStream.WriteInt64((long)item.Value);
                        break;
                    case SessionItemType.String:
                        memoryStream.WriteString((string)item.Value);
                        break;
                    case SessionItemType.ByteArray:
                        memoryStream.WriteByteArray((byte[])item.Value);
                        break;
                }
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var memoryStream = new MemoryStream(data.Message))
            {
                var count = memoryStream.ReadInt32();
                var dataItems = new List<SessionDataItem>();
                for (var i = 0; i < count; i++)
                {
                    dataItems.Add(DeserializeSessionDataItem(memoryStream));
                }

                // The Version1 payload holds no sender, so Guid.Empty is supplied.
                return new FindSessionsMessage(dataItems, Guid.Empty);
            }
        }

        private SessionDataItem DeserializeSessionDataItem(Stream stream)
        {
            // A Bool item named "X" with value true reads back as Int32 type, string "X", then a
            // boolean, in the same order it was written.
            var type = (SessionItemType)stream.ReadInt32();
            var name = stream.ReadString();
            switch (type)
            {
                case SessionItemType.Bool:
                    return new SessionDataItem(name, stream.ReadBoolean());
                case SessionItemType.Long:
                    return new SessionDataItem(name, stream.ReadInt64());
                case SessionItemType.Double:
                    return new SessionDataItem(name, stream.ReadDouble());
                case SessionItemType.DateTime:
                    return new SessionDataItem(name, stream.ReadDateTime());
                case SessionItemType.String:
                    return new SessionDataItem(name, stream.ReadString());
                case SessionItemType.ByteArray:
                    return new SessionDataItem(name, stream.ReadByteArray());
            }
            // Reached only for a type value outside the six handled cases, after the type and name
            // have been read.
            return null;
        }

        public SerializerSelector selector =>
            new SerializerSelector(MessageEntityType.FindSessions, MessageVersion);

        public MessageVersion MessageVersion => MessageVersion.Version1;
    }
}
