namespace ZenteRix.Graphics.Api
{
    /// <summary>
    /// States an invalidation request can report.
    /// </summary>
    public enum InvalidationStatus
    {
        InProgress,
        Complete,
        Error,
        Shutdown,
        Disabled
    }
}
