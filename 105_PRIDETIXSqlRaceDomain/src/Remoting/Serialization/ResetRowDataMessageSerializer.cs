/*
 * Version 0 encoding of a reset-row-data request, whose payload is the message key GUID followed
 * by one 32-bit channel id. Deserialize reads both back in that order and casts the GUID to the
 * session key. It passes null for the connection string, which this version does not carry.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class ResetRowDataMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize( MessageBase message )
        {
            var typedMessage = ( ResetRowDataMessage )message;
            using ( var stream = new MemoryStream() )
            {
                // Written from MessageKey and read back as the session key, so the payload alone
                // identifies the session.
                stream.WriteGuid( typedMessage.MessageKey );
                stream.WriteUInt32( typedMessage.ChannelId );
                return new DataMessage( message.MessageKey, message.MessageType, MessageVersion, stream.ToArray() );
            }
        }

        public MessageBase Deserialize( DataMessage data )
        {
            using ( var stream = new MemoryStream( data.Message ) )
            {
                var sessionKey = ( SessionKey )stream.ReadGuid();
                var channelId = stream.ReadUInt32();
                return new ResetRowDataMessage
                    (
                        sessionKey,
                        null,
                        channelId
                    );
            }
        }

        public SerializerSelector selector
        {
            get { return new SerializerSelector( MessageEntityType.ResetRowDataMessage, MessageVersion ); }
        }

        public MessageVersion MessageVersion
        {
            get { return MessageVersion.Version0; }
        }
    }
}
