using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// The answer to a PdaSamplesCountRequest.
    /// </summary>
    internal class PdaSamplesCountResponse : MessageBase
    {
        /// <summary>
        /// Keyed by session key; the count is a long and is returned unchanged by GetSamplesCount.
        /// </summary>
        public PdaSamplesCountResponse(SessionKey sessionKey, long count)
            : base(MessageEntityType.PdaSamplesCountResponse, sessionKey)
        {
            Count = count;
        }

        public long Count { get; }
    }
}
