/*
 * A request asking the peer which message types it supports, with its serializer. The payload is
 * only the message key GUID; Serialize writes it and tags the result Version17, and Deserialize
 * reads it back into a new request with the same key.
 */
using System;
using System.IO;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Messaging
{
	//This class is used to request which messages are supported
	internal class SupportedMessagesRequest : MessageBase
	{
		/// <summary>
		/// Gets a new random key.
		/// </summary>
		public SupportedMessagesRequest()
            : base(MessageEntityType.SupportedMessagesRequest, Guid.NewGuid())
		{
		}

        /// <summary>
        /// Keeps the given key, as Deserialize needs to.
        /// </summary>
        public SupportedMessagesRequest(Guid guid)
            : base(MessageEntityType.SupportedMessagesRequest, guid)
		{
		}
	}

	internal class SupportedMessagesRequestSerializer : IMessageSerializer, ISelectableSerializer
    {
	    /// <summary>
	    /// Throws ArgumentException for null or for any message that is not a
	    /// SupportedMessagesRequest.
	    /// </summary>
	    public DataMessage Serialize(MessageBase message)
        {
            if (message == null)
                throw new ArgumentException("Can not serialize message null");
            
            var typedMessage = message as SupportedMessagesRequest;
            if (typedMessage == null)
            {
                throw new ArgumentException("Can not serialize message, as it has the wrong type.  Expected: SupportedMessagesRequest Got: " + message.GetType().FullName);
            }

            using (var memStream = new MemoryStream())
            {
                memStream.WriteGuid(typedMessage.MessageKey);

                // The key is both in the DataMessage header and in the payload.
                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, memStream.ToArray());
            }
        }

	    public MessageBase Deserialize(DataMessage data)
        {
            if (data == null)
                throw new ArgumentException("Can not deserialize message null");
            
            // Only the message type is checked; the version is not.
            if (data.MessageType != MessageEntityType.SupportedMessagesRequest)
            {
                throw new ArgumentException("Can not deserialize message got type " + data.MessageType.ToString() + " expected " + (ushort)(MessageEntityType.SupportedMessagesRequest));
            }

            using (var memStream = new MemoryStream(data.Message))
            {
                // The first 16 bytes of the payload become the key.
                return new SupportedMessagesRequest(memStream.ReadGuid());
            }
        }

        public MessageVersion MessageVersion => MessageVersion.Version17;

        /// <summary>
        /// Pairs this message type with Version17 so this serializer can be picked for it.
        /// </summary>
        public SerializerSelector selector => new SerializerSelector(MessageEntityType.SupportedMessagesRequest, MessageVersion);
    }
}
