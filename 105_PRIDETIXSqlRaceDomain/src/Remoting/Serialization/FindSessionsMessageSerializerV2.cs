/*
 * Converts a FindSessionsMessage to and from a Version8 DataMessage payload. The payload is an
 * Int32 count of session data items, then for each item its type as an Int32, its name, and a
 * type-specific value, and finally the sender Guid. The item encoding matches the Version1
 * serializer, and the trailing sender id is the only difference between the two. Both register
 * under the FindSessions entity type and are told apart by version.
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
    class FindSessionsMessageSerializerV2 : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (FindSessionsMessage)message;
            using (var memoryStream = new MemoryStream())
            {
                memoryStream.WriteInt32(typedMessage.SessionDataItems.Count);
                foreach (var item in typedMessage.SessionDataItems)
                {
                    SerializeSessionDataItem(memoryStream, item);
                }
                // The sender id follows all the items, so Deserialize can only reach it after
                // reading every item; moving it would require moving the read as well.
                memoryStream.WriteGuid(typedMessage.SenderId);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, memoryStream.ToArray());
            }
        }

        private void SerializeSessionDataItem(Stream memoryStream, SessionDataItem item)
        {
            if (item != null)
            {
                // The item type goes first because Deserialize switches on it to decide how many
                // bytes the value occupies.
                memoryStream.WriteInt32((int)item.ItemType);
                memoryStream.WriteString(item.Name);
                switch (item.ItemType)
                {
                    case SessionItemType.Bool:
                        // Value is unboxed with casts, so it must hold exactly the CLR type that
                        // ItemType names; a DateTime item holding a string throws
                        // InvalidCastException.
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
                // With a count of 2, two items are read and the next 16 bytes are taken as the
                // sender Guid.
                var count = memoryStream.ReadInt32();
                var dataItems = new List<SessionDataItem>();
                for (var i = 0; i < count; i++)
                {
                    dataItems.Add(DeserializeSessionDataItem(memoryStream));
                }
                // Read last to mirror Serialize, which appends SenderId after the items.
                var guid = memoryStream.ReadGuid();
                return new FindSessionsMessage(dataItems, guid);
            }
        }

        private SessionDataItem DeserializeSessionDataItem(Stream stream)
        {
            // The switch keys on the stored type, so the case order may differ from the writer's
            // switch without effect.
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
            // Returned for any type value not covered above, once the type and name have been
            // consumed.
            return null;
        }

        public SerializerSelector selector =>
            new SerializerSelector(MessageEntityType.FindSessions, MessageVersion);

        public MessageVersion MessageVersion => MessageVersion.Version8;
    }
}
