/*
 * Version 0 encoding of a session association message. The payload holds, in order, one byte of
 * action type, the associate name, a 32-bit version number, the child session key GUID and the
 * associate group. The parent session key is not in the payload; it travels in the envelope's
 * MessageKey and is cast back on read, and the connection string is set to null.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class SessionAssociationMessageSerializer2 : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (SessionAssociationMessage)message;
            using (var stream = new MemoryStream())
            {
                // Only the low 8 bits of the action type are kept, so its values must fit in a
                // byte to survive the round trip.
                stream.WriteByte((byte)typedMessage.ActionType);
                stream.WriteString(typedMessage.AssociateName);
                stream.WriteInt32(typedMessage.VersionNumber);
                stream.WriteGuid(typedMessage.ChildSessionKey);
                stream.WriteString(typedMessage.AssociateGroup);

                return new DataMessage(typedMessage.MessageKey, typedMessage.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                // Stream.ReadByte returns -1 when the stream is empty, and the byte cast turns
                // that into 255 instead of raising an error.
                var actionType = (ItemActionType)(byte)stream.ReadByte();
                string associateName = stream.ReadString();
                int versionNumber = stream.ReadInt32();
                var childSessionKey = (SessionKey)stream.ReadGuid();
                string associateGroup = stream.ReadString();

                return new SessionAssociationMessage((SessionKey)data.MessageKey, childSessionKey, null, actionType, associateName, versionNumber, associateGroup);
            }
        }

        public SerializerSelector selector
        {
            get { return new SerializerSelector(MessageEntityType.AssociationMessage, MessageVersion); }
        }

        public MessageVersion MessageVersion
        {
            get { return MessageVersion.Version0; }
        }
    }
}
