using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Events;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Tells subscribed clients that a session's coverage cursor or time range has changed.
    /// </summary>
    internal class SessionInformationChangedMessage : MessageBase
    {
        /// <summary>
        /// args must not be null, because its SessionKey is read for the base call before the body
        /// runs.
        /// </summary>
        public SessionInformationChangedMessage(SessionInformationChangedArgs args)
            : base(MessageEntityType.SessionInformationChangedMessage, args.SessionKey)
        {
            Args = args;
        }

        /// <summary>
        /// Both constructors key the message by the args' session key.
        /// </summary>
        public SessionInformationChangedMessage(SessionKey sessionKey, string connectionString, long coverageCursor, long startTime, long endTime)
            : this(new SessionInformationChangedArgs(sessionKey, connectionString, coverageCursor, startTime, endTime))
        {
        }

        public SessionInformationChangedArgs Args { get; }
    }
}
