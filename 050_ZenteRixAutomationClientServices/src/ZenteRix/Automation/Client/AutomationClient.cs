/*
 * Static connection helper shared by every client in the process. Its static constructor starts
 * the host executable if no live instance is found. Connect builds WCF channel factories, caches
 * one per contract type, and opens channels with exponential-backoff retries. Duplex factories are
 * reused only for the identical callback object. Connect returns null when the address is unknown
 * or every open attempt fails.
 */
namespace ZenteRix.Automation.Client
{
    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Threading;

    using NLog;

    using Api;

    public static class AutomationClient
    {
        #region Constants (3)

        /// <summary>
        /// Eight attempts with waits of 100, 200, 400, 800, 1600, 3200 and 6400 ms between them,
        /// about 12.7 seconds of sleeping before giving up.
        /// </summary>
        private const int ConnectionAttempts = 8;
        private const int InitialConnectionIntervalInMs = 100;
        /// <summary>
        /// Looked up by name without its extension among running processes, and launched from this
        /// assembly's folder when none is alive.
        /// </summary>
        private const string ServiceFileName = "ZenteRix.Host.exe";

        #endregion Constants

        #region Static Fields (3)

        /// <summary>
        /// One entry per contract type. A later factory for the same type replaces the earlier one.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, ChannelFactoryData> ChannelFactories =
            new ConcurrentDictionary<Type, ChannelFactoryData>();
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Shared by every factory. MaxValue timeouts mean sends and idle sessions never time out,
        /// and all size limits are set to Int32.MaxValue.
        /// </summary>
        private static readonly NetTcpBinding ClientBinding = new NetTcpBinding
        {
            ReceiveTimeout = TimeSpan.MaxValue,
            SendTimeout = TimeSpan.MaxValue,
            MaxReceivedMessageSize = 2147483647,
            MaxBufferSize = 2147483647,
            MaxBufferPoolSize = 2147483647
        };

        #endregion Static Fields

        #region Static Constructors (1)

        /// <summary>
        /// Runs once, before the first use of any member. A failed start is only logged; the retry
        /// loop in CreateChannel also gives a just-started host time to begin listening.
        /// </summary>
        static AutomationClient() {
            if (!StartProcess(ServiceFileName)) {
                Logger.Log(LogLevel.Error, $"Failed to start automation process");
            }
        }

        #endregion Static Constructors

        #region Public Methods (5)

        public static void AbortChannel(IAutomationService automationService) {
            if (automationService is ICommunicationObject automationServiceAsICommunicationObject) {
                automationServiceAsICommunicationObject.Abort();
            }
        }

        /// <summary>
        /// Close can throw on a faulted channel; AbortChannel is the non-throwing alternative.
        /// </summary>
        public static void CloseChannel(IAutomationService automationService) {
            if (automationService is ICommunicationObject automationServiceAsICommunicationObject) {
                automationServiceAsICommunicationObject.Close();
            }
        }

        /// <summary>
        /// Example: two duplex clients of the same contract with different callbacks each miss the
        /// cache, so each builds its own factory and overwrites the entry for that type.
        /// </summary>
        public static TAutomationService Connect<TAutomationService, TCallbackService>(TCallbackService callback) {
            DuplexChannelFactory<TAutomationService> channelFactory = null;
            if (ChannelFactories.TryGetValue(typeof(TAutomationService), out ChannelFactoryData data)
                && data.Callback == (object)callback) {
                channelFactory = data.Factory as DuplexChannelFactory<TAutomationService>;
            }

            if (channelFactory == null) {
                try {
                    // Without an address no factory is built, and null is returned immediately.
                    var serviceAddress = Api.Constants.AutomationServices.GetAddress<TAutomationService>();
                    if (string.IsNullOrEmpty(serviceAddress)) {
                        Logger.Log(LogLevel.Error, $"Cannot determine service address");
                        return default;
                    }

                    var endpointUri = AutomationSettings.GetEndPointAddress("net.tcp://", AutomationSettings.NetTcpPort, serviceAddress);

                    channelFactory = new DuplexChannelFactory<TAutomationService>(
                        new InstanceContext(callback),
                        ClientBinding,
                        new EndpointAddress(endpointUri)
                    );

                    var tmpData = new ChannelFactoryData {Factory = channelFactory, Callback = callback};
                    _ = ChannelFactories.AddOrUpdate(typeof(TAutomationService), tmpData, (_, __) => tmpData);
                } catch (Exception exp) {
                    Logger.Log(LogLevel.Error, $"Connect failed: {exp.Message}");
                }
            }

            return CreateChannel(channelFactory);
        }

