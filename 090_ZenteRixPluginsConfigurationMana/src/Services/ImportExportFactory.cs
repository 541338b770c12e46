/*
 * Builds the import/export service, either bare or with the standard settings agents registered on
 * it. CreateWithSettingsAgents delegates construction to Create and then registers five agents.
 * Each agent gets only the services it reads and writes.
 */
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.ConfigurationManagement.Interfaces;

namespace ZenteRix.Plugins.ConfigurationManagement.Services
{
    internal class ImportExportFactory : IImportExportFactory
    {
        public IImportExportService Create(IFileService fileService, IConfigurationService configurationService,
            ISqlRaceConfigurationService sqlRaceConfigurationService, IFileSystemProvider fileSystemProvider,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, ILogger logger)
        {
            return new ImportExportService(fileService, configurationService,
                sqlRaceConfigurationService, fileSystemProvider, atlasEnvironmentInfoProvider, logger);
        }

        /// <summary>
        /// The legacy and database connection services are used only by the agents, which is why
        /// Create does not take them.
        /// </summary>
        public IImportExportService CreateWithSettingsAgents(IFileService fileService, IConfigurationService configurationService,
            ISqlRaceConfigurationService sqlRaceConfigurationService, IFileSystemProvider fileSystemProvider,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, ILegacyConfigurationService legacyConfigurationService,
            IDatabaseConnectionConfigurationService dbConnectionConfigurationService, ILogger logger)
        {
            IImportExportService importExportService = Create(fileService, configurationService, sqlRaceConfigurationService,
                fileSystemProvider, atlasEnvironmentInfoProvider, logger);

            // Agents are registered in this order: roaming, SQL Race, recorder, registry, then
            // database connections. The roaming and recorder agents share configurationService,
            // and the roaming and SQL Race agents share atlasEnvironmentInfoProvider.
            importExportService.RegisterSettingsAgent(new RoamingConfigurationAgent(configurationService, atlasEnvironmentInfoProvider));
            importExportService.RegisterSettingsAgent(new SqlRaceConfigurationAgent(sqlRaceConfigurationService, atlasEnvironmentInfoProvider));
            importExportService.RegisterSettingsAgent(new RecorderConfigurationAgent(configurationService));
            importExportService.RegisterSettingsAgent(new RegistryConfigurationAgent(legacyConfigurationService));
            importExportService.RegisterSettingsAgent(new DatabaseConfigurationAgent(dbConnectionConfigurationService));

            return importExportService;
        }
    }
}
