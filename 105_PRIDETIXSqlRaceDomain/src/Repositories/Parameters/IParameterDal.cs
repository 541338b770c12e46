/*
 * Persists parameters and their channels for a session context and reads them back for a session.
 * New and modified parameters are written by separate calls, channels either one call at a time or
 * through a bulk-copy variant, and string-keyed channel and group mappings together in
 * AddMappings.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
    /// <summary>
    /// Encapsulates the retrieving and saving of <see cref="ParameterBase"/>
    /// instances using a database.
    /// </summary>
    internal interface IParameterDal
    {
        void AddNewParameters(SessionContext sessionContext, IEnumerable<ParameterBase> parameters);
        void AddModifiedParameters(SessionContext sessionContext, IEnumerable<ParameterBase> parameters);
        void AddMappings(SessionContext sessionContext, IEnumerable<KeyValuePair<string, uint>> channelMappings,
            IEnumerable<KeyValuePair<string, string>> groupMappings);

        /// <summary>
        /// Returns the parameters and, through the out dictionary keyed by uint, their channels, so
        /// one call yields both.
        /// </summary>
        IEnumerable<ParameterBase> GetParametersBySessionId(SessionBase session, out Dictionary<uint, Channel> channels);
        void AddChannels(SessionContext sessionContext, IEnumerable<Channel> channels);
        void AddChannelsBulkCopy(SessionContext sessionContext, IEnumerable<Channel> channels);
        void UpdateRDA(SessionContext sessionContext, RdaSettings rdaSettings);
        /// <summary>
        /// Looks up one parameter by its string identifier and returns its channels through the out
        /// list.
        /// </summary>
        ParameterBase GetParameterByIdentifier(SessionBase session, string parameterIdentifier, out IList<Channel> channelsForParameter);
    }
}
