/*
 * Converts a session transient-state request to and from a byte payload holding the session key as
 * a GUID, then the keep-till-free flag. Serialize and Deserialize must keep these two fields in
 * the same order.
 */
namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    using System;
    using SELNEVO.Core;
    using PRIDETIX.SqlRace.Domain.Extensions;
    using System.IO;

	using PRIDETIX.SqlRace.Messaging.Interface;
	using PRIDETIX.SqlRace.Domain.Remoting.Messages;

	internal class GetSessionTransientStateSerializerV0 : IMessageSerializer, ISelectableSerializer
	{
		public DataMessage Serialize(MessageBase message)
		{
			// The cast throws InvalidCastException if a different message type is passed in.
			GetSessionTransientValueMessage request = (GetSessionTransientValueMessage)message;
			using (MemoryStream ms = new MemoryStream())
			{
				ms.WriteGuid((Guid)request.SessionKey);
				ms.WriteBoolean(request.KeepTillFree);

				return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, ms.ToArray());
			}
		}

		public MessageBase Deserialize(DataMessage data)
		{
			using (MemoryStream ms = new MemoryStream(data.Message))
			{
				SessionKey sessionKey = (SessionKey)ms.ReadGuid();
				bool keepTillFree = ms.ReadBoolean();

				// The payload carries no second constructor argument, so it is rebuilt as null.
				return new GetSessionTransientValueMessage(sessionKey, null, keepTillFree);
			}
		}


		public SerializerSelector selector
		{
			// Pairs the entity type with MessageVersion so a selector can pick this serializer.
			get { return new SerializerSelector(MessageEntityType.GetSessionTransientState, this.MessageVersion); }
		}

		public MessageVersion MessageVersion
		{
            get { return MessageVersion.Version7; }
		}

	}
}
