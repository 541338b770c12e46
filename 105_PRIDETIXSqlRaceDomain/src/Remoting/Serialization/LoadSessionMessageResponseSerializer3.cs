using System.IO;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Carries a LoadSessionMessageResponse whose payload is a single serialized session, written
    /// by the session serializer of the same message version.
    /// </summary>
    internal class LoadSessionMessageResponseSerializer3 : IMessageSerializer, ISelectableSerializer, ISelectableFactorySerializer
    {
        private readonly MessageVersionSerializerFactory factory;
        private readonly MessageVersion messageVersion;
        private readonly ISessionStreamSerializer sessionSerializer;

        public LoadSessionMessageResponseSerializer3(MessageVersionSerializerFactory factory, MessageVersion messageVersion)
        {
            this.factory = factory;
            this.messageVersion = messageVersion;
            // The session serializer is taken for the same message version at construction.
            // BuildNewWith makes a new instance per version so the two always match.
            sessionSerializer = factory.GetInstance<ISessionStreamSerializer>(new SerializerSelector(MessageEntityType.Session, messageVersion));
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.LoadSessionResponse, messageVersion);

        public ISelectableSerializer BuildNewWith(MessageVersion version)
        {
            return new LoadSessionMessageResponseSerializer3(factory, version);
        }

        public DataMessage Serialize(MessageBase message)
        {
            var response = (LoadSessionMessageResponse)message;
            using (var stream = new MemoryStream())
            {
                // Only the session is written here. The message key is carried by the DataMessage,
                // outside the payload.
                sessionSerializer.Serialize(response.Session, stream);
                return new DataMessage(message.MessageKey, message.MessageType, messageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                // The session serializer reads the session and every side list from one stream in
                // a single call. The order of the out arguments must match what the constructor
                // expects.
                var session = sessionSerializer.Deserialize(stream, out var associates, out var items, out var markers, out var constants, out var laps,
                    out var lapItems, out var lapConstants, out var maps, out var lapMaps, out var errors);
                // The response gets the session together with every side list read from the
                // stream.
                return new LoadSessionMessageResponse(session, associates, items, markers, constants, laps, lapItems, lapConstants, maps, lapMaps, errors);
            }
        }
    }
}
