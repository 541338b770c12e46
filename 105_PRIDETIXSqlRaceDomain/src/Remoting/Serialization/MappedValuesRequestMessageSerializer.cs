using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Version 0 of the mapping request: session key, mapper name, request type and the array to map; the rebuilt message has no connection string.
    /// </summary>
    internal class MappedValuesRequestMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        /// <summary>
        /// The version 0 mapping layout is registered under Version0.
        /// </summary>
        public MessageVersion MessageVersion => MessageVersion.Version0;

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.MappedValuesRequestMessage, MessageVersion);

        public DataMessage Serialize(MessageBase message)
        {
            var request = (MappedValuesRequestMessage)message;
            using (var stream = new MemoryStream())
            {
                // The message key is written as the first field and read back as the session key.
                stream.WriteGuid(request.MessageKey);
                stream.WriteString(request.MapperName);
                stream.WriteByte((byte)request.RequestType);
                // A request for values carries the timestamps to map, a request for timestamps
                // carries the values.
                if (request.RequestType == MappingRequestType.Values)
                {
                    stream.WriteLongArray(request.Times);
                }
                else
                {
                    stream.WriteDoubleArray(request.Values);
                }

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                var sessionKey = (SessionKey)stream.ReadGuid();
                var mapperName = stream.ReadString();
                var requestType = (MappingRequestType)(byte)stream.ReadByte();
                // The reader branches on the type byte exactly as the writer did. Every type other
                // than Values is read as a double array.
                if (requestType == MappingRequestType.Values)
                {
                    return new MappedValuesRequestMessage(sessionKey, null, mapperName, requestType, stream.ReadLongArray());
                }

                // This layout has no connection string, so the message is rebuilt with null.
                return new MappedValuesRequestMessage(sessionKey, null, mapperName, requestType, stream.ReadDoubleArray());
            }
        }
    }
}
