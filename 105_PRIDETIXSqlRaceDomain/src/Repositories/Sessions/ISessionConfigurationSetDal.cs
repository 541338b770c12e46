using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    internal interface ISessionConfigurationSetDal
    {
        /// <summary>
        /// The pair is a configuration set id and that set's channel offset within the session.
        /// </summary>
        void AddConfigurationSetForSession(int sessionId, KeyValuePair<int, uint> configSetIdsWithChannelOffset);

        /// <summary>
        /// Overload taking a dataHelper, so the insert runs through the caller's data helper.
        /// </summary>
        void AddConfigurationSetForSession(int sessionId, KeyValuePair<int, uint> configSetIdsWithChannelOffset,
            IDataHelper dataHelper);

        /// <summary>
        /// Returns a Dictionary of 'Configuration Set Identifier' -> 'Channel Offset' for the Logging Configuration Sets. No
        /// 'Channel Offset' mapping would exist for Row Configuration Sets as they belong to one and only one Session.
        /// </summary>
        Dictionary<string, uint> GetSessionConfigurationSetMappings(ISessionContext sessionContext);

        IEnumerable<SessionConfigurationInfo> GetSessionConfigurationSetInfo(SessionKey sessionKey);
    }
}
