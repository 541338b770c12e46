/*
 * Registers a selector for its message entity type at version 23. Both Serialize and Deserialize
 * throw NotSupportedException, so no message passes through it.
 */
using PRIDETIX.SqlRace.Messaging.Interface;
using System;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization;

class DummyMessageIsVirtualWithoutAppNameSupportedSerializer :
    IMessageSerializer, ISelectableSerializer
{
    public MessageVersion MessageVersion => MessageVersion.Version23;

    public SerializerSelector selector => new SerializerSelector(MessageEntityType.DummyMessageIsVirtualWithoutAppNameSupported, MessageVersion);

    public MessageBase Deserialize(DataMessage data)
    {
        throw new NotSupportedException();
    }

    public DataMessage Serialize(MessageBase message)
    {
        throw new NotSupportedException();
    }
}
