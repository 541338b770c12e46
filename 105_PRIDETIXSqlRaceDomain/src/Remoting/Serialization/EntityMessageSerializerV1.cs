/*
 * Converts an EntityMessage<T> to and from the byte payload of a DataMessage. The payload holds
 * the connection string, the action type as one byte, and a nested byte array. The nested blob
 * holds an Int32 item count followed by one byte array per entity. Each entity array is turned
 * into a T by an entity serializer that the factory supplies for the contained entity type. The
 * outer entity type picks this serializer through its selector, and BuildNewWith yields a copy
 * bound to another message version.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.Collections.Generic;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    ///     The serializer needs to be able to serialize and deserialize an entity message for the given entity type T.
    /// </summary>
    class EntityMessageSerializerV1<T> : IMessageSerializer, ISelectableSerializer, ISelectableFactorySerializer
    {
        /// <summary>
        /// Fetched once in the constructor for the contained entity type at this instance's
        /// version, so using another version needs BuildNewWith.
        /// </summary>
        private readonly ISerializer<T> entitySerializer;
        private readonly MessageVersionSerializerFactory factory;

        /// <summary>
        /// The two entity types have different roles: serializerEntityType names the message and
        /// feeds the selector and the rebuilt EntityMessage, while messageEntityType names the
        /// items and picks entitySerializer.
        /// </summary>
        private readonly MessageEntityType messageEntityType;

        private readonly MessageEntityType serializerEntityType;

        private readonly MessageVersion messageVersion;

        public EntityMessageSerializerV1(MessageEntityType serializerEntityType, MessageVersionSerializerFactory factory, MessageEntityType messageEntityType, MessageVersion messageVersion = MessageVersion.Version1)
        {
            this.messageVersion = messageVersion;
            selector = new SerializerSelector(serializerEntityType, this.messageVersion);
            this.serializerEntityType = serializerEntityType;
            this.messageEntityType = messageEntityType;
            entitySerializer = factory.GetInstance<ISerializer<T>>(new SerializerSelector(messageEntityType, this.messageVersion));
            this.factory = factory;
        }

        public SerializerSelector selector { get; }

        public MessageBase Deserialize(DataMessage data)
        {
            byte[] entities = null;
            string connectionString = null;
            var actionType = ItemActionType.Update;

            using (var memoryStream = new MemoryStream(data.Message))
            {
                // Fields are read in the order Serialize writes them (string, one byte, byte
                // array); swapping either side misaligns every later field.
                connectionString = memoryStream.ReadString();
                // Stream.ReadByte returns an int, so it is narrowed to byte before the enum cast,
                // matching the single byte Serialize wrote.
                actionType = (ItemActionType)(byte)memoryStream.ReadByte();
                entities = memoryStream.ReadByteArray();
            }

            var items = new List<T>();
            using (var memoryStream = new MemoryStream(entities))
            {
                // The inner blob must be an Int32 count followed by that many byte arrays; a count
                // of 3 makes the loop read three arrays and call entitySerializer three times.
                var count = memoryStream.ReadInt32();
                for (var i = 0; i < count; i++)
                {
                    var itemData = memoryStream.ReadByteArray();
                    var item = entitySerializer.Deserialize(itemData);
                    items.Add(item);
                }
            }

            // This is the only line to change for the different message Types of this class.
            return new EntityMessage<T>((SessionKey)data.MessageKey, connectionString, items, actionType, serializerEntityType);
        }

        public DataMessage Serialize(MessageBase message)
        {
            // This is the only line to change for the different message Types of this class.
            var typedMessage = (EntityMessage<T>)message;
            // GetBinary encodes the items with the same entity serializer that Deserialize uses,
            // and the result is written below as one byte array.
            var entities = typedMessage.Items.GetBinary(entitySerializer);

            using (var memoryStream = new MemoryStream())
            {
                memoryStream.WriteString(typedMessage.ConnectionString);
                memoryStream.WriteByte((byte)typedMessage.ActionType);
                memoryStream.WriteByteArray(entities);

                // The version stored in this instance, not one taken from the message, stamps the
                // DataMessage.
                return new DataMessage(message.MessageKey, message.MessageType, messageVersion, memoryStream.ToArray());
            }
        }

        public ISelectableSerializer BuildNewWith(MessageVersion version)
        {
            // The copy keeps both entity types and the factory, and its constructor fetches an
            // entity serializer matching the new version.
            return new EntityMessageSerializerV1<T>(serializerEntityType, factory, messageEntityType, version);
        }

        public override string ToString()
        {
            return $"Serializer type: {GetType().Name}, Serializer message entity type {serializerEntityType}, Contained entity type {messageEntityType}";
        }
    }
}
