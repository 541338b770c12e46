/*
 * Keeps a connection to the Run Monitor server alive by pinging it on a slow timer and, while
 * pings succeed, polling car status on a fast timer. Start reads the run monitor address from the
 * dashboard configuration into the HTTP client and enables only the connection timer. A ping with
 * error code zero sets IsConnected and enables polling, and a non-zero code clears it and disables
 * polling. Each successful status response is passed to subscribers through CarStatusUpdated. Stop
 * clears the connection flag and disables both timers.
 */
using System;
using System.Linq;
using System.Net;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Timers;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Communication;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.RunMonitor;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services;
using ZenteRix.Plugins.Dashboard.Viewer.Metrics;

namespace ZenteRix.Plugins.Dashboard.Viewer.RunMonitor
{
    /// <summary>
    /// Controls the Run Monitor connection.
    /// </summary>
    internal sealed class RunMonitorController : DisposableBase, IRunMonitorController
    {
        /// <summary>
        /// Connection attempts run every 5000 ms; the value is converted to nanoseconds before it
        /// reaches the timer factory, so 5000 ms becomes 5,000,000,000.
        /// </summary>
        private const int ConnectionIntervalMs = 5000;
        /// <summary>
        /// Car status polling runs every 250 ms, four times a second, but only after a ping has
        /// succeeded.
        /// </summary>
        private const int PollingIntervalMs = 250;
        private readonly ICarStatusRequest carStatusRequest;
        /// <summary>
        /// Used to periodically try to connect to the run monitor
        /// server.
        /// </summary>
        private readonly ITimer connectionTimer;
        private readonly IDashboardService dashboardService;
        private readonly IHttpClient httpClient;
        private readonly ILogger logger;
        private readonly IAtlasMetrics metrics;
        private readonly IPingRequest pingRequest;
        /// <summary>
        /// Used to poll for car status.
        /// </summary>
        private readonly ITimer pollingTimer;

        /// <summary>
        /// Occurs when the car status is updated.
        /// </summary>
        public event EventHandler<CarStatusUpdatedEventArgs> CarStatusUpdated;

        public RunMonitorController(ILogger logger, ITimerFactory timerFactory, IHttpClient httpClient,
                                    IRunMonitorRequestFactory requestFactory, IAtlasMetrics metrics,
                                    IDashboardService dashboardService)
        {
            this.logger           = logger;
            this.httpClient       = httpClient;
            this.metrics          = metrics;
            this.dashboardService = dashboardService;

            // Both requests are built once here and reused on every timer tick.
            pingRequest      = requestFactory.CreatePingRequest();
            carStatusRequest = requestFactory.CreateCarStatusRequest();

            // The constructor never sets Enabled on either timer; Start enables the connection
            // timer and a successful ping enables the polling timer.
            connectionTimer         = timerFactory.Create(TimeSpan.FromMilliseconds(ConnectionIntervalMs).ToNanoseconds(), false);
            connectionTimer.Elapsed += OnConnectionTimerElapsed;

            pollingTimer         = timerFactory.Create(TimeSpan.FromMilliseconds(PollingIntervalMs).ToNanoseconds(), false);
            pollingTimer.Elapsed += OnPollingTimerElapsed;
        }

        /// <summary>
        /// If there is an active connection to the run monitor server.
        /// </summary>
        public bool IsConnected { get; private set; }

        /// <summary>
        /// If the Run Monitor controller is enabled.
        /// </summary>
        public bool IsEnabled { get; private set; }

        /// <summary>
        /// Signals the controller to start.
        /// </summary>
        /// <remarks>
        /// This method does not block.
        /// </remarks>
        public void Start()
        {
            // The address must reach the HTTP client before any tick fires, because ping and
            // status requests go through that client.
            RefreshRunMonitorConnectionDetails();

            if (!IsEnabled)
                return;

            logger.Information("Starting the Run Monitor service");

            // Only the connection timer starts here; polling waits for the first ping that returns
            // error code zero.
            connectionTimer.Enabled = true;
        }

