/*
 * Exposes the application automation service to COM. Methods forward directly to the duplex proxy,
 * and nine server callbacks are re-raised as .NET events. ComSourceInterfaces publishes those
 * events to COM sinks. The parameterless constructor connects lazily, while the name-taking
 * constructor registers the client at once. Dispose sends Disconnect before the base closes the
 * channel.
 */
namespace ZenteRix.Automation.Client.Services
{
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel;

    using NLog;

    using Api;
    using Api.Models;

    using Interface;

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IApplicationServiceClient))]
    [ComSourceInterfaces(typeof(IApplicationCallbackServiceClient))]
    [Guid("F92F39E5-D519-4294-8B04-B64412035B73")]
    [ProgId("ATLAS10.ApplicationServiceClient")]
    public sealed class ApplicationServiceClient :
        AutomationServiceClientWithCallbackBase<IApplicationService, IApplicationCallbackService>,
        IApplicationServiceClient {
        #region Static Fields and Constants (1)

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion Static Fields and Constants

        #region Constructors (2)

        /// <summary>
        /// COM activation needs a parameterless constructor. It opens nothing; the channel is
        /// created on the first access to AutomationService, for example by calling Connect.
        /// </summary>
        public ApplicationServiceClient() { }

        /// <summary>
        /// Reading AutomationService forces the duplex channel open (or throws
        /// ConnectionFailedException), then registers clientName with the server.
        /// </summary>
        public ApplicationServiceClient(string clientName) {
            if (AutomationService == null) {
                Logger.Log(LogLevel.Info, $"Application Service Client failed to connect to automation service");
                return;
            }

            // A failed Connect is logged. Call also aborts and drops the channel, so the next
            // member access reconnects without the name registered.
            Call(client => client.Connect(clientName),
                 () => { Logger.Log(LogLevel.Info, $"Connected to Application Service"); },
                 ex => Logger.Log(LogLevel.Error, $"Connect failed: {ex.Message}"));
        }

        #endregion Constructors

        #region Delegates and Events (9)

        public delegate void OnClientConnectedDelegate(string clientName);

        public delegate void OnExitDelegate();

        public delegate void OnMessageReceivedDelegate(string message);

        public delegate void OnNewLapDelegate(NewLap newLap);

        public delegate void OnNewSessionEventDelegate(NewSessionEvent newSessionEvent);

        public delegate void OnSessionLoadedDelegate(SessionLoaded sessionLoaded);

        public delegate void OnSessionRemovedDelegate(SessionRemoved sessionRemoved);

        public delegate void OnTelemetryStartedDelegate(TelemetryMapping telemetryMapping);

        public delegate void OnTelemetryStoppedDelegate(TelemetryMapping telemetryMapping);

        /// <summary>
        /// All nine events are raised from the nested Callback on WCF threads, possibly
        /// concurrently, because the callback allows multiple concurrency.
        /// </summary>
        public event OnClientConnectedDelegate OnClientConnected;

        public event OnExitDelegate OnExit;

        public event OnMessageReceivedDelegate OnMessageReceived;

        public event OnNewLapDelegate OnNewLap;

        public event OnNewSessionEventDelegate OnNewSessionEvent;

        public event OnSessionLoadedDelegate OnSessionLoaded;

        public event OnSessionRemovedDelegate OnSessionRemoved;

        public event OnTelemetryStartedDelegate OnTelemetryStarted;

        public event OnTelemetryStoppedDelegate OnTelemetryStopped;

        #endregion Delegates and Events

        #region Public Methods (7)

        /// <summary>
        /// Direct proxy calls: exceptions reach the caller, and a faulted channel is replaced only
        /// when AutomationService is next read and finds it not Opened.
        /// </summary>
        public void Connect(string clientName) { AutomationService.Connect(clientName); }

        public void Disconnect() { AutomationService.Disconnect(); }

        public string GetVersion() { return AutomationService.GetVersion(); }

        /// <summary>
        /// setId, filePath and flag are passed to the service unchanged; this client attaches no
        /// meaning to flag.
        /// </summary>
        public void LoadFileSessionEx(ObjectId setId, string filePath, long flag) { AutomationService.LoadFileSessionEx(setId, filePath, flag); }

        public void LoadFileSessions(ObjectId setId, string[] filePaths) {
            AutomationService.LoadFileSessions(setId, filePaths);
        }

        public void LoadServiceSession(ObjectId setId, ObjectId connectionId, ObjectId sessionId) {
            AutomationService.LoadServiceSession(setId, connectionId, sessionId);
        }

        /// <summary>
        /// Both arrays are sent as given; any pairing or length check happens on the server side.
        /// </summary>
        public void LoadSqlRaceSessions(ObjectId setId, string[] keys, string[] connectionStrings) {
            AutomationService.LoadSqlRaceSessions(setId, keys, connectionStrings);
        }

        public void RemoveSession(SessionId sessionId) { AutomationService.RemoveSession(sessionId); }


        public void ShowMessage(string message) { AutomationService.ShowMessage(message); }

        #endregion Public Methods

        #region Protected Methods (2)

        /// <summary>
        /// Called by the base for every new channel. A new Callback instance each time means
        /// AutomationClient builds a new duplex factory on reconnect.
        /// </summary>
        protected override IApplicationCallbackService GetAutomationCallbackService() {
            return new Callback(this);
        }

        /// <summary>
        /// Disconnect is sent while the channel is still open; the base then closes it. A failure
        /// is only logged, so disposal still completes.
        /// </summary>
        protected override void OnDisposeManagedResources() {
            Call(client => client.Disconnect(),
                 null,
                 ex => Logger.Log(LogLevel.Error, $"Disconnect failed: {ex.Message}"));

            base.OnDisposeManagedResources();
        }

        #endregion Protected Methods

        #region Nested Classes (1)

        /// <summary>
        /// Callbacks may arrive on several threads at once and are not posted to any
        /// synchronization context.
        /// </summary>
        [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple,
                          UseSynchronizationContext = false)]
        private class Callback : IApplicationCallbackService
        {
            #region Fields (1)

            private readonly ApplicationServiceClient application;

            #endregion Fields

            #region Constructors (1)

            /// <summary>
            /// Holds the owning client. A nested class may invoke the outer class's private event
            /// fields, which is how these methods raise events directly.
            /// </summary>
            public Callback(ApplicationServiceClient application) { this.application = application; }

            #endregion Constructors

            #region Public Methods (9)

            /// <summary>
            /// Each callback forwards its argument to the matching event unchanged.
            /// Null-conditional invocation skips events with no handlers.
            /// </summary>
            public void OnClientConnected(string clientName) { application.OnClientConnected?.Invoke(clientName); }

            public void OnExit() { application.OnExit?.Invoke(); }

            public void OnMessageReceived(string message) { application.OnMessageReceived?.Invoke(message); }

            public void OnNewLap(NewLap newLap) { application.OnNewLap?.Invoke(newLap); }

            public void OnNewSessionEvent(NewSessionEvent newSessionEvent) { application.OnNewSessionEvent?.Invoke(newSessionEvent); }

            public void OnSessionLoaded(SessionLoaded sessionLoaded) {
                application.OnSessionLoaded?.Invoke(sessionLoaded);
            }

            public void OnSessionRemoved(SessionRemoved sessionRemoved) {
                application.OnSessionRemoved?.Invoke(sessionRemoved);
            }

            public void OnTelemetryStarted(TelemetryMapping telemetryMapping) {
                application.OnTelemetryStarted?.Invoke(telemetryMapping);
            }

            public void OnTelemetryStopped(TelemetryMapping telemetryMapping) {
                application.OnTelemetryStopped?.Invoke(telemetryMapping);
            }

            #endregion Public Methods
        }

        #endregion Nested Classes
    }
}
