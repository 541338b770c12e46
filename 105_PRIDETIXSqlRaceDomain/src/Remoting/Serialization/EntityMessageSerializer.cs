/*
 * Packs a list of entities of type T, together with an action code, into a message payload. An
 * inner ISerializer<T> handles each item; it is fetched from the factory using the contained
 * entity type and this instance's version. Serialize prefixes the item bytes with one action byte.
 * Deserialize strips that byte, then reads a 32-bit count followed by one byte array per item.
 * BuildNewWith creates a copy for another version, which fetches its own inner serializer for that
 * version.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.Collections.Generic;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization;

class EntityMessageSerializer<T> :
    IMessageSerializer, ISelectableSerializer, ISelectableFactorySerializer
{
    /// <summary>
    /// Entity type of the items inside the message. Together with the version, it selects the inner
    /// item serializer.
    /// </summary>
    private readonly MessageEntityType messageEntityType;
    private readonly ISerializer<T> entitySerializer;
    /// <summary>
    /// Entity type this serializer is registered under, which is also stamped on deserialized
    /// messages.
    /// </summary>
    private readonly MessageEntityType serializerEntityType;
    /// <summary>
    /// Kept so BuildNewWith can build a sibling for another version from the same factory.
    /// </summary>
    private readonly MessageVersionSerializerFactory factory;

    /// <summary>
    /// Used both in the selector and on every outgoing envelope.
    /// </summary>
    private MessageVersion messageVersion;

    public EntityMessageSerializer(MessageEntityType serializerEntityType, MessageVersionSerializerFactory factory, MessageEntityType messageEntityType, MessageVersion messageVersion = MessageVersion.Version0)
    {
        this.messageVersion = messageVersion;
        this.selector = new SerializerSelector(serializerEntityType, this.messageVersion);

        this.serializerEntityType = serializerEntityType;

        this.messageEntityType = messageEntityType;
        // The lookup uses messageEntityType, not serializerEntityType, so the outer message type
        // and the contained item type can differ.
        this.entitySerializer = factory.GetInstance<ISerializer<T>>(new SerializerSelector(messageEntityType, this.messageVersion));
        this.factory = factory;
    }

    public SerializerSelector selector { get; }

    public ISelectableSerializer BuildNewWith(MessageVersion version)
    {
        // Passing the new version through the constructor reruns the factory lookup, so the copy's
        // item serializer matches that version.
        return new EntityMessageSerializer<T>(this.serializerEntityType, this.factory, this.messageEntityType, version);
    }

    public DataMessage Serialize(MessageBase message)
    {
        var entityMessage = (EntityMessage<T>)message;

        var serializedItems = entityMessage.Items.GetBinary(entitySerializer);

        // One extra byte at index 0 holds the action type, and the item bytes start at index 1.
        // For example, 20 bytes of item data give a 21-byte payload.
        var messageData = new byte[serializedItems.Length + 1];
        messageData[0] = (byte)entityMessage.ActionType;
        System.Buffer.BlockCopy(serializedItems, 0, messageData, 1, serializedItems.Length);

        return new DataMessage(
            messageKey: message.MessageKey,
            messageType: message.MessageType,
            messageVersion: this.messageVersion,
            message: messageData);
    }

    public MessageBase Deserialize(DataMessage data)
    {
        // The action byte is read first. An empty payload throws here because index 0 does not
        // exist.
        var actionType = (ItemActionType)data.Message[0];

        // Everything after the action byte is copied out. For example, a 21-byte payload yields 20
        // bytes of item data.
        var serializedItems = new byte[data.Message.Length - 1];
        System.Buffer.BlockCopy(data.Message, 1, serializedItems, 0, serializedItems.Length);

        var items = new List<T>();
        using (MemoryStream stream = new(serializedItems))
        {
            // A 32-bit count precedes the items. Each item is then read as a byte array and handed
            // to the inner serializer in turn.
            var length = stream.ReadInt32();
            for (int i = 0; i < length; i++)
            {
                var bytes = stream.ReadByteArray();
                var item = entitySerializer.Deserialize(bytes);
                items.Add(item);
            }
        }

        // The payload holds nothing for the second argument, so it is null. The key comes from the
        // envelope.
        return new EntityMessage<T>(data.MessageKey, null, items, actionType, serializerEntityType);
    }

    public override string ToString()
    {
        // Names both entity types so different registrations of this generic serializer can be
        // told apart.
        return $"Serializer type: {this.GetType().Name}, Serializer message entity type {this.serializerEntityType}, Contained entity type {this.messageEntityType}";
    }
}
