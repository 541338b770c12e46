/*
 * Handles messages from a client identified by its id: a request returns a reply message, and
 * one-way messages, single or batched, return nothing.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Messaging.Interface
{
    internal interface IMessageProcessor
    {
        MessageBase ProcessMessage(Guid clientId, MessageBase messageBase);

        void ProcessOneWayMessage(Guid clientId, MessageBase message);

        void ProcessOneWayMessages(Guid clientId, List<MessageBase> messages);
    }
}
