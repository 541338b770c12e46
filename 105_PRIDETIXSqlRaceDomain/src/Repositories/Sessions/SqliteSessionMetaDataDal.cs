using System.Data;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    /// <summary>
    /// Reads and writes the session time range held in the local file's Session row.
    /// </summary>
    internal class SqliteSessionMetaDataDal : DataAccessBase, ISessionMetaDataDal
    {
        public SqliteSessionMetaDataDal(ConnectionContextBase connectionContext) : base(connectionContext.ConnectionString)
        {
            ConnectionContext = connectionContext;
        }

        private ConnectionContextBase ConnectionContext { get; set; }

        public void ReadSessionMetaData(ISessionMetaData sessionMetaData)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionMetaData.SessionId);
                using (var reader = helper.ExecuteDataReader("SELECT [SessionStartTS], [SessionEndTS] FROM [Session] WHERE [SessionId] = @pSessionId"))
                {
                    // When no Session row has this id the time range is left unchanged.
                    if (reader.Read())
                    {
                        // Both columns are read as 64-bit integers and passed as start, then end.
                        sessionMetaData.SetTimerange(reader.GetInt64(0), reader.GetInt64(1));
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is written on a read-only connection or while the session has no time range.
        /// </summary>
        public void WriteSessionMetaData(ISessionMetaData sessionMetaData)
        {
            if (ConnectionContext.IsReadonly)
            {
                return;
            }

            var sessionTimeRange = sessionMetaData.GetSessionTimeRange();
            if (sessionTimeRange.HasValue)
            {
                WriteSessionTimerange(sessionMetaData.SessionId, sessionTimeRange.Value.StartTime, sessionTimeRange.Value.EndTime);
            }
        }

        public void WriteSessionTimerange(int sessionId, long startTime, long endTime)
        {
            // This method is public, so it repeats the read-only check rather than relying on
            // WriteSessionMetaData to have made it.
            if (ConnectionContext.IsReadonly)
            {
                return;
            }

            // The helper and its parameters are created inside the action, so each attempt builds
            // a fresh command.
            SQLiteDataHelper.RetryQueryIfLockedOrBusy(() =>
            {
                using (var helper = new SQLiteDataHelper(ConnectionString))
                {
                    helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                    helper.AddParameter("pSessionStartTS", ParameterDirection.Input, DbType.Int64, startTime);
                    helper.AddParameter("pSessionEndTS", ParameterDirection.Input, DbType.Int64, endTime);
                    // An id with no matching row updates nothing.
                    helper.ExecuteNonQuery("UPDATE [Session] SET [SessionStartTS] = @pSessionStartTS, [SessionEndTS] = @pSessionEndTS WHERE [SessionId] = @pSessionId");
                }
            });
        }

        public void Dispose()
        {
            // Each call opens and closes its own connection, so no connection is held to release.
            System.GC.SuppressFinalize(this);
        }
    }
}
