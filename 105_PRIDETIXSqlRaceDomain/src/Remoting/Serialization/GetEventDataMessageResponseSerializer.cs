using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Default GetEventDataMessage serializer that is used to send over events requests
    /// 
    /// Internal as this serializer is used by the outlining serializers
    /// </summary>
    internal class GetEventDataMessageResponseSerializer : IMessageSerializer, ISelectableFactorySerializer
    {
        /// <summary>
        /// This serializer is resolved through the factory by version, so the record format follows
        /// the reply version.
        /// </summary>
        private readonly ISerializer<Event> eventSerializer;
        private readonly MessageVersion messageVersion;
        private readonly MessageVersionSerializerFactory factory;

        /// <summary>
        /// Builds a serializer for event data replies, which carry a count followed by
        /// length-prefixed event records.
        /// </summary>
        public GetEventDataMessageResponseSerializer(MessageVersionSerializerFactory factory, MessageVersion messageVersion = MessageVersion.Version0)
        {
            this.factory = factory;
            this.messageVersion = messageVersion;
            eventSerializer = factory.GetInstance<ISerializer<Event>>(new SerializerSelector(MessageEntityType.EventData, this.messageVersion));
        }

        public ISelectableSerializer BuildNewWith(MessageVersion version)
        {
            // The new instance uses the given version for both the reply and its event records.
            return new GetEventDataMessageResponseSerializer(factory, version);
        }

        public DataMessage Serialize(MessageBase message)
        {
            var response = (GetEventDataMessageResponse)message;

            // Create a memory stream to store the serialized data
            using var memoryStream = new MemoryStream();

            // START Serialising common fields

            // Serialise the count of Events
            memoryStream.WriteInt32(response.Events.Count);

            // Now we can store each event
            foreach (var eventData in response.Events.Select(item => eventSerializer.Serialize(item)))
            {
                // The length prefix lets each event record be read back as its own byte array.
                memoryStream.WriteByteArray(eventData);
            }

            // Make the message and return it
            return new DataMessage(message.MessageKey, message.MessageType, messageVersion, memoryStream.ToArray());
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using var stream = new MemoryStream(data.Message);

            // START Deserialising common fields

            // Deserialise the count of items
            var count = stream.ReadInt32();
            // Throw on a negative count rather than skipping the loop, so damaged input is not
            // taken as an empty reply.
            if (count < 0)
            {
                throw new InvalidDataException($"Invalid item count {count}.");
            }

            // Capacity is capped by the bytes left, so an oversized count cannot trigger a large
            // up-front allocation.
            var events = new List<Event>(Math.Min(count, (int)(stream.Length - stream.Position)));

            for (var i = 0; i < count; i++)
            {
                // Deserialise the Event and add to the list
                var eventData = stream.ReadByteArray();
                var evt = eventSerializer.Deserialize(eventData);
                events.Add(evt);
            }

            // The payload has no key, so the session key comes from the envelope.
            return new GetEventDataMessageResponse((SessionKey)data.MessageKey, events);
        }

        // Currently not used as it makes more sense to use the factory down below
        public SerializerSelector selector => new(MessageEntityType.GetEventDataResponse, messageVersion);
    }
}
