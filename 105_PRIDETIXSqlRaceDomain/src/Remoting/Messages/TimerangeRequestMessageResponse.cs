using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// The time range of a session, sent in answer to a time range request.
    /// </summary>
    internal class TimerangeRequestMessageResponse : MessageBase
    {
        public TimerangeRequestMessageResponse(SessionKey sessionKey, TimeRange timeRange)
            : base(MessageEntityType.TimerangeMessageResponse, sessionKey)
        {
            TimeRange = timeRange;
        }

        public TimeRange TimeRange { get; }
    }
}
