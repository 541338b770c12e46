/*
 * Declares three ways of building ConfigurationSetData: from a Pgv, from a LoggingConfiguration's
 * row parameters, or from its periodic parameters. The periodic case also takes merged Pgv sets
 * and an existing row-config result.
 */
namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal interface IConfigurationSetMapper
    {
        ConfigurationSetData PrepareParametersInPgvPersistence(Pgv pgv);
        ConfigurationSetData PreparePeriodicParametersInConfigPersistence(
            LoggingConfiguration loggingConfiguration,
            MergedConfigurationSet pgvConfigurationSets,
            ConfigurationSetData configurationSetRowConfig);
        ConfigurationSetData PrepareRowParametersInConfigPersistence(LoggingConfiguration loggingConfiguration);
    }
}
