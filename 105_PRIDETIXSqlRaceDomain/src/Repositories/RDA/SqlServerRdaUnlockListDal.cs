using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Serialization;
using SELNEVO.Core;
using SELNEVO.RDA.Serialization.PulDeserialization;

namespace PRIDETIX.SqlRace.Domain.Repositories.RDA
{
    /// <summary>
    /// RDA unlock lists of the sessions of a server database, one SessionUnlockList row per session and
    /// application: either the application's checksum alone, or its whole parameter unlock list
    /// (serialized) with the list's checksum.
    /// </summary>
    internal class SqlServerRdaUnlockListDal : DataAccessBase, IRdaUnlockListDal
    {
        public SqlServerRdaUnlockListDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        /// <summary>
        /// Returns the application id and checksum of every row of the session, whether or not the
        /// row also holds a list. The result is an empty list when the session has no rows.
        /// </summary>
        public IEnumerable<KeyValuePair<uint, string>> ReadUnlockLists(SessionKey sessionKey, int sessionId)
        {
            var checksums = new List<KeyValuePair<uint, string>>();
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                using (var reader = helper.ExecuteDataReader("SELECT [ApplicationGroupId], [Checksum] FROM [SessionUnlockList] WHERE [SessionId] = @pSessionId", CommandType.Text))
                {
                    while (reader.Read())
                    {
                        // The id is read as 64-bit and narrowed to uint. Insert stores the uint
                        // widened to long, so a value such as 4000000000 comes back unchanged.
                        checksums.Add(new KeyValuePair<uint, string>((uint)reader.GetInt64(0), reader.GetString(1)));
                    }
                }
            }

            return checksums;
        }

        /// <summary>
        /// A stored unlock list of the application is kept.
        /// </summary>
        public void AddUnlockList(SessionKey sessionKey, int sessionId, uint appId, string checksum)
        {
            // With replace false the insert runs only when the session has no row for the
            // application yet, so a stored list and its checksum are left as they are.
            Insert(false, sessionId, appId, checksum, null);
        }

        /// <summary>
        /// Unlock lists come from rows holding a list; checksums from rows holding only a checksum.
        /// </summary>
        public UnlockListDalResult GetParameterUnlockListsFor(SessionKey sessionKey, int sessionId)
        {
            var unlockLists = new List<IParameterUnlockList>();
            var checksums = new List<KeyValuePair<uint, string>>();
            var serializer = new RdaSettingsSerializerV1();
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                using (var reader = helper.ExecuteDataReader("SELECT [ApplicationGroupId], [Checksum], [UnlockList] FROM [SessionUnlockList] WHERE [SessionId] = @pSessionId", CommandType.Text))
                {
                    while (reader.Read())
                    {
                        // A null list marks a checksum-only row. Only such rows feed the
                        // checksums.
                        if (reader.IsDBNull(2))
                        {
                            checksums.Add(new KeyValuePair<uint, string>((uint)reader.GetInt64(0), reader.GetString(1)));
                            continue;
                        }

                        using (var stream = new MemoryStream((byte[])reader[2]))
                        {
                            // One stored row may deserialize to several lists, and all of them are
                            // returned.
                            serializer.Deserialize(stream, out IList<IParameterUnlockList> lists);
                            unlockLists.AddRange(lists);
                        }
                    }
                }
            }

            return new UnlockListDalResult(unlockLists, checksums);
        }

        /// <summary>
        /// Replaces what was stored for the list's application.
        /// </summary>
        public void AddParameterUnlockListFor(SessionKey sessionKey, int sessionId, IParameterUnlockList parameterUnlockList)
        {
            using (var stream = new MemoryStream())
            {
                new RdaSettingsSerializerV1().Serialize(new List<IParameterUnlockList> { parameterUnlockList }, stream);
                Insert(true, sessionId, parameterUnlockList.Header.App, parameterUnlockList.Header.CheckSum, stream.ToArray());
            }
        }

        private void Insert(bool replace, int sessionId, uint appId, string checksum, byte[] unlockList)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                helper.AddParameter("pApplicationGroupId", ParameterDirection.Input, DbType.Int64, (long)appId);
                // A null checksum is stored as an empty string, so GetString never meets a null
                // from rows written here.
                helper.AddParameter("pChecksum", ParameterDirection.Input, DbType.String, checksum ?? string.Empty);
                helper.AddParameter("pCreateDateTime", ParameterDirection.Input, DbType.DateTime, DateTime.UtcNow);
                // A null list is stored as a database null, which the readers take as a
                // checksum-only row.
                helper.AddParameter("pUnlockList", ParameterDirection.Input, DbType.Binary, (object)unlockList ?? DBNull.Value);
                // With replace the session's row for the application is deleted and the new one
                // inserted in the same command. Otherwise the insert is guarded by IF NOT EXISTS,
                // so either way this method leaves at most one row per session and application.
                helper.ExecuteNonQuery((replace
                        ? "DELETE FROM [SessionUnlockList] WHERE [SessionId] = @pSessionId AND [ApplicationGroupId] = @pApplicationGroupId; "
                        : "IF NOT EXISTS (SELECT 1 FROM [SessionUnlockList] WHERE [SessionId] = @pSessionId AND [ApplicationGroupId] = @pApplicationGroupId) ")
                    + @"INSERT INTO [SessionUnlockList] ([SessionId], [ApplicationGroupId], [Checksum], [CreateDateTime], [UnlockList])
                    VALUES (@pSessionId, @pApplicationGroupId, @pChecksum, @pCreateDateTime, @pUnlockList)", CommandType.Text);
            }
        }
    }
}
