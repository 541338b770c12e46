using System;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Version 3 of the load request: the version 2 layout followed by the connection string of the database holding the session.
    /// </summary>
    internal class LoadSessionMessageSerializerV3 : IMessageSerializer, ISelectableSerializer
    {
        /// <summary>
        /// The version 3 layout is registered under Version24.
        /// </summary>
        public MessageVersion MessageVersion => MessageVersion.Version24;

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.LoadSession, MessageVersion);

        public DataMessage Serialize(MessageBase message)
        {
            var loadSessionMessage = (LoadSessionMessage)message;
            using (var stream = new MemoryStream())
            {
                stream.WriteGuid((Guid)loadSessionMessage.SessionKey);
                stream.WriteBoolean(loadSessionMessage.LoadChildItems);
                stream.WriteString(loadSessionMessage.UserName);
                stream.WriteGuid(loadSessionMessage.SenderId);
                // The connection string is appended last, so the first fields keep the version 2
                // layout byte for byte.
                stream.WriteString(loadSessionMessage.ConnectionString);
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
                var connectionString = stream.ReadString();
                // The connection string is read last but is passed as the second constructor
                // argument.
                return new LoadSessionMessage(sessionKey, connectionString, loadChildItems, userName, senderId);
            }
        }
    }
}
