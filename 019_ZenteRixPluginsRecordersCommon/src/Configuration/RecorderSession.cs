/*
 * Wraps one client session from a lazily created SessionManager and forwards lap, data, identifier
 * and configuration calls to its Session. CreateSession must run first, because the properties and
 * most forwarding methods dereference clientSession. That field is null before CreateSession and
 * again after EndDataAndCloseSession.
 */
using SELNEVO.Core;
using System;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Collections;

namespace ZenteRix.Plugins.Recorders.Common.Configuration
{
    public sealed class RecorderSession
    {
        private IClientSession clientSession;
        private SessionManager sessionManager;

        public long EndTime => clientSession.Session.EndTime;

        public string Identifier => clientSession.Session.Identifier;

        public int LapCount => clientSession.Session.LapCollection.Count;

        public long StartTime => clientSession.Session.StartTime;

        public void AddChannelData(uint channelId, long timestamp, int count, byte[] data)
        {
            clientSession.Session.AddChannelData(channelId, timestamp, count, data);
        }

        public void AddLap(long startTime, short number, byte triggerSource, string name, bool countForFastestLap)
        {
            var lap = new Lap(startTime, number, triggerSource, name, countForFastestLap);
            clientSession.Session.LapCollection.Add(lap);
        }

        /// <summary>
        /// Edits the most recent lap, the last one in LapCollection, so at least one lap must
        /// exist; CountForFastestLap is always overwritten, but a null or empty name keeps the
        /// lap's current name.
        /// </summary>
        public void UpdateLap(string name, bool countForFastestLap)
        {
            ILapCollection laps = clientSession.Session.LapCollection;
            Lap lap = laps[laps.Count - 1];
            lap.CountForFastestLap = countForFastestLap;
            if (!string.IsNullOrEmpty(name))
            {
                lap.Name = name;
            }
            clientSession.Session.LapCollection.Update(lap);
        }

        public void AddRowData(long timestamp, System.Collections.Generic.IList<uint> channelIds, byte[] data)
        {
            clientSession.Session.AddRowData(timestamp, channelIds, data);
        }

        /// <summary>
        /// The manager is created on the first call only and is reused for every later session.
        /// </summary>
        public void CreateSession(string connectionString, SessionKey key, string identifier, DateTime dateRecorded, string sessionType)
        {
            if (sessionManager == null)
            {
                sessionManager = SessionManager.CreateSessionManager();
            }

            clientSession = sessionManager.CreateSession(connectionString, key, identifier, dateRecorded, sessionType);
        }

        /// <summary>
        /// The guard checks only the manager, so this needs a session still open from
        /// CreateSession; it ends the data, then releases the session from the manager, then closes
        /// the client session itself.
        /// </summary>
        public void EndDataAndCloseSession()
        {
            if (sessionManager != null)
            {
                // flush and finish the data before closing.
                clientSession.Session.EndData();
                sessionManager.Close(clientSession);
                clientSession.Close(); // real close from IClientSession.
                clientSession = null; // just to make sure.
            }
        }

        /// <summary>
        /// True means only that a manager existed and Remove was called, not that a session with
        /// that key was found.
        /// </summary>
        public bool RemoveSession(SessionKey key, string connectionString)
        {
            // Note that it is possible to call RemoveSession without CreateSession having ever been called.
            if (sessionManager == null)
            {
                return false;
            }
            sessionManager.Remove(key, connectionString);
            return true;
        }

        /// <summary>
        /// Skips null or empty input and an identifier equal to the current one, so Session is
        /// updated only on a real change.
        /// </summary>
        public void UpdateSessionIdentifier(string modifiedSessionId)
        {
            if (!string.IsNullOrEmpty(modifiedSessionId) && clientSession.Session.Identifier != modifiedSessionId)
            {
                clientSession.Session.UpdateIdentifier(modifiedSessionId);
            }
        }

        /// <summary>
        /// Returns null or empty input as it is, without touching the session.
        /// </summary>
        public string ResolveSessionIdentifier(string sessionId)
        {
            if (!string.IsNullOrEmpty(sessionId))
            {
                return clientSession.Session.ResolveString(sessionId);
            }
            return sessionId;
        }

        public void UseLoggingConfigurationSet(string configSetIdentifier)
        {
            clientSession.Session.UseLoggingConfigurationSet(configSetIdentifier);
        }
    }
}
