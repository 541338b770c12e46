/*
 * A CoreWCF service that serves the watched process and listener clients over two net.tcp
 * endpoints on one port. Connect builds an OtherProcess from the caller's process id and duplex
 * callback channel and starts monitoring it. Disconnect stops that monitoring and may shut the
 * application down. Commands from clients are passed to the WPF dispatcher and handled by the main
 * window view model. State changes reported by OtherProcess go to the view model and, on a
 * background task, to each listener callback registered under its session id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using CoreWCF;

using ZenteRix.Diagnostics;
using ZenteRix.WatchdogHost.ViewModel;

using NLog;
using NLog.Layouts;

namespace ZenteRix.WatchdogHost.Services
{
    /// <summary>
    /// One instance serves every client, and with Multiple concurrency its operations can run at
    /// the same time; the listener map is a ConcurrentDictionary for this reason.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal sealed class WatchdogServiceHost : IWatchdogServiceHost, IWatchdogService, IWatchdogListenerService
    {
        #region Fields
        /// <summary>
        /// Shared by both endpoints; MaxValue timeouts stop idle sessions from being closed by
        /// timeout, and the size limits are raised to their maximum.
        /// </summary>
        private static readonly NetTcpBinding ServerNetTcpBinding = new NetTcpBinding()
        {
            ReceiveTimeout = TimeSpan.MaxValue,
            SendTimeout = TimeSpan.MaxValue,
            MaxReceivedMessageSize = int.MaxValue,
            MaxBufferSize = int.MaxValue,
            MaxBufferPoolSize = int.MaxValue
        };
        #endregion Fields

        #region Properties

        public int NetTcpPort { get; }

        #endregion Properties

        #region Public Methods

        public WatchdogServiceHost(IMainWindowViewModel mainWindowViewModel, int frozenUiDetectionTimeInMs, int resourceMonitoringSampleRateInMs, int resourceMonitoringIntervalInMs, int netTcpPort)
        {
            this.mainWindowViewModel = mainWindowViewModel;
            this.autoExit = mainWindowViewModel.AutoExit;
            this.frozenUiDetectionTimeInMs = frozenUiDetectionTimeInMs;
            this.resourceMonitoringSampleRateInMs = resourceMonitoringSampleRateInMs;
            this.resourceMonitoringIntervalInMs = resourceMonitoringIntervalInMs;
            // A port of zero or less falls back to 9857.
            NetTcpPort = netTcpPort > 0 ? netTcpPort : 9857;
        }
        
        public void GcCollectOtherProcess()
        {
            OnGcCollectOtherProcess();
        }

        public OtherProcessState GetOtherProcessState()
        {
            return OnGetOtherProcessState();
        }
        public void KillOtherProcess()
        {
            OnKillOtherProcess();
        }

        public void KillWatchdogProcess()
        {
            OnKillWatchdogProcess(0);
        }

        public void RestartOtherProcess()
        {
            OnRestartOtherProcess();
        }

        /// <summary>
        /// Both faults carry the caller's member name, SaveReport, as the fault code; a false
        /// result from the view model becomes the SaveReportFailed fault.
        /// </summary>
        public void SaveReport(string reportZipPath, bool includeCrashDump, bool forceOverwrite)
        {
            if (string.IsNullOrWhiteSpace(reportZipPath))
            {
                ThrowSenderFault("InvalidPath");
            }
            if (!OnSaveReport(reportZipPath, includeCrashDump, forceOverwrite))
            {
                ThrowSenderFault("SaveReportFailed");
            }
        }

        /// <summary>
        /// When a session registers twice, TryAdd fails, the first callback is kept and only a
        /// failure is logged.
        /// </summary>
        public void StartListener()
        {
            var sessionId = GetOperationCurrentSessionId();
            var callback = GetCallbackChannel<IWatchdogListenerCallbackService>();
            if (callback == null)
            {
                Diagnostics.Watchdog.Logger.Log(LogLevel.Error, "Callback expected");
                ThrowReceiverFault("ListenerCallbackExpected");
            }
            Diagnostics.Watchdog.Logger.Log(LogLevel.Info, listeners.TryAdd(sessionId, callback) ? "StartListener: " + sessionId + " success" : "StartListener: " + sessionId + " failed");
        }

        public void StopListener()
        {
            var sessionId = GetOperationCurrentSessionId();
            Diagnostics.Watchdog.Logger.Log(LogLevel.Info, listeners.TryRemove(sessionId, out _) ? "StopListener: " + sessionId + " success" : "StopListener: " + sessionId + " failed");
        }

        /// <summary>
        /// Any earlier monitor is stopped first, so a reconnect replaces it. The logging directory
        /// variable is set before loggers are reconfigured. If the process cannot be opened, the
        /// application shuts down with exit code -1.
        /// </summary>
        public void Connect(int processId, string hostName, string logsDirectory, string recorderLogsDirectory, string crashReportDirectory, int crashReportLimit, string werDumpsDirectory)
        {
            KillWatchdogTask();
            LogManager.Configuration.Variables["defaultDirectory"] = logsDirectory;
            LogManager.ReconfigExistingLoggers();
            try
            {
                var callback = GetCallbackChannel<IWatchdogCallbackService>();
                this.otherProcess = new OtherProcess(this, callback, processId, hostName, logsDirectory, recorderLogsDirectory, 
                                            crashReportDirectory, crashReportLimit, werDumpsDirectory, frozenUiDetectionTimeInMs, 
                                            resourceMonitoringSampleRateInMs, resourceMonitoringIntervalInMs);
                this.otherProcess.StartMonitoring();
                Diagnostics.Watchdog.Logger.Log(LogLevel.Info, hostName + " connected");
            }
            catch (Exception ex)
            {
                Diagnostics.Watchdog.Logger.Log(LogLevel.Error, ex, "Connect failed: " + ex.Message);
                KillWatchdogTask();
                OnKillWatchdogProcess(-1);
            }
        }

        /// <summary>
        /// The application shuts down with code 0 only when no crash dump path was given and
        /// AutoExit was on when this host was built.
        /// </summary>
        public void Disconnect(string crashDumpPath, string exceptionMessage)
        {
            this.otherProcess?.Disconnect(crashDumpPath, exceptionMessage);
            KillWatchdogTask();
            if (string.IsNullOrEmpty(crashDumpPath))
            {
                if (this.autoExit)
                {
                    OnKillWatchdogProcess(0);
                }
            }
        }
        /// <summary>
        /// Neither step blocks the monitoring thread: the view model update is queued at Background
        /// priority and the broadcast runs on a task.
        /// </summary>
        void IWatchdogServiceHost.OnOtherProcessStateChanged(IOtherProcess processInfo)
        {
            OnOtherProcessStateChanged(processInfo);
            Broadcast(
                    callbacks: this.listeners,
                    operation: c => c.OnOtherProcessStateChanged(processInfo.State),
                    onException: OnCallbackException
                );
        }

        /// <summary>
        /// Both endpoints share the same binding and port and differ only by the name passed to
        /// GetEndPointAddress.
        /// </summary>
        public void ConfigureServiceAndEndpoints(CoreWCF.Configuration.IServiceBuilder builder)
        {
            builder.AddService<WatchdogServiceHost>(options => { })
                   .AddServiceEndpoint<WatchdogServiceHost, IWatchdogService>(ServerNetTcpBinding, Diagnostics.Watchdog.GetEndPointAddress(NetTcpPort, "Watchdog"))
                   .AddServiceEndpoint<WatchdogServiceHost, IWatchdogListenerService>(ServerNetTcpBinding, Diagnostics.Watchdog.GetEndPointAddress(NetTcpPort, "WatchdogListener"));
            Diagnostics.Watchdog.Logger.Log(LogLevel.Info, $"Watchdog configured on port: {NetTcpPort}(tcp)");
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Each callback is tried in turn on a thread pool task; one failure does not stop the
        /// rest, and onException receives the key. Removing entries from a ConcurrentDictionary
        /// while enumerating it does not throw.
        /// </summary>
        private static void Broadcast<TKey, TCallback>(IDictionary<TKey, TCallback> callbacks, Action<TCallback> operation, Action<TKey, Exception> onException)
        {
            Task.Run(() =>
            {
                foreach (var w in callbacks)
                {
                    try
                    {
                        operation(w.Value);
                    }
                    catch (Exception ex)
                    {
                        onException(w.Key, ex);
                    }
                }
            });
        }

        private static T GetCallbackChannel<T>()
        {
            return OperationContext.Current.GetCallbackChannel<T>();
        }

        /// <summary>
        /// A missing session id becomes a sender fault named NoSession, with the calling
        /// operation's name as the code.
        /// </summary>
        private static string GetOperationCurrentSessionId()
        {
            var result = OperationContext.Current.SessionId;
            if (string.IsNullOrEmpty(result))
            {
                ThrowSenderFault("NoSession");
            }
            return result;
        }

        /// <summary>
        /// Blocks until the monitoring loop has ended, then drops the reference.
        /// </summary>
        private void KillWatchdogTask()
        {
            this.otherProcess?.StopMonitoring();
            this.otherProcess = null;
        }

        /// <summary>
        /// A listener whose callback throws is removed, so later broadcasts skip it.
        /// </summary>
        private void OnCallbackException(string sessionId, Exception ex)
        {
            Diagnostics.Watchdog.Logger.Log(LogLevel.Error, ex, "Exception for " + sessionId + ": " + ex.Message);
            listeners.TryRemove(sessionId,out _);
        }

        private void OnGcCollectOtherProcess()
        {
            // Invoke waits until the UI thread has run the view model call, so the client's call
            // lasts as long as the UI work.
            Application.Current.Dispatcher.Invoke(() => { this.mainWindowViewModel.OnGcCollectOtherProcess(); });
        }

        private OtherProcessState OnGetOtherProcessState()
        {
            return this.mainWindowViewModel.OtherProcessState;
        }

        private void OnKillOtherProcess()
        {
            Application.Current.Dispatcher.Invoke(() => { this.mainWindowViewModel.OnKillOtherProcess(); });
        }

        private void OnKillWatchdogProcess(int exitCode)
        {
            Diagnostics.Watchdog.Logger.Log(LogLevel.Info, $"{nameof(OnKillWatchdogProcess)}: {nameof(exitCode)}={exitCode}");
            // BeginInvoke queues the shutdown and returns at once instead of waiting for the UI
            // thread.
            Application.Current.Dispatcher.BeginInvoke(() => { Application.Current.Shutdown(exitCode); });
        }

        private void OnOtherProcessStateChanged(IOtherProcess processInfo)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, () => { this.mainWindowViewModel.OnOtherProcessStateChanged(processInfo); });
        }

        private void OnRestartOtherProcess()
        {
            Application.Current.Dispatcher.Invoke(() => { this.mainWindowViewModel.OnRestartOtherProcess(); });
        }

        private bool OnSaveReport(string reportZipPath, bool includeCrashDump, bool forceOverwrite)
        {
            var result = false;
            // Invoke runs the lambda before returning, so result holds the view model's answer on
            // the next line.
            Application.Current.Dispatcher.Invoke(() => { result = this.mainWindowViewModel.OnSaveReport(reportZipPath, includeCrashDump, forceOverwrite); });
            return result;
        }

        private static void ThrowReceiverFault(string faultReason, [CallerMemberName] string code = "")
        {
            // The fault code is the caller's member name wrapped as a receiver fault code; the
            // method always throws.
            throw new FaultException<WatchdogListenerFault>(new WatchdogListenerFault(), new FaultReason(faultReason), FaultCode.CreateReceiverFaultCode(new FaultCode(code)));
        }

        private static void ThrowSenderFault(string faultReason, [CallerMemberName] string code = "")
        {
            throw new FaultException<WatchdogListenerFault>(new WatchdogListenerFault(), new FaultReason(faultReason), FaultCode.CreateSenderFaultCode(new FaultCode(code)));
        }
        private readonly bool autoExit;
        private readonly IMainWindowViewModel mainWindowViewModel;
        private readonly int frozenUiDetectionTimeInMs;
        private readonly int resourceMonitoringIntervalInMs;
        private readonly int resourceMonitoringSampleRateInMs;
        private IOtherProcess otherProcess;

        /// <summary>
        /// Listener callbacks keyed by WCF session id; entries are added by StartListener and
        /// removed by StopListener or after a failed callback.
        /// </summary>
        private readonly ConcurrentDictionary<string, IWatchdogListenerCallbackService> listeners = new ConcurrentDictionary<string, IWatchdogListenerCallbackService>();
        #endregion Private Methods
    }
}
