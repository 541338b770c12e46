/*
 * Turns the rows of a session query result into SessionSummary objects and adds one per row to a
 * collection the caller supplies. Both populate methods build a SessionOrdinals from the reader
 * once, then loop over Read. For each row they build a SessionContext from the row's id, key and
 * minimum read version plus the shared connection context, and wrap it in a summary. The two
 * helpers work out the server endpoint and the session state from columns that may be empty. V5
 * also reads the file session path, and it reads the session id with GetInt32 rather than an
 * unboxing cast.
 */
using System;
using System.Data;
using System.Net;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    using System.Collections.Generic;

    internal class SessionDalHelper
    {
        /// <summary>
        /// Returns Historical when the state column is empty, and a DBNull value also gives an
        /// empty string through ToString. Any other text must exactly match a SessionState member
        /// name, because Enum.Parse is case-sensitive here and throws ArgumentException for
        /// anything else.
        /// </summary>
        public static SessionState GetSessionStateFromReader(IDataReader reader, SessionOrdinals ordinals)
        {
            string sessionState = reader[ordinals.State].ToString();

            if (!string.IsNullOrEmpty(sessionState))
                return (SessionState)Enum.Parse(typeof(SessionState), sessionState);

            return SessionState.Historical;
        }

        /// <summary>
        /// Returns null instead of an endpoint when the address column is empty or DBNull, so those
        /// sessions end up with a null ServerIPEndPoint. Non-empty text that is not a valid IP
        /// address makes IPAddress.Parse throw FormatException.
        /// </summary>
        public static IPEndPoint GetEndPointFromReader(IDataReader reader, SessionOrdinals ordinals)
        {
            string ipAddress = reader[ordinals.ServerIPAddress].ToString();

            if (!string.IsNullOrEmpty(ipAddress))
            {
                // The port column is unboxed as short, so it must hold a 16-bit value; an Int32
                // column throws InvalidCastException. Ports above 32767 are stored as negative
                // values and read back as UInt16.
                int port = unchecked((ushort)(short)reader[ordinals.ServerPort]);
                // For example, a stored -25536 becomes 40000 (65536 - 25536) before it is passed
                // to IPEndPoint.
                return new IPEndPoint(IPAddress.Parse(ipAddress), port);
            }

            return null;
        }

        public static void PopulateSessionSummaryListV4(ConnectionContextBase connectionContext,
            IDataReader reader, ICollection<SessionSummary> sessionSummaries)
        {
            // Ordinals are resolved from the reader once, before the first Read, and then reused
            // for every row.
            SessionOrdinals ordinals = new SessionOrdinals(reader);

            while (reader.Read())
            {
                // As we want to re-use the "GetSessionInfo" command we need to instantiate a version of "SessionContext" that represents the session
                var sessionContext = new SessionContext((int)reader[ordinals.SessionId],
                        SessionKey.Parse(reader[ordinals.SessionKey].ToString()), reader[ordinals.MinimumVersionToRead].ToString(),
                         connectionContext);
                
                // Adds to whatever the collection already holds and clears nothing. The session id
                // above is unboxed as int, so that column must be Int32. A DBNull start date-time
                // fails the DateTime cast with InvalidCastException.
                sessionSummaries.Add(new SessionSummary(sessionContext,
                                                        reader[ordinals.SessionIdentifier].ToString(),
                                                        (DateTime)reader[ordinals.SessionStartDateTime],
                                                        reader[ordinals.SessionTypeString].ToString(),
                                                        reader.GetInt64(ordinals.SessionStartTime),
                                                        reader.GetInt64(ordinals.SessionEndTime),
                                                        reader[ordinals.VersionUsedToRecord].ToString(), 
                                                        reader.GetStringValue(ordinals.TimeZoneId))
                {
                    ServerIPEndPoint = GetEndPointFromReader(reader, ordinals),
                    State = GetSessionStateFromReader(reader, ordinals)
                });
            }
        }

        public static void PopulateSessionSummaryListV5(ConnectionContextBase connectionContext,
            IDataReader reader, ICollection<SessionSummary> sessionSummaries)
        {
            SessionOrdinals ordinals = new SessionOrdinals(reader);

            while (reader.Read())
            {
                SessionKey sessionKey = SessionKey.Parse(reader[ordinals.SessionKey].ToString());
                
                // As we want to re-use the "GetSessionInfo" command we need to instantiate a version of "SessionContext" that represents the session
                var sessionContext = new SessionContext(
                    reader.GetInt32(ordinals.SessionId),
                    sessionKey,
                    reader[ordinals.MinimumVersionToRead].ToString(),
                    connectionContext);

                // The file session path is the only column V5 reads that V4 does not, and the
                // initializer below assigns it to the summary.
                string filePath = reader.GetStringValue(ordinals.FileSessionPath);

                // The endpoint and state are worked out per row from the same ordinals. A row with
                // no server address still produces a summary, only with a null endpoint.
                sessionSummaries.Add(
                    new SessionSummary(
                        sessionContext,
                        reader[ordinals.SessionIdentifier].ToString(),
                        (DateTime) reader[ordinals.SessionStartDateTime],
                        reader[ordinals.SessionTypeString].ToString(),
                        reader.GetInt64(ordinals.SessionStartTime),
                        reader.GetInt64(ordinals.SessionEndTime),
                        reader[ordinals.VersionUsedToRecord].ToString(), 
                        reader.GetStringValue(ordinals.TimeZoneId))
                    {
                        FileSessionPath = filePath,
                        ServerIPEndPoint = GetEndPointFromReader(reader, ordinals),
                        State = GetSessionStateFromReader(reader, ordinals)
                    });
            }
        }
    }
}
