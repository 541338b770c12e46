using System;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// The answer to a PdaMinimumSampleIntervalRequest.
    /// </summary>
    internal class PdaMinimumSampleIntervalResponse : MessageBase
    {
        /// <summary>
        /// A MinimumInterval of zero or less means no periodic interval: GetStep then throws and
        /// GetMaximumSampleRate returns null.
        /// </summary>
        public PdaMinimumSampleIntervalResponse(Guid messageKey, long minimumInterval)
            : base(MessageEntityType.PdaMinimumSampleIntervalResponse, messageKey)
        {
            MinimumInterval = minimumInterval;
        }

        public long MinimumInterval { get; }
    }
}
