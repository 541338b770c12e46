using System;
using System.Collections.Generic;
using System.Data;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    /// <summary>
    /// Links sessions of a server database to their configuration sets, each with the offset added to
    /// the configuration set's channel ids in the session (SessionConfigurationSet table).
    /// </summary>
    internal class SqlServerSessionConfigurationSetDal : DataAccessBase, ISessionConfigurationSetDal
    {
        /// <summary>
        /// The IF NOT EXISTS makes a repeated session/configuration set pair a no-op. The channel
        /// offset of a link that is already stored is not overwritten.
        /// </summary>
        private const string InsertSql = @"IF NOT EXISTS (SELECT 1 FROM [SessionConfigurationSet] WHERE [SessionId] = @pSessionId AND [ConfigurationSetId] = @pConfigurationSetId)
            INSERT INTO [SessionConfigurationSet] ([SessionId], [ConfigurationSetId], [ChannelOffset], [CreateDateTime])
            VALUES (@pSessionId, @pConfigurationSetId, @pChannelOffset, @pCreateDateTime)";

        public SqlServerSessionConfigurationSetDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        public void AddConfigurationSetForSession(int sessionId, KeyValuePair<int, uint> configSetIdsWithChannelOffset)
        {
            // A helper of its own, so the insert runs outside any caller transaction.
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                AddConfigurationSetForSession(sessionId, configSetIdsWithChannelOffset, helper);
            }
        }

        /// <summary>
        /// Runs on the given helper, so it joins any transaction the caller has open there. A link
        /// already stored is kept.
        /// </summary>
        public void AddConfigurationSetForSession(int sessionId, KeyValuePair<int, uint> configSetIdsWithChannelOffset, IDataHelper dataHelper)
        {
            // A shared helper may still hold the parameters of an earlier command, so they are
            // cleared before this command's four are added.
            dataHelper.Reset();
            dataHelper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
            dataHelper.AddParameter("pConfigurationSetId", ParameterDirection.Input, DbType.Int32, configSetIdsWithChannelOffset.Key);
            // The uint offset is widened to long because Int32 cannot hold the whole uint range.
            // For example, 4294967295 fits in Int64 but not in Int32.
            dataHelper.AddParameter("pChannelOffset", ParameterDirection.Input, DbType.Int64, (long)configSetIdsWithChannelOffset.Value);
            dataHelper.AddParameter("pCreateDateTime", ParameterDirection.Input, DbType.DateTime, DateTime.UtcNow);
            dataHelper.ExecuteNonQuery(InsertSql, CommandType.Text);
        }

        /// <summary>
        /// Maps each configuration set identifier of the session to its channel offset.
        /// </summary>
        public Dictionary<string, uint> GetSessionConfigurationSetMappings(ISessionContext sessionContext)
        {
            var mappings = new Dictionary<string, uint>();
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionContext.SessionId);
                using (var reader = helper.ExecuteDataReader(@"SELECT c.[ConfigurationSetIdentifier], s.[ChannelOffset]
                    FROM [SessionConfigurationSet] s
                    INNER JOIN [ConfigurationSet] c ON c.[ConfigurationSetId] = s.[ConfigurationSetId]
                    WHERE s.[SessionId] = @pSessionId", CommandType.Text))
                {
                    while (reader.Read())
                    {
                        // The indexer keeps the last row for a repeated identifier, where Add
                        // would throw. The cast back to uint matches the widening done on insert.
                        mappings[reader.GetString(0)] = (uint)reader.GetInt64(1);
                    }
                }
            }

            return mappings;
        }

        public IEnumerable<SessionConfigurationInfo> GetSessionConfigurationSetInfo(SessionKey sessionKey)
        {
            var infos = new List<SessionConfigurationInfo>();
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                // Rows are found by the session GUID through the Session table, while the mappings
                // above use the numeric session id.
                helper.AddParameter("pSessionGUID", ParameterDirection.Input, DbType.Guid, (Guid)sessionKey);
                using (var reader = helper.ExecuteDataReader(@"SELECT s.[ConfigurationSetId], s.[ChannelOffset], c.[OwnerId]
                    FROM [SessionConfigurationSet] s
                    INNER JOIN [Session] ss ON ss.[SessionId] = s.[SessionId]
                    INNER JOIN [ConfigurationSet] c ON c.[ConfigurationSetId] = s.[ConfigurationSetId]
                    WHERE ss.[SessionGUID] = @pSessionGUID", CommandType.Text))
                {
                    while (reader.Read())
                    {
                        infos.Add(new SessionConfigurationInfo
                                  {
                                      ConfigurationSetId = reader.GetInt32(0),
                                      ChannelOffset = (uint)reader.GetInt64(1),
                                      OwnerId = reader.IsDBNull(2) ? 0 : (uint)reader.GetInt64(2)
                                  });
                    }
                }
            }

            return infos;
        }
    }
}
