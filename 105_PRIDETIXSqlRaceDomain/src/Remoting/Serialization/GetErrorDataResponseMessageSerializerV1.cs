using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Messaging.Interface;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Reply serializer like version 0, but each error record is encoded by ErrorSerializerV1.
    /// </summary>
    internal class GetErrorDataResponseMessageSerializerV1 : IMessageSerializer, ISelectableFactorySerializer
    {
        private readonly ErrorSerializerV1 errorSerializerV1;
        private readonly MessageVersion messageVersion;
        private readonly MessageVersionSerializerFactory factory;

        /// <summary>
        /// The record serializer is resolved with this reply's version.
        /// </summary>
        public GetErrorDataResponseMessageSerializerV1(MessageVersionSerializerFactory factory, MessageVersion messageVersion = MessageVersion.Version16)
        {
            this.factory = factory;
            this.messageVersion = messageVersion;
            errorSerializerV1 = factory.GetInstance<ErrorSerializerV1>(new SerializerSelector(MessageEntityType.ErrorData, this.messageVersion));
        }

        /// <summary>
        /// Unlike version 0, the requested version is passed through to the new instance.
        /// </summary>
        public ISelectableSerializer BuildNewWith(MessageVersion version)
        {
            return new GetErrorDataResponseMessageSerializerV1(factory, version);
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                // START Deserialising common fields

                // Deserialise the count of items
                var count = stream.ReadInt32();
                // Reject a negative count from a damaged payload before allocating.
                if (count < 0)
                {
                    throw new InvalidDataException($"Invalid item count {count}.");
                }

                // Capacity is limited to the remaining byte count, so a claimed count cannot
                // allocate more than the payload could hold.
                var errorDatas = new List<ErrorData>(Math.Min(count, (int)(stream.Length - stream.Position)));

                for (var i = 0; i < count; i++)
                {
                    // Deserialise the Event and add to the list
                    var eventData = stream.ReadByteArray();
                    var error = errorSerializerV1.Deserialize(eventData);
                    errorDatas.Add(error);
                }

                // The session key is taken from the envelope's message key, since the payload
                // holds only records.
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
            foreach (var eventData in response.ErrorDatas.Select(item => errorSerializerV1.Serialize(item)))
            {
                // Each record is written with a length prefix so Deserialize can read it as a
                // separate byte array.
                memoryStream.WriteByteArray(eventData);
            }

            // Make the message and return it
            return new DataMessage(message.MessageKey, message.MessageType, messageVersion, memoryStream.ToArray());
        }

        // Currently not used as it makes more sense to use the factory down below
        public SerializerSelector selector => new(MessageEntityType.GetErrorDataResponse, messageVersion);
    }
}
