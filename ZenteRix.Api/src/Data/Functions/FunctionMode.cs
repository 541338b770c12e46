namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// How a function runs: over data as it keeps arriving, or for metrics.
    /// </summary>
    public enum FunctionMode
    {
        Continuous,
        Metrics
    }
}
