using System;
using System.Data;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using SELNEVO.FFC.Configuration.Format;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// Fast configurations of a server database (schema 1.53 and later), stored once per hash in the
    /// FastConfiguration table.
    /// </summary>
    internal class SqlServerFastConfigurationDal : DataAccessBase, IFastConfigurationDal
    {
        public SqlServerFastConfigurationDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        /// <summary>
        /// Runs on the given helper, so it joins the caller's transaction; a hash already stored
        /// keeps its data.
        /// </summary>
        public void AddFastConfiguration(string hash, FastConfigFlags flags, byte[] data, IDataHelper dataHelper)
        {
            dataHelper.Reset();
            dataHelper.AddParameter("pHash", ParameterDirection.Input, DbType.String, hash);
            dataHelper.AddParameter("pFlags", ParameterDirection.Input, DbType.Int64, (long)flags);
            dataHelper.AddParameter("pData", ParameterDirection.Input, DbType.Binary, data);
            dataHelper.AddParameter("pCreateDateTime", ParameterDirection.Input, DbType.DateTime, DateTime.UtcNow);
            dataHelper.ExecuteNonQuery(@"INSERT INTO [FastConfiguration] ([FastConfigurationHash], [FastConfigurationFlags], [Data], [CreateDateTime])
                SELECT @pHash, @pFlags, @pData, @pCreateDateTime
                WHERE NOT EXISTS (SELECT 1 FROM [FastConfiguration] WHERE [FastConfigurationHash] = @pHash)", CommandType.Text);
        }

        /// <summary>
        /// Returns null when no fast configuration has the hash.
        /// </summary>
        public byte[] GetFastConfiguration(string hash)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pHash", ParameterDirection.Input, DbType.String, hash);
                return helper.ExecuteScalar("SELECT [Data] FROM [FastConfiguration] WHERE [FastConfigurationHash] = @pHash", CommandType.Text) as byte[];
            }
        }
    }
}
