using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Tells subscribed clients that one session detail (a name and its value) has changed.
    /// </summary>
    internal class SessionDetailChangedMessage : MessageBase
    {
        public SessionDetailChangedMessage(SessionKey sessionKey, KeyValuePair<string, string> sessionDetailItem)
            : base(MessageEntityType.SessionDetailChangedMessage, sessionKey)
        {
            SessionDetailItem = sessionDetailItem;
        }

        public KeyValuePair<string, string> SessionDetailItem { get; }
    }
}
