/*
 * Moves database connection settings between the connection configuration service and an XML tree
 * of Database_Connection elements. ExtractSettings writes one element per non-SQLite connection,
 * storing each field as a child with a Value attribute. ApplySettings reads that same shape back,
 * updating a connection whose friendly name already exists or adding a new one. The root path goes
 * into special-folder form on extraction and back into a local folder on apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using ZenteRix.Api.Configuration;
using ZenteRix.Plugins.ConfigurationManagement.Interfaces;

namespace ZenteRix.Plugins.ConfigurationManagement.Services
{
    /// <summary>
    /// All reads and writes go through the injected service, which holds the connection list and
    /// persists it on Save.
    /// </summary>
    internal class DatabaseConfigurationAgent : ISettingsAgent
    {
        private readonly IDatabaseConnectionConfigurationService databaseConnectionConfigurationService;

        public DatabaseConfigurationAgent(IDatabaseConnectionConfigurationService databaseConnectionConfigurationService)
        {
            this.databaseConnectionConfigurationService = databaseConnectionConfigurationService;
        }

        /// <summary>
        /// Name of the root element that ExtractSettings returns.
        /// </summary>
        public string ConfigurationName
        {
            get
            {
                return "Database_Connection_Configuration";
            }
        }

        /// <summary>
        /// Each element must have every child that ExtractSettings writes. A missing child throws
        /// NullReferenceException, and a boolean other than true or false (any case) makes
        /// bool.Parse throw FormatException. Either error leaves the method before Save.
        /// </summary>
        public void ApplySettings(IReadOnlyList<XElement> settingsToApply, IReadOnlyList<string> settingsToExclude)
        {
            foreach (var databaseConnection in settingsToApply)
            {
                // The exclusion key is the tree's name for the connection, as extraction checks it.
                if(!settingsToExclude.Contains(SettingConstants.PutBackSpaces("Database_Connection_-_" + databaseConnection.Element("Friendly_Name").FirstAttribute.Value)))
                {
                    // FirstAttribute is the Value attribute because ExtractSettings writes Value
                    // before Filterable.
                    DatabaseConnection connection = new DatabaseConnection()
                    {
                        ConnectionString = databaseConnection.Element("Connection_String").FirstAttribute.Value,
                        DatabaseName = databaseConnection.Element("Database_Name").FirstAttribute.Value,
                        FriendlyName = databaseConnection.Element("Friendly_Name").FirstAttribute.Value,
                        IsDatabaseStoredRootPath = bool.Parse(databaseConnection.Element("Is_Database_Stored_Root_Path").FirstAttribute.Value),
                        IsSqlite = bool.Parse(databaseConnection.Element("Is_Sqlite").FirstAttribute.Value),
                        RootPath = SettingConstants.ConvertSpecialFolderToLocalFolder(databaseConnection.Element("Root_Path").FirstAttribute.Value),
                        ServerName = databaseConnection.Element("Server_Name").FirstAttribute.Value,
                    };

                    // Matching ignores case, so importing "test server" updates an existing "Test
                    // Server" instead of adding a duplicate. The exclusion check above is an
                    // exact, case-sensitive match.
                    IDatabaseConnection existingConnection = databaseConnectionConfigurationService.DatabaseConnections.FirstOrDefault(
                        d => d.FriendlyName.Equals(databaseConnection.Element("Friendly_Name").FirstAttribute.Value.ToString(), StringComparison.OrdinalIgnoreCase));
                    if (existingConnection != null)
                    {
                        databaseConnectionConfigurationService.UpdateConnection(connection, existingConnection);
                    }
                    else
                    {
                        databaseConnectionConfigurationService.AddConnection(connection);
                    }
                }
            }
            // Save runs once after the loop, even when the list was empty or every element was
            // excluded.
            databaseConnectionConfigurationService.Save();
        }

        /// <summary>
        /// Exclusion keys take the tree's form, "Database Connection - " plus the friendly name with
        /// underscores as spaces, e.g. "Test Server" becomes "Database Connection - Test Server".
        /// </summary>
        public XElement ExtractSettings(IReadOnlyList<string> settingsToExclude)
        {
            // SQLite connections are left out, so exported trees carry only Is_Sqlite false.
            // Booleans are written as "true" or "false", which bool.Parse reads back on apply.
            return new XElement(ConfigurationName,
                from d in databaseConnectionConfigurationService.DatabaseConnections
                where !settingsToExclude.Contains(SettingConstants.PutBackSpaces("Database_Connection_-_" + d.FriendlyName)) && !d.IsSqlite
                select new XElement("Database_Connection",
                new XElement("Server_Name",
                    new XAttribute("Value", d.ServerName),
                    new XAttribute("Filterable", false)),
                new XElement("Connection_String",
                    new XAttribute("Value", d.ConnectionString),
                    new XAttribute("Filterable", false)),
                new XElement("Database_Name",
                    new XAttribute("Value", d.DatabaseName),
                    new XAttribute("Filterable", false)),
                new XElement("Friendly_Name",
                    new XAttribute("Value", d.FriendlyName),
                    new XAttribute("Filterable", false)),
                new XElement("Is_Database_Stored_Root_Path",
                    new XAttribute("Value", d.IsDatabaseStoredRootPath),
                    new XAttribute("Filterable", false)),
                new XElement("Is_Sqlite",
                    new XAttribute("Value", d.IsSqlite),
                    new XAttribute("Filterable", false)),
                new XElement("Root_Path",
                    new XAttribute("Value", SettingConstants.ConvertLocalFolderToSpecialFolder(d.RootPath)),
                    new XAttribute("Filterable", false)),
                new XAttribute("Name", d.FriendlyName),
                new XAttribute("Filterable", false)));
        }
    }
}
