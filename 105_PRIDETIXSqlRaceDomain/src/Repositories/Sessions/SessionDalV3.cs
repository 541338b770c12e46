using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using System.Data.Common;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
	/// <summary>
	/// Session data access for schema V3, which adds the server endpoint and session state to what
	/// SessionDalV2 stores and reads.
	/// </summary>
	internal class SessionDalV3 : SessionDalV2
	{
        #region Constructor

		/// <summary>
		/// Initializes an instance of SessionDalV3
		/// </summary>
		/// <param name="context">SQLRace database context</param>
		public SessionDalV3(ConnectionContextBase context) : base(context)
		{
		}

        #endregion

        #region Public Methods

		/// <summary>
		/// Adds a new session to the database
		/// </summary>
		/// <param name="session">Session data</param>
		/// <returns>Session Id for the inserted session</returns>
		public override int Add(Session session)
		{
			int sessionId;

			using (DataHelper dataHelper = new DataHelper(ConnectionString))
			{
				dataHelper.AddParameter("pSessionGUID", ParameterDirection.Input, SqlDbType.UniqueIdentifier, session.Key);
				dataHelper.AddParameter("pSessionIdentifier", ParameterDirection.Input, SqlDbType.NVarChar, session.Identifier);
				dataHelper.AddParameter("pSessionStartDateTime", ParameterDirection.Input, SqlDbType.DateTime2, session.TimeOfRecording);
				dataHelper.AddParameter("pVersionUsedToRecord", ParameterDirection.Input, SqlDbType.NVarChar, session.VersionUsedToRecord);
				dataHelper.AddParameter("pMinimumVersionToRead", ParameterDirection.Input, SqlDbType.NVarChar, session.MinimumVersionToRead);
				dataHelper.AddParameter("pSessionType", ParameterDirection.Input, SqlDbType.NVarChar, session.SessionType);
				DbParameter outSessionIdParameter = dataHelper.AddParameter("pSessionId", ParameterDirection.Output, SqlDbType.Int, 32);
				// The team id is stored encrypted with the session key as the key, so reading it
				// back needs the same session key.
				string encryptedTeamId = session.TeamId.ToString().EncryptStringUsingKey(session.Key.ToString());
				dataHelper.AddParameter("pTeamId", ParameterDirection.Input, SqlDbType.NVarChar, encryptedTeamId);
				
				// Without an endpoint neither the address nor the port parameter is sent, so the
				// procedure gets no server info for this session.
				if(session.ServerIPEndPoint != null)
				{
					dataHelper.AddParameter("@pServerIPAddress", ParameterDirection.Input, SqlDbType.NVarChar, session.ServerIPEndPoint.Address.ToString());
					// Port goes in as SmallInt holding the port's 16 bits, so ports above 32767 are
					// stored as negative values; GetEndPointFromReader reads it back as UInt16.
					dataHelper.AddParameter("@pServerPort", ParameterDirection.Input, SqlDbType.SmallInt, unchecked((Int16)session.ServerIPEndPoint.Port));
				}
				dataHelper.AddParameter("pState", ParameterDirection.Input, SqlDbType.SmallInt, session.State);

				try
				{
					dataHelper.ExecuteNonQuery("prc_SessionInsertV3");

					// The output parameter holds the new id only after the procedure has run, so
					// it is read inside the try.
					sessionId = (int)outSessionIdParameter.Value;
				}
				catch (SqlException exception)
				{
					// SQL Server error 2627 is a unique key violation; a duplicate session returns
					// -1 here rather than throwing.
					if (exception.Number == 2627)
					{
						sessionId = -1;
					}
					else
					{
						// Any other SQL error is wrapped with the original kept as the inner
						// exception.
						throw new ApplicationException("Unable to add the session to the system.", exception);
					}
				}
			}

			return sessionId;
		}

        #endregion

        #region Protected Methods

		/// <summary>
		/// Creates a <see cref="Session"/> object from the provided <see cref="IDataReader"/>.
		/// </summary>
		/// <param name="reader">Database reader containing an entry in the database</param>
		protected override Session CreateSessionFromReader(Guid key, IDataReader reader)
		{
            // The base builds the V2 fields first; V3 then adds only the endpoint and state
            // columns on top.
            Session session = base.CreateSessionFromReader(key, reader);

            SessionOrdinalsV3 ordinals = new SessionOrdinalsV3(reader);
			session.ServerIPEndPoint = GetEndPointFromReader(reader, ordinals);
            session.State = GetSessionStateFromReader(reader, ordinals);

			return session;
		}

		/// <summary>
		/// Creates a <see cref="SessionSummary"/> object from the provided <see cref="IDataReader"/>.
		/// </summary>
		/// <param name="reader">Database reader containing an entry in the database</param>
		/// <returns>Session Summary</returns>
		protected override SessionSummary CreateSessionSummaryFromReader(Guid key, IDataReader reader)
		{
			SessionSummary sessionSummary = base.CreateSessionSummaryFromReader(key, reader);

            SessionOrdinalsV3 ordinals = new SessionOrdinalsV3(reader);
			sessionSummary.ServerIPEndPoint = GetEndPointFromReader(reader, ordinals);
            sessionSummary.State = GetSessionStateFromReader(reader, ordinals);

			return sessionSummary;
		}

		/// <summary>
		/// Populates concrete subclasses of SessionSummary object from the provided IDataReader
		/// </summary>
		/// <param name="reader">Database reader containing one or more entries in the database</param>
		/// <param name="sessionSummaries">A list of Session Summaries to be populated with data from the reader</param>
		protected override void PopulateSessionSummaryList(IDataReader reader, ICollection<SessionSummary> sessionSummaries)
		{
			// Ordinals are looked up once from the reader's schema and reused for every row.
			SessionOrdinalsV3 ordinals = new SessionOrdinalsV3(reader);

			while (reader.Read())
			{
				// The session key column is turned to text and parsed back as a Guid, so a null
				// key fails here.
				var sessionContext = new SessionContext((int)reader[ordinals.SessionId], new Guid(reader[ordinals.SessionKey].ToString()), reader[ordinals.MinimumVersionToRead].ToString(), ConnectionContext);
				SessionSummary sessionSummary = new SessionSummary(
						sessionContext,
						reader[ordinals.SessionIdentifier].ToString(),
						(DateTime)reader[ordinals.SessionStartDateTime],
						reader[ordinals.SessionType].ToString(),
						(long)reader[ordinals.SessionStartTime],
						(long)reader[ordinals.SessionEndTime],
						reader[ordinals.VersionUsedToRecord].ToString())
						{
							ServerIPEndPoint = GetEndPointFromReader(reader, ordinals),
							State= GetSessionStateFromReader(reader, ordinals)
						};

				sessionSummaries.Add(sessionSummary);
			}
		}

        #endregion

        #region Public Methods

		/// <summary>
		/// Updates the state of the session
		/// </summary>
		/// <param name="sessionKey">Key that identifies a session</param>
		/// <param name="sessionState">Session state</param>
		public override void UpdateState(Guid sessionKey, SessionState sessionState)
		{
			// The base update runs first on its own connection, so the two updates do not share a
			// transaction.
			base.UpdateState(sessionKey, sessionState);

			using (DataHelper dataHelper = new DataHelper(ConnectionString))
			{
				dataHelper.AddParameter("pSessionGUID", ParameterDirection.Input, SqlDbType.UniqueIdentifier, sessionKey);
                dataHelper.AddParameter("pState", ParameterDirection.Input, SqlDbType.SmallInt, sessionState);

				// Any state other than Open asks the procedure to clear the server info, so only
				// open sessions keep an endpoint.
				if(sessionState != SessionState.Open)
				{
					dataHelper.AddParameter("pClearServerInfo", ParameterDirection.Input, SqlDbType.Bit, true); 
				}
				
				dataHelper.ExecuteNonQuery("prc_SessionUpdateState");
			}
		}

		/// <summary>
		/// Retrieves a list of <see cref="SessionSummary"/> that match the given <see cref="SessionState"/>.
		/// </summary>
		/// <param name="sessionState">The state of the session to filter out the sessions with</param>
		/// <returns>List of sessions</returns>
		public override IList<SessionSummary> FindBy(SessionState sessionState)
		{
            List<SessionSummary> sessions = new List<SessionSummary>();

			using (DataHelper dataHelper = new DataHelper(ConnectionString))
			{
				dataHelper.AddParameter("pState", ParameterDirection.Input, SqlDbType.SmallInt, sessionState);

				using (DbDataReader reader = dataHelper.ExecuteDataReader("prc_SessionByStateGet"))
				{
					PopulateSessionSummaryList(reader, sessions);
				}
			}

			return sessions;
		}

		/// <summary>
		/// Gets a list of <see cref="ParentChildAssociate"/> (Session associates) for the provided sessions
		/// </summary>
		/// <param name="sessionKeys">A list of session keys</param>
		/// <returns>List of <see cref="ParentChildAssociate"/> objects for the session</returns>
        public override IList<ParentChildAssociate> GetSessionAssociates(IList<Guid> sessionKeys)
		{
            List<ParentChildAssociate> parentChildAssociates = new List<ParentChildAssociate>();

            // The keys go to the procedure as one table-valued parameter whose single column is
            // SessionGUID; an empty list sends an empty table.
            using (DataTable sessionKeyList = new DataTable())
			{
                sessionKeyList.Columns.Add("SessionGUID");

                foreach (Guid sessionKey in sessionKeys)
				{
                    sessionKeyList.Rows.Add(new object[] { sessionKey });
				}

                using (var dataHelper = new DataHelper(ConnectionString))
            {
                    dataHelper.AddParameter("pSessionGuidList", ParameterDirection.Input, SqlDbType.Structured, sessionKeyList);

                using (DbDataReader reader = dataHelper.ExecuteDataReader("prc_SessionAssociatesBySessionsGet"))
				{
						// Column ordinals are read before the first Read so the lookup is not
						// repeated on each row.
						int childSessionKeyOrdinal = reader.GetOrdinal("ChildSessionKey");
						int parentSessionKeyOrdinal = reader.GetOrdinal("ParentSessionKey");

						while (reader.Read())
					{
                            parentChildAssociates.Add(
								new ParentChildAssociate((Guid) reader[parentSessionKeyOrdinal], (Guid) reader[childSessionKeyOrdinal]));
                        }
                    }
                }
            }

            return parentChildAssociates;
        }

		/// <summary>
		/// Gets a complete list of session data item names used in the database
		/// </summary>
		/// <returns>List of unique data item names</returns>
        public override IList<String> GetSessionDataItemNames()
		{
            List<String> dataItemNames = new List<String>();

            using (DataHelper dataHelper = new DataHelper(ConnectionString))
			{
				using (DbDataReader reader = dataHelper.ExecuteDataReader("prc_AttributeNamesGet"))
				{
					int attributeNameOrdinal = reader.GetOrdinal("AttributeName");

					while (reader.Read())
					{
						dataItemNames.Add(reader[attributeNameOrdinal].ToString());
					}
				}
			}

			return dataItemNames;
		}

        #endregion

        #region Private Methods

		/// <summary>
		/// A null or empty state column reads as Historical; any other text must be a valid
		/// SessionState name or number, or Enum.Parse throws.
		/// </summary>
		private static SessionState GetSessionStateFromReader(IDataReader reader, SessionOrdinalsV3 ordinals)
		{
			string state = reader[ordinals.State].ToString();

			if (!string.IsNullOrEmpty(state))
			{
				return (SessionState) Enum.Parse(typeof(SessionState), state);
			}

			return SessionState.Historical;
		}

		/// <summary>
		/// An endpoint is built only when an address is stored; the port is then expected to be a
		/// non-null smallint.
		/// </summary>
		private static IPEndPoint GetEndPointFromReader(IDataReader reader, SessionOrdinalsV3 ordinals)
		{
			string ipAddress = reader[ordinals.ServerIPAddress].ToString();

			if (!string.IsNullOrEmpty(ipAddress))
			{
				int port = unchecked((UInt16)(Int16)reader[ordinals.ServerPort]);
				IPEndPoint endpoint = new IPEndPoint(IPAddress.Parse(ipAddress), port);

				return endpoint;
			}

			return null;
		}

        #endregion
	}
}
