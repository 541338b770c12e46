using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// The statistics of a parameter in one session of a composite session, with the key of that
    /// session.
    /// </summary>
    public class CompositeStatistics
    {
        public CompositeStatistics(SessionKey sessionKey, IParameterDataStatistics statistics)
        {
            SessionKey = sessionKey;
            Statistics = statistics;
        }

        public SessionKey SessionKey { get; }

        public IParameterDataStatistics Statistics { get; }
    }
}
