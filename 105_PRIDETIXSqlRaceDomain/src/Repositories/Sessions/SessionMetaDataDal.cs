/*
 * Reads and writes a session's start and end timestamps through stored procedures on SQL Server.
 * ReadSessionMetaData pulls both values as 64-bit output parameters and pushes them into the
 * metadata object. The two write methods send them to the same update procedure and do nothing
 * when the connection context is read-only. Every call opens and disposes its own DataHelper.
 */
using System;
using System.Data;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    internal class SqlServerSessionMetaDataDal : DataAccessBase, ISessionMetaDataDal
    {
        public SqlServerSessionMetaDataDal(ConnectionContextBase connectionContext) : base(connectionContext.ConnectionString)
        {
            ConnectionContext = connectionContext;
        }

        private ConnectionContextBase ConnectionContext { get; set; }

        public void ReadSessionMetaData(ISessionMetaData sessionMetaData)
        {
            using (var dataHelper = new DataHelper(this.ConnectionContext.ConnectionString))
            {
                dataHelper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionMetaData.SessionId);
                
                // The BigInt outputs are sized 8 bytes. Both values are cast straight to long
                // after the procedure runs and are passed to SetTimerange as a pair.
                var startTimeParameter = dataHelper.AddParameter("pSessionStartTS", ParameterDirection.Output, SqlDbType.BigInt, 8);
                var endTimeParameter = dataHelper.AddParameter("pSessionEndTS", ParameterDirection.Output, SqlDbType.BigInt, 8);
                
                dataHelper.ExecuteNonQuery("prc_SessionMetaDataGet");

                sessionMetaData.SetTimerange((long)startTimeParameter.Value, (long)endTimeParameter.Value);
            }
        }

        public void WriteSessionMetaData(ISessionMetaData sessionMetaData)
        {
            // A read-only context turns the write into a silent no-op rather than an error, so
            // callers get no signal that nothing was saved.
            if (this.ConnectionContext.IsReadonly)
            {
                return;
            }

            var sessionTimeRange = sessionMetaData.GetSessionTimeRange();
            // When the metadata has no time range set, nothing is written and no connection is
            // opened.
            if (sessionTimeRange.HasValue)
            {
                using (var dataHelper = new DataHelper(this.ConnectionContext.ConnectionString))
                {
                    // Writes use DbType values here, while the read uses SqlDbType; both select
                    // 32- and 64-bit integers.
                    dataHelper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionMetaData.SessionId);
                    dataHelper.AddParameter("pSessionStartTS", ParameterDirection.Input, DbType.Int64, sessionTimeRange.Value.StartTime);
                    dataHelper.AddParameter("pSessionEndTS", ParameterDirection.Input, DbType.Int64, sessionTimeRange.Value.EndTime);
                    dataHelper.ExecuteNonQuery("prc_SessionUpdate");
                }
            }
        }

        /// <summary>
        /// Runs the same update as WriteSessionMetaData but with explicit values, so it writes even
        /// when no metadata object holds a range.
        /// </summary>
        public void WriteSessionTimerange(int sessionId, long startTime, long endTime)
        {
            if (this.ConnectionContext.IsReadonly)
            {
                return;
            }

            using (var dataHelper = new DataHelper(this.ConnectionContext.ConnectionString))
            {
                dataHelper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                dataHelper.AddParameter("pSessionStartTS", ParameterDirection.Input, DbType.Int64, startTime);
                dataHelper.AddParameter("pSessionEndTS", ParameterDirection.Input, DbType.Int64, endTime);
                dataHelper.ExecuteNonQuery("prc_SessionUpdate");
            }
        }

        public void Dispose()
        {
            // Each call opens and closes its own DataHelper, so no connection is held to release.
            GC.SuppressFinalize(this);
        }
    }
}
