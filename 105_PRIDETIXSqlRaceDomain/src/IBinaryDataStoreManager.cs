using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Stores, finds and deletes binary data stores (named blobs belonging to a configuration set)
    /// in a database.
    /// </summary>
    internal interface IBinaryDataStoreManager
    {
        /// <summary>
        /// Each operation takes either a connection string or connection information. Some Add
        /// overloads also take a data helper.
        /// </summary>
        BinaryDataStore Add(string connectionString, string identifier, string description, string configSetIdentifier, byte[] data, IDataHelper dataHelper);

        BinaryDataStore Add(ConnectionInformationBase connection, string identifier, string description, string configSetIdentifier, byte[] data);

        BinaryDataStore Add(ConnectionInformationBase connection, string identifier, string description, string configSetIdentifier, byte[] data, IDataHelper dataHelper);

        void Delete(string connectionString, string identifier);

        void Delete(ConnectionInformationBase connection, string identifier);

        /// <summary>
        /// This removes stores by identifier prefix rather than by one exact identifier.
        /// </summary>
        void DeleteWithPrefix(string connectionString, string identifierPrefix);

        void DeleteWithPrefix(ConnectionInformationBase connection, string identifierPrefix);

        bool Exists(string connectionString, string identifier);

        bool Exists(ConnectionInformationBase connection, string identifier);

        BinaryDataStore Get(string connectionString, string identifier);

        BinaryDataStore Get(ConnectionInformationBase connection, string identifier);
    }
}
