using System;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Enumerators;
using SELNEVO.Core;
using SELNEVO.RDA;
using System.Runtime.InteropServices;

namespace FenteTra
{
    // This class is completely internal, and is Dispose'd by ManagedSessionHandler (the
    // interop class being called from C# and VB.NET code).
    internal partial class SessionEventHandler : IDisposable
    {
        /// <summary>
        /// Held so that disposal detaches from the same session these handlers were attached to.
        /// </summary>
        private PRIDETIX.SqlRace.Domain.Session m_session = null;


        // Constructor
        //
        public SessionEventHandler(PRIDETIX.SqlRace.Domain.Session session)
        {
            // The session must not be null. Every subscription below dereferences it, so a null
            // session throws before any handler is attached.
            this.m_session = session;

            // Events from Session Management
            m_session.SessionClosed += new EventHandler<SessionClosedArgs>(OnSessionClosed);
            // SessionClosed, TelemetryStarted and both lap statistics handlers are static, so
            // their delegates carry no target instance.
            m_session.TelemetryStarted += new EventHandler<EventArgs>(OnTelemetryStarted);
            m_session.LapStarted += new EventHandler<PRIDETIX.SqlRace.Domain.Collections.LapEventArgs>(OnLapStarted);
            m_session.LapCompleted += new EventHandler<PRIDETIX.SqlRace.Domain.Collections.LapEventArgs>(OnLapCompleted);
            m_session.LapStatisticsCompleted += new EventHandler<LapStatisticsEventArgs>(OnLapStatisticsCompleted);
            m_session.LapStatisticsPersisted += new EventHandler<LapStatisticsEventArgs>(OnLapStatisticsPersisted);
            m_session.ParametersAdded += new EventHandler<PRIDETIX.SqlRace.Domain.SessionEventArgs>(OnParametersAdded);
            m_session.ConversionsAdded += new EventHandler<PRIDETIX.SqlRace.Domain.SessionEventArgs>(OnConversionsAdded);
            m_session.EventDefinitionsAdded += new EventHandler<PRIDETIX.SqlRace.Domain.SessionEventArgs>(OnEventDefinitionsAdded);
            m_session.EventDataAdded += new EventHandler<PRIDETIX.SqlRace.Domain.Collections.ItemEventArgs>(OnEventDataAdded);
            m_session.ApplicationGroupsAdded += new EventHandler<PRIDETIX.SqlRace.Domain.SessionEventArgs>(OnApplicationGroupsAdded);
            m_session.SessionStatusChangedEventOccurred += new EventHandler<PRIDETIX.SqlRace.Domain.SessionStatusChangedEventArgs>(OnSessionStatusChanged);
            m_session.MessagingErrorOccurred += new EventHandler<PRIDETIX.SqlRace.Messaging.Interface.MessagingErrorEventArgs>(OnConnectionErrorOccurred);
            m_session.SessionIdentifierChangedEventOccurred += new EventHandler<PRIDETIX.SqlRace.Domain.SessionIdentifierChangedEventArgs>(OnSessionIdentifierChanged);

            // Keeps this instance reachable until every subscription above has been made.
            GC.KeepAlive(this);
        }


        // Session Closed Event
        public static void OnSessionClosed(object sender, PRIDETIX.SqlRace.Domain.SessionClosedArgs args)
        {
        }


        // Telemetry Started Event
        public static void OnTelemetryStarted(object sender, EventArgs args)
        {
        }


        // Lap Statistics Completed Event
        public static void OnLapStatisticsCompleted(object sender, PRIDETIX.SqlRace.Domain.LapStatisticsEventArgs args)
        {
        }


        // Lap Statistics Persisted Event
        public static void OnLapStatisticsPersisted(object sender, PRIDETIX.SqlRace.Domain.LapStatisticsEventArgs args)
        {
        }

        //
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Dispose() passes true. With false, nothing is detached and every handler stays
            // attached to the session.
            if (disposing)
            {
                DetachSessionEvents();
            }
        }

        public void Dispose()
        {
            // Handlers are detached before finalization is suppressed, so a throw while detaching
            // leaves finalization enabled.
            Dispose(true);

            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.

            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }


    // This class is completely internal, and is Dispose'd by ManagedSessionHandler (the
    // interop class being called from C# and VB.NET code).
    internal partial class AsyncErrorHandler : IDisposable
    {
        /// <summary>
        /// Kept so that disposal unsubscribes from the same manager the constructor subscribed to.
        /// </summary>
        private PRIDETIX.SqlRace.Domain.SessionManager m_sessionManager = null;

        // Constructor
        //
        public AsyncErrorHandler(PRIDETIX.SqlRace.Domain.SessionManager sessionManager)
        {
            this.m_sessionManager = sessionManager;

            // Events from Session Management
            m_sessionManager.AsyncErrorOccurred += new EventHandler<AsyncEventArgs>(OnAsyncErrorOccurred);

            GC.KeepAlive(this);
        }


        /// <summary>
        /// Relies on m_sessionManager still holding the manager set in the constructor.
        /// </summary>
        private void DetachAsyncErrorEvents()
        {
            // This builds a new delegate, but delegate removal matches on target and method, so it
            // removes the one added in the constructor.
            m_sessionManager.AsyncErrorOccurred -= new EventHandler<AsyncEventArgs>(OnAsyncErrorOccurred);
            GC.KeepAlive(this);
        }


        //
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only the true path detaches from the session manager. With false, the
            // AsyncErrorOccurred subscription stays in place.
            if (disposing)
            {
                DetachAsyncErrorEvents();
            }
        }

        public void Dispose()
        {
            Dispose(true);

            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.

            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }


    // This class is completely internal, and is Dispose'd by ManagedSessionHandler (the
    // interop class being called from C# and VB.NET code).
    internal partial class LogMessageHandler : IDisposable
    {
        /// <summary>
        /// Kept so that disposal unsubscribes from the same manager the constructor subscribed to.
        /// </summary>
        private PRIDETIX.SqlRace.Domain.SessionManager m_sessionManager = null;

        //
        // Constructor
        //
        public LogMessageHandler(PRIDETIX.SqlRace.Domain.SessionManager sessionManager)
        {
            this.m_sessionManager = sessionManager;

            // Events from Log Messages
            m_sessionManager.LoggerEventOccurred += new EventHandler<LoggerEventArgs>(OnLogMessageOccurred);

            GC.KeepAlive(this);
        }


        private void DetachLogMessageEvents()
        {
            // This builds a new delegate, but removal matches on target and method, so it removes
            // the subscription made in the constructor.
            m_sessionManager.LoggerEventOccurred -= new EventHandler<LoggerEventArgs>(OnLogMessageOccurred);
            GC.KeepAlive(this);
        }


        //
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only the true path detaches from the session manager. With false, the
            // LoggerEventOccurred subscription stays in place.
            if (disposing)
            {
                DetachLogMessageEvents();
            }
        }

        public void Dispose()
        {
            Dispose(true);

            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.

            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }


    }
}
