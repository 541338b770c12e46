/*
 * Four serializers for the ClientSubscription entity, one per wire version (Version0, Version1,
 * Version7, Version9), each adding fields to the one before. None of them writes the session key
 * into the payload; every Deserialize casts DataMessage.MessageKey to the session key instead.
 * Fields a version lacks are filled with defaults: a null connection string, an empty user name
 * for Version0, and a Guid.Empty sender id before Version7.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// The Version0 payload is empty, so only the key in the envelope survives the round trip.
    /// </summary>
    class ClientSubscriptionMessageSerializerV0 : IMessageSerializer, ISelectableSerializer
    {
        public MessageVersion MessageVersion => MessageVersion.Version0;

        public DataMessage Serialize(MessageBase messageBase)
        {
            return new DataMessage(messageBase.MessageKey, messageBase.MessageType, MessageVersion, new byte[] { });
        }

        public MessageBase Deserialize(DataMessage data)
        {
            // The user name becomes string.Empty here, while the connection string stays null.
            return new ClientSubscriptionMessage((SessionKey)data.MessageKey, null, string.Empty, Guid.Empty);
        }

        /// <summary>
        /// All four serializers share this entity type and differ only in version, so the version
        /// is what tells their payloads apart.
        /// </summary>
        public SerializerSelector selector => new SerializerSelector(MessageEntityType.ClientSubscription, MessageVersion);
    }

    /// <summary>
    /// The Version1 payload is just the user name string.
    /// </summary>
    class ClientSubscriptionMessageSerializerV1 : IMessageSerializer, ISelectableSerializer
    {
        public MessageVersion MessageVersion => MessageVersion.Version1;

        public DataMessage Serialize(MessageBase message)
        {
            // The cast throws for any message that is not a ClientSubscriptionMessage.
            ClientSubscriptionMessage openMessage = (ClientSubscriptionMessage)message;

            using (MemoryStream stream = new MemoryStream())
            {
                stream.WriteString(openMessage.UserName);
                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (MemoryStream stream = new MemoryStream(data.Message))
            {
                string UserName = stream.ReadString();
                // The sender id is not on the wire in this version, so the message gets
                // Guid.Empty.
                return new ClientSubscriptionMessage((SessionKey)data.MessageKey, null, UserName, Guid.Empty);
            }
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.ClientSubscription, MessageVersion);
    }

    /// <summary>
    /// The Version7 payload is the user name followed by the sender id Guid.
    /// </summary>
    class ClientSubscriptionMessageSerializerV2 : IMessageSerializer, ISelectableSerializer
    {
        public MessageVersion MessageVersion => MessageVersion.Version7;

        public DataMessage Serialize(MessageBase message)
        {
            ClientSubscriptionMessage openMessage = (ClientSubscriptionMessage)message;

            using (MemoryStream stream = new MemoryStream())
            {
                stream.WriteString(openMessage.UserName);
                stream.WriteGuid(openMessage.SenderId);
                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (MemoryStream stream = new MemoryStream(data.Message))
            {
                string UserName = stream.ReadString();
                // ReadGuid must come after ReadString here, matching the write order in Serialize.
                var senderId = stream.ReadGuid();
                return new ClientSubscriptionMessage((SessionKey)data.MessageKey, null, UserName, senderId);
            }
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.ClientSubscription, MessageVersion);
    }

    /// <summary>
    /// The Version9 payload puts the connection string first, then the user name and sender id. A
    /// Version7 reader given these bytes would read the connection string as the user name.
    /// </summary>
    class ClientSubscriptionMessageSerializerV3 : IMessageSerializer, ISelectableSerializer
    {
        public MessageVersion MessageVersion => MessageVersion.Version9;
        public SerializerSelector selector => new SerializerSelector(MessageEntityType.ClientSubscription, MessageVersion);

        public MessageBase Deserialize(DataMessage data)
        {
            using (MemoryStream stream = new MemoryStream(data.Message))
            {
                string ConnectionString = stream.ReadString();
                string UserName = stream.ReadString();
                var senderId = stream.ReadGuid();
                return new ClientSubscriptionMessage((SessionKey)data.MessageKey, ConnectionString, UserName, senderId);
            }
        }

        public DataMessage Serialize(MessageBase message)
        {
            ClientSubscriptionMessage subscrbeMessage = (ClientSubscriptionMessage)message;

            using (MemoryStream stream = new MemoryStream())
            {
                // The write order here must mirror Deserialize: connection string, then user name,
                // then sender id.
                stream.WriteString(subscrbeMessage.ConnectionString);
                stream.WriteString(subscrbeMessage.UserName);
                stream.WriteGuid(subscrbeMessage.SenderId);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }
    }
}
