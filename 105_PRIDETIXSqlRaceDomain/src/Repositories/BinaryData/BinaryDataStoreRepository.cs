using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.BinaryData
{
    /// <summary>
    /// The binary data stores of a database, through the binary data store data access of its
    /// schema.
    /// </summary>
    internal class BinaryDataStoreRepository : IBinaryDataStoreRepository
    {
        private readonly ConnectionContextBase connectionContext;

        public BinaryDataStoreRepository(ConnectionContextBase connectionContext)
        {
            this.connectionContext = connectionContext;
        }

        public void Add(BinaryDataStore binaryDataStore, IDataHelper dataHelper)
        {
            Dal().Insert(binaryDataStore, dataHelper);
        }

        public void Delete(string identifier)
        {
            Dal().Delete(identifier);
        }

        public void DeleteWithPrefix(string identifierPrefix)
        {
            Dal().DeleteWithPrefix(identifierPrefix);
        }

        public bool Exists(string identifier)
        {
            return Dal().Exists(identifier);
        }

        public BinaryDataStore FindByIdentifier(string identifier)
        {
            return Dal().Read(identifier);
        }

        private IBinaryDataStoreFilestreamDal Dal()
        {
            return DataAccessFactory.GetInstance<IBinaryDataStoreFilestreamDal>(connectionContext);
        }
    }
}
