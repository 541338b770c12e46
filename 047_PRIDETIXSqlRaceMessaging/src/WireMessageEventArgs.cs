/*
 * Event arguments that carry one DataMessage to handlers, set once when constructed.
 */
using System;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Messaging
{
    internal class WireMessageEventArgs : EventArgs
    {
        public WireMessageEventArgs(DataMessage dataMessage)
        {
            DataMessage = dataMessage;
        }

        public DataMessage DataMessage { get; private set; }
    }
}
