/*
 * Version 1 of the reset-row-data encoding inserts a connection string between the key GUID and
 * the channel id and otherwise matches version 0. Deserialize must read the key, the connection
 * string and the channel id in exactly the order Serialize writes them, or the channel id is read
 * from the wrong bytes.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class ResetRowDataMessageSerializerV1 : IMessageSerializer, ISelectableSerializer
    {
        public MessageVersion MessageVersion
        {
            get { return MessageVersion.Version1; }
        }

        public SerializerSelector selector
        {
            get { return new SerializerSelector( MessageEntityType.ResetRowDataMessage, MessageVersion ); }
        }

        public MessageBase Deserialize( DataMessage data )
        {
            using ( var stream = new MemoryStream( data.Message ) )
            {
                var sessionKey = ( SessionKey )stream.ReadGuid();
                // Read before the channel id because Serialize writes it there. A version 0
                // payload lacks this string, so it has to go to the version 0 serializer.
                var connectionString = stream.ReadString();
                var channelId = stream.ReadUInt32();
                return new ResetRowDataMessage
                    (
                        sessionKey,
                        connectionString,
                        channelId
                    );
            }
        }

        public DataMessage Serialize( MessageBase message )
        {
            var typedMessage = ( ResetRowDataMessage )message;
            using ( var stream = new MemoryStream() )
            {
                stream.WriteGuid( typedMessage.MessageKey );
                stream.WriteString( typedMessage.ConnectionString );
                stream.WriteUInt32( typedMessage.ChannelId );
                return new DataMessage( message.MessageKey, message.MessageType, MessageVersion, stream.ToArray() );
            }
        }
    }
}
