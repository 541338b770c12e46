using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Messaging.Interface;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Reply serializer that writes a count followed by length-prefixed error records, with each
    /// record encoded by ErrorSerializerV0.
    /// </summary>
    internal class GetErrorDataResponseMessageSerializerV0 : IMessageSerializer, ISelectableFactorySerializer
    {
        private readonly ErrorSerializerV0 errorSerializerV0;
        private readonly MessageVersionSerializerFactory factory;
        private readonly MessageVersion messageVersion;


        /// <summary>
        /// The error record serializer is resolved once here, using the same version as the reply.
        /// </summary>
        public GetErrorDataResponseMessageSerializerV0(MessageVersionSerializerFactory factory, MessageVersion messageVersion = MessageVersion.Version15)
        {
            this.factory = factory;
            this.messageVersion = messageVersion;
            errorSerializerV0 = factory.GetInstance<ErrorSerializerV0>(new SerializerSelector(MessageEntityType.ErrorData, this.messageVersion));
        }

        /// <summary>
        /// The version argument is ignored, so the new instance keeps this instance's version.
        /// </summary>
        public ISelectableSerializer BuildNewWith(MessageVersion version)
        {
            return new GetErrorDataResponseMessageSerializerV0(factory, messageVersion);
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                // START Deserialising common fields

                // Deserialise the count of items
                var count = stream.ReadInt32();
                // A negative count from a damaged payload is rejected before any allocation or
                // loop.
                if (count < 0)
                {
                    throw new InvalidDataException($"Invalid item count {count}.");
                }

                // Capacity is capped by the remaining bytes, so a huge count cannot force a huge
                // allocation. For example, a count of 1,000,000 with 40 bytes left reserves 40
                // slots.
                var errorDatas = new List<ErrorData>(Math.Min(count, (int)(stream.Length - stream.Position)));

                for (var i = 0; i < count; i++)
                {
                    // Deserialise the Event and add to the list
                    var eventData = stream.ReadByteArray();
                    var error = errorSerializerV0.Deserialize(eventData);
                    errorDatas.Add(error);
                }

                // The session key comes from the envelope, not the payload.
                return new GetErrorDataMessageResponse((SessionKey)data.MessageKey, errorDatas);
            }
        }

        public DataMessage Serialize(MessageBase message)
        {
            var response = (GetErrorDataMessageResponse)message;

            // Create a memory stream to store the serialized data
            using var memoryStream = new MemoryStream();

            // START Serialising common fields

            // Serialise the count of Events
            memoryStream.WriteInt32(response.ErrorDatas.Count());

            // Now we can store each event
            foreach (var eventData in response.ErrorDatas.Select(item => errorSerializerV0.Serialize(item)))
            {
                // Each record is length-prefixed, so the reader can split records without knowing
                // their inner layout.
                memoryStream.WriteByteArray(eventData);
            }

            // Make the message and return it
            return new DataMessage(message.MessageKey, message.MessageType, messageVersion, memoryStream.ToArray());
        }

        // Currently not used as it makes more sense to use the factory down below
        public SerializerSelector selector => new(MessageEntityType.GetErrorDataResponse, messageVersion);
    }
}
