using System;
using System.Data;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.BinaryData
{
    /// <summary>
    /// Binary data stores of a server database reached by connection string, with the file
    /// stream path of a new store's data, so that the data can be written through the file
    /// stream.
    /// </summary>
    internal class BinaryDataStoreFilestreamDal : SqlServerBinaryDataStoreFilestreamDal
    {
        public BinaryDataStoreFilestreamDal(string connectionString)
            : base(new DatabaseConnectionContext(connectionString, null, DbEngine.SQLServer, null, false, null))
        {
        }

        /// <summary>
        /// Adds an empty store under the identifier and gives its row guid and the file stream
        /// path of its data.
        /// </summary>
        public void Create(string identifier, string description, out Guid guid, out string path)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                guid = Insert(new BinaryDataStore(identifier, description, null, new byte[0]), helper);
                helper.Reset();
                helper.AddParameter("pGuid", ParameterDirection.Input, DbType.Guid, guid);
                path = (string)helper.ExecuteScalar("SELECT [ValueData].PathName() FROM [BinaryDataStoreStream] WHERE [DataStreamGUID] = @pGuid", CommandType.Text);
            }
        }
    }
}
