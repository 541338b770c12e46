/*
 * Converts a SessionInformationChangedMessage to and from a DataMessage payload at message version
 * 0. Serialize writes the message key as a GUID and then three Int64 values from the message's
 * Args: coverage cursor, start time and end time. Deserialize reads them back in that order. Only
 * these four values cross the wire.
 */
using System;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.IO;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class SessionInformationChangedMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        #region IMessageSerializer Members

        public DataMessage Serialize(MessageBase message)
        {
            var deserializedMessage = (SessionInformationChangedMessage)message;

            using (var strm = new MemoryStream())
            {
                strm.WriteGuid(deserializedMessage.MessageKey);

                strm.WriteInt64(deserializedMessage.Args.CoverageCursor);

                strm.WriteInt64(deserializedMessage.Args.StartTime);

                strm.WriteInt64(deserializedMessage.Args.EndTime);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, strm.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {

            using (var strm = new MemoryStream(data.Message))
            {
                // The GUID read here is the message key that Serialize wrote, used as the session
                // key.
                var sessionKey = (SessionKey)strm.ReadGuid();

                long coverageCursor = strm.ReadInt64();

                long startTime = strm.ReadInt64();

                long endTime = strm.ReadInt64();


                // The second constructor argument is passed as null, so the rebuilt message
                // carries only the key and the three Int64 values read above.
                return new SessionInformationChangedMessage(sessionKey, null, coverageCursor, startTime, endTime);
            }
        }

        #endregion


        #region ISelectableSerializer Members

        public SerializerSelector selector
        {
            get
            {
                return new SerializerSelector(MessageEntityType.SessionInformationChangedMessage, MessageVersion);
            }
        }

        public MessageVersion MessageVersion { get { return MessageVersion.Version0; } }
        #endregion
    }
}
