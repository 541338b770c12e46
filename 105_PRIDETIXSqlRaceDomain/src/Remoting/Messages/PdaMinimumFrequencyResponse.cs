using System;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// The answer to a PdaMinimumFrequencyRequest.
    /// </summary>
    internal class PdaMinimumFrequencyResponse : MessageBase
    {
        /// <summary>
        /// Keyed by the request's Guid message key rather than a session key, like the maximum
        /// frequency answer.
        /// </summary>
        public PdaMinimumFrequencyResponse(Guid messageKey, double frequency)
            : base(MessageEntityType.PdaMinimumFrequencyResponse, messageKey)
        {
            Frequency = frequency;
        }

        public double Frequency { get; }
    }
}