        /// <summary>
        /// Reuses any cached factory for the type that casts to ChannelFactory&lt;T&gt;, without
        /// checking a callback.
        /// </summary>
        public static TAutomationService Connect<TAutomationService>() {
            ChannelFactory<TAutomationService> channelFactory = null;
            if (ChannelFactories.TryGetValue(typeof(TAutomationService), out ChannelFactoryData dta)) {
                channelFactory = dta.Factory as ChannelFactory<TAutomationService>;
            }

            if (channelFactory == null) {
                try {
                    var serviceAddress = Api.Constants.AutomationServices.GetAddress<TAutomationService>();
                    if (string.IsNullOrEmpty(serviceAddress)) {
                        Logger.Log(LogLevel.Error, $"Cannot determine service address");
                        return default;
                    }

                    var endpointUri = AutomationSettings.GetEndPointAddress("net.tcp://", AutomationSettings.NetTcpPort, serviceAddress);

                    channelFactory = new ChannelFactory<TAutomationService>(
                        ClientBinding,
                        new EndpointAddress(endpointUri)
                    );

                    var tmpData = new ChannelFactoryData {Factory = channelFactory};
                    _ = ChannelFactories.AddOrUpdate(typeof(TAutomationService), tmpData, (_, __) => tmpData);
                } catch (Exception exp) {
                    Logger.Log(LogLevel.Error, $"Connect failed: {exp.Message}");
                }
            }

            return CreateChannel(channelFactory);
        }

        #endregion Public Methods

        #region Private Methods (2)

        /// <summary>
        /// Builds a new channel on every attempt, because a channel whose Open failed is aborted
        /// and cannot be reopened. Stops at the first successful Open and returns null if all
        /// attempts fail or the factory is null.
        /// </summary>
        private static TAutomationService CreateChannel<TAutomationService>(ChannelFactory<TAutomationService> channelFactory) {
            TAutomationService automationService = default;

            if (channelFactory != null) {
                var connectionInterval = InitialConnectionIntervalInMs;
                for (var i = 0; i < ConnectionAttempts; ++i) {
                    // No wait before the first attempt; each later wait doubles the previous one.
                    if (i > 0) {
                        // Wait and double the wait interval with each connection attempt
                        Thread.Sleep(connectionInterval);
                        connectionInterval *= 2;
                    }

                    var channel = channelFactory.CreateChannel();
                    try {
                        ((ICommunicationObject)channel).Open();
                        automationService = channel;
                        Logger.Log(LogLevel.Info, $"Connected to Automation API on port: {AutomationSettings.NetTcpPort}(tcp)");
                    } catch (Exception exp) {
                        ((ICommunicationObject)channel).Abort();
                        Logger.Log(LogLevel.Trace, $"CreateChannel failed: {exp.Message}");
                        continue;
                    }

                    break;
                }
            }

            return automationService;
        }

        /// <summary>
        /// Returns true at once if a live process with that name exists; otherwise it starts the
        /// executable through the shell and waits for it to go idle. Any exception from the lookup,
        /// the start or the wait is logged and yields false.
        /// </summary>
        private static bool StartProcess(string exeName, string arguments = null) {
            try {
                if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exeName)).Any(p => !p.HasExited)) {
                    return true;
                }

                var fileName = exeName;
                var assemblyPath = Path.GetDirectoryName(Assembly.GetAssembly(typeof(AutomationClient)).Location);
                // When the assembly's directory is empty, the bare executable name is passed to
                // the shell.
                if (!string.IsNullOrWhiteSpace(assemblyPath)) {
                    fileName = Path.Combine(assemblyPath, exeName);
                }

                var process = Process.Start(
                    new ProcessStartInfo(fileName)
                    {
                        Arguments = arguments ?? string.Empty,
                        UseShellExecute = true
                    }
                );

                // Process.Start can return null with shell execution, and that case falls through
                // to false.
                if (process != null) {
                    process.WaitForInputIdle();
                    return true;
                }
            } catch (Exception e) {
                Logger.Log(LogLevel.Error, $"StartProcess failed: {e.Message}");
            }

            return false;
        }

        #endregion Private Methods

        #region Nested Classes (1)

        /// <summary>
        /// Pairs a cached factory with the callback it was built for; Callback stays null for
        /// non-duplex factories.
        /// </summary>
        private class ChannelFactoryData
        {
            #region Fields (2)

            public object Callback;
            public IChannelFactory Factory;

            #endregion Fields
        }

        #endregion Nested Classes
    }
}
