/*
 * Declares the connection-specific repository over BinaryDataStore items. It offers add, lookup,
 * existence checks and deletion by identifier or prefix, and Add takes an IDataHelper.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.BinaryData
{
    internal interface IBinaryDataStoreRepository : IConnectionSpecific
    {
        void Add(BinaryDataStore binaryDataStore, IDataHelper dataHelper);
        void Delete(string identifier);
        void DeleteWithPrefix(string identifierPrefix);
        bool Exists(string identifier);
        BinaryDataStore FindByIdentifier(string identifier);
    }
}
