/*
 * Registers this recorder's default settings (the server connections folder and two timeouts) with
 * the host configuration service and seeds three default server connections when no connections
 * file exists yet. RegisterDefaults drives the whole flow: it registers the values first, then
 * calls the seeding step. That step checks for the file, builds the default list into a field and
 * hands it to the persistence service. When the file is already present, nothing is seeded.
 */
namespace ZenteRix.Plugins.TelraVex.Configuration
{
    using System.Collections.Generic;
    using System.IO;
    using Api;
    using Api.Configuration;
    using Interfaces;
    using Properties;
    using Recorder;
    using Constants;

    internal sealed class TelraVexConfigurationService : ITelraVexConfigurationService
    {
        private readonly IConfigurationService configurationService;
        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private readonly INASCARConnectionPersistenceService persistenceService;
        /// <summary>
        /// Built per instance from two resource strings joined by a dot, so a name A and extension
        /// B give "A.B"; only the existence check uses it.
        /// </summary>
        private readonly string serverConnectionsFileName = $"{Resources.ServerConnectionsFileName}.{Resources.ELBETIAServerConnectionFileExtension}";

        /// <summary>
        /// Stays null until SetDefaultServerConnections runs; each call replaces it with a fresh
        /// list.
        /// </summary>
        private List<INASCARServerConnection> defaultConnectionsList;

        public TelraVexConfigurationService(IConfigurationService configurationService, 
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, 
            INASCARConnectionPersistenceService persistenceService)
        {
            this.configurationService = configurationService;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            this.persistenceService = persistenceService;
        }
       
        /// <summary>
        /// This pair of category values keys every default registered below, so changing either
        /// moves all three settings.
        /// </summary>
        public string ConfigCategory => Resources.RecordersConfigurationCategory;

        public string ConfigSubCategory => Resources.RecorderName;

        public void RegisterDefaults()
        {
            RegisterDefaultValue(Resources.ConnectionsFolderLocationConfigName, GetServerConnectionsFolderLocation());
            RegisterDefaultValue(Resources.ConfigProcessingTimeoutSetting, ConstantValues.DefaultConfigProcessingTimeoutSeconds);
            RegisterDefaultValue(Resources.SessionCloseTimeoutSetting, ConstantValues.DefaultSessionCloseTimeoutSeconds);

            // Runs on every RegisterDefaults call but returns early once the connections file
            // exists.
            InitialiseConfigFileWithDefaultConnections();
        }

        // If no server connection file can be found, create one with default values and add those values to the server connection repository
        private void InitialiseConfigFileWithDefaultConnections()
        {
            // Looks under the computed default folder, not the value stored for the folder
            // setting, so a relocated folder is not checked here.
            if (File.Exists(Path.Combine(GetServerConnectionsFolderLocation(), serverConnectionsFileName)))
            {
                return;
            }

            SetDefaultServerConnections();
            // SetDefaultServerConnections must run first, or this would pass a null field.
            persistenceService.AddRange(defaultConnectionsList);
        }

        private string GetServerConnectionsFolderLocation()
        {
            // For a root R and folder name F this gives R\F; nothing here checks that the folder
            // exists.
            return Path.Combine(atlasEnvironmentInfoProvider.MyDocumentsAtlasRootFolder, Resources.ServerConnectionsFolderName);
        }

        private void RegisterDefaultValue(string name, string value)
        {
            // The trailing true is passed for every setting; the two overloads differ only in the
            // value type handed on.
            this.configurationService.RegisterDefaultValue(this.ConfigCategory, this.ConfigSubCategory, name, value, true);
        }

        private void RegisterDefaultValue(string name, int value)
        {
            this.configurationService.RegisterDefaultValue(this.ConfigCategory, this.ConfigSubCategory, name, value, true);
        }

        private void SetDefaultServerConnections()
        {
            // Each connection gets a new Guid, so seeding twice would give different identifiers
            // for the same servers.
            defaultConnectionsList = new List<INASCARServerConnection>();

            // Only this first connection has auto-record off; the other two have it on.
            defaultConnectionsList.Add(new ELBETIAServerConnection
            {
                FriendlyName        = ConstantValues.IntegrationFriendlyName,
                Server              = ConstantValues.IntegrationUrl,
                Credentials         = ConstantValues.IntegrationServerCredentials,
                Identifier          = System.Guid.NewGuid(),
                AutoRecordEnabled   = false
            });

            defaultConnectionsList.Add(new ELBETIAServerConnection
            {
                FriendlyName        = ConstantValues.TrackSideFriendlyName,
                Server              = ConstantValues.TrackSideUrl,
                Credentials         = ConstantValues.TrackSideServerCredentials,
                Identifier          = System.Guid.NewGuid(),
                AutoRecordEnabled   = true
            });

            defaultConnectionsList.Add(new ELBETIAServerConnection
            {
                FriendlyName        = ConstantValues.CloudFriendlyName,
                Server              = ConstantValues.CloudUrl,
                Credentials         = ConstantValues.CloudServerCredentials,
                Identifier          = System.Guid.NewGuid(),
                AutoRecordEnabled   = true
            });
        }
    }
}
