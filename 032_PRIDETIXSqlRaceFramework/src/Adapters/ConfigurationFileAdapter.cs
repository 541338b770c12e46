/*
 * Builds the full path of the configuration file from the imported configuration container and
 * exports it as a string, failing when the configuration directory is missing.
 */
using System.ComponentModel.Composition;
using System.IO;
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.Framework.Adapters
{
    class ConfigurationFileAdapter
    {
        private readonly IConfigurationContainer configurationContainer;

        [ImportingConstructor]
        public ConfigurationFileAdapter([Import("ConfigurationContainer")] IConfigurationContainer configurationContainer)
        {
            this.configurationContainer = configurationContainer;
        }

        [Export]
        public string ConfigurationFile
        {
            get
            {
                return GetConfigurationFilePathAndName();
            }
        }

        /// <summary>
        /// Joins the container's directory and file name, e.g. C:\Config and Race.config give
        /// C:\Config\Race.config; when the directory does not exist, it throws
        /// DirectoryNotFoundException instead.
        /// </summary>
        private string GetConfigurationFilePathAndName()
        {
            string configurationPath = configurationContainer.ConfigurationDirectoryPath;

            if(!Directory.Exists(configurationPath))
                throw new DirectoryNotFoundException(string.Format("SQL Race configuration file path: {0} does not exist. Please repair your installation.", configurationPath));
            return  Path.Combine(configurationPath, configurationContainer.ConfigurationFileName);
        }
    }
}
