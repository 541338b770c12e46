/*
 * Turns a FindSessionMessageResponse into a DataMessage whose payload is one session summary, and
 * back. The actual encoding is delegated to a session summary stream serializer that the factory
 * supplies for the same version. BuildNewWith rebuilds the whole serializer for another version.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    class FindSessionMessageResponseSerializer : IMessageSerializer, ISelectableSerializer, ISelectableFactorySerializer
    {
        private readonly MessageVersionSerializerFactory factory;
        private readonly MessageVersion messageVersion;
        private readonly ISessionSummaryStreamSerializer sessionSummarySerializer;

        public FindSessionMessageResponseSerializer(MessageVersionSerializerFactory factory, MessageVersion messageVersion)
        {
            this.factory = factory;
            this.messageVersion = messageVersion;

            // Resolved once for SessionSummary at this instance's version, so both directions use
            // one matching encoding.
            sessionSummarySerializer = factory.GetInstance<ISessionSummaryStreamSerializer>(
                new SerializerSelector(MessageEntityType.SessionSummary, this.messageVersion));
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.FindSessionResponse, messageVersion);

        public MessageBase Deserialize(DataMessage data)
        {
            using var memoryStream = new MemoryStream(data.Message);

            // The stream serializer fills the summary and, through out parameters, the session
            // keys, laps and data items, which are then wrapped together in SessionSummaryData.
            var summary = sessionSummarySerializer.Deserialize(memoryStream, out var sessionKeys, out var laps, out var dataItems);

            // This is the only line to change for the different message Types of this class.
            return new FindSessionMessageResponse(new SessionSummaryData(summary, sessionKeys, laps, dataItems));
        }

        public DataMessage Serialize(MessageBase message)
        {
            // This is the only line to change for the different message Types of this class.
            var typedMessage = (FindSessionMessageResponse)message;

            using var memoryStream = new MemoryStream();
            // Only the SessionSummary is handed over, and whatever the stream serializer writes
            // becomes the entire payload.
            sessionSummarySerializer.Serialize(typedMessage.Session.SessionSummary, memoryStream);

            return new DataMessage(message.MessageKey, message.MessageType, messageVersion, memoryStream.ToArray());
        }

        public ISelectableSerializer BuildNewWith(MessageVersion version)
        {
            // Unlike the plural response serializer, this constructor has no default version, so a
            // version is always passed in.
            return new FindSessionMessageResponseSerializer(factory, version);
        }
    }
}
