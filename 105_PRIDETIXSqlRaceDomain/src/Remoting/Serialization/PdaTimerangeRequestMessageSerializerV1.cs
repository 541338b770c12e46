/*
 * Version 1 of the PDA time-range request encoding uses the version 0 layout, except that a
 * connection string follows the message key, ahead of the parameter identifier. Serialize and
 * Deserialize must keep that order in step, and the reader validates the channel count before it
 * sizes the list.
 */
using System.Collections.Generic;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class PdaTimerangeRequestMessageSerializerV1 : IMessageSerializer, ISelectableSerializer
    {
        public MessageVersion MessageVersion
        {
            get { return MessageVersion.Version1; }
        }

        public SerializerSelector selector
        {
            get { return new SerializerSelector( MessageEntityType.PdaTimerangeRequestMessage, MessageVersion ); }
        }

        public MessageBase Deserialize( DataMessage data )
        {
            using ( var stream = new MemoryStream( data.Message ) )
            {
                var sessionKey = ( SessionKey )stream.ReadGuid();
                // The connection string sits between the key and the parameter identifier. Reading
                // it in any other position misaligns every later field.
                var connectionString = stream.ReadString();
                var parameterIdentifier = stream.ReadString();
                var channelIdCount = stream.ReadInt32();
                // Rejects negative counts and counts larger than the remaining bytes allow at four
                // bytes per id; for example, 8 bytes left permit at most 2 ids. A corrupt count
                // therefore fails at once instead of sizing a huge list.
                if ( channelIdCount < 0 || channelIdCount > ( stream.Length - stream.Position ) / sizeof( uint ) )
                {
                    throw new InvalidDataException( "Channel id count does not match the message length." );
                }
                var channelIds = new List<uint>( channelIdCount );
                for ( var index = 0; index < channelIdCount; index++ )
                {
                    channelIds.Add( stream.ReadUInt32() );
                }

                return new PdaTimerangeRequestMessage
                    (
                        sessionKey,
                        connectionString,
                        parameterIdentifier,
                        channelIds
                    );
            }
        }

        public DataMessage Serialize( MessageBase message )
        {
            var typedMessage = ( PdaTimerangeRequestMessage )message;
            using ( var stream = new MemoryStream() )
            {
                stream.WriteGuid( typedMessage.MessageKey );
                stream.WriteString( typedMessage.ConnectionString );
                stream.WriteString( typedMessage.ParameterIdentifier );
                // The count comes before the ids so that the reader knows how many UInt32 values
                // follow.
                stream.WriteInt32( typedMessage.ChannelIds.Count );
                foreach ( var channelId in typedMessage.ChannelIds )
                {
                    stream.WriteUInt32( channelId );
                }
                return new DataMessage( message.MessageKey, message.MessageType, MessageVersion, stream.ToArray() );
            }
        }
    }
}
