/*
 * Read-only contract exposing the configuration directory, the configuration and settings file
 * names with their full-path forms, and the default log directory and log file prefix.
 */
namespace PRIDETIX.SqlRace.Common
{
    public interface IConfigurationContainer
    {
        string ConfigurationDirectoryPath { get; }
        string ConfigurationFileName { get; }
        string SettingsFileName { get; }
        string ConfigurationFileFullName { get; }
        string SettingsFileFullName { get; }
        string DefaultLogDirectoryPath { get; }
        string DefaultLogFilePrefix { get; }
    }
}
