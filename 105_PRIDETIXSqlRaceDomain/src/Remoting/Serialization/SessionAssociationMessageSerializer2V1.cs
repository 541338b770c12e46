/*
 * Version 1 of the session association encoding adds a connection string right after the action
 * type byte, ahead of the associate name. The other fields and their order match version 0. The
 * parent session key still comes from the envelope's MessageKey, and Deserialize passes the
 * decoded connection string into the message instead of null.
 */
using System.IO;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class SessionAssociationMessageSerializer2V1 : IMessageSerializer, ISelectableSerializer
    {
        public MessageVersion MessageVersion
        {
            get { return MessageVersion.Version1; }
        }

        public SerializerSelector selector
        {
            get { return new SerializerSelector(MessageEntityType.AssociationMessage, MessageVersion); }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                var actionType = (ItemActionType)(byte)stream.ReadByte();
                // Must be read directly after the action byte, where Serialize writes it.
                // Otherwise the name, the version number and the key all shift.
                string connectionString = stream.ReadString();
                string associateName = stream.ReadString();
                int versionNumber = stream.ReadInt32();
                var childSessionKey = (SessionKey)stream.ReadGuid();
                string associateGroup = stream.ReadString();

                return new SessionAssociationMessage((SessionKey)data.MessageKey, childSessionKey, connectionString, actionType, associateName, versionNumber, associateGroup);
            }
        }

        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (SessionAssociationMessage)message;
            using (var stream = new MemoryStream())
            {
                // The action type takes one byte, so values above 255 lose their high bits.
                stream.WriteByte((byte)typedMessage.ActionType);
                stream.WriteString(typedMessage.ConnectionString);
                stream.WriteString(typedMessage.AssociateName);
                stream.WriteInt32(typedMessage.VersionNumber);
                stream.WriteGuid(typedMessage.ChildSessionKey);
                stream.WriteString(typedMessage.AssociateGroup);

                return new DataMessage(typedMessage.MessageKey, typedMessage.MessageType, MessageVersion, stream.ToArray());
            }
        }
    }
}
