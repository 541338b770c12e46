using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session
{
    /// <summary>
    /// Creates a configuration set from a processed configuration result and commits it to the
    /// store of one connection string. The shared default conversion is added to every set, so
    /// parameters that name it resolve.
    /// </summary>
    internal class ConfigurationDataAccess : IConfigurationDataAccess
    {
        private readonly IConfigurationSetManagerWrapper configurationSetManagerWrapper;
        private readonly RationalConversion defaultConversion;
        private readonly ILogger logger;

        public ConfigurationDataAccess(IConfigurationSetManagerWrapper configurationSetManagerWrapper, RationalConversion defaultConversion, ILogger logger)
        {
            this.configurationSetManagerWrapper = configurationSetManagerWrapper;
            this.defaultConversion = defaultConversion;
            this.logger = logger;
        }

        /// <summary>
        /// Failures are logged and reported as false; nothing is thrown.
        /// </summary>
        public bool TryCreateAndCommitConfigurationSet(ConfigResult configResult)
        {
            try
            {
                var configurationSet = configurationSetManagerWrapper.Create(configResult.ConfigurationId);

                configurationSet.AddConversion(defaultConversion);
                configurationSet.AddConversions(configResult.ConversionBases);
                configurationSet.AddGroup(configResult.AppGroup);
                configurationSet.AddParameterGroups(configResult.ParameterGroups);
                configurationSet.AddChannels(configResult.Channels);
                configurationSet.AddParameters(configResult.Parameters);
                configurationSet.AddEventDefinitions(configResult.EventDefinitions);

                // An error definition brings its current and logged parameters and their channels.
                foreach (var errorDefinitionDto in configResult.ErrorDefinitions)
                {
                    foreach (var channel in new[] { errorDefinitionDto.CurrentChannel, errorDefinitionDto.LoggedChannel }.Where(c => c != null))
                    {
                        configurationSet.AddChannel(channel);
                    }

                    foreach (var parameter in new[] { errorDefinitionDto.CurrentParameter, errorDefinitionDto.LoggedParameter }.Where(p => p != null))
                    {
                        configurationSet.AddParameter(parameter);
                    }

                    configurationSet.AddErrorDefinition(errorDefinitionDto.ErrorDefinition);
                }

                configurationSet.Commit();
                return true;
            }
            catch (Exception e)
            {
                logger.Error($"Failed to create and commit configuration set {configResult.ConfigurationId}. Exception: {e}");
                return false;
            }
        }

        public bool IsConfigurationSetExist(string configurationId)
        {
            return configurationSetManagerWrapper.ConfigurationExists(configurationId);
        }
    }
}
