/*
 * Encodes a PDA time-range request for message version 0 as the message key, the parameter
 * identifier, a channel count and that many 32-bit channel ids. Deserialize reads the fields back
 * in the same order and checks the count against the bytes left before it allocates. It builds the
 * request with a null connection string because this version carries none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class PdaTimerangeRequestMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize( MessageBase message )
        {
            var typedMessage = ( PdaTimerangeRequestMessage )message;
            using ( var stream = new MemoryStream() )
            {
                // The key is written into the payload itself, and Deserialize recovers the session
                // key from here rather than from the envelope.
                stream.WriteGuid( typedMessage.MessageKey );
                stream.WriteString( typedMessage.ParameterIdentifier );
                stream.WriteInt32( typedMessage.ChannelIds.Count );
                foreach ( var channelId in typedMessage.ChannelIds )
                {
                    stream.WriteUInt32( channelId );
                }
                return new DataMessage( message.MessageKey, message.MessageType, MessageVersion, stream.ToArray() );
            }
        }

        public MessageBase Deserialize( DataMessage data )
        {
            using ( var stream = new MemoryStream( data.Message ) )
            {
                var sessionKey = ( SessionKey )stream.ReadGuid();
                var parameterIdentifier = stream.ReadString();
                var channelIdCount = stream.ReadInt32();
                // Each id takes four bytes, so the count may not exceed the remaining bytes
                // divided by four. With 10 bytes left at most 2 ids fit, so a count of 3, or any
                // negative count, throws before the list capacity is allocated.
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
                        null,
                        parameterIdentifier,
                        channelIds
                    );
            }
        }

        public SerializerSelector selector
        {
            get { return new SerializerSelector( MessageEntityType.PdaTimerangeRequestMessage, MessageVersion ); }
        }

        public MessageVersion MessageVersion
        {
            get { return MessageVersion.Version0; }
        }
    }
}
