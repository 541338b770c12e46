using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Repositories.CAN;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Messaging.Interface;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Reply serializer for CAN data: an Int32 count, then each CAN instance as a length-prefixed
    /// record encoded by the CAN data serializer of the same version. The session key travels as
    /// the message key.
    /// </summary>
    internal class GetCanDataMessageResponseSerializerV0 : IMessageSerializer, ISelectableFactorySerializer
    {
        private readonly ISerializer<CanInstance> canDataSerializer;
        private readonly MessageVersionSerializerFactory factory;
        private readonly MessageVersion messageVersion;

        /// <summary>
        /// With no version given, the serializer registers under Version19.
        /// </summary>
        public GetCanDataMessageResponseSerializerV0(MessageVersionSerializerFactory factory, MessageVersion messageVersion = MessageVersion.Version19)
        {
            this.factory = factory;
            this.messageVersion = messageVersion;
            // The CAN record serializer is fixed at construction for the same version.
            // BuildNewWith therefore builds a new instance rather than changing this one, so outer
            // and inner layouts stay paired.
            canDataSerializer = factory.GetInstance<ISerializer<CanInstance>>(new SerializerSelector(MessageEntityType.CanData, this.messageVersion));
        }

        public ISelectableSerializer BuildNewWith(MessageVersion version)
        {
            return new GetCanDataMessageResponseSerializerV0(factory, version);
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                // The payload starts with the count. The session key is not in it and comes from
                // the message key.
                var count = stream.ReadInt32();
                if (count < 0)
                {
                    throw new InvalidDataException($"Invalid item count {count}.");
                }

                // Capacity is capped by the bytes left, so a corrupt count cannot reserve a huge
                // list up front. For example, a count of 1,000,000 with 200 bytes left reserves
                // 200 slots. The loop still runs to the full count.
                var canInstances = new List<CanInstance>(Math.Min(count, (int)(stream.Length - stream.Position)));
                for (var i = 0; i < count; i++)
                {
                    canInstances.Add(canDataSerializer.Deserialize(stream.ReadByteArray()));
                }

                return new GetCanDataMessageResponse((SessionKey)data.MessageKey, canInstances);
            }
        }

        public DataMessage Serialize(MessageBase message)
        {
            var response = (GetCanDataMessageResponse)message;

            using var memoryStream = new MemoryStream();
            memoryStream.WriteInt32(response.CanDataInstances.Count);
            foreach (var canInstance in response.CanDataInstances)
            {
                // Each record is length-prefixed so the CAN serializer is handed exactly its own
                // bytes.
                memoryStream.WriteByteArray(canDataSerializer.Serialize(canInstance));
            }

            return new DataMessage(message.MessageKey, message.MessageType, messageVersion, memoryStream.ToArray());
        }

        public SerializerSelector selector => new(MessageEntityType.GetCanDataResponse, messageVersion);
    }
}
