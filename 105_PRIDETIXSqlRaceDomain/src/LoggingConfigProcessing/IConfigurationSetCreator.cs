/*
 * Declares persisting ConfigurationSetData under a name through a connection string, returning an
 * int.
 */
namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal interface IConfigurationSetCreator
    {
        int PersistConfigurationSet(string connectionString, string configurationSetName, ConfigurationSetData configurationSetData);
    }
}
