/*
 * Adds client-side calls to the message channel: a request/reply send, a flush, a per-type support
 * check and an availability flag.
 */
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.Messaging.Interface
{
    internal interface IClientChannel : IMessageChannel
    {
        void Flush();

        MessageBase SendAndReceiveMessage(MessageBase message);
        bool IsMessageSupported(MessageEntityType messageEntityType);
        bool Available { get; }
    }
}
