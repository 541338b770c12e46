using System;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Version 0 of the load request: the session key and the child-items flag only, so the rebuilt message has no connection string, user name or sender.
    /// </summary>
    internal class LoadSessionMessageSerializerV0 : IMessageSerializer, ISelectableSerializer
    {
        /// <summary>
        /// The version 0 layout is registered under Version0.
        /// </summary>
        public MessageVersion MessageVersion => MessageVersion.Version0;

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.LoadSession, MessageVersion);

        public DataMessage Serialize(MessageBase message)
        {
            var loadSessionMessage = (LoadSessionMessage)message;
            using (var stream = new MemoryStream())
            {
                // The session key goes as a plain Guid. Deserialize casts it back to SessionKey.
                stream.WriteGuid((Guid)loadSessionMessage.SessionKey);
                stream.WriteBoolean(loadSessionMessage.LoadChildItems);
                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                var sessionKey = (SessionKey)stream.ReadGuid();
                var loadChildItems = stream.ReadBoolean();
                // This layout does not carry these fields. The connection string and user name
                // come back null and the sender as Guid.Empty.
                return new LoadSessionMessage(sessionKey, null, loadChildItems, null, Guid.Empty);
            }
        }
    }
}
