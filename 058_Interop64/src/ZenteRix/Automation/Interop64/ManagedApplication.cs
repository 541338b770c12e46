/*
 * Bridges a native application object to a remote application service for session loading and
 * removal. A single ApplicationServiceClient is created lazily by GetOrCreateAutomationService,
 * with seven handler methods attached to its events. Every loading and removal method goes through
 * that accessor. ResetClient detaches the handlers and drops the client, and it runs on Dispose
 * and when the channel is aborted, so the next call reconnects. The active set id is held locally
 * and, while empty, defers to the native default set.
 */
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Client.Services;
using System;
using System.Reflection;


namespace ZenteRix.Automation.Interop64
{
    partial class ManagedApplication : IDisposable
    {
        /// <summary>
        /// Null means the next GetOrCreateAutomationService call builds a fresh client and attaches
        /// the handlers again.
        /// </summary>
        private ApplicationServiceClient m_ApplicationServiceClient;
        /// <summary>
        /// Used only by GetActiveOrDefaultSetId, to ask the native side for its default set.
        /// </summary>
        private unsafe CApplication* m_pApplication;
        private string m_ClientName;
        /// <summary>
        /// Starts empty, so GetActiveOrDefaultSetId falls back to the native default set until a
        /// caller assigns one.
        /// </summary>
        private ObjectId m_ActiveSetId = ObjectId.Empty;

        public unsafe ManagedApplication(CApplication* pApplication)
        {
            m_pApplication = pApplication;
            
            // GetEntryAssembly returns null when no managed entry assembly exists, for example
            // when unmanaged code hosts the process; the client is then named COMInterop.
            var entry = Assembly.GetEntryAssembly();
            m_ClientName = entry != null ? entry.GetName().Name : "COMInterop";

            // Creates the client eagerly so its event handlers are attached from construction on.
            GetOrCreateAutomationService();
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose path tears down the client; a call with false does
            // nothing.
            if (disposing)
            {
                ResetClient();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

            GC.KeepAlive(this);
        }

        public IAutomationService Channel
        {
            get
            {
                return GetOrCreateAutomationService();
            }
        }

        public void OnChannelAborted()
        {
            // Discards the client so the next service call or Channel read reconnects with a new
            // one.
            ResetClient();
        }
        
        /// <summary>
        /// Returns 0 after writing the assigned active set; otherwise both the output and the
        /// return code come from the native default-set lookup.
        /// </summary>
        public unsafe int GetActiveOrDefaultSetId(NativeBlock8V* setId)
        {
            if (!ActiveSetId.IsEmpty)
            {
                Module1.SetObjectId(setId, ActiveSetId);
                GC.KeepAlive(this);
                return 0;
            }
            else
            {
                int result = Module1.CApplicationGetDefaultSet(m_pApplication, setId);
                GC.KeepAlive(this);
                return result;
            }
        }

        public ObjectId ActiveSetId { get {  return m_ActiveSetId;  } set {  m_ActiveSetId = value;  }  }
         
        public void LoadFileSession(ObjectId setId, string filePath)
        {            
            // The single path is wrapped in a one-element array so it uses the same bulk call as
            // LoadMultipleFileSessions.
            GetOrCreateAutomationService().LoadFileSessions(setId, new[]{filePath});
            GC.KeepAlive(this);
        }

        public void LoadFileSessionEx(ObjectId setId, string filePath, int flag)
        {
            GetOrCreateAutomationService().LoadFileSessionEx(setId, filePath, flag);
            GC.KeepAlive(this);
        }

        public void LoadSQLRaceSession(ObjectId setId, string key, string connectionString)
        {
            GetOrCreateAutomationService().LoadSqlRaceSessions(setId, new[] { key }, new[] { connectionString });
            GC.KeepAlive(this);
        }

        public void LoadMultipleFileSessions(ZenteRix.Automation.Api.Models.ObjectId setId, string[] filePaths)
        {
            GetOrCreateAutomationService().LoadFileSessions(setId, filePaths);
            GC.KeepAlive(this);
        }

        public void LoadMultipleSQLRaceSessions(ZenteRix.Automation.Api.Models.ObjectId setId, string[] keys, string[] connectionStrings)
        {
            GetOrCreateAutomationService().LoadSqlRaceSessions(setId, keys, connectionStrings);
            GC.KeepAlive(this);
        }

        public void RemoveSession(SessionId sessionId)
        {
            GetOrCreateAutomationService().RemoveSession(sessionId);
            GC.KeepAlive(this);
        }
        
        #region Private Methods

        private IApplicationService GetOrCreateAutomationService()
        {
            if (m_ApplicationServiceClient == null)
            {
                m_ApplicationServiceClient = new ApplicationServiceClient(m_ClientName);
                m_ApplicationServiceClient.OnSessionLoaded += HandleSessionLoaded;
                m_ApplicationServiceClient.OnSessionRemoved += HandleSessionRemoved;
                m_ApplicationServiceClient.OnNewLap += HandleOnNewLap;
                m_ApplicationServiceClient.OnExit += HandleOnExit;
                m_ApplicationServiceClient.OnTelemetryStarted += HandleOnTelemetryStarted;
                m_ApplicationServiceClient.OnTelemetryStopped += HandleOnTelemetryStopped;
                m_ApplicationServiceClient.OnNewSessionEvent += HandleOnNewSessionEvent;
            }

            var result = m_ApplicationServiceClient.AutomationService;
            // Keeps this instance reachable until the service reference is read, so the collector
            // cannot treat it as unused mid-call; the public methods end the same way.
            GC.KeepAlive(this);

            return result;
        }
        
        private void ResetClient()
        {
            if (m_ApplicationServiceClient != null)
            {
                // Handlers are detached before Dispose so the discarded client holds no references
                // to this object; nulling the field then lets a replacement be built.
                m_ApplicationServiceClient.OnSessionLoaded -= HandleSessionLoaded;
                m_ApplicationServiceClient.OnSessionRemoved -= HandleSessionRemoved;
                m_ApplicationServiceClient.OnNewLap -= HandleOnNewLap;
                m_ApplicationServiceClient.OnExit -= HandleOnExit;
                m_ApplicationServiceClient.OnTelemetryStarted -= HandleOnTelemetryStarted;
                m_ApplicationServiceClient.OnTelemetryStopped -= HandleOnTelemetryStopped;
                m_ApplicationServiceClient.OnNewSessionEvent -= HandleOnNewSessionEvent;

                m_ApplicationServiceClient?.Dispose();
                m_ApplicationServiceClient = null;
            }
        }
        #endregion Private Methods

    }
}
