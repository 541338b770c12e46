namespace PRIDETIX.SqlRace.DataFeed
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIDETIX.SqlRace.Domain;
    using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
    using PRIDETIX.SqlRace.Domain.Remoting.Messages;
    using PRIDETIX.SqlRace.Messaging.Interface;

    /// <summary>
    /// The layout of a live session's messages: a 4-byte message type (SQL Race's remoting message
    /// type), the 16-byte session key, then the payload as SQL Race's remoting serializer of that
    /// type writes it at the newest message version.
    /// </summary>
    internal static class LiveSessionMessage
    {
        /// <summary>
        /// 4 bytes of message type plus 16 bytes of session key.
        /// </summary>
        internal const int HeadLength = 20;

        /// <summary>
        /// Messages carry no connection string.
        /// </summary>
        private const string NoConnection = "";

        internal static byte[] CreateSession(Guid key, string identifier, DateTime recorded, string sessionType)
        {
            return Write(key, new CreateSessionMessage(key, NoConnection, identifier, recorded, 0, sessionType, Guid.Empty));
        }

        internal static byte[] Configuration(Guid key, IEnumerable<ConversionBase> conversions, IEnumerable<ApplicationGroup> groups,
            IEnumerable<IChannel> channels, IEnumerable<ParameterBase> parameters, IEnumerable<EventDefinition> eventDefinitions)
        {
            // No parameter groups or error definitions are sent.
            return Write(key, new SessionConfigurationMessage(string.Empty, NoConnection, key, parameters, groups, Enumerable.Empty<ParameterGroup>(),
                conversions, channels, eventDefinitions, Enumerable.Empty<ErrorDefinition>()));
        }

        internal static byte[] ChannelData(Guid key, uint channelId, long timestamp, int count, byte[] data)
        {
            return Write(key, new AddChannelDataMessage(key, channelId, timestamp, count, data));
        }

        internal static byte[] Laps(Guid key, IEnumerable<Lap> laps)
        {
            return Write(key, new EntityMessage<Lap>(key, NoConnection, laps.ToList(), ItemActionType.Add, MessageEntityType.LapMessage));
        }

        internal static byte[] Events(Guid key, IEnumerable<Event> events)
        {
            return Write(key, new EntityMessage<Event>(key, NoConnection, events.ToList(), ItemActionType.Add, MessageEntityType.EventDataMessage));
        }

        internal static byte[] EndData(Guid key)
        {
            return Write(key, new EndDataMessage(key));
        }

        internal static byte[] Write(Guid key, MessageBase message)
        {
            // The serializer is chosen by message type at the newest version, and Read assumes
            // that same version.
            var payload = Serializer(message.MessageType).Serialize(message).Message;
            var bytes = new byte[HeadLength + payload.Length];
            // BitConverter writes in machine byte order, so writer and reader share it.
            // Guid.ToByteArray and new Guid(span) use the same layout, so the key round-trips.
            BitConverter.GetBytes((int)message.MessageType).CopyTo(bytes, 0);
            key.ToByteArray().CopyTo(bytes, 4);
            payload.CopyTo(bytes, HeadLength);
            return bytes;
        }

        /// <summary>
        /// Reads a message; one shorter than the head is refused.
        /// </summary>
        internal static MessageBase Read(byte[] data, out Guid key)
        {
            // Exactly 20 bytes reads as an empty payload.
            if (data == null || data.Length < HeadLength)
            {
                throw new ArgumentException("A live session message holds at least its type and session key.", nameof(data));
            }

            var type = (MessageEntityType)BitConverter.ToInt32(data, 0);
            key = new Guid(new ReadOnlySpan<byte>(data, 4, 16));
            var payload = new byte[data.Length - HeadLength];
            Buffer.BlockCopy(data, HeadLength, payload, 0, payload.Length);
            // The payload is read at the newest version whatever version the writer used.
            return Serializer(type).Deserialize(new DataMessage(key, type, MessageSerializerFactory.GetLatestSerializationVersion(), payload));
        }

        private static IMessageSerializer Serializer(MessageEntityType type)
        {
            return MessageSerializerFactory.GetInstance<IMessageSerializer>(new SerializerSelector(type, MessageSerializerFactory.GetLatestSerializationVersion()));
        }
    }
}
