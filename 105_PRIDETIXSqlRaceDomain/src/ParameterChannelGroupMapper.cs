using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// The parameter-to-channel and parameter-to-group mappings that a commit has to store, worked
    /// out from the parameters being added (and, for a set already stored, the parameters it has).
    /// </summary>
    public class ParameterChannelGroupMapper
    {
        /// <summary>
        /// Every mapping of the parameters is new.
        /// </summary>
        public ParameterChannelGroupMapper(IEnumerable<ParameterBase> parameters)
            : this(Enumerable.Empty<ParameterBase>(), parameters)
        {
        }

        /// <summary>
        /// Only the mappings that parametersToAdd add to existingParameters.
        /// </summary>
        public ParameterChannelGroupMapper(IEnumerable<ParameterBase> existingParameters, IEnumerable<ParameterBase> parametersToAdd)
        {
            existingParameters.DetermineParameterChanges(parametersToAdd, out List<KeyValuePair<string, uint>> channelMappings, out List<KeyValuePair<string, string>> groupMappings);
            NewChannelMappings = channelMappings;
            NewGroupMappings = groupMappings;
        }

        public List<KeyValuePair<string, uint>> NewChannelMappings { get; }

        public List<KeyValuePair<string, string>> NewGroupMappings { get; }
    }
}
