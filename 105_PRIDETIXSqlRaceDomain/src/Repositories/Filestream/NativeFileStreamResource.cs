using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    /// <summary>
    /// A filestream held in the SQL Server FILESTREAM store of a server database (the Native file
    /// stream type), read or written in one access mode. The stream is opened inside a
    /// transaction of its own, which is committed when the resource is disposed.
    /// </summary>
    internal class NativeFileStreamResource : FileStreamResourceBase
    {
        private readonly SqlConnection connection;
        private readonly SqlTransaction transaction;

        private NativeFileStreamResource(SqlConnection connection, SqlTransaction transaction, Stream fileStream, AccessMode accessMode, bool isEncrypted)
            : base(fileStream, accessMode, isEncrypted)
        {
            this.connection = connection;
            this.transaction = transaction;
        }

        public static NativeFileStreamResource CreateNativeFileStreamResource(string connectionString, string path, AccessMode accessMode = AccessMode.Read, bool isEncrypted = false)
        {
            var connection = new SqlConnection(connectionString);
            connection.Open();
            var transaction = connection.BeginTransaction();
            byte[] transactionContext;
            using (var command = connection.CreateCommand())
            {
                // SqlFileStream can only be opened with the context of an open transaction.
                command.CommandText = "SELECT GET_FILESTREAM_TRANSACTION_CONTEXT()";
                command.CommandType = CommandType.Text;
                command.Transaction = transaction;
                transactionContext = (byte[])command.ExecuteScalar();
            }

            var fileStream = new SqlFileStream(path, transactionContext, accessMode == AccessMode.Write ? FileAccess.Write : FileAccess.Read);
            return new NativeFileStreamResource(connection, transaction, fileStream, accessMode, isEncrypted);
        }

        /// <summary>
        /// The stream is flushed and closed by the base class first, so the data written is part
        /// of the transaction committed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && connection.State != ConnectionState.Closed)
            {
                transaction.Commit();
                transaction.Dispose();
                connection.Dispose();
            }
        }
    }
}
