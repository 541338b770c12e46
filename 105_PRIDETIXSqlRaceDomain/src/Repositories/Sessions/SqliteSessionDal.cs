using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Net;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Repositories.FileSessions;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    /// <summary>
    /// Session rows of a local SQLite file: the Session table, its associations in SessionAssociate
    /// and the file sessions indexed into it. The team id is stored encrypted with the session key,
    /// as on the server.
    /// </summary>
    internal class SqliteSessionDal : DataAccessBase, ISessionDal
    {
        /// <summary>
        /// Other queries append their WHERE clause to this text, so it must end at its FROM clause.
        /// </summary>
        internal const string SelectSessions = @"SELECT [SessionId], [SessionGUID], [SessionIdentifier], [SessionStartDateTime],
                [SessionStartTS], [SessionEndTS], [VersionUsedToRecord], [MinimumVersionToRead], [SessionType], [SessionTypeString],
                [TeamId], [ServerIPAddress], [ServerPort], [State], [TimeZoneId], [FileSessionPath]
            FROM [Session]";

        public SqliteSessionDal(ConnectionContextBase context)
            : base(context.ConnectionString)
        {
            // Kept to hand on to the sessions and session contexts built from rows.
            ConnectionContext = context;
        }

        protected ConnectionContextBase ConnectionContext { get; private set; }

        /// <summary>
        /// Returns the new session id, or -1 when a session with the same key is already stored.
        /// </summary>
        public int Add(Session session)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionGUID", ParameterDirection.Input, DbType.Guid, (Guid)session.Key);
                helper.AddParameter("pSessionIdentifier", ParameterDirection.Input, DbType.String, session.Identifier);
                helper.AddParameter("pSessionStartDateTime", ParameterDirection.Input, DbType.DateTime, session.TimeOfRecording);
                helper.AddParameter("pVersionUsedToRecord", ParameterDirection.Input, DbType.String, session.VersionUsedToRecord);
                helper.AddParameter("pMinimumVersionToRead", ParameterDirection.Input, DbType.String, session.MinimumVersionToRead);
                // The numeric type is always Type0. The real type name goes to SessionTypeString,
                // which GetSessionType reads first.
                helper.AddParameter("pSessionType", ParameterDirection.Input, DbType.Int16, (short)SessionType.Type0);
                helper.AddParameter("pSessionTypeString", ParameterDirection.Input, DbType.String, session.SessionType);
                // The team id is encrypted with the session key as text, so reading it back needs
                // that row's own key.
                helper.AddParameter("pTeamId", ParameterDirection.Input, DbType.String, session.TeamId.ToString().EncryptStringUsingKey(session.Key.ToString()));
                helper.AddParameter("pState", ParameterDirection.Input, DbType.Int16, (short)session.State);
                helper.AddParameter("pServerIPAddress", ParameterDirection.Input, DbType.String, (object)session.ServerIPEndPoint?.Address.ToString() ?? DBNull.Value);
                helper.AddParameter("pServerPort", ParameterDirection.Input, DbType.Int16, (object)(short?)session.ServerIPEndPoint?.Port ?? DBNull.Value);
                helper.AddParameter("pEpochDate", ParameterDirection.Input, DbType.Date, (object)session.EpochDate ?? DBNull.Value);

                // Sessions flagged deleted are counted too, so a soft-deleted key also returns -1.
                // Every parameter is added before this query, so the insert below runs with the
                // same set.
                if ((long)helper.ExecuteScalar("SELECT COUNT(*) FROM [Session] WHERE [SessionGUID] = @pSessionGUID") > 0)
                {
                    return -1;
                }

                // last_insert_rowid returns a 64-bit value, and the cast to int needs ids within
                // int range. SessionStartTS and SessionEndTS start at 0.
                return (int)(long)helper.ExecuteScalar(@"INSERT INTO [Session]
                    ([SessionGUID], [SessionStartDateTime], [SessionIdentifier], [SessionStartTS], [SessionEndTS], [VersionUsedToRecord],
                     [MinimumVersionToRead], [SessionType], [SessionTypeString], [TeamId], [Deleted], [ServerIPAddress], [ServerPort], [State], [EpochDate])
                    VALUES
                    (@pSessionGUID, @pSessionStartDateTime, @pSessionIdentifier, 0, 0, @pVersionUsedToRecord,
                     @pMinimumVersionToRead, @pSessionType, @pSessionTypeString, @pTeamId, 0, @pServerIPAddress, @pServerPort, @pState, @pEpochDate);
                    SELECT last_insert_rowid();");
            }
        }

        /// <summary>
        /// All file sessions are indexed in one transaction.
        /// </summary>
        public void Add(IEnumerable<ISessionSummary> fileSessions, uint licenceOwnerId)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                // The connection is opened before the transaction begins, and every insert reuses
                // it.
                helper.OpenConnection();
                // All rows commit together. An exception before Commit leaves the transaction
                // uncommitted when it is disposed, so none of the sessions are kept.
                using (var transaction = helper.BeginTransaction())
                {
                    foreach (var fileSession in fileSessions)
                    {
                        InsertFileSession(helper, fileSession, licenceOwnerId);
                    }

                    transaction.Commit();
                }
            }
        }

        public void Add(ISessionSummary fileSession, uint licenceOwnerId)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                InsertFileSession(helper, fileSession, licenceOwnerId);
            }
        }

        /// <summary>
        /// Records the file a session is stored in; returns the number of sessions updated.
        /// </summary>
        public int AddFileSession(SessionKey sessionKey, string fileSessionPath, DateTime? epochDate = null)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionGUID", ParameterDirection.Input, DbType.Guid, (Guid)sessionKey);
                helper.AddParameter("pFileSessionPath", ParameterDirection.Input, DbType.String, fileSessionPath);
                helper.AddParameter("pEpochDate", ParameterDirection.Input, DbType.Date, (object)epochDate ?? DBNull.Value);
                // COALESCE keeps the stored epoch date when null is passed. Returns 0 when no
                // session has the key.
                return helper.ExecuteNonQuery("UPDATE [Session] SET [FileSessionPath] = @pFileSessionPath, [EpochDate] = COALESCE(@pEpochDate, [EpochDate]) WHERE [SessionGUID] = @pSessionGUID");
            }
        }

        /// <summary>
        /// Returns false when the association is already stored.
        /// </summary>
        public bool AddAssociation(SessionKey parentSessionKey, SessionKey childSessionKey, string associateName = "Unknown", string associateGroup = "Unkown", int versionNumber = 0)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                AddAssociationParameters(helper, parentSessionKey, childSessionKey);
                helper.AddParameter("pAssociateName", ParameterDirection.Input, DbType.String, associateName);
                helper.AddParameter("pAssociateGroup", ParameterDirection.Input, DbType.String, associateGroup);
                helper.AddParameter("pVersionNumber", ParameterDirection.Input, DbType.Int32, versionNumber);
                // INSERT ... SELECT writes a row only when the parent and child pair is absent, so
                // the count is 1 for a new link and 0 otherwise. The same two keys swapped form a
                // different pair.
                return helper.ExecuteNonQuery(@"INSERT INTO [SessionAssociate] ([ParentSessionKey], [ChildSessionKey], [AssociateName], [AssociateGroup], [VersionNumber])
                    SELECT @pParentSessionKey, @pChildSessionKey, @pAssociateName, @pAssociateGroup, @pVersionNumber
                    WHERE NOT EXISTS (SELECT 1 FROM [SessionAssociate] WHERE [ParentSessionKey] = @pParentSessionKey AND [ChildSessionKey] = @pChildSessionKey)") == 1;
            }
        }

        /// <summary>
        /// The session is only flagged as deleted; Undelete clears the flag.
        /// </summary>
        public void Delete(SessionKey key)
        {
            SetDeleted(key, true);
        }

        public void Undelete(SessionKey sessionKey)
        {
            SetDeleted(sessionKey, false);
        }

        public IList<SessionSummary> GetAssociatedSessions(SessionKey parentSessionKey)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pParentSessionKey", ParameterDirection.Input, DbType.Guid, (Guid)parentSessionKey);
                using (var reader = helper.ExecuteDataReader(SelectSessions + " WHERE [SessionGUID] IN (SELECT [ChildSessionKey] FROM [SessionAssociate] WHERE [ParentSessionKey] = @pParentSessionKey)"))
                {
                    return ReadSessionSummaries(reader);
                }
            }
        }

        /// <summary>
        /// A local file lives on this machine.
        /// </summary>
        public string GetDatabaseMachineName()
        {
            return Environment.MachineName;
        }

        public IEnumerable<ExtendedAssociate> GetParentSessions(SessionKey childSessionKey)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pChildSessionKey", ParameterDirection.Input, DbType.Guid, (Guid)childSessionKey);
                using (var reader = helper.ExecuteDataReader(@"SELECT [ParentSessionKey] AS [SessionKey], [AssociateName], [AssociateGroup], [VersionNumber]
                    FROM [SessionAssociate] WHERE [ChildSessionKey] = @pChildSessionKey"))
                {
                    return ReadAssociates(reader);
                }
            }
        }

        /// <summary>
        /// The files of the sessions indexed in this database.
        /// </summary>
        public IEnumerable<string> GetSatelliteFiles()
        {
            var files = new List<string>();
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                // Empty paths are skipped, and DISTINCT lists a file once when several sessions
                // share it.
                using (var reader = helper.ExecuteDataReader("SELECT DISTINCT [FileSessionPath] FROM [Session] WHERE [FileSessionPath] IS NOT NULL AND [FileSessionPath] != ''"))
                {
                    while (reader.Read())
                    {
                        files.Add(reader.GetString(0));
                    }
                }
            }

            return files;
        }

        public IList<ExtendedAssociate> GetSessionAssociates(SessionKey parentSessionKey)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pParentSessionKey", ParameterDirection.Input, DbType.Guid, (Guid)parentSessionKey);
                using (var reader = helper.ExecuteDataReader(@"SELECT [ChildSessionKey] AS [SessionKey], [AssociateName], [AssociateGroup], [VersionNumber]
                    FROM [SessionAssociate] WHERE [ParentSessionKey] = @pParentSessionKey"))
                {
                    return ReadAssociates(reader);
                }
            }
        }

        public Session GetSessionById(int sessionId)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                using (var reader = helper.ExecuteDataReader(SelectSessions + " WHERE [SessionId] = @pSessionId"))
                {
                    return ReadSession(reader);
                }
            }
        }

        public Session GetSessionByKey(SessionKey key)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionGUID", ParameterDirection.Input, DbType.Guid, (Guid)key);
                using (var reader = helper.ExecuteDataReader(SelectSessions + " WHERE [SessionGUID] = @pSessionGUID"))
                {
                    return ReadSession(reader);
                }
            }
        }

        /// <summary>
        /// Returns SessionKey.Empty when no session has the id.
        /// </summary>
        public SessionKey GetSessionKey(int sessionId)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                var key = helper.ExecuteScalar("SELECT [SessionGUID] FROM [Session] WHERE [SessionId] = @pSessionId");
                // ExecuteScalar gives null when no row matches and DBNull when the column is NULL;
                // both become SessionKey.Empty.
                return key == null || key is DBNull ? SessionKey.Empty : SessionKey.Parse(key.ToString());
            }
        }

        public IList<ParentChildAssociate> GetSessionParentChildAssociates(IList<SessionKey> sessionKeys)
        {
            var associates = new List<ParentChildAssociate>();
            // An empty key list returns without running a query.
            if (sessionKeys.Count == 0)
            {
                return associates;
            }

            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                var names = new List<string>();
                for (int i = 0; i < sessionKeys.Count; i++)
                {
                    // One GUID parameter per key, numbered by position.
                    names.Add("@pParentSessionKey" + i);
                    helper.AddParameter("pParentSessionKey" + i, ParameterDirection.Input, DbType.Guid, (Guid)sessionKeys[i]);
                }

                using (var reader = helper.ExecuteDataReader(@"SELECT [ParentSessionKey], [ChildSessionKey] AS [SessionKey], [AssociateName], [AssociateGroup], [VersionNumber]
                    FROM [SessionAssociate] WHERE [ParentSessionKey] IN (" + string.Join(", ", names) + ")"))
                {
                    var parentOrdinal = reader.GetOrdinal("ParentSessionKey");
                    while (reader.Read())
                    {
                        associates.Add(new ParentChildAssociate(SessionKey.Parse(reader[parentOrdinal].ToString()), ReadAssociate(reader)));
                    }
                }
            }

            return associates;
        }

        public SessionSummary GetSessionSummary(SessionKey sessionKey)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionGUID", ParameterDirection.Input, DbType.Guid, (Guid)sessionKey);
                using (var reader = helper.ExecuteDataReader(SelectSessions + " WHERE [SessionGUID] = @pSessionGUID"))
                {
                    // Returns null when no session has the key.
                    return ReadSessionSummaries(reader).FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// A local file is not replicated to a server.
        /// </summary>
        public void MarkForReplication(SessionKey sessionKey)
        {
            // Always throws for a SQLite store.
            throw new NotSupportedException("Sessions in a local SQLite file are not replicated.");
        }

        /// <summary>
        /// Removes the session and every row stored for it, in one transaction.
        /// </summary>
        public void Remove(SessionKey sessionKey)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionGUID", ParameterDirection.Input, DbType.Guid, (Guid)sessionKey);
                helper.OpenConnection();
                // All deletes share one transaction, so a failure leaves the session whole.
                using (var transaction = helper.BeginTransaction())
                {
                    const string SessionIdOfKey = "(SELECT [SessionId] FROM [Session] WHERE [SessionGUID] = @pSessionGUID)";
                    // Rows that hang off DataStream, Marker and Map are found through those
                    // tables' SessionId. They must be deleted before the SessionTables loop clears
                    // those parent rows.
                    helper.ExecuteNonQuery("DELETE FROM [DataBlobs] WHERE [DataBlobGUID] IN (SELECT [DataStreamGUID] FROM [DataStream] WHERE [SessionId] IN " + SessionIdOfKey + ")");
                    helper.ExecuteNonQuery("DELETE FROM [MarkerLabel] WHERE [MarkerId] IN (SELECT [MarkerId] FROM [Marker] WHERE [SessionId] IN " + SessionIdOfKey + ")");
                    helper.ExecuteNonQuery("DELETE FROM [LinearMap] WHERE [MapId] IN (SELECT [MapId] FROM [Map] WHERE [SessionId] IN " + SessionIdOfKey + ")");
                    helper.ExecuteNonQuery("DELETE FROM [BilinearMap] WHERE [MapId] IN (SELECT [MapId] FROM [Map] WHERE [SessionId] IN " + SessionIdOfKey + ")");
                    foreach (var table in SessionTables)
                    {
                        helper.ExecuteNonQuery("DELETE FROM [" + table + "] WHERE [SessionId] IN " + SessionIdOfKey);
                    }

                    // Links are removed whether the session is the parent or the child.
                    helper.ExecuteNonQuery("DELETE FROM [SessionAssociate] WHERE [ParentSessionKey] = @pSessionGUID OR [ChildSessionKey] = @pSessionGUID");
                    // The Session row goes last, because every delete above finds the session id
                    // through it. A key with no stored session deletes nothing.
                    helper.ExecuteNonQuery("DELETE FROM [Session] WHERE [SessionGUID] = @pSessionGUID");
                    transaction.Commit();
                }
            }
        }

        public bool RemoveAllAssociations(SessionKey parentSessionKey)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pParentSessionKey", ParameterDirection.Input, DbType.Guid, (Guid)parentSessionKey);
                // True when at least one link was removed.
                return helper.ExecuteNonQuery("DELETE FROM [SessionAssociate] WHERE [ParentSessionKey] = @pParentSessionKey") > 0;
            }
        }

        /// <summary>
        /// Removes the indexed file sessions stored under the folder, its subfolders included.
        /// </summary>
        public void RemoveAllFileSessions(string folderPath)
        {
            // The path is escaped so that \, % and _ match literally, and the trailing "%" matches
            // everything below it. Example: "C:\a_b\" becomes "C:\\a\_b%". All keys are collected
            // first, and each session is then removed in its own transaction.
            foreach (var key in GetKeys("SELECT [SessionGUID] FROM [Session] WHERE [FileSessionPath] LIKE @pPath ESCAPE '\\'", EscapeLike(folderPath.TrimEnd('\\', '/')) + "%"))
            {
                Remove(key);
            }
        }

        public bool RemoveAssociation(SessionKey parentSessionKey, SessionKey childSessionKey)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                AddAssociationParameters(helper, parentSessionKey, childSessionKey);
                // True only when exactly one row was deleted.
                return helper.ExecuteNonQuery("DELETE FROM [SessionAssociate] WHERE [ParentSessionKey] = @pParentSessionKey AND [ChildSessionKey] = @pChildSessionKey") == 1;
            }
        }

        public void RemoveFileSession(string filePath)
        {
            // Only an exact path match is removed.
            foreach (var key in GetKeys("SELECT [SessionGUID] FROM [Session] WHERE [FileSessionPath] = @pPath", filePath))
            {
                Remove(key);
            }
        }

        public bool SessionExists(SessionKey key)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionGUID", ParameterDirection.Input, DbType.Guid, (Guid)key);
                // Sessions flagged deleted still count as existing.
                return (long)helper.ExecuteScalar("SELECT COUNT(*) FROM [Session] WHERE [SessionGUID] = @pSessionGUID") > 0;
            }
        }

        public void UpdateFileSession(FileSessionSummary sessionSummary, uint licenceOwnerId)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                AddFileSessionParameters(helper, sessionSummary, licenceOwnerId);
                // The update leaves MinimumVersionToRead, SessionType, Deleted and EpochDate as
                // stored.
                helper.ExecuteNonQuery(@"UPDATE [Session] SET
                        [SessionIdentifier] = @pSessionIdentifier,
                        [SessionStartDateTime] = @pSessionStartDateTime,
                        [SessionStartTS] = @pSessionStartTS,
                        [SessionEndTS] = @pSessionEndTS,
                        [VersionUsedToRecord] = @pVersionUsedToRecord,
                        [SessionTypeString] = @pSessionTypeString,
                        [TeamId] = @pTeamId,
                        [State] = @pState,
                        [FileSessionPath] = @pFileSessionPath
                    WHERE [SessionGUID] = @pSessionGUID");
            }
        }

        public void UpdateIdentifier(int sessionId, string identifier)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                helper.AddParameter("pSessionIdentifier", ParameterDirection.Input, DbType.String, identifier);
                helper.ExecuteNonQuery("UPDATE [Session] SET [SessionIdentifier] = @pSessionIdentifier WHERE [SessionId] = @pSessionId");
            }
        }

        public void UpdateState(SessionKey sessionKey, SessionState sessionState)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionGUID", ParameterDirection.Input, DbType.Guid, (Guid)sessionKey);
                helper.AddParameter("pState", ParameterDirection.Input, DbType.Int16, (short)sessionState);
                helper.ExecuteNonQuery("UPDATE [Session] SET [State] = @pState WHERE [SessionGUID] = @pSessionGUID");
            }
        }

        /// <summary>
        /// A null end point clears the stored server address.
        /// </summary>
        public void UpdateState(SessionKey sessionKey, SessionState sessionState, IPEndPoint ipEndPoint)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionGUID", ParameterDirection.Input, DbType.Guid, (Guid)sessionKey);
                helper.AddParameter("pState", ParameterDirection.Input, DbType.Int16, (short)sessionState);
                helper.AddParameter("pServerIPAddress", ParameterDirection.Input, DbType.String, (object)ipEndPoint?.Address.ToString() ?? DBNull.Value);
                helper.AddParameter("pServerPort", ParameterDirection.Input, DbType.Int16, (object)(short?)ipEndPoint?.Port ?? DBNull.Value);
                helper.ExecuteNonQuery("UPDATE [Session] SET [State] = @pState, [ServerIPAddress] = @pServerIPAddress, [ServerPort] = @pServerPort WHERE [SessionGUID] = @pSessionGUID");
            }
        }

        /// <summary>
        /// Builds the session of the current row; the team id is decrypted with the row's key.
        /// </summary>
        protected virtual Session CreateSessionFromReader(IDataReader reader, SessionOrdinals ordinals)
        {
            var key = new Guid(reader[ordinals.SessionKey].ToString());
            // Decrypting needs the same key text the team id was encrypted with. Decrypted text
            // that is not a number makes Convert.ToUInt32 throw.
            var teamId = Convert.ToUInt32(Convert.ToString(reader[ordinals.TeamId]).DecryptStringUsingKey(key.ToString()));
            var session = new Session(key,
                                      reader[ordinals.SessionIdentifier].ToString(),
                                      reader.GetDateTime(ordinals.SessionStartDateTime),
                                      teamId,
                                      ConnectionContext,
                                      GetSessionType(reader, ordinals))
                          {
                              VersionUsedToRecord = reader[ordinals.VersionUsedToRecord].ToString(),
                              MinimumVersionToRead = reader[ordinals.MinimumVersionToRead].ToString(),
                              Id = reader.GetInt32(ordinals.SessionId),
                              ServerIPEndPoint = SessionDalHelper.GetEndPointFromReader(reader, ordinals),
                              State = GetSessionState(reader, ordinals)
                          };
            session.SessionContext = new SessionContext(session, ConnectionContext);
            session.CreateEntityCollections();
            return session;
        }

        protected virtual SessionSummary CreateSessionSummaryFromReader(IDataReader reader, SessionOrdinals ordinals)
        {
            var sessionContext = new SessionContext(reader.GetInt32(ordinals.SessionId),
                                                    SessionKey.Parse(reader[ordinals.SessionKey].ToString()),
                                                    reader[ordinals.MinimumVersionToRead].ToString(),
                                                    ConnectionContext);
            return new SessionSummary(sessionContext,
                                      reader[ordinals.SessionIdentifier].ToString(),
                                      reader.GetDateTime(ordinals.SessionStartDateTime),
                                      GetSessionType(reader, ordinals),
                                      reader.GetInt64(ordinals.SessionStartTime),
                                      reader.GetInt64(ordinals.SessionEndTime),
                                      reader[ordinals.VersionUsedToRecord].ToString(),
                                      reader.GetStringValue(ordinals.TimeZoneId))
                   {
                       ServerIPEndPoint = SessionDalHelper.GetEndPointFromReader(reader, ordinals),
                       State = GetSessionState(reader, ordinals),
                       FileSessionPath = reader.GetStringValue(ordinals.FileSessionPath)
                   };
        }

        internal IList<SessionSummary> ReadSessionSummaries(IDataReader reader)
        {
            var summaries = new List<SessionSummary>();
            var ordinals = new SessionOrdinals(reader);
            while (reader.Read())
            {
                summaries.Add(CreateSessionSummaryFromReader(reader, ordinals));
                // Session data items are set on each summary right after it is built, one summary
                // at a time.
                summaries[^1].SetSessionItems(null, summaries[^1].FetchSessionDataItems(), null);
            }

            return summaries;
        }

        /// <summary>
        /// Remove clears every table here by SessionId. A new table keyed by session must be added
        /// here, or its rows outlive the session. Rows keyed by another table's id need their own
        /// delete before this list runs.
        /// </summary>
        private static readonly string[] SessionTables =
        {
            "Statistics", "SessionUnlockList", "SessionDataItem", "SessionConfigurationSet", "SessionAttributeNVarcharValue",
            "SessionAttributeFloatValue", "SessionAttributeDatetime2Value", "SessionAttributeBitValue", "SessionAttributeBigintValue",
            "ScalarDataDefinition", "RowDataDefinition", "Marker", "Map", "Lap", "DataStream", "ConstantDataItem",
            "ConstantAttributeNVarcharValue", "ConstantAttributeFloatValue", "ConstantAttributeDatetime2Value",
            "ConstantAttributeBitValue", "ConstantAttributeBigintValue", "ConfigurationSetSessionChannel", "ApplicationGroupRda"
        };

        /// <summary>
        /// The type name is stored as text; a row without it keeps its numeric session type.
        /// </summary>
        private static string GetSessionType(IDataReader reader, SessionOrdinals ordinals)
        {
            var typeString = reader.GetStringValue(ordinals.SessionTypeString);
            // Convert.ToInt16 is used because SQLite returns integers as 64-bit values.
            return string.IsNullOrEmpty(typeString)
                ? ((SessionType)Convert.ToInt16(reader[ordinals.SessionType])).ToString()
                : typeString;
        }

        /// <summary>
        /// A row without a state is historical.
        /// </summary>
        private static SessionState GetSessionState(IDataReader reader, SessionOrdinals ordinals)
        {
            // A NULL state reads as Historical; other values go through Convert.ToInt16 like the
            // session type.
            return reader.IsDBNull(ordinals.State) ? SessionState.Historical : (SessionState)Convert.ToInt16(reader[ordinals.State]);
        }

        private Session ReadSession(IDataReader reader)
        {
            var ordinals = new SessionOrdinals(reader);
            // Returns null when no row is found, and only the first row is used.
            return reader.Read() ? CreateSessionFromReader(reader, ordinals) : null;
        }

        private static List<ExtendedAssociate> ReadAssociates(IDataReader reader)
        {
            var associates = new List<ExtendedAssociate>();
            while (reader.Read())
            {
                associates.Add(ReadAssociate(reader));
            }

            return associates;
        }

        private static ExtendedAssociate ReadAssociate(IDataReader reader)
        {
            // Parent and child queries both alias the other key as SessionKey, so one reader
            // serves both. A NULL version number reads as 0.
            var version = reader["VersionNumber"];
            return new ExtendedAssociate(SessionKey.Parse(reader["SessionKey"].ToString()),
                                         reader["AssociateName"].ToString(),
                                         reader["AssociateGroup"].ToString(),
                                         version is DBNull ? 0 : Convert.ToInt32(version));
        }

        private void SetDeleted(SessionKey key, bool deleted)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionGUID", ParameterDirection.Input, DbType.Guid, (Guid)key);
                helper.AddParameter("pDeleted", ParameterDirection.Input, DbType.Boolean, deleted);
                // Only the flag changes; the session's rows stay until Remove.
                helper.ExecuteNonQuery("UPDATE [Session] SET [Deleted] = @pDeleted WHERE [SessionGUID] = @pSessionGUID");
            }
        }

        /// <summary>
        /// Keys are read into a list, so the reader and its connection close before Remove opens
        /// its own.
        /// </summary>
        private List<SessionKey> GetKeys(string sql, string path)
        {
            var keys = new List<SessionKey>();
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pPath", ParameterDirection.Input, DbType.String, path);
                using (var reader = helper.ExecuteDataReader(sql))
                {
                    while (reader.Read())
                    {
                        keys.Add(SessionKey.Parse(reader[0].ToString()));
                    }
                }
            }

            return keys;
        }

        private static string EscapeLike(string value)
        {
            return value.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_");
        }

        private static void AddAssociationParameters(SQLiteDataHelper helper, SessionKey parentSessionKey, SessionKey childSessionKey)
        {
            helper.AddParameter("pParentSessionKey", ParameterDirection.Input, DbType.Guid, (Guid)parentSessionKey);
            helper.AddParameter("pChildSessionKey", ParameterDirection.Input, DbType.Guid, (Guid)childSessionKey);
        }

        private static void InsertFileSession(SQLiteDataHelper helper, ISessionSummary fileSession, uint licenceOwnerId)
        {
            // The helper is shared across rows, so it is reset before each row's parameters are
            // added.
            helper.Reset();
            AddFileSessionParameters(helper, fileSession, licenceOwnerId);
            // MinimumVersionToRead takes the recording version, the numeric type is 0 and the
            // session starts not deleted.
            helper.ExecuteNonQuery(@"INSERT INTO [Session]
                ([SessionGUID], [SessionStartDateTime], [SessionIdentifier], [SessionStartTS], [SessionEndTS], [VersionUsedToRecord],
                 [MinimumVersionToRead], [SessionType], [SessionTypeString], [TeamId], [Deleted], [State], [FileSessionPath])
                VALUES
                (@pSessionGUID, @pSessionStartDateTime, @pSessionIdentifier, @pSessionStartTS, @pSessionEndTS, @pVersionUsedToRecord,
                 @pVersionUsedToRecord, 0, @pSessionTypeString, @pTeamId, 0, @pState, @pFileSessionPath)");
        }

        /// <summary>
        /// The licence owner id is stored as the team id of the indexed file session.
        /// </summary>
        private static void AddFileSessionParameters(SQLiteDataHelper helper, ISessionSummary fileSession, uint licenceOwnerId)
        {
            helper.AddParameter("pSessionGUID", ParameterDirection.Input, DbType.Guid, (Guid)fileSession.Key);
            helper.AddParameter("pSessionIdentifier", ParameterDirection.Input, DbType.String, fileSession.Identifier);
            helper.AddParameter("pSessionStartDateTime", ParameterDirection.Input, DbType.DateTime, fileSession.TimeOfRecording);
            helper.AddParameter("pSessionStartTS", ParameterDirection.Input, DbType.Int64, fileSession.StartTime);
            helper.AddParameter("pSessionEndTS", ParameterDirection.Input, DbType.Int64, fileSession.EndTime);
            helper.AddParameter("pVersionUsedToRecord", ParameterDirection.Input, DbType.String, fileSession.VersionUsedToRecord);
            helper.AddParameter("pSessionTypeString", ParameterDirection.Input, DbType.String, fileSession.SessionType);
            // The team id is encrypted with the file session's key, as Add(Session) does, so
            // CreateSessionFromReader can decrypt it.
            helper.AddParameter("pTeamId", ParameterDirection.Input, DbType.String, licenceOwnerId.ToString().EncryptStringUsingKey(fileSession.Key.ToString()));
            helper.AddParameter("pState", ParameterDirection.Input, DbType.Int16, (short)fileSession.State);
            helper.AddParameter("pFileSessionPath", ParameterDirection.Input, DbType.String, (object)fileSession.FileSessionPath ?? DBNull.Value);
        }
    }
}
