/*
 * Declares loading all child items of configuration sets. The single-id form returns lists and the
 * multi-id form returns dictionaries keyed by int. Each form returns conversions, event and error
 * definitions, groups, parameters and channels through out parameters.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using System.Data.Common;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    internal interface IConfigurationSetChildItemsDal
    {
        /// <summary>
        /// Channels come back keyed by uint, unlike the other outputs, which are plain lists.
        /// </summary>
        void GetAllItems(
            int id,
            string minimumVersionToRead,
            bool decrypt,
            out List<ConversionBase> conversions,
            out List<EventDefinition> eventDefinitions,
            out List<ErrorDefinition> errorDefinitions,
            out List<ApplicationGroup> applicationGroups,
            out List<ParameterBase> parameters,
            out List<ParameterGroup> allParameterGroups,
            out Dictionary<uint, IChannel> channels);

        /// <summary>
        /// Batch form of the call above: each out value is a dictionary keyed by int.
        /// </summary>
        void GetAllItems(
            List<int> ids,
            string minimumVersionToRead,
            bool decrypt,
            out Dictionary<int, List<ConversionBase>> conversions,
            out Dictionary<int, List<EventDefinition>> eventDefinitions,
            out Dictionary<int, List<ErrorDefinition>> errorDefinitions,
            out Dictionary<int, List<ApplicationGroup>> applicationGroups,
            out Dictionary<int, List<ParameterBase>> parameters,
            out Dictionary<int, List<ParameterGroup>> allParameterGroups,
            out Dictionary<int, Dictionary<uint, IChannel>> channels);
    }
}
