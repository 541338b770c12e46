namespace PRIDETIX.SqlRace.DataFeed
{
    using System;
    using System.Collections.Generic;
    using PRIDETIX.SqlRace.DataFeed.Interfaces;
    using PRIDETIX.SqlRace.Domain;

    /// <summary>
    /// The process's live sessions: one manager a process (GetInstance), which initialises SQL Race.
    /// </summary>
    public class LiveSessionManager
    {
        private static readonly object InstanceLock = new object();
        private static LiveSessionManager instance;

        private readonly List<LiveSession> liveSessions = new List<LiveSession>();

        private LiveSessionManager()
        {
            Core.Initialize();
        }

        public static LiveSessionManager GetInstance()
        {
            lock (InstanceLock)
            {
                return instance ??= new LiveSessionManager();
            }
        }

        /// <summary>
        /// A live session that writes into the database of the connection string and sends on the communication link.
        /// </summary>
        public LiveSession CreateLiveSession(string connectionString, ICommunication communication)
        {
            var liveSession = new LiveSession(connectionString, communication);
            lock (liveSessions)
            {
                liveSessions.Add(liveSession);
            }

            return liveSession;
        }

        /// <summary>
        /// The live session taking the messages of the session with this key, or null.
        /// </summary>
        public LiveSession GetLiveSession(Guid key)
        {
            lock (liveSessions)
            {
                return liveSessions.Find(s => s.RemoteKey == key);
            }
        }

        internal void Remove(LiveSession liveSession)
        {
            lock (liveSessions)
            {
                liveSessions.Remove(liveSession);
            }
        }
    }
}
