/*
 * Wraps the alarms automation service for COM callers, subscribing to alarm notifications as soon
 * as it is constructed and re-raising them as a .NET event. The base class opens a duplex channel
 * through AutomationService and passes it the nested Callback returned by
 * GetAutomationCallbackService. The server calls Callback.OnAlarmTriggered, which forwards to
 * RaiseAlarmTriggered and then to any OnAlarmTriggered handlers. Disposing sends an unsubscribe
 * before the base closes the channel.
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
    [ComDefaultInterface(typeof(IAlarmsServiceClient))]
    [Guid("DFC98CAA-3D5D-42E9-993A-1F3C752561C7")]
    [ProgId("ATLAS10.AlarmsServiceClient")]
    public sealed class AlarmsServiceClient :
        AutomationServiceClientWithCallbackBase<IAlarmsService, IAlarmsCallbackService>, IAlarmsServiceClient {
        #region Static Fields and Constants (1)

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion Static Fields and Constants

        #region Constructors (1)

        /// <summary>
        /// Reading AutomationService opens the duplex channel on first use, and the getter throws
        /// ConnectionFailedException when no channel can be created. The subscription then goes
        /// through Call, so a failed subscribe is logged instead of thrown.
        /// </summary>
        public AlarmsServiceClient() {
            if (AutomationService == null) {
                Logger.Log(LogLevel.Info, $"Alarm Service Client failed to connect to automation service");
                return;
            }

            // When SubscribeAlarmsChanged fails, Call aborts and drops the channel before invoking
            // the error lambda, so the next access to AutomationService builds a fresh channel
            // without a subscription.
            Call(client => client.SubscribeAlarmsChanged(),
                 () => { Logger.Log(LogLevel.Info, $"Connected to Alarms Service:"); },
                 ex => Logger.Log(LogLevel.Error, $"SubscribeAlarmsChanged: {ex.Message}"));
        }

        #endregion Constructors

        #region Delegates and Events (1)

        public delegate void OnAlarmTriggeredDelegate(TriggeredAlarm alarm);

        // -- Events -----------------------------------------------------------------------------------

        public event OnAlarmTriggeredDelegate OnAlarmTriggered;

        #endregion Delegates and Events

        #region Public Methods (4)

        public Alarm[] GetAlarms() { return AutomationService.GetAlarms(); }

        public TriggeredAlarm[] GetTriggeredAlarms() { return AutomationService.GetTriggeredAlarms(); }

        /// <summary>
        /// Called both by server callbacks and by outside code. The null-conditional invoke makes
        /// it a no-op when no handler is attached.
        /// </summary>
        public void RaiseAlarmTriggered(TriggeredAlarm alarm) { OnAlarmTriggered?.Invoke(alarm); }

        /// <summary>
        /// Unlike the constructor, this goes straight to the proxy, so any fault propagates to the
        /// caller and the cached channel is left in place.
        /// </summary>
        public void SubscribeAlarmsChanged() { AutomationService.SubscribeAlarmsChanged(); }

        #endregion Public Methods

        #region Protected Methods (2)

        /// <summary>
        /// Invoked by the base each time a new channel is made. AutomationClient reuses a cached
        /// factory only for the same callback instance, so every reconnect builds a new
        /// DuplexChannelFactory.
        /// </summary>
        protected override IAlarmsCallbackService GetAutomationCallbackService() {
            return new Callback(this);
        }

        /// <summary>
        /// Unsubscribing must come before the base call, because the base closes the channel. If
        /// the channel is no longer open, reading AutomationService inside Call creates a new one
        /// just to send the unsubscribe.
        /// </summary>
        protected override void OnDisposeManagedResources() {
            Call(
                client => { client.UnsubscribeAlarmsChanged(); },
                null,
                ex => Logger.Log(LogLevel.Error, $"UnsubscribeAlarmsChanged failed: {ex.Message}")
                );

            base.OnDisposeManagedResources();
        }

        #endregion Protected Methods

        #region Nested Classes (1)

        /// <summary>
        /// Multiple concurrency with no synchronization context means alarm callbacks may run on
        /// several WCF threads at once and are not marshalled to a UI thread, so handlers must cope
        /// with both.
        /// </summary>
        [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple,
                          UseSynchronizationContext = false)]
        private sealed class Callback : IAlarmsCallbackService
        {
            #region Fields (1)

            /// <summary>
            /// Back-reference to the owning client, which holds the event to raise.
            /// </summary>
            private readonly AlarmsServiceClient client;

            #endregion Fields

            #region Constructors (1)

            public Callback(AlarmsServiceClient client) { this.client = client; }

            #endregion Constructors

            #region Public Methods (1)

            public void OnAlarmTriggered(TriggeredAlarm alarm) { client.RaiseAlarmTriggered(alarm); }

            #endregion Public Methods
        }

        #endregion Nested Classes
    }
}
