namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    /// <summary>
    /// Filestream data access of local files, with the filestreams held as blobs in the file.
    /// </summary>
    internal class SqliteFilestreamDal : SqliteFileStreamDalBase
    {
        public SqliteFilestreamDal(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }
    }
}
