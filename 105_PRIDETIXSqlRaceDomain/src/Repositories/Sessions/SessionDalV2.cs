/*
 * Reads and writes session rows through stored procedures, opening a new DataHelper on
 * ConnectionString for each call and disposing it when the call ends. Add stores the team id
 * encrypted with the session's own key string, and CreateSessionFromReader decrypts it with the
 * key it is given, so a row reads back only under that same key. The reader-mapping overrides of
 * SessionDalBase find their columns through SessionOrdinalsV2. FindDeleted and
 * GetAssociatedSessions both fill their result through PopulateSessionSummaryList.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    internal class SessionDalV2 : SessionDalBase,
                                  ISessionDal
    {
        public SessionDalV2(ConnectionContextBase context)
            : base(context)
        {
        }

        #region ISessionDal Members

        /// <summary>
        /// Runs prc_SessionsGetDeleted with no parameters and returns a new list, which is empty
        /// rather than null when no rows come back.
        /// </summary>
        public IList<SessionSummary> FindDeleted()
        {
            var sessions = new List<SessionSummary>();

            // The reader is disposed inside the helper's scope, so it is closed before the helper
            // that produced it.
            using (DataHelper helper = new DataHelper(ConnectionString))
            {
                using (var sessionReader = helper.ExecuteDataReader("prc_SessionsGetDeleted"))
                {
                    PopulateSessionSummaryList(sessionReader, sessions);
                }
            }

            return sessions;
        }

        /// <summary>
        /// Passes only the session key to prc_SessionMarkForDeletion; Undelete sends the same key
        /// to prc_SessionUndelete.
        /// </summary>
        public void Delete(Guid sessionKey)
        {
            using (DataHelper helper = new DataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionGUID", ParameterDirection.Input, SqlDbType.UniqueIdentifier, sessionKey);
                helper.ExecuteNonQuery("prc_SessionMarkForDeletion");
            }
        }

        public virtual IList<SessionSummary> FindBy(SessionState sessionState)
        {
            throw new NotSupportedException();
        }

        public void Undelete(Guid sessionKey)
        {
            using (DataHelper helper = new DataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionGUID", ParameterDirection.Input, SqlDbType.UniqueIdentifier, sessionKey);
                helper.ExecuteNonQuery("prc_SessionUndelete");
            }
        }

        /// <summary>
        /// Filters by parent key on the server; rows map the same way as in FindDeleted.
        /// </summary>
        public IList<SessionSummary> GetAssociatedSessions(Guid parentSessionKey)
        {
            var sessions = new List<SessionSummary>();
            using (DataHelper helper = new DataHelper(ConnectionString))
            {
                helper.AddParameter("pParentSessionKey", ParameterDirection.Input, SqlDbType.UniqueIdentifier, parentSessionKey);
                using (var sessionReader = helper.ExecuteDataReader("prc_SessionsGetAssociatedSessions"))
                {
                    PopulateSessionSummaryList(sessionReader, sessions);
                }
            }
            return sessions;
        }

        public virtual void UpdateState(Guid sessionKey, SessionState sessionState)
        {
            // No implementation
        }

        public virtual IList<string> GetSessionDataItemNames()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the database id from the output parameter, or -1 when the insert breaks a unique
        /// key, for example when the same session Guid is added a second time.
        /// </summary>
        public virtual int Add(Session session)
        {
            using (var helper = new DataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionGUID", ParameterDirection.Input, SqlDbType.UniqueIdentifier, session.Key);
                helper.AddParameter("pSessionIdentifier", ParameterDirection.Input, SqlDbType.NVarChar, session.Identifier);
                helper.AddParameter("pSessionStartDateTime", ParameterDirection.Input, SqlDbType.DateTime2, session.TimeOfRecording);
                helper.AddParameter("pVersionUsedToRecord", ParameterDirection.Input, SqlDbType.NVarChar, session.VersionUsedToRecord);
                helper.AddParameter("pMinimumVersionToRead", ParameterDirection.Input, SqlDbType.NVarChar, session.MinimumVersionToRead);
                helper.AddParameter("pSessionType", ParameterDirection.Input, SqlDbType.NVarChar, session.SessionType);
                // The returned parameter object is kept so its Value can be read once the
                // procedure has run.
                var outputParameter = helper.AddParameter("pSessionId", ParameterDirection.Output, SqlDbType.Int, 32);

                // The team id is turned into a string and encrypted with the session key as the
                // key: for team 7, "7" is encrypted under session.Key.ToString(), and only that
                // key string recovers it.
                string teamId = EncryptionExtensions.EncryptStringUsingKey(session.TeamId.ToString(), session.Key.ToString());
                helper.AddParameter("pTeamId", ParameterDirection.Input, SqlDbType.NVarChar, teamId);

                try
                {
                    helper.ExecuteNonQuery("prc_SessionInsertV2");
                }
                catch (SqlException sqlException)
                {
                    // Check to see if it is a primary key violation.
                    if (sqlException.Number == 2627)
                    {
                        // 2627 is the SQL Server error number for a primary key or unique
                        // constraint violation, which is turned into the -1 result instead of an
                        // exception.
                        return -1;
                    }
                    // Any other SQL error is wrapped, with the original exception kept as the
                    // inner exception.
                    throw new ApplicationException("Unable to add the session to the system.", sqlException);
                }

                // The cast needs the procedure to have set pSessionId to an int; otherwise it
                // throws.
                return (int)outputParameter.Value;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The key argument must equal the session's key string used in Add, or decryption of the
        /// team id cannot reproduce the stored value.
        /// </summary>
        protected override Session CreateSessionFromReader(Guid key, IDataReader reader)
        {
            var ordinals = new SessionOrdinalsV2(reader);

            // Convert.ToString turns a DBNull column into an empty string before decryption.
            string teamIDString = EncryptionExtensions.DecryptStringUsingKey(Convert.ToString(reader[ordinals.TeamId]), key.ToString());
            // The decrypted text must parse as an unsigned 32-bit number, e.g. "7" gives 7; other
            // text throws.
            uint teamId = Convert.ToUInt32(teamIDString);

            Session session = new Session(new Guid(reader[ordinals.SessionKey].ToString()),
                                          reader[ordinals.SessionIdentifier].ToString(), 
                                          (DateTime)reader[ordinals.SessionStartDateTime], 
                                          teamId, 
                                          ConnectionContext, reader[ordinals.SessionType].ToString())
                          {
															VersionUsedToRecord = reader[ordinals.VersionUsedToRecord].ToString(),
                              MinimumVersionToRead = reader[ordinals.MinimumVersionToRead].ToString(),
                              Id = (int)reader[ordinals.SessionId]
                          };

            // SessionContext takes the session itself, so it can only be built after the session
            // object exists and before its entity collections are created.
            session.SessionContext = new SessionContext(session, ConnectionContext);
            session.CreateEntityCollections();
            return session;
        }

        /// <summary>
        /// Maps only the current row; the caller must already have called Read on the reader.
        /// </summary>
        protected override SessionSummary CreateSessionSummaryFromReader(Guid key, IDataReader reader)
        {
            var ordinals = new SessionOrdinalsV2(reader);

            // SessionId must be stored as int and the start and end time columns as bigint, or the
            // direct casts throw InvalidCastException.
            var context = new SessionContext((int)reader[ordinals.SessionId],
                                             new Guid(reader[ordinals.SessionKey].ToString()),
                                             reader[ordinals.MinimumVersionToRead].ToString(),
                                             ConnectionContext);

            return new SessionSummary(context,
                                      reader[ordinals.SessionIdentifier].ToString(),
                                      (DateTime)reader[ordinals.SessionStartDateTime],
                                      reader[ordinals.SessionType].ToString(), 
                                      (long)reader[ordinals.SessionStartTime],
                                      (long)reader[ordinals.SessionEndTime],
                                      reader[ordinals.VersionUsedToRecord].ToString());
        }

        /// <summary>
        /// Builds each summary the same way as CreateSessionSummaryFromReader, so a change to one
        /// mapping should be made in the other too.
        /// </summary>
        protected override void PopulateSessionSummaryList(IDataReader reader, ICollection<SessionSummary> sessionSummaries)
        {
            // Column positions are looked up once, before the loop, and reused for every row.
            var ordinals = new SessionOrdinalsV2(reader);

            // Reads rows until the reader is exhausted and appends to the caller's collection
            // without clearing it; an empty result leaves the collection unchanged.
            while (reader.Read())
            {
                var context = new SessionContext((int)reader[ordinals.SessionId],
                                                 new Guid(reader[ordinals.SessionKey].ToString()),
                                                 reader[ordinals.MinimumVersionToRead].ToString(),
                                                 ConnectionContext);
                
                sessionSummaries.Add(
                                new SessionSummary(context,
                                                    reader[ordinals.SessionIdentifier].ToString(),
                                                    (DateTime)reader[ordinals.SessionStartDateTime],
																										reader[ordinals.SessionType].ToString(),
                                                    (long)reader[ordinals.SessionStartTime],
                                                    (long)reader[ordinals.SessionEndTime],
                                                    reader[ordinals.VersionUsedToRecord].ToString()));

            }
        }

        #endregion
    }
}
