/*
 * Declares lookup of a ConfigurationSet by identifier on a given connection.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    internal interface IConfigurationSetFinder
    {
        ConfigurationSet FindByIdentifier(ConnectionInformationBase connectionInformation, string configSetIdentifier);
    }
}
