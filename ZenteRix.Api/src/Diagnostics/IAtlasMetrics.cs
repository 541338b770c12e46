namespace ZenteRix.Api.Diagnostics
{
    /// <summary>
    /// Measures operations by name. Getting the timer of a metric starts it when it is not running;
    /// getting it again returns the running one, so that another place can stop it.
    /// </summary>
    public interface IAtlasMetrics
    {
        IMetricTimer GetMetricTimer(string metricName, object context = null);

        /// <summary>
        /// A timer of the operation whose log line also carries the details.
        /// </summary>
        IMetricTimer GetMetricTimer(string metricName, object context, string details);

        /// <summary>
        /// Whether the counters are kept (the metrics log is on); callers skip the work of counting when not.
        /// </summary>
        bool IsMetricsEnabled { get; }

        /// <summary>
        /// Adds one to the counter.
        /// </summary>
        void Increment(IMetricCounterDefinition counter);

        /// <summary>
        /// Adds the count to the counter.
        /// </summary>
        void Increment(IMetricCounterDefinition counter, long count);

        IStopwatchMetric GetStopwatchMetric(string name);
    }
}
