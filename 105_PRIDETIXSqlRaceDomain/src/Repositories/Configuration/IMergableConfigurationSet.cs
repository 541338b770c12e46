/*
 * Describes a configuration set built by merging other configuration sets. Dictionaries keyed by
 * name, or by uint channel id, hold the unique application groups, channels, conversions, event
 * and error definitions and parameters. Counts, flat views and per-application-group lookups are
 * derived from that merged state. MergeConfigurationSet folds in one set at a time. Its flag
 * chooses whether validation and building happen during the merge or later, through
 * ValidateAllAndBuildForMerge or ValidateAndBuildForMerge. Clear empties the merged state.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    internal interface IMergableConfigurationSet
    {

        IDictionary<string, ApplicationGroup> UniqueApplicationGroups { get; }

        IDictionary<uint, IChannel> UniqueChannels { get; }

        IDictionary<string, ConversionBase> UniqueConversions { get; }

        IDictionary<string, EventDefinition> UniqueEventDefinitions { get; }

        IDictionary<string, ErrorDefinition> UniqueErrorDefinitions { get; }

        IDictionary<string, ParameterBase> UniqueParameters { get; }

        IDictionary<string, ConfigurationSetMetaData> UsedConfigSets { get; }

        long ApplicationGroupCount { get; }

        IEnumerable<ApplicationGroup> ApplicationGroups { get; }

        long ChannelCount { get; }

        IReadOnlyCollection<IChannel> Channels { get; }

        long ConversionCount { get; }

        IEnumerable<ConversionBase> Conversions { get; }

        long ErrorDefinitionCount { get; }

        IEnumerable<ErrorDefinition> ErrorDefinitions { get; }

        long EventDefinitionCount { get; }

        IEnumerable<EventDefinition> EventDefinitions { get; }

        long ParameterCount { get; }

        IReadOnlyList<ParameterBase> Parameters { get; }

        IReadOnlyList<ParameterBase> GetParametersForApplicationGroup(string applicationGroup);

        IReadOnlyList<EventDefinition> GetEventDefinitionsForApplicationGroup(string applicationGroup);

        IReadOnlyList<ErrorDefinition> GetErrorDefinitionsForApplicationGroup(string applicationGroupName);

        IReadOnlyList<ParameterBase> VirtualParameters { get; }

        void Clear();

        /// <summary>
        /// When validateAndBuild is false, one of the ValidateAndBuildForMerge methods has to be
        /// called afterwards to validate and build the merged content.
        /// </summary>
        void MergeConfigurationSet(ConfigurationSet configurationSet, bool validateAndBuild);

        void RemoveFunctionParameter(FunctionParameter functionParameter);

        uint ReserveNextAvailableRowChannelId(uint channelRange);

        void ValidateAllAndBuildForMerge();

        void ValidateAndBuildForMerge(IEnumerable<ParameterBase> parameters);
    }
}
