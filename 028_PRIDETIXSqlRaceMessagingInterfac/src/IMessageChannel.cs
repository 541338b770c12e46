/*
 * Common contract that both the client and the server channels extend: a single send, plus events
 * for errors, received messages and sent messages.
 */
using System;
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.Messaging.Interface
{
    public interface IMessageChannel
    {
        event EventHandler<MessagingErrorEventArgs> ErrorOccurred;

        event EventHandler<MessageEventArgs> MessageReceived;

        event EventHandler<MessageEventArgs> MessageSent;

        void SendMessage(MessageBase message);
    }
}
