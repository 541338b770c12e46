/*
 * Declares configuration set persistence: an add that returns an int, lookup by id, identifier or
 * identifier list, and delete and purge that return ints. It also declares fast configuration
 * support and an upgrade by id and hash.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    internal interface IConfigurationSetDal
    {
        bool SupportsFastConfiguration { get; }
        void UpgradeWithFastConfiguration(int id, string hash);
        int Add(ConfigurationSet item, IDataHelper dataHelpr);
        ConfigurationSet FindById(int id);
        ConfigurationSet FindByIdentifier(string identifier);
        Dictionary<string, ConfigurationSet> FindByIdentifiers(List<string> identifier);
        int Delete(string identifier);
        int Purge();
    }
}
