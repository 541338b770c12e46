/*
 * Carries a channel-closing signal with no payload, built on MessageBase with an empty Guid as its
 * message key.
 */
using System;
using PRIDETIX.SqlRace.Messaging;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    internal class ChannelClosingMessage : MessageBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ChannelClosingMessage() : base(MessageEntityType.ChannelClosingMessage, Guid.Empty)
        {
        }
    }
}
