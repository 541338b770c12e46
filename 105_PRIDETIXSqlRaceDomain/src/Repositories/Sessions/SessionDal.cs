/*
 * Stores and loads sessions in SQL Server on top of SessionDalBase, supplying an insert through a
 * stored procedure and the overrides that map reader rows into Session and SessionSummary objects.
 * Several ISessionDal members do no real work here: FindDeleted returns an empty list, Undelete
 * and UpdateState do nothing, Delete calls Remove, and FindBy throws. The team id is encrypted
 * with the session key on Add and decrypted with the key passed to CreateSessionFromReader, so
 * those two steps must keep using the same key text.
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
    internal class SessionDal : SessionDalBase, ISessionDal
    {
        public SessionDal(ConnectionContextBase context) : base(context)
        {
        }

        /// <summary>
        /// A new empty list is returned rather than null, so callers can enumerate it without a
        /// null check.
        /// </summary>
        public IList<SessionSummary> FindDeleted()
        {
            // return an empty list
            return new List<SessionSummary>(0);
        }

        public void Undelete(Guid sessionKey)
        {
            // do nothing
        }

        public void Delete(Guid sessionKey)
        {
            // Remove session.
            Remove(sessionKey);
        }

        /// <summary>
        /// Throws NotSupportedException for every state, so callers cannot filter sessions by state
        /// through this class.
        /// </summary>
        public IList<SessionSummary> FindBy(SessionState sessionState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Get a list of session summaries that represents sessions associated with the parent session.
        /// </summary>
        /// <param name="parentSessionKey">Key identifying the parent session.</param>
        /// <returns>A list of about associated sessions.</returns>
        public IList<SessionSummary> GetAssociatedSessions(Guid parentSessionKey)
        {
            var associatedSessions = new List<SessionSummary>();

            // Each associated key is resolved on its own through GetSessionSummaryByKey, and the
            // summaries keep the order the keys come in; an empty key list gives an empty result.
            IList<Guid> associatedSessionKeys = GetSessionAssociates(parentSessionKey);
            foreach (Guid sessionKey in associatedSessionKeys)
            {
                var summary = GetSessionSummaryByKey(sessionKey);
                associatedSessions.Add(summary);
            }
            return associatedSessions;
        }

        /// <summary>
        /// This should not happen for 0.2 databases.
        /// </summary>
        /// <param name="sessionKey"></param>
        /// <param name="sessionState"></param>
        public virtual void UpdateState(Guid sessionKey, SessionState sessionState)
        {
            //do nothing
        }

        /// <summary>
        /// Inserts the session and returns the database id that the procedure writes into the
        /// output parameter, or -1 when the insert fails with SqlException number 2627.
        /// </summary>
        public int Add(Session session)
        {
            using (var dataHelper = new DataHelper(ConnectionString))
            {
                dataHelper.AddParameter("pSessionGUID", ParameterDirection.Input, SqlDbType.UniqueIdentifier,
                                        session.Key);
                dataHelper.AddParameter("pSessionIdentifier", ParameterDirection.Input, SqlDbType.NVarChar,
                                        session.Identifier);
                dataHelper.AddParameter("pSessionStartDateTime", ParameterDirection.Input, SqlDbType.DateTime2,
                                        session.TimeOfRecording);
                dataHelper.AddParameter("pVersionUsedToRecord", ParameterDirection.Input, SqlDbType.NVarChar,
                                        session.VersionUsedToRecord);
                dataHelper.AddParameter("pMinimumVersionToRead", ParameterDirection.Input, SqlDbType.NVarChar,
                                        session.MinimumVersionToRead);
                // The session type is always sent as Type0, whatever the session holds.
                dataHelper.AddParameter("pSessionType", ParameterDirection.Input, SqlDbType.SmallInt,
                                        SessionType.Type0);
                
                // Output the session id.
                var pSessionId = dataHelper.AddParameter("pSessionId", ParameterDirection.Output, SqlDbType.Int, 32);

                // Encrypt team id.
                string team = session.TeamId.ToString().EncryptStringUsingKey(session.Key.ToString());

                // Add sql parameter for encrypted team.
                dataHelper.AddParameter("pTeamId", ParameterDirection.Input, SqlDbType.NVarChar, team);

                try
                {
                    dataHelper.ExecuteNonQuery("prc_SessionInsert");
                }
                catch (SqlException ex)
                {
                    if (ex.Number == 2627)
                        return -1;

                    // Any other SqlException is wrapped in an ApplicationException that keeps the
                    // original as the inner exception.
                    throw new ApplicationException("Unable to add the session to the system.", ex);
                }
                // Unboxing to int throws if the procedure leaves the output parameter without an
                // int value.
                return ((int) pSessionId.Value);
            }
        }

        protected override Session CreateSessionFromReader(Guid key, IDataReader reader)
        {
            // Get the column ordinals
            SessionOrdinals ordinals = new SessionOrdinals(reader);

            // Decryption uses the key argument as text, mirroring Add, which encrypts with
            // session.Key.ToString(); the two calls must use the same Guid text form or the team
            // id cannot be decrypted.
            var decryptedTeamId = Convert.ToString(reader[ordinals.TeamId]).DecryptStringUsingKey(key.ToString());
            // Convert.ToUInt32 throws when the decrypted text is not a number or does not fit in a
            // uint.
            var teamId = Convert.ToUInt32(decryptedTeamId);

            // Obtain the sessionTypeEnum object.
            SessionType sessionType = (SessionType) reader[ordinals.SessionType];

            Session session = new Session(
                new Guid(reader[ordinals.SessionKey].ToString()),
                reader[ordinals.SessionIdentifier].ToString(),
                (DateTime) reader[ordinals.SessionStartDateTime],
                teamId,
                ConnectionContext,
                sessionType.ToString())
                              {
                                  VersionUsedToRecord = reader[ordinals.VersionUsedToRecord].ToString(),
                                  MinimumVersionToRead = reader[ordinals.MinimumVersionToRead].ToString(),
                                  Id = (int) reader[ordinals.SessionId]
                              };           
            // The context is built from the finished session, so it can only be attached after
            // construction, and it is attached before CreateEntityCollections runs.
            session.SessionContext = new SessionContext(session, ConnectionContext);
            session.CreateEntityCollections();

            return session;
        }

        /// <summary>
        /// Builds a lighter summary that does not read the team id, so no decryption happens on
        /// this path.
        /// </summary>
        protected override SessionSummary CreateSessionSummaryFromReader(Guid key, IDataReader reader)
        {
            // Get the column ordinals
            SessionOrdinals ordinals = new SessionOrdinals(reader);

            // Obtain the sessionTypeEnum object.
            SessionType sessionType = (SessionType) reader[ordinals.SessionType];

            var sessionContext = new SessionContext((int) reader[ordinals.SessionId],new Guid(reader[ordinals.SessionKey].ToString()), ConnectionContext);
            
       
            // SessionStartTime and SessionEndTime are unboxed as long, so those columns must hold
            // 64-bit integers or the cast throws InvalidCastException.
            return new SessionSummary(sessionContext,
                                      reader[ordinals.SessionIdentifier].ToString(),
                                      (DateTime)reader[ordinals.SessionStartDateTime],
                                      sessionType.ToString(),
                (long)reader[ordinals.SessionStartTime],
                (long)reader[ordinals.SessionEndTime],
                reader[ordinals.VersionUsedToRecord].ToString());
        }

        /// <summary>
        /// Ordinals are resolved once before the loop and each row is then mapped the same way as
        /// in CreateSessionSummaryFromReader. Summaries are appended to the caller's collection,
        /// which is not cleared first.
        /// </summary>
        protected override void PopulateSessionSummaryList(IDataReader reader, ICollection<SessionSummary> sessionSummaries)
        {
            SessionOrdinals ordinals = new SessionOrdinals(reader);

            while (reader.Read())
            {
                // Obtain the sessionTypeEnum object.
                SessionType sessionType = (SessionType)reader[ordinals.SessionType];

                var sessionContext = new SessionContext((int)reader[ordinals.SessionId], new Guid(reader[ordinals.SessionKey].ToString()), ConnectionContext);

                sessionSummaries.Add(
                    new SessionSummary(
                        sessionContext,
                        reader[ordinals.SessionIdentifier].ToString(),
                        (DateTime)reader[ordinals.SessionStartDateTime],
                        sessionType.ToString(),
                        (long)reader[ordinals.SessionStartTime],
                        (long)reader[ordinals.SessionEndTime],
                        reader[ordinals.VersionUsedToRecord].ToString()));
            }
        }
    }
}
