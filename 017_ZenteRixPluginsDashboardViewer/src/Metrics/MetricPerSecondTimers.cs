using ZenteRix.Api.Core.System;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Timers;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Metrics;

namespace ZenteRix.Plugins.Dashboard.Viewer.Metrics
{
    /// <summary>
    /// Counts the dashboard messages received and, once a second, adds the count of that second
    /// to the per-second metric, then starts counting again from zero.
    /// </summary>
    internal sealed class MetricPerSecondTimers : DisposableBase, IMetricPerSecondTimers
    {
        private const long OneSecondNs = 1000000000L;

        private readonly IAtlasMetrics metrics;
        private readonly ITimerFactory timerFactory;
        private ITimer messagesReceivedTimer;
        private long messagesReceived;

        public MetricPerSecondTimers(IAtlasMetrics metrics, ITimerFactory timerFactory)
        {
            this.metrics = metrics;
            this.timerFactory = timerFactory;
        }

        public void IncrementMessageReceivedCount()
        {
            // Interlocked, because the timer tick reads and resets the count and may run on
            // another thread than the one counting.
            System.Threading.Interlocked.Increment(ref messagesReceived);
        }

        public void Initialise()
        {
            // Repeated calls keep the first timer, so the count is never added twice a second.
            if (messagesReceivedTimer != null)
            {
                return;
            }

            messagesReceivedTimer = timerFactory.Create(OneSecondNs, false);
            messagesReceivedTimer.Elapsed += OnMessagesReceivedTimerElapsed;
            messagesReceivedTimer.Enabled = true;
        }

        protected override void OnDisposeManagedResources()
        {
            if (messagesReceivedTimer == null)
            {
                return;
            }

            // The timer is stopped before the handler is detached, so no tick adds to the metric
            // during disposal.
            messagesReceivedTimer.Enabled = false;
            messagesReceivedTimer.Elapsed -= OnMessagesReceivedTimerElapsed;
        }

        private void OnMessagesReceivedTimerElapsed(object sender, TimerEventArgs e)
        {
            // Exchange reads and zeroes the count in one step, so no message counted in between is
            // lost. For example, 120 messages in a second add 120, and the next second starts from
            // 0.
            metrics.Increment(MetricCounterDefinitions.DashboardMessagesReceivedPerSecondCount, System.Threading.Interlocked.Exchange(ref messagesReceived, 0));
        }
    }
}
