namespace ZenteRix.Api.Diagnostics
{
    /// <summary>
    /// Measures operations by name. Getting the timer of a metric starts it when it is not running;
    /// getting it again returns the running one, so that another place can stop it.
    /// </summary>
    public interface IAtlasMetrics
    {
        IMetricTimer GetMetricTimer(string metricName, object context = null);

        IStopwatchMetric GetStopwatchMetric(string name);
    }
}
