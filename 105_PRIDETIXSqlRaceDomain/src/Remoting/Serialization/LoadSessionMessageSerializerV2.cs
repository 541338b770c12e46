using System;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Version 2 of the load request: the version 0 layout followed by the user name and the sender id; the rebuilt message has no connection string.
    /// </summary>
    internal class LoadSessionMessageSerializerV2 : IMessageSerializer, ISelectableSerializer
    {
        /// <summary>
        /// The version 2 layout is registered under Version8.
        /// </summary>
        public MessageVersion MessageVersion => MessageVersion.Version8;

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.LoadSession, MessageVersion);

        public DataMessage Serialize(MessageBase message)
        {
            var loadSessionMessage = (LoadSessionMessage)message;
            using (var stream = new MemoryStream())
            {
                stream.WriteGuid((Guid)loadSessionMessage.SessionKey);
                stream.WriteBoolean(loadSessionMessage.LoadChildItems);
                // The user name and sender follow the version 0 fields in the same order. A
                // version 0 reader would see only the start of this layout.
                stream.WriteString(loadSessionMessage.UserName);
                stream.WriteGuid(loadSessionMessage.SenderId);
                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                var sessionKey = (SessionKey)stream.ReadGuid();
                var loadChildItems = stream.ReadBoolean();
                var userName = stream.ReadString();
                var senderId = stream.ReadGuid();
                // This layout has no connection string, so the message is rebuilt with null.
                return new LoadSessionMessage(sessionKey, null, loadChildItems, userName, senderId);
            }
        }
    }
}
