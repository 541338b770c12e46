using System;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Version 1 of the layout: the version 0 layout with the connection string written after the
    /// session key, so the rebuilt message carries it.
    /// </summary>
    internal class SessionInformationChangedMessageSerializerV1 : IMessageSerializer, ISelectableSerializer
    {
        public MessageVersion MessageVersion { get { return MessageVersion.Version1; } }

        public SerializerSelector selector
        {
            get { return new SerializerSelector(MessageEntityType.SessionInformationChangedMessage, MessageVersion); }
        }

        /// <summary>
        /// The field order must match Deserialize exactly: key, connection string, coverage cursor,
        /// start time, end time. Inserting or reordering a field breaks every reader of version 1.
        /// </summary>
        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (SessionInformationChangedMessage)message;
            using (var stream = new MemoryStream())
            {
                stream.WriteGuid(typedMessage.MessageKey);
                stream.WriteString(typedMessage.Args.ConnectionString);
                stream.WriteInt64(typedMessage.Args.CoverageCursor);
                stream.WriteInt64(typedMessage.Args.StartTime);
                stream.WriteInt64(typedMessage.Args.EndTime);
                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                // The message key written first comes back as the session key of the rebuilt
                // message.
                var sessionKey = (SessionKey)stream.ReadGuid();
                var connectionString = stream.ReadString();
                var coverageCursor = stream.ReadInt64();
                var startTime = stream.ReadInt64();
                var endTime = stream.ReadInt64();
                return new SessionInformationChangedMessage(sessionKey, connectionString, coverageCursor, startTime, endTime);
            }
        }
    }
}
