using System;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// The answer to a PdaMaximumFrequencyRequest.
    /// </summary>
    internal class PdaMaximumFrequencyResponse : MessageBase
    {
        /// <summary>
        /// Keyed by the request's Guid message key rather than a session key, unlike the count and
        /// statistics answers.
        /// </summary>
        public PdaMaximumFrequencyResponse(Guid messageKey, double frequency)
            : base(MessageEntityType.PdaMaximumFrequencyResponse, messageKey)
        {
            Frequency = frequency;
        }

        public double Frequency { get; }
    }
}
