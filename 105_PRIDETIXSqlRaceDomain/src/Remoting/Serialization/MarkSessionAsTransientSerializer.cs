/*
 * Converts a mark-session-as-transient message to and from a byte payload in two wire layouts.
 * Both layouts are registered under the same entity type with different version constants.
 * Serialize writes the fields to a memory stream and wraps the bytes in a DataMessage stamped with
 * its layout's version. Deserialize reads the fields back in the same order. The first layout
 * holds the session key and the keep-till-free flag; the second also has a string between them.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class MarkSessionAsTransientSerializerV0 : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            MarkSessionAsTransientMessage mat = (MarkSessionAsTransientMessage)message;

            using MemoryStream ms = new MemoryStream();

            ms.WriteGuid(mat.SessionKey);
            // The flag follows the key, and Deserialize reads them in that order, so reordering
            // one side means changing the other.
            ms.WriteBoolean(mat.KeepTillFree);

            return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, ms.ToArray());
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using MemoryStream ms = new MemoryStream(data.Message);

            // The guid is read first and cast to SessionKey, matching the first value Serialize
            // writes.
            SessionKey sessionKey = (SessionKey)ms.ReadGuid();
            bool KeepTillFree = ms.ReadBoolean();

            // This layout carries no string, so the message is rebuilt with null in the
            // connection-string position.
            return new MarkSessionAsTransientMessage(sessionKey, null, KeepTillFree);
        }

        /// <summary>
        /// Pairing the entity type with this version means only payloads stamped with the first
        /// layout's version reach this Deserialize.
        /// </summary>
        public SerializerSelector selector => new SerializerSelector(MessageEntityType.MarkSessionAsTransient, MessageVersion);
        public MessageVersion MessageVersion => MessageConstants.MARK_SESSION_AS_TRANSIENT_MESSAGE_VERSION;
    }

    internal class MarkSessionAsTransientSerializerV1 : IMessageSerializer, ISelectableSerializer
    {

        /// <summary>
        /// The entity type matches the first layout but the version differs, so both serializers
        /// can be registered at once.
        /// </summary>
        public MessageVersion MessageVersion => (MessageVersion)MessageConstants.MARK_SESSION_AS_TRANSIENT_MESSAGE_VERSION2;

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.MarkSessionAsTransient, MessageVersion);

        public MessageBase Deserialize(DataMessage data)
        {
            using MemoryStream ms = new MemoryStream(data.Message);

            SessionKey sessionKey = (SessionKey)ms.ReadGuid();
            // The string sits between the key and the flag, in the same position Serialize writes
            // ConnectionString.
            string query = ms.ReadString();
            bool keepTillFree = ms.ReadBoolean();

            return new MarkSessionAsTransientMessage(sessionKey, query, keepTillFree);
        }

        public DataMessage Serialize(MessageBase message)
        {
            MarkSessionAsTransientMessage mat = (MarkSessionAsTransientMessage)message;

            using MemoryStream ms = new MemoryStream();

            ms.WriteGuid(mat.SessionKey);
            ms.WriteString(mat.ConnectionString);
            ms.WriteBoolean(mat.KeepTillFree);

            // The key and type come from the incoming message; only the version and payload are
            // set here.
            return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, ms.ToArray());
        }
    }
}