        /// <summary>
        /// Signals the controller to stop.
        /// </summary>
        /// <remarks>
        /// This method does not block.
        /// </remarks>
        public void Stop()
        {
            logger.Information("Stopping the Run Monitor service");

            // With IsConnected cleared, a polling tick that still arrives after this switches the
            // polling timer off and sends no request.
            IsConnected = false;

            pollingTimer.Enabled    = false;
            connectionTimer.Enabled = false;
        }

        /// <summary>
        /// Each timer is disabled and its handler detached before disposal, so no further Elapsed
        /// callback reaches this controller.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            connectionTimer.Enabled =  false;
            connectionTimer.Elapsed -= OnConnectionTimerElapsed;

            connectionTimer.Dispose();

            pollingTimer.Enabled =  false;
            pollingTimer.Elapsed -= OnPollingTimerElapsed;

            pollingTimer.Dispose();
        }

        /// <summary>
        /// Occurs when the connection timer has elapsed.
        /// </summary>
        private async void OnConnectionTimerElapsed(object sender, TimerEventArgs e)
        {
            IPingResponse pingResponse;
            using (metrics.GetMetricTimer(MetricDefinitions.RunMonitorPingRoundTrip))
            {
                pingResponse = await httpClient.MakeRequestAsync<IPingRequest, PingResponse>(pingRequest);
            }
            
            // A null response leaves IsConnected and the polling timer unchanged, and the next
            // connection tick retries.
            if (pingResponse == null)
                return;

            // The connection timer keeps pinging while connected, so a later failure is still
            // noticed by the else branch.
            if (pingResponse.ErrorCode == 0)
            {
                // Already connected: returning avoids touching a polling timer that is already
                // running.
                if (IsConnected)
                    return;

                IsConnected             = true;
                pollingTimer.Enabled = true;
            }
            else
            {
                // Any non-zero code, such as an HTTP status, marks the link down and stops polling
                // until a later ping succeeds.
                IsConnected             = false;
                pollingTimer.Enabled = false;
            }
        }

        /// <summary>
        /// Occurs when the polling timer has elapsed.
        /// </summary>
        private async void OnPollingTimerElapsed(object sender, TimerEventArgs e)
        {
            // Covers ticks that arrive after Stop or after a failed ping: the timer switches
            // itself off instead of sending a request.
            if (!IsConnected)
            {
                pollingTimer.Enabled = false;
                return;
            }

            // Counted before the request, so polls whose response is later discarded are included.
            if (metrics.IsMetricsEnabled)
                metrics.Increment(MetricCounterDefinitions.RunMonitorMessagesReceivedCount);

            ICarStatusResponse carStatusResponse;
            using (metrics.GetMetricTimer(MetricDefinitions.CarStatusRequestRoundTrip))
            {
                carStatusResponse = await httpClient.MakeRequestAsync<ICarStatusRequest, CarStatusResponse>(carStatusRequest);
            }

            // Null, error or detail-less responses raise no event, so subscribers keep the last
            // status they received.
            if (carStatusResponse == null || carStatusResponse.ErrorCode != 0 || carStatusResponse.CarStatusDetails == null)
                return;

            CarStatusUpdated?.Invoke(this, new CarStatusUpdatedEventArgs(carStatusResponse.CarStatusDetails));
        }

        /// <summary>
        /// Refreshes the Run Monitor connection details from the dashboard options configuration file.
        /// </summary>
        private void RefreshRunMonitorConnectionDetails()
        {
            // Without a run monitor section the client gets no address and IsEnabled keeps its
            // previous value, false on a first call, so Start leaves both timers off.
            if (dashboardService.Configuration == null || dashboardService.Configuration.RunMonitor == null)
                return;

            httpClient.SetConnectionDetails(dashboardService.Configuration.RunMonitor.IPAddress,
                                            dashboardService.Configuration.RunMonitor.Port);

            IsEnabled = true;
        }
    }
}
