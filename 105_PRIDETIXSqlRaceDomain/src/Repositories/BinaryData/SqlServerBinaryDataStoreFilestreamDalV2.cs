namespace PRIDETIX.SqlRace.Domain.Repositories.BinaryData
{
    /// <summary>
    /// Binary data store access for server databases from the schema version this class is
    /// registered at in DataAccessFactory. It reads and writes the columns of
    /// <see cref="SqlServerBinaryDataStoreFilestreamDal"/>.
    /// </summary>
    internal class SqlServerBinaryDataStoreFilestreamDalV2 : SqlServerBinaryDataStoreFilestreamDal
    {
        public SqlServerBinaryDataStoreFilestreamDalV2(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }
    }
}
