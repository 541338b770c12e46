using System;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// The answer to a PdaMaximumSampleIntervalRequest.
    /// </summary>
    internal class PdaMaximumSampleIntervalResponse : MessageBase
    {
        /// <summary>
        /// Keyed by the request's Guid message key; GetMaximumSampleInterval returns
        /// MaximumInterval unchanged.
        /// </summary>
        public PdaMaximumSampleIntervalResponse(Guid messageKey, long maximumInterval)
            : base(MessageEntityType.PdaMaximumSampleIntervalResponse, messageKey)
        {
            MaximumInterval = maximumInterval;
        }

        public long MaximumInterval { get; }
    }
}
