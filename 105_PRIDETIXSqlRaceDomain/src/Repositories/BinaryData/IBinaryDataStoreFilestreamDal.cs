/*
 * Declares BinaryDataStore persistence by string identifier: an insert that returns a Guid, an
 * existence check, a read, a delete, and a delete by identifier prefix.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using System;

namespace PRIDETIX.SqlRace.Domain.Repositories.BinaryData
{
    internal interface IBinaryDataStoreFilestreamDal
    {
        Guid Insert(BinaryDataStore binaryDataStore, IDataHelper dataHelper);
        bool Exists(string identifier);
        BinaryDataStore Read(string identifier);
        void Delete(string identifier);
        void DeleteWithPrefix(string identifierPrefix);
    }
}
