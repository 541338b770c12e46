/*
 * Declares a factory that builds an IImportExportService from its collaborators: file,
 * configuration and SQL Race configuration services, a file system provider, environment
 * information and a logger.
 */
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.ConfigurationManagement.Interfaces;
using ZenteRix.Plugins.ConfigurationManagement.Services;
using System.ComponentModel.Composition;

namespace ZenteRix.Plugins.ConfigurationManagement.Interfaces
{
    public interface IImportExportFactory
    {
        IImportExportService Create(IFileService fileService, 
            IConfigurationService configurationService,
            ISqlRaceConfigurationService sqlRaceConfigurationService,
            IFileSystemProvider fileSystemProvider,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
            ILogger logger);

        /// <summary>
        /// Differs from Create only in also taking legacy configuration and database connection
        /// configuration services, both passed alongside the same dependencies.
        /// </summary>
        IImportExportService CreateWithSettingsAgents(IFileService fileService,
            IConfigurationService configurationService,
            ISqlRaceConfigurationService sqlRaceConfigurationService,
            IFileSystemProvider fileSystemProvider,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
            ILegacyConfigurationService legacyConfigurationService,
            IDatabaseConnectionConfigurationService dbConnectionConfigurationService,
            ILogger logger);
    }
}
