/*
 * A response that lists which message types the sender supports one-way and which two-way, with
 * its serializer. The builder overloads append types and return the same instance for chaining,
 * and the parameterless overloads return the stored lists. Serialize writes the key GUID, then the
 * one-way list, then the two-way list, each type as a UInt16; Deserialize must read them in that
 * same order, or one list would be read as the other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Messaging
{
	//This class is used as the response to SupportedMessagesRequest
	internal class SupportedMessagesResponse : MessageBase
	{
        /// <summary>
        /// Appended in call order with no duplicate check; the lookup methods use Contains, so a
        /// duplicate does not change their results.
        /// </summary>
        readonly List<MessageEntityType> twoWayMessagesSupported = new List<MessageEntityType>();
        readonly List<MessageEntityType> oneWayMessagesSupported = new List<MessageEntityType>();

		public SupportedMessagesResponse()
            : base(MessageEntityType.SupportedMessagesResponse, Guid.NewGuid())
		{
		}

        public SupportedMessagesResponse(Guid guid)
            : base(MessageEntityType.SupportedMessagesResponse, guid)
		{
		}

        /// <summary>
        /// Appends and returns this, e.g. new SupportedMessagesResponse().TwoWay(a, b).OneWay(c).
        /// </summary>
        public SupportedMessagesResponse TwoWay(params MessageEntityType[] messageTypes)
        {
            foreach (var type in messageTypes)
            {
                twoWayMessagesSupported.Add(type);
            }
            return this;
        }

        /// <summary>
        /// Returns the stored list itself, so a change made through it changes this response.
        /// </summary>
        public List<MessageEntityType> TwoWay()
        {
            return twoWayMessagesSupported;
        }
        
        public SupportedMessagesResponse OneWay(params MessageEntityType[] messageTypes)
        {
            foreach (var type in messageTypes)
            {
                oneWayMessagesSupported.Add(type);
            }
            return this;
        }

        public List<MessageEntityType> OneWay()
        {
            return oneWayMessagesSupported;
        }


        /// <summary>
        /// A linear search over the two-way list.
        /// </summary>
        public bool IsTwoWaySupported(MessageEntityType type)
        {
            return twoWayMessagesSupported.Contains(type);
        }

        public bool IsOneWaySupported(MessageEntityType type)
        {
            return oneWayMessagesSupported.Contains(type);
        }
	}

	internal class SupportedMessagesResponseSerializer : IMessageSerializer, ISelectableSerializer
    {
	    /// <summary>
	    /// Throws ArgumentException for null or for a message that is not a
	    /// SupportedMessagesResponse.
	    /// </summary>
	    public DataMessage Serialize(MessageBase message)
        {
            if (message == null)
                throw new ArgumentException("Can not serialize message null");
            
            var typedMessage = message as SupportedMessagesResponse;
            if (typedMessage == null)
            {
                throw new ArgumentException("Can not serialize message, as it has the wrong type.  Expected: SupportedMessagesResponse Got: " + message.GetType().FullName);
            }

            using (var memStream = new MemoryStream())
            {
                memStream.WriteGuid(typedMessage.MessageKey);
                // Each enum value is cast to ushort, so only the numeric codes reach the wire.
                memStream.WriteUInt16List(typedMessage.OneWay().Select(p => (ushort)p).ToList());
                memStream.WriteUInt16List(typedMessage.TwoWay().Select(p => (ushort)p).ToList());

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, memStream.ToArray());
            }
        }

	    public MessageBase Deserialize(DataMessage data)
        {
            if (data == null)
                throw new ArgumentException("Can not deserialize message null");
            
            // Only the message type is checked; the version is not.
            if (data.MessageType != MessageEntityType.SupportedMessagesResponse)
            {
                throw new ArgumentException("Can not deserialize message got type " + data.MessageType.ToString() + " expected " + (ushort)(MessageEntityType.SupportedMessagesResponse));
            }

            using (var memStream = new MemoryStream(data.Message))
            {
                var messageKey = memStream.ReadGuid();
                // Read in the order written: one-way list, then two-way list.
                var oneWay = memStream.ReadUInt16List().Select(p => (MessageEntityType)p);
                var twoWay = memStream.ReadUInt16List().Select(p => (MessageEntityType)p);

                // Casting to the enum does not check that a code is a defined member, so unknown
                // codes from a newer peer are kept as numbers.
                var msg = new SupportedMessagesResponse(messageKey);
                msg.OneWay(oneWay.ToArray());
                msg.TwoWay(twoWay.ToArray());

                return msg;
            }
        }

        public MessageVersion MessageVersion => MessageVersion.Version17;

        /// <summary>
        /// Pairs this message type with Version17 so this serializer can be picked for it.
        /// </summary>
        public SerializerSelector selector => new SerializerSelector(MessageEntityType.SupportedMessagesResponse, MessageVersion);
    }
}
