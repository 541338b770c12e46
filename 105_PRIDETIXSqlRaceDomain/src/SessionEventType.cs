/*
 * Kinds of session event. They cover lap, constant, map and marker additions, configuration items
 * such as parameters, conversions, definitions and channels, file session indexing, loading and
 * configuration, new data and RDA changes.
 */
namespace PRIDETIX.SqlRace.Domain
{
    public enum SessionEventType
    {
        /// <summary>
        /// No explicit values are given, so members number from 0 in order, and inserting one
        /// shifts every later value.
        /// </summary>
        LapAdded,
        SessionCreated,
        SessionLoaded,
        SessionClosed,
        ConstantAdded,
        LapConstantAdded,
        MapAdded,
        LapMapAdded,
        ParametersAdded,
        ConversionsAdded,
        EventDefinitionsAdded,
        ErrorDefinitionAdded,
        CanBusDefinitionAdded,
        ApplicationGroupsAdded,
        AssociateAdded,
        AssociateRemoved,
        MarkerAdded,
        EventDataAdded,
        LapStatisticsCalculated,
        LapStatisticsPersisted,
        ChannelsAdded,
        ErrorDefinitionRemoved,
        ConfigurationProcessed,
        FunctionParametersAdded,
        FunctionParametersRemoved,
        FileSessionIndexed,
        FileSessionLoaded,
        FileSessionDeleted,
        FileSessionConfigurationLoaded,
        FileSessionConfigurationAvailable,
        NewDataArrived,
        ErrorDataAdded,
        FileSessionConfigurationError,
        FileSessionConfigurationProcessingStep,
        RdaEventsDefinitionsChanged,
        RdaParametersAdded,
        RdaParametersRemoved,
        Added
    }
}
